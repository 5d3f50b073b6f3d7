/*
 * Launches a player along the ring's angle when their hitbox overlaps the ring's hbTouch and no
 * boost is already running. The launch snaps the player to the ring's position, sets air state,
 * animation and timers, and starts boostTimer at duration. Until the timer runs out, the launched
 * player's velocity and angle are reapplied each frame while their animation is still "BoostRing".
 * The timer is decremented once per frame after all players are checked, and no new launch can
 * start while it is above zero. In the editor, OnDrawGizmosSelected outlines the hitbox when
 * hbTouch.visible is set.
 */
using UnityEngine;

public class BoostRing : FPBaseObject 
{
	public static int classID;

	public FPObjectState state;

	//Parameters
	[Header("Boost Ring Settings")]
	public FPHitBox hbTouch;
	public float launchSpeed;
	public float duration;
	public AudioClip sfxBoost;

	//Variables
	FPPlayer targetPlayer;
	float boostTimer;


	void OnDrawGizmosSelected ()
	{
		// Only x and y are set per edge below, so z is fixed at 0 once for both endpoints.
		Vector3 lineStart, lineEnd;
		lineStart.z = 0.0f;
		lineEnd.z = 0.0f;

		if(hbTouch.visible)
		{
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);

			//Top line (left to right)
			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(lineStart, lineEnd);

			//Bottom line (left to right)
			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.bottom;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);

			//Left line (top to bottom)
			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.left;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);

			//Right line (top to bottom)
			lineStart.x = transform.position.x + hbTouch.right;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);
		}
	}

	void Start () 
	{
		state = State_Default;

		//Register
		base.Start();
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

			//If overlapping while no boost is active, launch player
			if(FPCollision.CheckOOBB(this, hbTouch, playerObject, checkPlayer.hbTouch) && boostTimer <= 0)
			{
				// Players in either KO state keep that state but still receive the launch.
				if(checkPlayer.state != checkPlayer.State_KO && checkPlayer.state != checkPlayer.State_KO_Recover) checkPlayer.state = checkPlayer.State_InAir;
				checkPlayer.SetPlayerAnimation("BoostRing", 0.0f, 0.0f);
				checkPlayer.jumpReleaseFlag = false;
				checkPlayer.jumpAbilityFlag = false;
				checkPlayer.boostCount = 0;
				checkPlayer.onGround = false;
				checkPlayer.flashTime = 15.0f;
				checkPlayer.guardTime = 30.0f;
				checkPlayer.invincibilityTime = Mathf.Max(checkPlayer.invincibilityTime, 15);

				// Starting every launch from the ring's centre makes the path the same wherever
				// the player touched the hitbox.
				checkPlayer.position = position;
				// With angle 90, angle - 450 is -360, giving velocity (0, launchSpeed), straight
				// up. With angle 0 it is -450, giving (launchSpeed, 0), to the right.
				checkPlayer.velocity.x = Mathf.Sin((angle - 450) * Mathf.Deg2Rad) * -launchSpeed;
				checkPlayer.velocity.y = Mathf.Cos((angle - 450) * Mathf.Deg2Rad) * launchSpeed;
				checkPlayer.angle = angle - 450;

				targetPlayer = checkPlayer;
				// Setting the timer here also blocks any later player in this same loop from
				// launching this frame.
				boostTimer = duration;

				GuardFlash newFlash = (GuardFlash) FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				newFlash.parentObject = this;

				FPAudio.PlaySfx(sfxBoost);
			}

			//During boost... ensure player is still locked.
			if(boostTimer > 0.0f && checkPlayer == targetPlayer && checkPlayer.currentAnimation == "BoostRing")
			{
				// This lock stops once the player's animation is no longer "BoostRing", even if
				// the timer has not run out.
				checkPlayer.angle = angle - 450;
				checkPlayer.velocity.x = Mathf.Sin((angle - 450) * Mathf.Deg2Rad) * -launchSpeed;
				checkPlayer.velocity.y = Mathf.Cos((angle - 450) * Mathf.Deg2Rad) * launchSpeed;
			}
		}

		if(boostTimer > 0.0f)
		{
			// Because this runs after the loop, the launch frame itself counts toward duration,
			// which uses the same units as FPStage.deltaTime.
			boostTimer -= FPStage.deltaTime;
		}


	}
}
