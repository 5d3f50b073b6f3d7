/*
 * Each late frame, checks whether the camera's target player lies strictly inside a rectangle
 * centred here, with half-sizes from range. On entry it hides one object list and shows another;
 * leaving only clears the in-range flag, so re-entering repeats the swap.
 */
using UnityEngine;

public class FPBackgroundTransition : MonoBehaviour
{
	[Header("Hotspot Settings")]
	public Vector2		range;
	public GameObject[]	spritesToHide;
	public GameObject[]	spritesToShow;

	[HideInInspector]
	public float		edgeLeft, edgeRight, edgeTop, edgeBottom;

	private bool		playerInRange;
	private bool 		enforceBoundaryL, enforceBoundaryR, enforceBoundaryT, enforceBoundaryB;

	void OnDrawGizmos()
	{
		// Draw a dark cube at the transform position
		Gizmos.color = new Color(0, 0, 0, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));

		// Draw the yellow hotspot range
		Gizmos.color = new Color(1, 1, 0, 0.5f);
		Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
	}

	// Class initializer
	void Start()
	{
		// Edges are fixed once at Start, so moving this object later does not move the hotspot;
		// e.g. x=100 with range.x=50 gives 50 to 150.
		edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;

		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;
	}

	void LateUpdate()
	{
		if (FPCamera.stageCamera.targetPlayer != null && 
		    FPCamera.stageCamera.targetPlayer.position.x > edgeLeft && 
		    FPCamera.stageCamera.targetPlayer.position.x < edgeRight &&
		    FPCamera.stageCamera.targetPlayer.position.y > edgeBottom &&
		    FPCamera.stageCamera.targetPlayer.position.y < edgeTop )
		{
			// The flag limits the swap to the frame of entry rather than every frame inside.
			if (!playerInRange)
			{
				playerInRange = true;

				// Hide all the gameobject owned by this hotspot
				for (int i = 0; i < spritesToHide.Length; ++i)
				{
					spritesToHide[i].gameObject.SetActive(false);
				}

				// Show the hidden gameobjects owned by this hotspot
				for (int i = 0; i < spritesToShow.Length; ++i)
				{
					spritesToShow[i].gameObject.SetActive(true);
				}
			}
		}
		else if (playerInRange)
		{
			playerInRange = false;
		}
	}
}
