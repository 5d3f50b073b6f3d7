/*
 * Makes a player sit when they stand in the chair's touch box and either crouch or stay idle long
 * enough. Start registers the type and takes the returned ID as this object's ID. Update then
 * checks every player against hbTouch each frame. On a match it resets the player's idle timer,
 * faces them right and starts the Sit animation. The editor gizmo outlines the same box.
 */
using UnityEngine;

public class Chair : FPBaseObject
{
	public static int classID;
	[Header("Chair Settings")]
	public FPHitBox hbTouch;

	void Start ()
	{
		base.Start();

		// The result goes into a static field, so every Chair instance writes to one shared
		// classID.
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}

	void OnDrawGizmosSelected ()
	{
		Vector3 cPos1 = new Vector3();
		cPos1.z = 0f;
		Vector3 cPos2 = new Vector3();
		cPos2.z = 0f;

		// The four lines are the top, bottom, left and right edges of hbTouch, offset by the
		// object's position.
		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0.0f, 0.0f, 0.75f, 1.0f);
			cPos1.x = transform.position.x + hbTouch.left;
			cPos2.x = transform.position.x + hbTouch.right;
			cPos1.y = transform.position.y + hbTouch.top;
			cPos2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine (cPos1, cPos2);
			
			cPos1.x = transform.position.x + hbTouch.left;
			cPos2.x = transform.position.x + hbTouch.right;
			cPos1.y = transform.position.y + hbTouch.bottom;
			cPos2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (cPos1, cPos2);

			cPos1.x = transform.position.x + hbTouch.left;
			cPos2.x = transform.position.x + hbTouch.left;
			cPos1.y = transform.position.y + hbTouch.top;
			cPos2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (cPos1, cPos2);
			
			cPos1.x = transform.position.x + hbTouch.right;
			cPos2.x = transform.position.x + hbTouch.right;
			cPos1.y = transform.position.y + hbTouch.top;
			cPos2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (cPos1, cPos2);
		}
	}

	void Update ()
	{
		FPBaseObject cPlayer = null;

		while (FPStage.ForEach(FPPlayer.classID, ref cPlayer))
		{
			FPPlayer pPlayer = (FPPlayer)cPlayer;

			if (FPCollision.CheckAABB(this, hbTouch, cPlayer, pPlayer.hbTouch))
			{
				// Either holding down while already crouching or an idle timer above 300 seats the
				// player, and the timer is cleared so it must build up again.
				if ((pPlayer.input.down && pPlayer.state == pPlayer.State_Crouching) || pPlayer.idleTimer > 300.0f)
				{
					pPlayer.idleTimer = 0.0f;
					pPlayer.direction = FPDirection.FACING_RIGHT;

					// This stops a player who is already in Sit_Loop from being sent back to the
					// start of Sit.
					if (pPlayer.currentAnimation != "Sit_Loop")
					{
						pPlayer.SetPlayerAnimation("Sit", 0f, 0f);
					}
				}
			}
		}
	}
}
