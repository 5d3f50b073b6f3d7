/*
 * A floor that shakes around its start position and plays sfxBone when a grounded player first
 * touches it, then settles back and returns to idle.
 */
using UnityEngine;

public class BoneFloor : FPBaseObject {


	[Header("Sfx Settings")]
	public AudioClip sfxBone;

	//Identify this object
	public static int classID;

	//Private variables
	[HideInInspector]
	private Vector3 startPos;
	/// <summary>
	/// Latches after a landing so a player who stays on the floor does not retrigger the shake; it
	/// clears only when an overlap check fails while the floor is idle.
	/// </summary>
	[HideInInspector]
	private bool collisionCheck;

	//Standard parameters
	public FPHitBox hbCollision;

	//State machine: 0 is idle, 1 is shake
	private const int STATE_IDLE = 0;
	private const int STATE_BOUNCE = 1;

	private int state;
	private float bounceTimer;

	void Start () {
		startPos = transform.position;

		//Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, STATE_IDLE);
		this.objectID = classID;
	}

	void OnDrawGizmos () {
		if(useRotation == true) {
			transform.rotation = Quaternion.Euler(0f, 0f, angle);
		}
	}
	
	void Update () {
		FPBaseObject playerObject = null;

		//Shake when a player lands on the floor
		while (FPStage.ForEach(FPPlayer.classID, ref playerObject)) {
			FPPlayer player = (FPPlayer)playerObject;
	        if(FPCollision.CheckOOBB(this, hbCollision, playerObject, player.hbTouch)) {
	            if(collisionCheck == false && player.onGround == true) {
	            	bounceTimer = 20f;
	            	state = STATE_BOUNCE;

					FPAudio.PlaySfx(sfxBone);

	            	collisionCheck = true;
	            }
	        }
	        else {
	            if(collisionCheck == true && state == STATE_IDLE) {
	                collisionCheck = false;
	            }
	        }
	    }

		switch(state) {
			case STATE_IDLE:
			break;

			case STATE_BOUNCE:
				// Jitter is up to bounceTimer / 8 each way, so it starts at 2.5 units from 20 and
				// shrinks as the timer runs down.
				position.x = startPos.x + Random.Range(-bounceTimer * 0.125f, bounceTimer * 0.125f);
				position.y = startPos.y + Random.Range(-bounceTimer * 0.125f, bounceTimer * 0.125f);
				// Once the timer runs out the floor snaps exactly back to startPos before going
				// idle.
				if(bounceTimer <= 0) {
					bounceTimer = 0;
					position.x = startPos.x;
					position.y = startPos.y;
					state = STATE_IDLE;
				}

				bounceTimer -= FPStage.deltaTime;
			break;
		}
	}
}
