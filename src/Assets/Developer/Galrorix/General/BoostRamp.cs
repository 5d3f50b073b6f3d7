/*
 * Each frame, once stage objects are registered, checks every player whose ground collider is this
 * ramp's collider and keeps that player's ground speed at least as fast as launchSpeed in its
 * direction. The first frame a grounded player touches the ramp, it also sets guard state and
 * animation, resets jump and boost flags, adds launchSpeed on top, spawns a flash and plays a
 * sound. targetPlayers records who has had that first activation. A player is removed from it only
 * once their ground collider is something else, so the burst can fire again on a later visit.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoostRamp : FPBaseObject 
{
	public static int classID;

	public FPObjectState state;

	//Parameters
	[Header("Boost Ramp Settings")]
	public float launchSpeed;
	public AudioClip sfxBoost;

	Collider2D colliderRamp;
	FPPlayer targetPlayer;
	List<FPPlayer> targetPlayers = new List<FPPlayer>();


	void Start () 
	{
		colliderRamp = GetComponent<Collider2D>();
		state = State_Default;

		//Register
		base.Start();
		// classID is static, so each instance's Start overwrites it with the result of registering
		// this type name.
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	void Update () 
	{
		if(FPStage.objectsRegistered)
		{
			if(state != null) state();
		}
	}

	void State_Default() 
	{
		//Check player
		FPBaseObject playerObject = null;

		//Go through all the players
		while(FPStage.ForEach(FPPlayer.classID, ref playerObject))
		{
			FPPlayer checkPlayer;
			checkPlayer = (FPPlayer) playerObject;

			//Check if player ground is on the ramp
			if(checkPlayer.colliderGround == colliderRamp)
			{
				//Normal Ramp
				if(launchSpeed > 0.0f) 
				{
					// Example: launchSpeed 10 with groundVel 4 gives 10, but groundVel 12 stays
					// 12, so faster players are never slowed.
					checkPlayer.groundVel = Mathf.Max(launchSpeed, checkPlayer.groundVel);
				}
				//Reverse Ramp
				else if (launchSpeed < 0.0f)
				{
					// Mirror of the forward case: launchSpeed -10 with groundVel -4 gives -10.
					checkPlayer.groundVel = Mathf.Min(launchSpeed, checkPlayer.groundVel);
				}
			}

			//First activation
			if(checkPlayer.onGround && checkPlayer.colliderGround == colliderRamp && !targetPlayers.Contains(checkPlayer))
			{
				//Player
				if(checkPlayer.state != checkPlayer.State_KO && checkPlayer.state != checkPlayer.State_KO_Recover)
				{
					// Players in either KO state keep that state and still get the rest of the
					// launch.
					checkPlayer.state = checkPlayer.State_Guard;
				}
				checkPlayer.SetPlayerAnimation("GuardAir", 0.0f, 0.0f);
				checkPlayer.jumpReleaseFlag = false;
				checkPlayer.jumpAbilityFlag = false;
				checkPlayer.boostCount = 0;
				checkPlayer.flashTime = 15.0f;
				checkPlayer.guardTime = 30.0f;
				checkPlayer.invincibilityTime = Mathf.Max(checkPlayer.invincibilityTime, 15);

				// This adds on top of the clamp above, so launchSpeed 10 with groundVel 4 becomes
				// 10, then 20.
				checkPlayer.groundVel += launchSpeed;
				targetPlayer = checkPlayer;
				targetPlayers.Add(checkPlayer);

				GuardFlash newFlash = (GuardFlash) FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				newFlash.parentObject = this;

				FPAudio.PlaySfx(sfxBoost);

			}
			else if(checkPlayer.colliderGround != colliderRamp)
			{
				//Using else in case player is in the air
				targetPlayers.Remove(checkPlayer);
				// Only the most recently activated player is held here, so it clears only when
				// that same player leaves.
				if(targetPlayer == checkPlayer)
				{
					targetPlayer = null;
				}
			}


		}

	}
}
