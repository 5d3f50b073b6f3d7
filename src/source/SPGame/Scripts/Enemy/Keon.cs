/*
 * An enemy that waits buried until a player enters a box around it, then burrows out, lands and
 * walks toward the nearest player using 360 ground physics, jumping when it meets a wall. Update
 * counts down invincibility, runs the current state delegate, mirrors the sprite by facing, and
 * splashes when crossing the water surface, which halves gravity. Land and Frozen call
 * InteractWithObjects then ShaderUpdate; Walk and Jump also call AttackUpdate to hurt touching
 * players. A KO turns it into a spinning fall that bursts into debris on hitting terrain, and
 * respawnEnabled lets a walker that left the camera area return to its buried start.
 */
using UnityEngine;



public class Keon : FPBase360Enemy {

	/// <summary>
	/// Shared by every Keon; each Start overwrites it with the registration result and copies it to
	/// objectID.
	/// </summary>
	public static int classID;


	[HideInInspector]
	public Animator animator;
	[HideInInspector] 
    public SpriteRenderer spriteRenderer;
	/// <summary>
	/// Burrow distance driver for State_Appear: reset to 0 on detection, grows 3 per deltaTime
	/// unit, and the rise ends at 64.
	/// </summary>
	float genericTimer = 0;

	[Header("Keon Settings")]
	public Vector2 detectRange = new Vector2();
	/// <summary>
	/// Origin of the burrow path and the point a respawn returns to, captured in Start together
	/// with startDirection and startAngle.
	/// </summary>
	Vector2 start;
	FPDirection startDirection;
	float startAngle;

	/// <summary>
	/// Counted down by ShaderUpdate in FPStage.deltaTime units; a hit sets it to 2.
	/// </summary>
	float flashTime = 0;
	/// <summary>
	/// Remembers which material is on, so the renderer's material is swapped only when flashTime
	/// crosses zero.
	/// </summary>
	bool flashing = false;

	/// <summary>
	/// Set while the walker is outside the camera bounds; the first later frame back inside
	/// triggers the reset.
	/// </summary>
	bool readyToReset = false;

	bool inWater = false;
	/// <summary>
	/// When null, water detection is skipped and inWater stays false.
	/// </summary>
	public FPWaterSurface targetWaterSurface;

	public FPHitBox hbAttack;

	public bool respawnEnabled = false;

