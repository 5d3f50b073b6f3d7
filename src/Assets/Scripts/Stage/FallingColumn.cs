/*
 * Drops a solid column after its FallingColumnTrigger's timer passes 60. It may spawn a one-off
 * warning and alarm, then moves at 16 units per step until reaching startY + fallDistance, lands
 * exactly there, shakes the camera target and switches to range-based activation. From then on it
 * breaks overlapping FPBreakable blocks and sets the trigger's hitStun. While tagged "Terrain
 * Solid" it blocks players and crushes one caught against a wall or ground from below.
 */
using UnityEngine;

public class FallingColumn : FPBaseObject {
	//Identify this object
	public static int classID;

	//Parent object
	public FallingColumnTrigger parentObject;
	/// <summary>
	/// Optional; when set, its target player gets at least 30 screen shake on landing.
	/// </summary>
	public FPCamera targetCamera;

	//Stage parameters
	public float fallDistance;

	//Standard parameters
	public FPHitBox hbSolid;

    //Sfx properties
	public AudioClip sfxAlarm;
	public AudioClip[] sfxBreakTerrain;
	public AudioClip sfxHitGround;

	private float startY;
	private float hitStun;
	/// <summary>
	/// Limits break sounds to one per 6 units however many blocks break.
	/// </summary>
	private float terrainSfxTimer;

	/// <summary>
	/// Cleared after the warning spawns, so it appears once.
	/// </summary>
	public bool giveWarning;
	public float warningDuration;
	
	//Debug draw our hitbox
	void OnDrawGizmos () {
		//Platform hitbox
		Gizmos.color = new Vector4(1.0f, 0.5f, 0.0f, 1f);

		Vector3 hbBuffer;
		hbBuffer.z = 0;

		Vector3 hbSize;
		hbSize.z = 1.0f;

		hbSize.x = hbSolid.right - hbSolid.left;
		hbSize.y = hbSolid.top - hbSolid.bottom;

		// Drawn fallDistance away from the spawn, showing where the hitbox ends up after the fall.
		hbBuffer.y = transform.position.y + (hbSolid.bottom + hbSolid.top) * 0.5f + fallDistance;
		hbBuffer.x = transform.position.x + (hbSolid.right + hbSolid.left) * 0.5f;

		Gizmos.DrawWireCube(hbBuffer, hbSize);
	}

	//Debug draw our hitbox when selected
	void OnDrawGizmosSelected () {
		Vector3 start;
		start.z = 0;
		
		Vector3 end;
		end.z = 0;

		//Platform hitbox
		if(hbSolid.visible == true) {
			Gizmos.color = new Vector4(0.0f, 1.0f, 0.0f, 1f);

			start.x = transform.position.x + hbSolid.left;
			end.x = transform.position.x + hbSolid.right;
			start.y = transform.position.y + hbSolid.top;
			end.y = transform.position.y + hbSolid.top;

			Gizmos.DrawLine(start, end);

			start.x = transform.position.x + hbSolid.left;
			end.x = transform.position.x + hbSolid.right;
			start.y = transform.position.y + hbSolid.bottom;
			end.y = transform.position.y + hbSolid.bottom;

			Gizmos.DrawLine(start, end);

			start.x = transform.position.x + hbSolid.left;
			end.x = transform.position.x + hbSolid.left;
			start.y = transform.position.y + hbSolid.top;
			end.y = transform.position.y + hbSolid.bottom;

			Gizmos.DrawLine(start, end);

			start.x = transform.position.x + hbSolid.right;
			end.x = transform.position.x + hbSolid.right;
			start.y = transform.position.y + hbSolid.top;
			end.y = transform.position.y + hbSolid.bottom;

			Gizmos.DrawLine(start, end);
		}
	}

	// Use this for initialization
	void Start () {
		// Taken before anything moves the column, since the landing point is measured from it.
		startY = transform.position.y;

		//Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		this.objectID = classID;
	}


