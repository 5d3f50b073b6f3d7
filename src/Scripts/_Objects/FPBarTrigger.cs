/*
 * Lets players catch and hang from a horizontal bar. Each frame, Update walks every registered
 * player and snaps a falling player whose touch box meets the bar to the hang height. In some
 * cases it releases a hanging player who has moved past the bar's ends. With sliding on, two edge
 * boxes built in Start clamp the player's offset along the bar so it stops at either end.
 */
using UnityEngine;

public class FPBarTrigger : FPBaseObject
{
	public static int classID;
	[Header("Bar Settings")]
	public FPHitBox barDimensions;
	FPHitBox barEdgeLeft;
	FPHitBox barEdgeRight;
	public bool allowSliding = false;
	public AudioClip sfxBar;

	void Start ()
	{
		barEdgeLeft.bottom = -8f;
		barEdgeLeft.top = 8f;
		// The edge boxes cover the first and last 20 units of the bar and are 16 units tall. For a
		// bar from -64 to 64, the left edge spans -64 to -44 and the right edge spans 44 to 64.
		barEdgeLeft.right = barDimensions.left + 20f;
		barEdgeLeft.left = barDimensions.left;
		barEdgeLeft.enabled = true;

		barEdgeRight.bottom = -8f;
		barEdgeRight.top = 8f;
		barEdgeRight.right = barDimensions.right;
		barEdgeRight.left = barDimensions.right - 20f;
		barEdgeRight.enabled = true;

		barDimensions.enabled = true;
		
		base.Start();

		// Registration makes bars reachable through FPStage.ForEach, and every bar shares the one
		// static classID.
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}

	void OnDrawGizmos ()
	{		
		Gizmos.color = new Color(0f, 0f, 0.75f, 0.5f);
		Gizmos.DrawCube(new Vector3((barDimensions.right + barDimensions.left) * 0.5f + transform.position.x, 
		                            (barDimensions.top + barDimensions.bottom) * 0.5f + transform.position.y, 
		                            transform.position.z),
		                            new Vector3(barDimensions.right - barDimensions.left, 
		            barDimensions.top - barDimensions.bottom,
		            1f));
	}
	
	void Update ()
	{
		FPBaseObject cPlayer = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref cPlayer))
		{
			FPPlayer pPlayer = (FPPlayer)cPlayer;

			// A player holding down is never caught, so they can drop through the bar.
			if (!pPlayer.input.down && FPCollision.CheckAABB(this, barDimensions, cPlayer, pPlayer.hbTouch))
			{
				if (pPlayer.state != pPlayer.State_Hurt && pPlayer.state != pPlayer.State_KO && pPlayer.barTimer <= 0f)
				{
					float pPlayerY = 0.0f;

					// The height test uses an adjusted reference point: 12 units lower for Milla,
					// or 8 lower after an animator switch.
					if (pPlayer.characterID == FPCharacterID.MILLA)
					{
						pPlayerY = pPlayer.position.y - 12f;
					}
					else if (pPlayer.hasSwitchedAnimators)
					{
						pPlayerY = pPlayer.position.y - 8f;
					}
					else
					{
						pPlayerY = pPlayer.position.y;
					}

					// A player is caught only while falling and once at or below the hang height,
					// so rising through the bar never grabs it.
					if (pPlayer.velocity.y < 0f && pPlayerY <= position.y - pPlayer.hbTouch.top)
					{
						pPlayer.position.y = position.y - pPlayer.hbTouch.top;

						if (!allowSliding)
						{
							pPlayer.hangingLeftEdge = true;
							pPlayer.hangingRightEdge = true;
							pPlayer.position.x = position.x;
						}
						else
						{
							pPlayer.hangingLeftEdge = false;
							pPlayer.hangingRightEdge = false;
						}

						// This offset is relative to the bar, and the sliding edge clamps below
						// adjust it.
						pPlayer.gimmickOffset.x = pPlayer.position.x - position.x;
						pPlayer.gimmickOffset.y = pPlayer.position.y - position.y;
						pPlayer.targetGimmick = this;
						pPlayer.state = pPlayer.State_Hanging;
						pPlayer.SetPlayerAnimation("Hanging", 0f, 0f);
						pPlayer.onGround = false;
						pPlayer.jumpAbilityFlag = false;
						pPlayer.boostCount = 0;
						
						FPAudio.PlaySfx(sfxBar);
						
						pPlayer.Action_StopSound();
					}			
				}
				else if (pPlayer.state == pPlayer.State_Hanging)
				{
					if (pPlayer.position.x > position.x + barDimensions.right || pPlayer.position.x < position.x + barDimensions.left)
					{
						pPlayer.state = pPlayer.State_InAir;
						pPlayer.genericTimer = 0;
					}
				}
			}

			if (allowSliding)
			{
				if (FPCollision.CheckAABB(this, barEdgeRight, cPlayer, pPlayer.hbTouch))
				{
					// The offset is pulled back to the edge's inner side. With the right edge's
					// left at 44, an offset of 50 becomes 44 and hangingRightEdge is set.
					if (pPlayer.state == pPlayer.State_Hanging && pPlayer.gimmickOffset.x > barEdgeRight.left)
					{
						pPlayer.gimmickOffset.x = barEdgeRight.left;
						pPlayer.hangingRightEdge = true;
					}
				}
				else if (FPCollision.CheckAABB(this, barEdgeLeft, cPlayer, pPlayer.hbTouch))
				{
					pPlayer = (FPPlayer)cPlayer;
					
					if (pPlayer.state == pPlayer.State_Hanging && pPlayer.gimmickOffset.x < barEdgeLeft.right)
					{
						pPlayer.gimmickOffset.x = barEdgeLeft.right;
						pPlayer.hangingLeftEdge = true;
					}
				}
			}
		}
	}
}
