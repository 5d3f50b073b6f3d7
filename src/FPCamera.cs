/*
 * Runs a 2D stage camera. Each LateUpdate it follows a target through a slack window and adds a
 * look-ahead offset taken from the player's ground speed and slope. It then clamps the view
 * rectangle to the live boundaries and places one orthographic camera per parallax layer, all
 * rendering into one RenderTexture. Start must run first: it builds the cameras, negates each
 * layer's ySize and may fill the boundaries from the FG_PLANE layer. The live boundaries ease
 * toward the newX/newY targets every frame, while the player is clamped against the targets
 * directly.
 */
using UnityEngine;

public class FPCamera : MonoBehaviour {
	/// <summary>
	/// Assigned in Start; SetCameraTarget reads it, so it needs a camera that has already started.
	/// </summary>
	public static FPCamera stageCamera;

	[Header("Boundary Settings")]
	public float xBoundaryL;
	public float xBoundaryR;
	public float yBoundaryT;
	public float yBoundaryB;
	[HideInInspector]
	public float newXboundaryL;
	[HideInInspector]
	public float newXboundaryR;
	[HideInInspector]
	public float newYboundaryT;
	[HideInInspector]
	public float newYboundaryB;
	public float xBoundarySpeed = 1;
	public float yBoundarySpeed = 1;
	public bool enforceBoundaryL = true;
	public bool enforceBoundaryR = true;
	public bool enforceBoundaryT;
	public bool enforceBoundaryB;
	public bool enableFallingKO;

	[Header("Screen Settings")]
	public RenderTexture renderTarget;
	/// <summary>
	/// Overwritten in Start with half of xSize and ySize.
	/// </summary>
	public float xCenter;
	public float yCenter;
	[HideInInspector]
	public float left;
	[HideInInspector]
	public float top;
	[HideInInspector]
	public float right;
	[HideInInspector]
	public float bottom;

	
	[Header("Zooming Settings")]
	public float zoom = 1;
	public float zoomMin = 0.5f;
	public float zoomMax = 2.0f;
	public float zoomSpeed = 0.1f;
	public float xSize = 640;
	public float ySize = 360;
	public float xSlack = 16;
	public float ySlack = 32;
	public float lookAheadSize = 64;
	public float lookUpSize = 64;
	public float lookDownSize = -64;

	[HideInInspector]
	[Header("Look Settings")]
	public float lookX;
	[HideInInspector]
	public float lookY;
	[HideInInspector]
	public float lookOffsetX;
	[HideInInspector]
	public float lookOffsetY;

	[Header("Parallax Settings")]
	public ParallaxLayer[] parallaxLayers = new ParallaxLayer[1];
	/// <summary>
	/// Copied from the array length in Start; every later loop uses this copy.
	/// </summary>
	int layerCount;
	
	[HideInInspector]
	public FPBaseObject target;
	public FPPlayer targetPlayer;
	[HideInInspector]
	public float xpos;
	[HideInInspector]
	public float ypos;

	[HideInInspector]
	public float shakeX;
	[HideInInspector]
	public float shakeY;

	Vector3 camResult;
	Camera uiCam;

	void OnDrawGizmos() {
		// The outline assumes the first layer's ySize is still positive; after Start negates it,
		// the rectangle is drawn above the origin.
		if (parallaxLayers.Length > 0) {
			Vector3 tl = new Vector3(0, 0, 0);
			Vector3 tr = new Vector3(parallaxLayers[0].xSize, 0, 0);
			Vector3 bl = new Vector3(0, -parallaxLayers[0].ySize, 0);
			Vector3 br = new Vector3(parallaxLayers[0].xSize, -parallaxLayers[0].ySize, 0);
			Gizmos.color = new Color(1, 1, 1, 0.75f);
			
			Gizmos.DrawLine(tl, tr);
			Gizmos.DrawLine(bl, br);
			
			Gizmos.DrawLine(tl, bl);
			Gizmos.DrawLine(tr, br);
		}

		Gizmos.color = new Color(0, 0, 0);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}