	[Header("Sfx Settings")]
	public AudioClip sfxBurrow;
	public AudioClip sfxWalk;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite digSprite;
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Draws each visible hitbox as four lines offset from the transform position, then the detect
	/// box.
	/// </summary>
	private void OnDrawGizmosSelected() {

		Vector3 a = new Vector3();
		Vector3 b = new Vector3();
		a.z = 0;
		b.z = 0;

		//red boxes = weakpoint
		if(hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75f,0,0,1);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.bottom;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbWeakpoint.left;
			b.x = transform.position.x + hbWeakpoint.left;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbWeakpoint.right;
			b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top;
			b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a,b);
		}

		//orange boxes = hit box
		if(hbAttack.visible) {
			Gizmos.color = new Color(1,0.5f,0,1);
			a.x = transform.position.x + hbAttack.left;
			b.x = transform.position.x + hbAttack.right;
			a.y = transform.position.y + hbAttack.top;
			b.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbAttack.left;
			b.x = transform.position.x + hbAttack.right;
			a.y = transform.position.y + hbAttack.bottom;
			b.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbAttack.left;
			b.x = transform.position.x + hbAttack.left;
			a.y = transform.position.y + hbAttack.top;
			b.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbAttack.right;
			b.x = transform.position.x + hbAttack.right;
			a.y = transform.position.y + hbAttack.top;
			b.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(a,b);
		}

		//green boxes = hit block
		if(hbBlock.visible) {
			Gizmos.color = new Color(0,0.75f,0,1);
			a.x = transform.position.x + hbBlock.left;
			b.x = transform.position.x + hbBlock.right;
			a.y = transform.position.y + hbBlock.top;
			b.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbBlock.left;
			b.x = transform.position.x + hbBlock.right;
			a.y = transform.position.y + hbBlock.bottom;
			b.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbBlock.left;
			b.x = transform.position.x + hbBlock.left;
			a.y = transform.position.y + hbBlock.top;
			b.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(a,b);
			a.x = transform.position.x + hbBlock.right;
			b.x = transform.position.x + hbBlock.right;
			a.y = transform.position.y + hbBlock.top;
			b.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(a,b);
		}

		// Wire cube is twice detectRange, so it outlines exactly the area State_Default tests.
		Gizmos.color = new Color(1, 1, 1, 1);
		Vector3 position = new Vector3();
		Vector3 size = new Vector3();
		position.z = 0;
		size.z = 1;
		size.y = detectRange.y * 2;
		size.x = detectRange.x * 2;
		position.y = transform.position.y;
		position.x = transform.position.x;
		Gizmos.DrawWireCube(position, size);

	}

    // Start is called before the first frame update
    void Start() {
		// Start values are taken before base.Start runs.
		start.x = transform.position.x;
		start.y = transform.position.y;
		startDirection = direction;
		startAngle = angle;

		state = State_Default;

		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
		objectID = classID;
	}
    
    // Update is called once per frame
    void Update()
    {
		// Walk moves only at 1 or below and AttackUpdate runs only at 0 or below, so this
		// countdown gates both.
		if(invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}

		// States run only after the stage has finished registering objects.
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
		

		// Set after the state ran, so a facing change from Pursue shows the same frame.
		if(direction == FPDirection.FACING_LEFT) {
			scale.x = -1;
		} else {
			scale.x = 1;
		}

		//detect water
		if(targetWaterSurface != null
		&& state != State_Default) {
			// Skipped while buried. Dropping below the surface y splashes upward and zeroes
			// vertical speed; rising above it splashes downward.
			if (inWater) {
				if (position.y > targetWaterSurface.transform.position.y) {
					inWater = false;
					targetWaterSurface.CreateSplash(position.x, -24);
					FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
				}
			} else {
				if (position.y < targetWaterSurface.transform.position.y) {
					inWater = true;
					targetWaterSurface.CreateSplash(position.x, 24);
					FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
					velocity.y = 0;
				}
			}
		}
    }

	void InteractWithObjects() {
		// Codes handled are 1 flash, 2 KO and 4 freeze; any other value changes nothing.
		int damage = DamageCheck();

		switch (damage) {
			case 1:
				//flash
				flashTime = 2;
				break;
			case 2:
				//KO
				flashTime = 2;
				animator.Play("Default");
				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				// The KO path keeps i-frames at 20, so AttackUpdate cannot hurt players during the
				// fall.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20; //long i-frames
				break;
			case 4:
				//freeze
				health = 1;
				// Health is forced to 1 and the animation stopped; State_Frozen then builds the
				// ice block.
				state = State_Frozen;
				animator.speed = 0;
				break;
			default:
				break;
		}
	}

	void ShaderUpdate() {
		// Uses Unity's overloaded null check.
		if (this != null) {
			if (flashTime > 0) {
				flashTime -= FPStage.deltaTime;
				if (!flashing) {
					GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}

			} else {
				if (flashing) {
					GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					flashing = false;
				}

			}
		}
	}

	void AttackUpdate() {
		// Every overlapping player without invincibility takes 0.5 healthDamage each frame. The
		// spark sits three quarters of the way toward the player, jittered by up to 20: player x
		// 100 and Keon x 0 give (300+0)*0.25 = 75.
		if (invincibility <= 0) {
			//check the player
			FPBaseObject prevObject = null;
			while (FPStage.ForEach(FPPlayer.classID, ref prevObject)) {
				FPPlayer player = (FPPlayer)prevObject;

				if (FPCollision.CheckOOBB(this, hbAttack, prevObject, player.hbTouch)) {
					if (player.invincibilityTime <= 0) {
						player.healthDamage += 0.5f;

						FPStage.CreateStageObject(HitSpark.classID,
							(player.position.x * 3 + position.x) * 0.25f + Random.Range(-20f, 20f),
							(player.position.y * 3 + position.y) * 0.25f + Random.Range(-20f, 20f));
					}
				}
			}
		}
	}

	void Pursue() {
		FPBaseObject prevObject = null;
		// Facing follows the player with the smallest horizontal distance; players 10000 or more
		// away never turn it, and nothing turns while frozen.
		float prevCheckX = 10000;
		while (FPStage.ForEach(FPPlayer.classID, ref prevObject)) {
			float checkX = Mathf.Abs(prevObject.position.x - position.x);
			if (!frozen && checkX < prevCheckX) {
				prevCheckX = checkX;
				if (prevObject.position.x < position.x) {
					direction = FPDirection.FACING_LEFT;
				} else {
					direction = FPDirection.FACING_RIGHT;
				}
			}
		}
	}

	void State_Default() {
		// Held on the first Burrow frame with the animator paused; only hbBlock is on while
		// buried.
		animator.Play("Burrow", -1, 0);
		animator.speed = 0;
		hbBlock.enabled = true;
		hbWeakpoint.enabled = false;
		AttackUpdate();

		FPBaseObject prevObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref prevObject)) {
			//if in range
			if (prevObject.position.x < position.x + detectRange.x && prevObject.position.x > position.x - detectRange.x
				&& prevObject.position.y < position.y + detectRange.y && prevObject.position.y > position.y - detectRange.y) {
				// The shift and the WhiteBurst at the shifted point last only until State_Appear
				// recomputes position from start next frame.
				if (direction == FPDirection.FACING_LEFT) {
					position.x = start.x + 600;
				} else {
					position.x = start.x - 600;
				}
				position.y = start.y + 600;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;

				WhiteBurst newObject = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                newObject.scale.x = 1;
                newObject.scale.y = 1;
				hbWeakpoint.enabled = true;
				genericTimer = 0;
				FPAudio.PlaySfx(sfxBurrow);
				state = State_Appear;
			}
		}
	}

	void State_Appear() {
		AttackUpdate();
		if (genericTimer < 64) {
			animator.Play("Burrow");
			animator.speed = 1;

			//burrow up out of the ground
			float workingAngle = angle + 90;
			float distance = Mathf.Min(genericTimer, 64);
			genericTimer += 3 * FPStage.deltaTime;
			position.x = start.x + Mathf.Cos(Mathf.Deg2Rad * workingAngle) * distance;
			position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * workingAngle) * distance;
		} else {
			state = State_Land;
			animator.Play("Land", -1, 0);
		}
	}

	void State_Land() {
		hbBlock.enabled = false;
		hbWeakpoint.enabled = true;
		//should be vulnerable in land state
		InteractWithObjects();
	
		//do ground state shader update here
		ShaderUpdate();

		// Land is vulnerable but does not attack; Walk starts only once the Land clip has fully
		// played.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			state = State_Walk;
		}
	}

	void State_Walk() {
		animator.Play("Walk");
		
		// Playback follows ground speed with a floor of 0.5, so groundVel 5 gives 1.75.
		animator.speed = Mathf.Max(0.5f, Mathf.Abs(groundVel) * 0.35f);
		
		hbBlock.enabled = false;
		hbWeakpoint.enabled = true;
		//should be vulnerable in land state
		InteractWithObjects();

		//do ground state shader update here
		ShaderUpdate();
		//do ground state attacking here
		AttackUpdate();
		//force 360 movement
		if (invincibility <= 1) {
			// Movement pauses while i-frames are above 1, and angle then keeps the last
			// groundAngle.
			Process360Movement();
		}
		angle = groundAngle;
		
		//state specific
		Pursue();
		if (direction == FPDirection.FACING_LEFT) {
			// Accelerates 0.25 per unit toward the facing, clamped to ±5, so turning from +5 to -5
			// takes 40 units.
			groundVel = Mathf.Max(groundVel - (0.25f * FPStage.deltaTime), -5);
		} else {
			groundVel = Mathf.Min(groundVel + (0.25f * FPStage.deltaTime), 5);
		}

		//jump if hitting a wall
		if (colliderWall != null) {
			// Bounces off the wall by reversing the previous ground speed and jumping at 9.
			groundVel = - prevGroundVel;
			state = State_Jump;
			animator.Play("Jump");
			animator.speed = 1;
            velocity.y = 9;

			//overwrite some stats that get changed when walking off an edge
			onGround = false;
		}

		if(onGround) {
			velocity.y = 0;
		} else {
			//gravity
			position.y += velocity.y * FPStage.deltaTime;
			// Water halves gravity, 0.1875 against 0.375.
			if (inWater) {
				velocity.y -= (0.1875f * FPStage.deltaTime);
			} else {
				velocity.y -= (0.375f * FPStage.deltaTime);
			}
		}

		if(respawnEnabled) {
			float left = FPCamera.stageCamera.left;
			float right = FPCamera.stageCamera.right;
			float top = FPCamera.stageCamera.top;
			float bottom = FPCamera.stageCamera.bottom;
			
			//respawn if off screen
			if (position.x < left - activationRange.x + 40
				|| position.x > right + activationRange.x - 40
				|| position.y > top + activationRange.y - 40
				|| position.y < bottom - activationRange.y + 40) {
				//reset to original position
				readyToReset = true;
			} else if (readyToReset) {
				// The reset restores position, speed, facing and angle, then re-buries the enemy.
				readyToReset = false;
				position.x = start.x;
				position.y = start.y;
				velocity.x = 0;
				velocity.y = 0;
				groundVel = 0;
				direction = startDirection;
				angle = startAngle;
				state = State_Default;
			}
		}
	}

	void State_Jump() {
		hbBlock.enabled = false;
		hbWeakpoint.enabled = true;
		//should be vulnerable in land state
		InteractWithObjects();
		//do ground state shader update here
		ShaderUpdate();
		//do ground state attacking here
		AttackUpdate();

		//wait to go fully into the jump pose
		if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			//act on 360 physics to drop off a ledge
			Process360Movement();

			//accelerate in the facing direction
			if (direction == FPDirection.FACING_LEFT) {
				// Horizontal speed takes over in the air and groundVel is zeroed, while the same
				// clamp of ±5 applies.
				velocity.x = Mathf.Max(velocity.x - (0.25f * FPStage.deltaTime), -5);
			} else {
				velocity.x = Mathf.Min(velocity.x + (0.25f * FPStage.deltaTime), 5);
			}
			groundVel = 0;
			
			if(onGround) {
				//got back to the ground
				velocity.y = 0;
				// Restarting Land reuses its wait-for-clip exit to return to Walk.
				animator.Play("Land", -1, 0);
				state = State_Land;
			} else {
				//gravity
				position.y += velocity.y * FPStage.deltaTime;
				if (inWater) {
					velocity.y -= (0.1875f * FPStage.deltaTime);
				} else {
					velocity.y -= (0.375f * FPStage.deltaTime);
				}
			}
		}
	}

	void State_Frozen() {
		// Builds the ice once, the first frame freezeTimer is positive and frozen is false; this
		// state itself never leaves.
		if (!frozen && freezeTimer > 0) {
			//create the back layer
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			// The back layer sorts behind at -2.
			iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;

			//create the front layer, after the back so it doesnt get hidden
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;

			frozen = true;
		}
		InteractWithObjects();
		//do ground state shader update here
		ShaderUpdate();
	}

	void State_Death() {
		// A ballistic fall with gravity 0.3 while spinning by deathSpinSpeed each frame.
		velocity.y -= (0.3f) * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		switch (DamageCheck()) {
			case 2:
				//flash
				flashTime = 2;
				// A further KO restarts the flash and clears frozen; a freeze sends it back to
				// State_Frozen.
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;
			case 4:
				//freeze again
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
			default:
				break;
		}

		// Touching terrain within radius 24 ends the fall.
		if (FPCollision.CheckTerrainCircle(this, 24)) {
			//create debris shuffle
			for (int i = 0; i < debrisSprites.Length; ++i) {
				Sprite swap = debrisSprites[i];
				// Random.Range on ints excludes the max, so target is in [i, Length-1], giving an
				// unbiased shuffle.
				int target = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[target];
				debrisSprites[target] = swap;
			}
			//create debris
			for (int i = 0; i < debrisSprites.Length; ++i) {
				Action_Debris(i);
			}
			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}

		//do ground state shader update here
		ShaderUpdate();

	}

	void Action_Debris(int sprite) {
		//start the screen rumbling once...
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);

		Debris newObject = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		//left is positive in this mode
		newObject.velocity.x = Random.Range(-8.0f, 8.0f) - 8 + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
		// Wider pieces fly lower: vx 6 gives vy between 3.5 and 15.5.
		newObject.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(newObject.velocity.x) * 0.75f;
		newObject.gravityStrength = -0.7f;
		newObject.debrisSprite = debrisSprites[sprite];
		newObject.playSound = true;
	}


}