	// Update is called once per frame
	void Update () {

		if(parentObject != null && parentObject.genericTimer > 60f) {
			//If we're ready to give a warning, do it!
			if(giveWarning == true) {
				// A 256 by 360 box 64 units right of the column, showing only its top edge and
				// following the column at that offset for warningDuration.
				Warning warnAlarm = (Warning)FPStage.CreateStageObject(Warning.classID, position.x + 64f, position.y);
				warnAlarm.parentObject = this;
				warnAlarm.warningBoxSize.x = 256f;
				warnAlarm.warningBoxSize.y = 360f;
				warnAlarm.top = true;
				warnAlarm.left = false;
				warnAlarm.right = false;
				warnAlarm.bottom = false;
				warnAlarm.duration = warningDuration;
				warnAlarm.snapToParent = true;
				warnAlarm.parentOffset.x = 64f;
				warnAlarm.parentOffset.y = 0f;

				giveWarning = false;

				FPAudio.PlaySfx(sfxAlarm);
			}

			//While we're not at the bottom of the column, fall down
			if(position.y > startY + fallDistance) {
				velocity.y = -16f;
				position.y += velocity.y * FPStage.deltaTime;
			}
			//But once at the bottom, make sure to land exactly on the fall point
			else if(position.y <= startY + fallDistance && activationMode == FPActivationMode.ALWAYS_ACTIVE) {
				position.y = startY + fallDistance;
				velocity.y = 0;
				activationMode = FPActivationMode.XY_RANGE;

				if(targetCamera != null) {
					targetCamera.targetPlayer.screenShake = Mathf.Max(targetCamera.targetPlayer.screenShake, 30f);
				}

				FPAudio.PlaySfx(sfxHitGround);
			}
			if(terrainSfxTimer > 0f) {
				terrainSfxTimer -= FPStage.deltaTime;
			}
			FPBaseObject breakObject = null;
			breakObject = null;
			// Keeps running every frame after the trigger passes 60, not only while falling;
			// parentObject is known non-null here from the outer check.
			while (FPStage.ForEach(FPBreakable.classID, ref breakObject)) {
				FPBreakable block = (FPBreakable)breakObject;
				if(FPCollision.CheckOOBB(this, hbSolid, breakObject, block.hbSolid)) {
					block.Hit();
					parentObject.hitStun = 3f;
					if(terrainSfxTimer <= 0f) {
						terrainSfxTimer = 6f;
						FPAudio.PlaySfx(sfxBreakTerrain[Random.Range(0, sfxBreakTerrain.Length)]);
					}
				}
			}
		}

        //Check for players
		if(tag == "Terrain Solid") {
			// Shifts the column one step ahead for the player checks and undoes it at the end, so
			// players are resolved against its next position.
			position.y += velocity.y * FPStage.deltaTime;

		    FPBaseObject playerObject = null;
		    while (FPStage.ForEach(FPPlayer.classID, ref playerObject)) {
		        FPPlayer player = (FPPlayer)playerObject;
		        // Knocked-out players are skipped; the new delegate compares equal when it has the
		        // same target and method as player.state.
		        if(player.state != new FPObjectState(player.State_KO)) {
			        switch(FPCollision.SolidAABB(this, hbSolid, playerObject, player.hbTouch)) {
			            //Top solid
			            case FPSolidHit.SENSOR_TOP:
			                player.onGround = true;
			                player.groundAngle = 0;
			                player.mustRotate = true;
			            	player.velocity.y = 0;
			            break;

			            //Left/right solid
			            case FPSolidHit.SENSOR_LEFT:
			            case FPSolidHit.SENSOR_RIGHT:
			                player.groundVel = 0;
			            	player.velocity.x = 0;
			            break;

			            //Bottom solid
			            case FPSolidHit.SENSOR_BOTTOM:
			            	// Only upward motion is stopped; a falling player keeps its speed.
			            	if(player.velocity.y > 0) {
			                	player.velocity.y = 0;
			            	}
			                // A player hit from below while touching a wall or ground is crushed:
			                // health 0, then Action_Hurt.
			                if(player.colliderWall != null || player.colliderGround != null) {
			                	player.health = 0;
								player.Action_Hurt();
							}
			            break;
			        }
			    }
		    }

			position.y -= velocity.y * FPStage.deltaTime;
	    }
	}

}
