/*
 * Sets a player's collision layer to one of four configured planes, chosen by which quadrant of a
 * centred box the player is in. Start builds that box from xsize and ysize. Update tests each
 * player against it and compares their position with the switcher's centre.
 */
using UnityEngine;

public class PlaneSwitcher : FPBaseObject
{
	public static int classID;
	public PlaneLayerIDs topLeftPlane;
	public PlaneLayerIDs topRightPlane;
	public PlaneLayerIDs bottomLeftPlane;
	public PlaneLayerIDs bottomRightPlane;
	[Header("Plane Switcher Settings")]
	public float xsize = 32;
	public float ysize = 32;

	FPHitBox cRect;
	
	void OnDrawGizmos ()
	{
		Gizmos.color = new Color(0.75f, 0f, 0f, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(xsize, ysize, 1f));
	}
	
	void Start ()
	{
		// The box is centred on the object. For example, xsize 32 gives left -16 and right 16.
		cRect.left = xsize * -0.5f;
		cRect.right = xsize * 0.5f;
		cRect.top = ysize * 0.5f;
		cRect.bottom = ysize * -0.5f;
		cRect.enabled = true;

		base.Start();
		
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}
	
	void Update ()
	{
		FPBaseObject cPlayer = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref cPlayer))
		{
			FPPlayer pPlayer = (FPPlayer)cPlayer;

			if (FPCollision.CheckAABB(this, cRect, cPlayer, pPlayer.hbTouch))
			{
				// A player exactly level with the centre counts as bottom, and one exactly on the
				// centre x counts as right.
				if (cPlayer.position.y > position.y)
				{
					if (cPlayer.position.x < position.x)
					{
						cPlayer.collisionLayer = (int)topLeftPlane;
					}
					else
					{
						cPlayer.collisionLayer = (int)topRightPlane;
					}
				}
				else
				{
					if (cPlayer.position.x < position.x)
					{
						cPlayer.collisionLayer = (int)bottomLeftPlane;
					}
					else
					{
						cPlayer.collisionLayer = (int)bottomRightPlane;
					}
				}
			}
		}
	}
}
