/*
 * Moves a platform around its starting point along a line, an ellipse or a pendulum swing, driven
 * by an angle in degrees. The angle comes from the stage-wide platformTimer, or, when
 * weightActivated is set, from the platform's own genericTimer, which only advances while a weight
 * sweep is running. Each Update turns the angle into a whole-unit offset from pivotPos, then
 * shifts every player grounded on this collider by the frame's displacement. If the object is
 * tagged "Terrain Solid", Update also pushes players out of the box that Start builds from its
 * BoxCollider2D.
 */
using UnityEngine;

public class FPMovingPlatform : FPBaseObject
{
	public static int classID;
	[Header("Platform Movement Settings")]
	public FPPlatformTypes platformType;
	public float amplitudeX;
	public float amplitudeY;
	public float angleOffset;
	public float platformSpeed = 1f;
	public bool weightActivated;
	public float weightAngleChange = 180.0f;
	
	/// <summary>
	/// The spawn position, captured in Start. All motion is an offset from this point.
	/// </summary>
	Vector2 pivotPos;
	float platformAngle;
	
	Collider2D colliderPlatform;
	Vector2 playerVelocity;
	float weightTimer;
	float genericTimer;
	bool playerWeight;
	FPHitBox hbSolid;
	
	/// <summary>
	/// Previews the path in the editor. LINEAR draws a line from pivot minus amplitude to pivot
	/// plus amplitude, with a sprite-sized box at each end. CIRCULAR draws 16 segments of 22.5
	/// degrees with a box at every 90 degrees. PENDULUM starts at 180 degrees and draws 8 segments
	/// through 360, with boxes at 180, 270 and 360.
	/// </summary>
	void OnDrawGizmos ()
	{
		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.75f);
		
		Vector3 cPos = new Vector3();
		Vector3 cPos2 = new Vector3();
		float cAngle;
		Sprite platformSprite = GetComponent<SpriteRenderer>().sprite;
		