	void Start () {
		Application.targetFrameRate = 60;
		stageCamera = this;
		xCenter = xSize * 0.5f;
		yCenter = ySize * 0.5f;

		layerCount = parallaxLayers.Length;
		for (int i = 0; i < layerCount; ++i) {
			// Each layer gets its own camera that sees only its layerMask. Depth is -layerDepth,
			// so a larger layerDepth renders earlier. Clearing Nothing lets the layers stack in
			// the shared texture.
			var newLayer = new GameObject();
			parallaxLayers[i].cam = newLayer.AddComponent<Camera>();
			parallaxLayers[i].cam.orthographic = true;
			parallaxLayers[i].cam.eventMask = (int)parallaxLayers[i].layerMask;
			parallaxLayers[i].cam.cullingMask = (int)parallaxLayers[i].layerMask;
			parallaxLayers[i].cam.nearClipPlane = -64;
			parallaxLayers[i].cam.farClipPlane = 256;
			parallaxLayers[i].cam.orthographicSize = 180;
			parallaxLayers[i].cam.depth = -parallaxLayers[i].layerDepth;
			parallaxLayers[i].cam.targetTexture = renderTarget;
			parallaxLayers[i].cam.clearFlags = CameraClearFlags.Nothing;
			// Negated so layer heights run downward from y = 0; the boundary defaults and the
			// wrapY math below rely on this sign.
			parallaxLayers[i].ySize = -parallaxLayers[i].ySize;
		}

		int furthestLayer = -1;
		// The comparison is strict against a start of -1, so the first layer with the largest
		// depth wins, and a layer with depth -1 or less is never picked.
		float furthestDepth = -1;

		for (int i = 0; i < layerCount; ++i) {
			if (parallaxLayers[i].layerDepth > furthestDepth) {
				furthestDepth = parallaxLayers[i].layerDepth;
				furthestLayer = i;
			}
		}

		if (furthestLayer > -1) {
			parallaxLayers[furthestLayer].cam.clearFlags = CameraClearFlags.SolidColor;
		}

		var newUILayer = new GameObject();
		// Mask 32 is bit 5, so this camera draws only objects on layer 5. Its vertical extent
		// covers 0 down to -ySize, centred on xSize/2.
		uiCam = newUILayer.AddComponent<Camera>();
		uiCam.orthographic = true;
		uiCam.eventMask = 32;
		uiCam.cullingMask = 32;
		uiCam.nearClipPlane = -64;
		uiCam.farClipPlane = 256;
		uiCam.orthographicSize = ySize * 0.5f;
		uiCam.depth = 1;
		uiCam.clearFlags = CameraClearFlags.Nothing;
		uiCam.transform.position = new Vector3(xSize * 0.5f, ySize * -0.5f, -10);
		uiCam.targetTexture = renderTarget;

		// Equal left and right bounds fall back to the FG_PLANE layer's width. If there is no such
		// layer, they stay equal.
		if(xBoundaryL == xBoundaryR) {
			for (int i = 0; i < layerCount; ++i) {
				if(parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE) {
					xBoundaryL = 0;
					xBoundaryR = parallaxLayers[i].xSize;
					newXboundaryL = 0;
					newXboundaryR = parallaxLayers[i].xSize;
					break;
				}
			}
		}

		if(yBoundaryT == yBoundaryB) {
			for (int i = 0; i < layerCount; ++i) {
				if(parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE) {
					yBoundaryT = 0;
					// ySize is already negative here, so the bottom bound lies below the top one.
					yBoundaryB = parallaxLayers[i].ySize;
					newYboundaryT = 0;
					newYboundaryB = parallaxLayers[i].ySize;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only the targets are reset; the live bounds reach them over later frames. This depends on
	/// layerCount, so it only works after Start.
	/// </summary>
	public void SetBoundaries () {
		for (int i = 0; i < layerCount; ++i) {
			if(parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE) {
				newXboundaryL = 0;
				newXboundaryR = parallaxLayers[i].xSize;
				break;
			}
		}

		for (int i = 0; i < layerCount; ++i) {
			if(parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE) {
				newYboundaryT = 0;
				newYboundaryB = parallaxLayers[i].ySize;
				break;
			}
		}
	}

	public static void SetCameraTarget (string objectName) {
		var obj = GameObject.Find(objectName);

		if (obj != null) {
			// If the object has no FPPlayer, targetPlayer becomes null, which turns off
			// look-ahead, player clamping, shake and speed-boosted boundary growth. A name that
			// isn't found changes nothing.
			stageCamera.target = obj.gameObject.GetComponent<FPBaseObject>();
			stageCamera.targetPlayer = obj.gameObject.GetComponent<FPPlayer>();
		}

	}

	void LateUpdate () {
		if(target != null) {
			float posX = target.position.x;
			float posY = target.position.y;

			// Slack window, for example xSlack 16 and xpos 100. A target at 110 leaves xpos alone;
			// a target at 120 drags it to 104.
			if(posX > xpos + xSlack) {
				xpos = posX - xSlack;
			}
			else if(posX < xpos - xSlack) {
				xpos = posX + xSlack;
			}

			if(posY > ypos + ySlack) {
				ypos = posY - ySlack;
			}
			else if(posY < ypos - ySlack) {
				ypos = posY + ySlack;
			}
		}

		if(targetPlayer != null) {
			// Look-ahead applies only on the ground at or above topSpeed. The vertical part
			// follows the slope: groundAngle 30 and lookAheadSize 64 moving right give 0.5 × 64 ×
			// 0.5 = 16.
			if(targetPlayer.onGround) {
				if(Mathf.Abs(targetPlayer.groundVel) >= targetPlayer.topSpeed) {
					if(targetPlayer.groundVel < 0) {
						lookOffsetX = -lookAheadSize;
						lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * -0.5f;
					}
					else {
						lookOffsetX = lookAheadSize;
						lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * 0.5f;
					}
				}
				else {
					lookOffsetX = 0;
				}
			}
			else {
				lookOffsetX = 0;
			}

			// Horizontal clamps also zero velocity.x and groundVel. Vertical clamps move only the
			// position, and the centre may sit up to halfHeight beyond the bound.
			if(enforceBoundaryL) {
				if(targetPlayer.position.x - targetPlayer.halfWidth < newXboundaryL) {
					targetPlayer.position.x = newXboundaryL + targetPlayer.halfWidth;
					targetPlayer.velocity.x = 0;
					targetPlayer.groundVel = 0;
				}
			}

			if(enforceBoundaryR) {
				if(targetPlayer.position.x + targetPlayer.halfWidth > newXboundaryR) {
					targetPlayer.position.x = newXboundaryR - targetPlayer.halfWidth;
					targetPlayer.velocity.x = 0;
					targetPlayer.groundVel = 0;
				}
			}

			if(enforceBoundaryT) {
				if(targetPlayer.position.y > newYboundaryT + targetPlayer.halfHeight) {
					targetPlayer.position.y = newYboundaryT + targetPlayer.halfHeight;
				}
			}

			if(enforceBoundaryB) {
				if(targetPlayer.position.y < newYboundaryB - targetPlayer.halfHeight) {
					targetPlayer.position.y = newYboundaryB - targetPlayer.halfHeight;
				}
			}

			if(targetPlayer.screenShake > 0) {
				// The shake range is ±half of min(screenShake, 30). For example, screenShake 50
				// gives offsets in ±15.
				targetPlayer.screenShake -= FPStage.deltaTime;
				shakeX = Random.Range(Mathf.Min(targetPlayer.screenShake, 30) * -0.5f, Mathf.Min(targetPlayer.screenShake, 30) * 0.5f);
				shakeY = Random.Range(Mathf.Min(targetPlayer.screenShake, 30) * -0.5f, Mathf.Min(targetPlayer.screenShake, 30) * 0.5f);
			}

			else {
				if(shakeX != 0 || shakeY != 0) {
					shakeX = 0;
					shakeY = 0;
				}
			}
		}

		if(lookX < lookOffsetX) {
			// lookX moves linearly, 3 × deltaTime per frame, and snaps onto the target instead of
			// passing it.
			lookX += 3 * FPStage.deltaTime;
			if(lookX > lookOffsetX) {
				lookX = lookOffsetX;
			}
		}
		else if(lookX > lookOffsetX) {
			lookX -= 3 * FPStage.deltaTime;
			if(lookX < lookOffsetX) {
				lookX = lookOffsetX;
			}
		}

		if(lookY < lookOffsetY) {
			// lookY moves 10% of the gap each frame. With lookY 0 and offset 16 it goes 1.6, then
			// 3.04.
			lookY = ((lookY * 9) + lookOffsetY) * 0.1f;
			if(lookY > lookOffsetY) {
				lookY = lookOffsetY;
			}
		}
		else if(lookY > lookOffsetY) {
			lookY = ((lookY * 9) + lookOffsetY) * 0.1f;
			if(lookY < lookOffsetY) {
				lookY = lookOffsetY;
			}
		}
		// Reset so the vertical offset falls back to 0 unless the top-speed branch sets it again
		// next frame.
		lookOffsetY = 0;

		// With xpos 500, xCenter 320, zoom 1 and lookX 0 this gives left 180 and right 820.
		left = xpos - (xCenter * zoom) + lookX;
		right = xpos + (xCenter * zoom) + lookX;
		
		top = ypos + (yCenter * zoom) + lookY;
		bottom = ypos - (yCenter * zoom) + lookY;

		// X-Axis Boundary //
		if(left < xBoundaryL) {
			// The rectangle is pinned inside and rebuilt at full width. If the span between the
			// bounds is narrower than the view, the far edge is clamped too and the rectangle
			// shrinks.
			left = xBoundaryL;
			right = xBoundaryL + (xSize * zoom);
			if(right > xBoundaryR) {
				right = xBoundaryR;
			}
		}

		else if(right > xBoundaryR) {
			right = xBoundaryR;
			left = xBoundaryR - (xSize * zoom);
			if(left < xBoundaryL) {
				left = xBoundaryL;
			}
		}

		// Y-Axis Boundary //
		if(top > yBoundaryT) {
			// Same rule vertically: y grows upward, so top is limited from above and bottom from
			// below.
			top = yBoundaryT;
			bottom = yBoundaryT - (ySize * zoom);
			if(bottom < yBoundaryB) {
				bottom = yBoundaryB;
			}
		}

		else if(bottom < yBoundaryB) {
			bottom = yBoundaryB;
			top = yBoundaryB + (ySize * zoom);
			if(top > yBoundaryT) {
				top = yBoundaryT;
			}
		}

		// Zoom Factoring //
		var factoredZoom = zoom;
		// A shrunken rectangle lowers the effective zoom. For example, bounds 480 wide with xSize
		// 640 and zoom 1 give 0.75, so the layers zoom in to fit.
		float xZoom = (right - left) / xSize;
		float yZoom = (top - bottom) / ySize;

		if(xZoom < factoredZoom) {
			factoredZoom = xZoom;
		}

		if(yZoom < factoredZoom) {
			factoredZoom = yZoom;
		}
		
		// Rectangle centre plus shake, shifted to its top-left corner so the floor below snaps
		// that corner before the half sizes are added back.
		var cameraXpos = (right + left) * 0.5f + shakeX - xCenter;
		var cameraYpos = (top + bottom) * 0.5f + shakeY + yCenter;

		for (int i = 0; i < layerCount; ++i) {
			var target = parallaxLayers[i];
			target.xMovePos += target.xMoveSpeed * FPStage.deltaTime;
			target.yMovePos += target.yMoveSpeed * FPStage.deltaTime;

			// X-axis
			if (target.wrapX) {
				// xMovePos is kept within one width, and Repeat wraps the final position. With
				// xFactor 0.5, cameraXpos 1000 and xSize 640 the result is 500.
				if (target.xMovePos < 0.0f) {
					target.xMovePos += target.xSize;
				}
				else if (target.xMovePos > target.xSize) {
					target.xMovePos -= target.xSize;
				}
				target.xpos = Mathf.Repeat(cameraXpos * target.xFactor + target.xMovePos, target.xSize);
			}
			else {
				target.xpos = cameraXpos * target.xFactor + target.xMovePos;
			}
			
			// Y-axis
			if (target.wrapY) {
				// ySize is negative, so these steps keep yMovePos between ySize and 0.
				if (target.yMovePos > 0.0f) {
					target.yMovePos += target.ySize;
				}
				else if (target.yMovePos < target.ySize){
					target.yMovePos -= target.ySize;
				}

				// This wraps into (ySize, 0]. With ySize -360 and a value of -400 the result is
				// -40.
				target.ypos = -Mathf.Repeat(-(cameraYpos * target.yFactor + target.yMovePos), -target.ySize);
			}
			else {
				target.ypos = cameraYpos * target.yFactor + target.yMovePos;
			}

			camResult.x = Mathf.Floor(target.xpos) + xCenter;
			camResult.y = Mathf.Floor(target.ypos) - yCenter;
			camResult.z = -10;

			target.cam.transform.position = camResult;
			// zoomFactor blends the layer between no zoom and full zoom. yCenter 180, zoomFactor
			// 0.5 and factoredZoom 0.75 give 157.5.
			target.cam.orthographicSize = yCenter * ((1 - target.zoomFactor) * 1 + target.zoomFactor * factoredZoom);
		}

		float extraSpeed = 0.0f;

		// A boundary moving inward eases 10% per frame, so 0 toward 100 goes 10, then 19. Moving
		// outward it steps 20 per frame plus the player's speed that way, so 500 toward 0 at
		// velocity -8 goes to 472.
		if (xBoundaryL < newXboundaryL) {
			xBoundaryL = (xBoundaryL * 9 + newXboundaryL) * 0.1f;
		}
		else if(xBoundaryL > newXboundaryL) {
			if(targetPlayer != null) {
				extraSpeed = Mathf.Min(targetPlayer.velocity.x, targetPlayer.groundVel, 0.0f);
			}
			xBoundaryL = Mathf.Max(xBoundaryL - 20 + extraSpeed, newXboundaryL);
		}

		// Reset between axes so one axis's player speed is not added to another.
		extraSpeed = 0.0f;
		if(xBoundaryR > newXboundaryR) {
			xBoundaryR = (xBoundaryR * 9 + newXboundaryR) * 0.1f;
		}
		else if(xBoundaryR < newXboundaryR) {
			if(targetPlayer != null) {
				extraSpeed = Mathf.Max(targetPlayer.velocity.x, targetPlayer.groundVel, 0.0f);
			}
			xBoundaryR = Mathf.Min(xBoundaryR + 20 + extraSpeed, newXboundaryR);
		}
		
		extraSpeed = 0.0f;
		if(yBoundaryT > newYboundaryT) {
			yBoundaryT = (yBoundaryT * 9 + newYboundaryT) * 0.1f;
		}
		else if(yBoundaryT < newYboundaryT) {
			if(targetPlayer != null) {
				extraSpeed = Mathf.Max(targetPlayer.velocity.y, 0.0f);
			}
			yBoundaryT = Mathf.Min(yBoundaryT + 20 + extraSpeed, newYboundaryT);
		}

		extraSpeed = 0.0f;
		if(yBoundaryB < newYboundaryB) {
			yBoundaryB = (yBoundaryB * 9 + newYboundaryB) * 0.1f;
		}
		else if(yBoundaryB > newYboundaryB) {
			if(targetPlayer != null) {
				extraSpeed = Mathf.Min(targetPlayer.velocity.y, 0.0f);
			}
			yBoundaryB = Mathf.Max(yBoundaryB - 20 + extraSpeed, newYboundaryB);
		}
	}
}
