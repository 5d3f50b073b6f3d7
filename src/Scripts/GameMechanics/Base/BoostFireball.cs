/*
 * Rides alongside a player while that player is in State_Lilac_DragonBoostPt2, bobbing on a sine
 * wave, and flies on by itself once that state ends. Update advances the wave and notices when the
 * parent leaves the state. While detached, Update moves and ages the object and bursts it on
 * terrain, old age or enemyCollision. LateUpdate then places the sprite, using the parent or
 * orphanedPosition. Every attached frame refreshes orphanedPosition from the parent, so detached
 * flight starts from the last attached base point.
 */
using UnityEngine;

public class BoostFireball : FPBaseObject {
	public static int classID = -1;
	[HeaderAttribute("Child Sprite Settings")]
	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;
	public float zOffset;

	[HeaderAttribute("Projectile Settings")]
	public FPHitBox hbTouch;
	public float attackPower;

	public float waveHeight = 50;
	[HideInInspector]
	public float waveOffset = 0;

	[HideInInspector]
	public bool collision;
	[HideInInspector]
	public bool enemyCollision;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public Vector2 orphanedPosition;

	
	private float decay = 0;
	
	[HeaderAttribute("Sfx Settings")]
	public AudioClip sfxExplode;

	[HideInInspector]
	public float attackEnemyInvTime;
	[HideInInspector]
	public Vector2 attackKnockback;

    void Start () {
		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType ().Name, 64);
		objectID = classID;
    }

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		enemyCollision = false;
		decay = 0;
	}

	void Update () {
		// waveOffset drops 10 degrees per deltaTime unit and stays within 0..360, so yOffset
		// swings between -waveHeight and waveHeight; at 90 degrees with the default 50, yOffset is
		// 50.
		waveOffset -= FPStage.deltaTime * 10;
		if (waveOffset < 0)
			waveOffset += 360;

		yOffset = Mathf.Sin(Mathf.Deg2Rad * waveOffset) * waveHeight;

		if (parentObject != null) {
			// The cast requires the parent to be an FPPlayer. Once cleared, parentObject is never
			// set again in this class.
			FPPlayer tempPlayer = (FPPlayer)parentObject;
			if (tempPlayer.state != tempPlayer.State_Lilac_DragonBoostPt2) {
				parentObject = null;
			}
		} else {
			orphanedPosition.x += velocity.x * FPStage.deltaTime;
			orphanedPosition.y += velocity.y * FPStage.deltaTime;
			decay += FPStage.deltaTime;

			// A detached object with no velocity would never move, so it is removed.
			if (velocity.x == 0 && velocity.y == 0) {
				FPStage.DestroyStageObject(this);
			}

			// Bursts on hitting terrain within a radius of 12, or once decay passes 60.
			if (FPCollision.CheckTerrainCircle (this, 12) || decay > 60) {
				FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
			}
		}


		if (enemyCollision) {
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}

	void LateUpdate () {
		if (direction == FPDirection.FACING_LEFT) {
			transform.localScale = new Vector3(-1, scale.y, scale.z);
		} else {
			transform.localScale = new Vector3(1, scale.y, scale.z);
		}

		Vector3 pos;

		if (parentObject != null) {
			if (parentObject.useRotation && parentObject.angle != 0) {
				Quaternion pivotRotation = Quaternion.Euler(0, 0, parentObject.angle);

				Vector2 offsetVector;
				offsetVector.x = xOffset;
				offsetVector.y = yOffset;
				offsetVector = pivotRotation * offsetVector;

				pos.x = Mathf.Floor (parentObject.position.x + offsetVector.x);
				pos.y = Mathf.Floor (parentObject.position.y + offsetVector.y);

				// orphanedPosition leaves out yOffset, so after detaching, the wave keeps bobbing
				// around this base line.
				offsetVector.x = xOffset;
				offsetVector.y = 0;
				offsetVector = pivotRotation * offsetVector;

				orphanedPosition.x = Mathf.Floor (parentObject.position.x + offsetVector.x);
				orphanedPosition.y = Mathf.Floor (parentObject.position.y + offsetVector.y);
			} else {
				pos.x = Mathf.Floor(parentObject.position.x + xOffset);
				pos.y = Mathf.Floor(parentObject.position.y + yOffset);

				orphanedPosition.x = Mathf.Floor(parentObject.position.x + xOffset);
				orphanedPosition.y = Mathf.Floor(parentObject.position.y);
			}

			pos.z = parentObject.transform.position.z + zOffset;

			transform.position = pos;
			position.x = pos.x;
			position.y = pos.y;

			gameObject.layer = parentObject.gameObject.layer;

			angle = parentObject.angle;
			transform.rotation = Quaternion.Euler(0, 0, angle);

			//Fix for displaying inactive sprite.
			if (parentObject.velocity.x != 0 || parentObject.velocity.y != 0) {
				// Velocity keeps the parent's last nonzero value, so a detached object carries on
				// moving rather than meeting the zero-velocity removal.
				velocity.x = parentObject.velocity.x;
				velocity.y = parentObject.velocity.y;
			}

			attackKnockback = new Vector2(parentObject.velocity.x * 0.5f, parentObject.velocity.y * 0.5f);

			// When the parent turns, xOffset is negated, which mirrors the sprite to the other
			// side.
			if (parentObject.direction != direction) {
				direction = parentObject.direction;
				xOffset = -xOffset;
			}
		} else {
			// Detached placement rotates by this object's own angle, which keeps the parent's last
			// angle.
			if (angle != 0) {
				Quaternion pivotRotation = Quaternion.Euler(0, 0, angle);

				Vector2 offsetVector;
				offsetVector.x = xOffset;
				offsetVector.y = yOffset;
				offsetVector = pivotRotation * offsetVector;

				pos.x = Mathf.Floor(orphanedPosition.x + offsetVector.x);
				pos.y = Mathf.Floor(orphanedPosition.y + offsetVector.y);
			} else {
				pos.x = Mathf.Floor(orphanedPosition.x + xOffset);
				pos.y = Mathf.Floor(orphanedPosition.y + yOffset);
			}

			pos.z = transform.position.z;

			transform.position = pos;
			position.x = pos.x;
			position.y = pos.y;
		}
	}
}
