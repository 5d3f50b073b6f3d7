/*
 * Lets the player's position inside a rectangle around this object take over the stage camera's
 * boundaries, and gives them back when the player leaves. On the frame the player enters,
 * LateUpdate saves the camera's four enforce flags, clears them, and writes this hotspot's edges
 * as new boundary values for each ticked border. On the frame the player leaves, it calls
 * SetBoundaries on the camera and then restores the saved flags.
 */
using UnityEngine;

public class FPCameraHotspot : MonoBehaviour {
	[Header("Hotspot Settings")]
	public Vector2 range;

	[Header("Borders")]
	public bool left;
	public bool right;
	public bool top;
	public bool bottom;

	
	[HideInInspector]
	public float edgeLeft;
	[HideInInspector]
	public float edgeRight;
	[HideInInspector]
	public float edgeTop;
	[HideInInspector]
	public float edgeBottom;


	bool playerInRange = false;

	bool enforceBoundaryL;
	bool enforceBoundaryR;
	bool enforceBoundaryT;
	bool enforceBoundaryB;

	void OnDrawGizmos() {
        Gizmos.color = new Color (0, 0, 0, 0.5f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));

        Gizmos.color = new Color (1, 1, 0, 0.5f);
		Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
	}

    /// <summary>
    /// Edges are computed once, from the position at Start, so moving the object later does not
    /// move the zone. With x = 100 and range.x = 50, the zone spans x 50 to 150.
    /// </summary>
    void Start () {
    	edgeLeft = transform.position.x - range.x;
    	edgeRight = transform.position.x + range.x;
    	edgeBottom = transform.position.y - range.y;
    	edgeTop = transform.position.y + range.y;
	}
	
	void LateUpdate () {
		// The comparisons are strict, so a player exactly on an edge counts as outside.
		if (FPCamera.stageCamera.targetPlayer != null &&
			FPCamera.stageCamera.targetPlayer.position.x > edgeLeft &&
			FPCamera.stageCamera.targetPlayer.position.x < edgeRight &&
			FPCamera.stageCamera.targetPlayer.position.y > edgeBottom &&
			FPCamera.stageCamera.targetPlayer.position.y < edgeTop) {
			// This block only runs on the entry frame, so the camera's flags are saved once per
			// visit rather than overwritten with already-cleared values.
			if (!playerInRange) {
				playerInRange = true;

				enforceBoundaryL = FPCamera.stageCamera.enforceBoundaryL;
				enforceBoundaryR = FPCamera.stageCamera.enforceBoundaryR;
				enforceBoundaryT = FPCamera.stageCamera.enforceBoundaryT;
				enforceBoundaryB = FPCamera.stageCamera.enforceBoundaryB;

				FPCamera.stageCamera.enforceBoundaryL = false;
				FPCamera.stageCamera.enforceBoundaryR = false;
				FPCamera.stageCamera.enforceBoundaryT = false;
				FPCamera.stageCamera.enforceBoundaryB = false;
				
				// Borders left unticked keep whatever new boundary values the camera already held.
				if (left) {
					FPCamera.stageCamera.newXboundaryL = edgeLeft;
				}

				if (right) {
					FPCamera.stageCamera.newXboundaryR = edgeRight;
				}

				if (top) {
					FPCamera.stageCamera.newYboundaryT = edgeTop;
				}

				if (bottom) {
					FPCamera.stageCamera.newYboundaryB = edgeBottom;
				}
			}
		}
		else if (playerInRange) {
			playerInRange = false;

			// SetBoundaries runs before the saved flags are put back.
			FPCamera.stageCamera.SetBoundaries();
			FPCamera.stageCamera.enforceBoundaryL = enforceBoundaryL;
			FPCamera.stageCamera.enforceBoundaryR = enforceBoundaryR;
			FPCamera.stageCamera.enforceBoundaryT = enforceBoundaryT;
			FPCamera.stageCamera.enforceBoundaryB = enforceBoundaryB;
		}
	}
}