		switch (platformType)
		{		
		case FPPlatformTypes.LINEAR:
			cPos.z = 0f;
			cPos2.z = 0f;
			cPos.x = transform.position.x - amplitudeX;
			cPos.y = transform.position.y - amplitudeY;
			cPos2.x = transform.position.x + amplitudeX;
			cPos2.y = transform.position.y + amplitudeY;
			Gizmos.DrawLine (cPos, cPos2);
			
			if (platformSprite != null)
			{
				Gizmos.DrawWireCube(cPos, new Vector3(platformSprite.rect.width, platformSprite.rect.height, 0f));
				Gizmos.DrawWireCube(cPos2, new Vector3(platformSprite.rect.width, platformSprite.rect.height, 0f));
			}

			break;
		case FPPlatformTypes.CIRCULAR:
			cAngle = 0f;
			cPos.z = 0f;
			cPos2.x = 0f;
			cPos2.y = 0f;
			cPos2.z = 0f;
			
			for (int i = 0; i < 4; i++)
			{
				for (int i2 = 0; i2 < 4; i2++)
				{
					cPos.x = Mathf.Cos(cAngle * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
					cPos.y = Mathf.Sin(cAngle * Mathf.Deg2Rad) * amplitudeY + transform.position.y;
					cAngle += 22.5f;
					cPos2.x = Mathf.Cos(cAngle * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
					cPos2.y = Mathf.Sin(cAngle * Mathf.Deg2Rad) * amplitudeY + transform.position.y;
					Gizmos.DrawLine (cPos, cPos2);
				}
				
				if (platformSprite != null)
				{
					Gizmos.DrawWireCube(cPos2, new Vector3(platformSprite.rect.width, platformSprite.rect.height, 0f));
				}
			}
			break;
		case FPPlatformTypes.PENDULUM:
			cAngle = 180f;
			cPos.z = 0f;
			cPos2.x = 0f;
			cPos2.y = 0f;
			cPos2.z = 0f;
			cPos.x = Mathf.Cos(cAngle * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
			cPos.y = Mathf.Sin(cAngle * Mathf.Deg2Rad) * amplitudeY + transform.position.y;
			
			if (platformSprite != null)
			{
				Gizmos.DrawWireCube(cPos, new Vector3(platformSprite.rect.width, platformSprite.rect.height, 0f));
			}
			
			for (int i = 0; i < 2; i++)
			{
				for (int i2 = 0; i2 < 4; i2++)
				{
					cPos.x = Mathf.Cos(cAngle * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
					cPos.y = Mathf.Sin(cAngle * Mathf.Deg2Rad) * amplitudeY + transform.position.y;
					cAngle += 22.5f;
					cPos2.x = Mathf.Cos(cAngle * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
					cPos2.y = Mathf.Sin(cAngle * Mathf.Deg2Rad) * amplitudeY + transform.position.y;
					Gizmos.DrawLine (cPos, cPos2);
				}
				
				if (platformSprite != null)
				{
					Gizmos.DrawWireCube(cPos2, new Vector3(platformSprite.rect.width, platformSprite.rect.height, 0f));
				}
			}
			break;
		}
	}
	
	void Start ()
	{
		pivotPos.x = transform.position.x;
		pivotPos.y = transform.position.y;
		colliderPlatform = GetComponent<Collider2D>();

		if (tag == "Terrain Solid")
		{
			BoxCollider2D pBox = GetComponent<BoxCollider2D>();
			
			// The hitbox is built from the box collider's size and offset. A 64x16 box with zero
			// offset gives top 8, bottom -8, right 32 and left -32.
			hbSolid.top = pBox.size.y * 0.5f + pBox.offset.y;
			hbSolid.bottom = pBox.size.y * -0.5f + pBox.offset.y;
			hbSolid.right = pBox.size.x * 0.5f + pBox.offset.x;
			hbSolid.left = pBox.size.x * -0.5f + pBox.offset.x;
			hbSolid.enabled = true;
		}
		
		base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}
	
	void Update ()
	{
		Vector2 oldPos = position;

		if (!weightActivated)
		{
			platformAngle = FPStage.platformTimer * platformSpeed + angleOffset;
		}
		else
		{
			// While weightTimer runs, it drops at platformSpeed per unit time as genericTimer
			// rises at 1, so the angle moves about weightAngleChange degrees per sweep. At speed 2
			// and 180 degrees, the sweep takes 90 time units.
			if (weightTimer > 0f)
			{
				weightTimer -= platformSpeed * FPStage.deltaTime;

				if (weightTimer <= 0f)
				{
					platformAngle = Mathf.Round(platformAngle / 90f);
					platformAngle *= 90f;
				}

				genericTimer += 1f * FPStage.deltaTime;
				
				// This wraps genericTimer back by one full turn, so the angle stays within 360
				// degrees of angleOffset. At speed 2 it wraps at 180.
				if (Mathf.Abs(genericTimer * platformSpeed) >= 360f)
				{
					genericTimer -= 360f / Mathf.Abs(platformSpeed);
				}

				platformAngle = genericTimer * platformSpeed + angleOffset;
			}
			else
			{
				// Once weightTimer has run out, genericTimer stops advancing and the platform
				// holds its angle.
				platformAngle = genericTimer * platformSpeed + angleOffset;
			}
		}
	
		switch (platformType)
		{		
		case FPPlatformTypes.LINEAR:
			// LINEAR uses the same sine on both axes, so the platform moves back and forth along
			// the line between the two amplitude extremes. Floor keeps the offsets whole.
			position.x = Mathf.Floor(Mathf.Sin(platformAngle * Mathf.Deg2Rad) * amplitudeX);
			position.x += pivotPos.x;
			position.y = Mathf.Floor(Mathf.Sin(platformAngle * Mathf.Deg2Rad) * amplitudeY);
			position.y += pivotPos.y;
			break;
		case FPPlatformTypes.CIRCULAR:
			position.x = Mathf.Floor(Mathf.Cos(platformAngle * Mathf.Deg2Rad) * amplitudeX);
			position.x += pivotPos.x;
			position.y = Mathf.Floor(Mathf.Sin(platformAngle * Mathf.Deg2Rad) * amplitudeY);
			position.y += pivotPos.y;
			break;
		case FPPlatformTypes.PENDULUM:
			// The swing angle is sin(angle) * 90, so the pendulum rocks up to 90 degrees either
			// side. At swing 0 it hangs amplitudeY below the pivot; at plus or minus 90 it is
			// level with the pivot.
			float cPendulumAngle = Mathf.Sin(platformAngle * Mathf.Deg2Rad) * 90f;
			position.x = Mathf.Floor(Mathf.Sin(cPendulumAngle * Mathf.Deg2Rad) * amplitudeX);
			position.x += pivotPos.x;
			position.y = Mathf.Floor(Mathf.Cos(cPendulumAngle * Mathf.Deg2Rad) * -amplitudeY);
			position.y += pivotPos.y;
			break;
		}

		// oldPos becomes old minus new. Moving from x 100 to 103 gives -3, so subtracting it adds
		// 3 to a carried player.
		oldPos.x = oldPos.x - position.x;
		oldPos.y = oldPos.y - position.y;

		FPBaseObject cPlayer = null;

		while (FPStage.ForEach(FPPlayer.classID, ref cPlayer))
		{
			FPPlayer pPlayer = (FPPlayer)cPlayer;

			if (pPlayer.colliderGround == colliderPlatform)
			{
				pPlayer.position.x -= oldPos.x;
				pPlayer.position.y -= oldPos.y;

				// Landing on the platform starts one sweep. Leaving it after the sweep has
				// finished starts another.
				if (!playerWeight)
				{
					playerWeight = true;
					weightTimer = weightAngleChange;
				}
			}
			else if (playerWeight && weightTimer <= 0f)
			{
				playerWeight = false;
				weightTimer = weightAngleChange;
			}

			// Knocked-out players are not collided with.
			if (tag == "Terrain Solid" && pPlayer.state != pPlayer.State_KO)
			{
				switch (FPCollision.SolidAABB(this, hbSolid, cPlayer, pPlayer.hbTouch))
				{
				// Case 1 lands the player on top: grounded, flat ground angle, no vertical speed.
				// Cases 2 and 3 stop horizontal motion. Case 4 clears only upward velocity.
				case 1:
					pPlayer.onGround = true;
					pPlayer.groundAngle = 0;
					pPlayer.mustRotate = true;
					pPlayer.velocity.y = 0;
					break;
				case 2:
				case 3:
					pPlayer.groundVel = 0;
					pPlayer.velocity.x = 0;
					break;
				case 4:
					if (pPlayer.velocity.y > 0)
					{
						pPlayer.velocity.y = 0;
					}
					break;
				}
			}
		}
	}
}
