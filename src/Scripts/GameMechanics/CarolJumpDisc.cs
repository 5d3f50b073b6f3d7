/*
 * A disc projectile thrown for a player. Each frame Update runs the current state delegate, counts
 * hitStun down and, while a parent player is set, starts the return once the disc is more than 320
 * units from that player. The states run in order: State_Default flies under gravity until
 * genericTimer (loaded from travelTime) runs out, State_Hang holds the disc still for hangTime,
 * and State_Return moves it from startPoint toward the parent. The return uses genericTimer as a 0
 * to 1 fraction, and the disc is destroyed with a burst when it reaches the parent. ObjectCreated
 * resets the per-throw fields but sets neither velocity nor parentObject.
 */
using UnityEngine;

public class CarolJumpDisc : FPBase360 {
	public static int classID = -1;
	public FPObjectState state;
	[HeaderAttribute("Projectile Settings")]
	public float travelSpeed;
	public float travelTime; //At max speed, /after/ charging.
	public float hangTime;
	public float gravityStrength;
	public FPHitBox hbTouch;
	public float attackPower;
	public float attackHitStun;
	public float attackEnemyInvTime;
	
	[HideInInspector]
	public float hitStun; //For lag purposes and extra effect. Only set when a collision occurs.
	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public float genericTimer;
	[HideInInspector]
	public FPPlayer parentObject;
	float distanceFromParent;
	[HideInInspector]
	public bool enemyCollision;
	[HideInInspector]
	public bool parentHasWarped;

	Vector2 startPoint;

	[HideInInspector]
	public FPBaseObject targetEnemy;

	[HideInInspector]
	public Animator animator;
	
	[HeaderAttribute("Sfx Settings")]
	public float soundRange;
	public AudioClip sfxExplode;

	void Start () {
		state = State_Default;
		animator = GetComponent<Animator>();

		base.Start ();
		// classID is static, so every disc shares the ID returned by registration, and objectID
		// copies it.
		classID = FPStage.RegisterObjectType(gameObject, this.GetType ().Name, 32);
		objectID = classID;
    }

	public override void ObjectCreated () {
		// genericTimer serves three states: the flight countdown, the hang countdown and the
		// return fraction.
		genericTimer = travelTime;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		parentHasWarped = false;
		enemyCollision = false;
		onGround = false;

		targetEnemy = null;

		state = State_Default;
    }

    void Update() {
		if (FPStage.objectsRegistered) {
			if (state != null) {
				state();
			}
		}

		if (hitStun > 0) {
			hitStun -= FPStage.deltaTime;
		}

		if (parentObject != null) {
			FPBaseObject FindPlayer = null;
			// Scans every registered player; the distance check only runs for the one matching
			// parentObject.
			while (FPStage.ForEach (FPPlayer.classID, ref FindPlayer)) {
				FPPlayer playerObject = (FPPlayer)FindPlayer;
				if (parentObject == playerObject) {
					if (playerObject.state == playerObject.State_Hurt) {
						//Stops it resetting again while in hurt state.
						parentHasWarped = false;
					}

					distanceFromParent = Mathf.Sqrt(Mathf.Pow((parentObject.position.x - position.x), 2f) + Mathf.Pow((parentObject.position.y - position.y), 2f));

					// Example: the parent is 400 units away, so the return starts from the current
					// position with fraction 0. The state check stops startPoint from being reset
					// on every later frame.
					if (Mathf.Abs(distanceFromParent) > 320 && !(state == State_Return)) {
						startPoint = new Vector2(position.x, position.y);
						genericTimer = 0;
						state = State_Return;
					}
				}
			}
		}
	}

	void State_Default() {
		// Movement freezes while hitStun is above half of attackHitStun. With attackHitStun 10,
		// the disc stays put until hitStun falls to 5.
		if (hitStun <= attackHitStun * 0.5f) {
			velocity.y += gravityStrength * FPStage.deltaTime;

			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;

			Process360Movement();
    	}

		genericTimer -= FPStage.deltaTime;
		// Recomputed every frame, so any hit uses 75% of the current velocity.
		attackKnockback = new Vector2(velocity.x * 0.75f, velocity.y * 0.75f);

		// Zeroing groundVel as well keeps Process360Movement from carrying motion into the hang.
		if (genericTimer < 0) {
			velocity.x = 0;
			velocity.y = 0;
			groundVel = 0;
			
			genericTimer = hangTime;
			state = State_Hang;
		}

		// The flag is consumed and cleared in the same frame, so each set produces one Collide
		// call.
		if (enemyCollision) {
			Collide();
			enemyCollision = false;
		}

		if (targetEnemy != null) {
			// Moves a fifth of the way toward the target each frame: (4p + t) / 5, so p = 0 and t
			// = 100 give 20.
			position.x = (position.x * 4 + targetEnemy.position.x) * 0.2f;
			position.y = (position.y * 4 + targetEnemy.position.y) * 0.2f;
		}
	}

	public void State_Hang() {
		velocity.x = 0;
		velocity.y = 0;
		groundVel = 0;

		genericTimer -= FPStage.deltaTime;

		if (genericTimer < 0) {
			// The return begins at the current position with fraction 0 and drops any locked
			// target.
			startPoint = new Vector2(position.x, position.y);
			genericTimer = 0;
			targetEnemy = null;
			state = State_Return;

			//Reset the animation back to the default one.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Bike")) {
				animator.Play("Default");
			}
		}

		Process360Movement();

		if (targetEnemy != null) {
			position.x = (position.x * 4 + targetEnemy.position.x) * 0.2f;
			position.y = (position.y * 4 + targetEnemy.position.y) * 0.2f;
		}
	}

	public void State_Return() {
		//Close distance between parent and disc, dependent on distance the disc has moved from parent.
		FPBaseObject FindPlayer = null;
		while (FPStage.ForEach (FPPlayer.classID, ref FindPlayer)) {
			FPPlayer playerObject = (FPPlayer)FindPlayer;

			float maxT = 320;

			// trueT is the distance from the player to where the return began, capped at 320.
			float trueT = Mathf.Min(maxT, Mathf.Abs(Mathf.Sqrt(Mathf.Pow((playerObject.position.x - startPoint.x), 2f) + Mathf.Pow((playerObject.position.y - startPoint.y), 2f))));

			if (hitStun <= attackHitStun * 0.5f) {
				// A closer start makes a faster return. At trueT 320 the rate is 0.04 per time
				// unit; at trueT 160 it is 0.04 + 160/2560 = 0.1025; at 0 it is 0.165.
				genericTimer += FPStage.deltaTime * (0.04f + ((maxT - trueT) / (maxT * 8f)));
			}

			if (parentObject == playerObject) {
				if (hitStun <= 0) {
            		// Linear interpolation toward the player's current position, so the path
            		// follows a moving player. At fraction 0.5 the disc sits midway. It is skipped
            		// while hitStun is positive.
            		position.x = (startPoint.x * (1 - genericTimer)) + (playerObject.position.x * genericTimer);
            		position.y = (startPoint.y * (1 - genericTimer)) + (playerObject.position.y * genericTimer);
				}
            }
        }

		// Ends on terrain contact within halfWidth, at a full return, or when there is no parent.
		// The parent is cleared before the burst and destroy.
		if (FPCollision.CheckTerrainCircle(this, halfWidth) || genericTimer >= 1 || parentObject == null) {
			parentObject = null;
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
		}
	}

    public void Collide() {

	}

}
