/*
 * Drives a boss that waits underground until a player comes near, rises, then switches between a
 * bouncing ball form and a walking form with claw, slam and kick attacks. Each frame Update runs
 * the current state delegate, mirrors the sprite to match the facing, and retargets the player
 * nearest on the x axis. Most states also call InteractWithObjects, which applies damage, forces
 * ball form each time health drops another 50 points, and starts the death sequence. ShaderUpdate
 * then swaps the flash material in or out based on flashTime. genericTimer is shared by every
 * state, and each state gives it its own meaning, so a transition usually resets it.
 */
using UnityEngine;
using System;

public class ProtoPincer : FPBase360Enemy {
	public static int classID;

	public float walkSpeed = 1.0f;
	public float shotGravity = -2.0f;
	public float shotDecay = -1.0f;
	/// <summary>
	/// Patrol sign used by Movement: 1 moves right, -1 moves left.
	/// </summary>
	float walkDirection = 1;

	[Header ("Boss Settings")]
	public FPHitBox hbAttack;
	public float leftBoundary;
	public float rightBoundary;
	public float desperationAttackHealth;

	[Header ("Child Settings")]
	public BossWeakpoint childLeftEye;
	public BossWeakpoint childRightEye;
	public GameObject deathExplosion;

	[Header ("Projectile Settings")]
	public RuntimeAnimatorController bulletAnimator;

	[Header ("Theme Song")]
	public AudioClip bgmBoss;
	
	[Header ("Sfx Settings")]
	public AudioClip sfxStep;
	public AudioClip sfxClaw;
	public AudioClip sfxKick;
	public AudioClip sfxBallFormEnter;
	public AudioClip sfxBallFormExit;
	public AudioClip sfxRebound;
	public AudioClip sfxSlamAttack;
	public AudioClip sfxHitGround;
	public AudioClip sfxBlock;
	public AudioClip sfxBossFlash;
	public AudioClip sfxKO;
	public AudioClip[] sfxExplode = new AudioClip[3];
	public AudioClip sfxBigExplode;
	public AudioClip sfxBossExplode;

	// Start Position
	bool bossActivated;
	Vector2 start;

	float startHealth;

	// Animator
	Animator animator;

	/// <summary>
	/// Per-state counter advanced by FPStage.deltaTime; it means rise speed in State_Initialize and
	/// elapsed time in the other states.
	/// </summary>
	float genericTimer;
	bool wallCollision;
	float targetX;

	FPPlayer targetPlayer;
	float flashTime;
	bool flashing;

	[Header ("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Index into the attack cycle in State_Walking; each attack state increments it when its
	/// animation finishes.
	/// </summary>
	int nextAction;

	bool genericFlag;

	/// <summary>
	/// Health level that triggers the next forced ball form; it drops by 50 on each trigger and
	/// also sets ball speed.
	/// </summary>
	float healthToFlinch;
	/// <summary>
	/// While above 10, ball movement is frozen; bounce checks run only once it reaches 0.
	/// </summary>
	float hitStun;

	float explodeTimer;

	/// <summary>
	/// Outlines the weakpoint hitbox in red and the attack hitbox in white by adding each box's
	/// edges to the transform position.
	/// </summary>
	virtual protected void OnDrawGizmosSelected () {
		Vector3 v1;
		Vector3 v2;
		v1.z = 0;
		v2.z = 0;

		if (hbWeakpoint.visible) {
			Gizmos.color = new Color (0.75f, 0.0f, 0.0f, 1);
			
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine (v1, v2);
	
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.bottom;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (v1, v2);
	
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.left;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (v1, v2);
	
			v1.x = transform.position.x + hbWeakpoint.right;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (v1, v2);
		}

		if (hbAttack.visible) {
			Gizmos.color = new Color (1.0f, 1.0f, 1.0f, 1);
			
			v1.x = transform.position.x + hbAttack.left;
			v2.x = transform.position.x + hbAttack.right;
			v1.y = transform.position.y + hbAttack.top;
			v2.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine (v1, v2);
	
			v1.x = transform.position.x + hbAttack.left;
			v2.x = transform.position.x + hbAttack.right;
			v1.y = transform.position.y + hbAttack.bottom;
			v2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine (v1, v2);
	
			v1.x = transform.position.x + hbAttack.left;
			v2.x = transform.position.x + hbAttack.left;
			v1.y = transform.position.y + hbAttack.top;
			v2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine (v1, v2);
	
			v1.x = transform.position.x + hbAttack.right;
			v2.x = transform.position.x + hbAttack.right;
			v1.y = transform.position.y + hbAttack.top;
			v2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine (v1, v2);
		}
	}

	// Use this for initialization
	protected void Start () {
		// The spawn point anchors the hidden depth, the rise target, the patrol bounds and the
		// spot where the death sequence settles.
		start.x = transform.position.x;
		start.y = transform.position.y;
		startHealth = health;
		// For example, a starting health of 200 gives a first flinch at 150.
		healthToFlinch = health - 50;
		state = State_Default;
		animator = GetComponent <Animator> ();
		
		base.Start ();

		classID = FPStage.RegisterObjectType (gameObject, GetType ().Name);
		objectID = classID;
	}
	
	// Update is called once per frame
	virtual protected void Update () {
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}
		
		// State logic waits until the stage has registered its object types, because the states
		// create stage objects by class ID.
		if (FPStage.objectsRegistered == true) {
			if (state != null) {
				state ();
			}
		}
		
		// Facing is shown by flipping the x scale, which also mirrors child renderers and
		// weakpoints.
		if (direction == FPDirection.FACING_LEFT) {
			transform.localScale = new Vector3 (-1, 1, 1);
		} else {
			transform.localScale = new Vector3 (1, 1, 1);
		}

		// The target is the player with the smallest horizontal gap; with no players it keeps its
		// last value and starts null, which State_Default checks before activation.
		FPBaseObject p = null;
		float distance = 100000.0f;

		while (FPStage.ForEach (FPPlayer.classID, ref p)) {
			float dist = Mathf.Abs (p.position.x - position.x);
			if (dist < distance) {
				distance = dist;
				targetPlayer = p as FPPlayer;
			}
		}
	}
	
	// Check for common object interactions
	void InteractWithObjects () {
		// Result 1 flashes briefly, result 2 goes straight to State_Death, and result 3 plays the
		// block sound.
		int damage = DamageCheck ();
				
		switch (damage) {
		case 1:
			flashTime = 2.0f;
			break;
		
		case 2:
			flashTime = 2.0f;

			FPAudio.PlaySfx (sfxKO);
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			// Contact attacks store this boss name; a KO here clears it only if it still names
			// this boss.
			if (FPSaveManager.previousBoss == "ProtoPincer") {
				FPSaveManager.previousBoss = string.Empty;
			}
			break;
			
		case 3:
			FPAudio.PlaySfx (sfxBlock);
			break;
		}

		// Only one threshold is consumed per call, so damage that crosses two thresholds at once
		// triggers two flinches on consecutive frames.
		if (bossActivated == true && health <= healthToFlinch) {
			healthToFlinch -= 50;
			childLeftEye.invincibility = 60.0f;
			childRightEye.invincibility = 60.0f;
			FPAudio.PlaySfx (sfxBossFlash);
			// Only the grounded states are switched to ball form; a boss already rolling or in a
			// transition keeps its current state and just flashes.
			if (state == State_Walking || state == State_Claw || state == State_Slam || state == State_Kick) {
				state = State_BallModeEnter;
				genericTimer = 0;
				animator.speed = 1.0f;
				FPAudio.PlaySfx (sfxBallFormEnter);
			}
			flashTime = 60.0f;
		}

		// While an eye's invincibility is above 5, the body flashes for about one unit of every
		// four.
		if (childLeftEye.invincibility > 5.0f && Mathf.Repeat (childLeftEye.invincibility, 4) < 1.0f) {
			flashTime = 2.0f;
		}
		if (childRightEye.invincibility > 5.0f && Mathf.Repeat (childRightEye.invincibility, 4) < 1.0f) {
			flashTime = 2.0f;
		}

		// Reached only if DamageCheck did not already pick State_Death; setting genericTimer to 35
		// makes the KO phase, which ends at 70, last 35 units at quarter game speed.
		if (state != State_Death) {
			if (health <= 0) {
				FPAudio.PlaySfx (sfxKO);
				genericTimer = 35.0f;
				if (bgmBoss != null) {
					FPAudio.StopMusic ();
				}
				FPStage.SetGameSpeed (0.25f);
				state = State_Death;
			}
		}
	}

	void ShaderUpdate () {
		// The flashing flag makes the materials swap once on each transition instead of being
		// reassigned every frame.
		if (this != null) {
			if (flashTime > 0) {
				flashTime -= FPStage.deltaTime;

				if (flashing == false) {
					for (int i = 0; i < GetComponentsInChildren <Renderer> ().Length; i++) {
						GetComponentsInChildren <Renderer> () [i].material = FPResources.material [FPResources.MATERIAL_FLASH];
					}
					flashing = true;
				}
			} else {
				if (flashing == true) {
					for (int i = 0; i < GetComponentsInChildren <Renderer> ().Length; i++) {
						GetComponentsInChildren <Renderer> () [i].material = FPResources.material [FPResources.MATERIAL_DEFAULT];
					}
					flashing = false;
				}
			}
		}
	}
	
	void State_Default () {
		animator.Play ("Ball");
		// Keeps the boss 1440 units below its spawn point until the fight starts.
		position.y = start.y - 1440;
		// Check for player's presence, if so then begin the fight

		if (bossActivated == false) {
			// Activates when the player is within 400 units horizontally and above 72 units below
			// the spawn height.
			if (targetPlayer != null && (targetPlayer.position.x > (position.x - 400) && targetPlayer.position.x < (position.x + 400)) && targetPlayer.position.y > (start.y - 72)) {
				bossActivated = true;
	
				FPBossHud b = GetComponent <FPBossHud> ();
				if (b != null) {
					b.MoveIn ();
				}

				health = startHealth;
				state = State_Initialize;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
			}
		} else {
			animator.Play ("Default");
	
			genericTimer += FPStage.deltaTime;
			if (genericTimer > 30) {
				// Low health shortens the first walk; with 60 health, walking starts at 30 and has
				// 90 units left before the 120 limit.
				genericTimer = 90.0f - Mathf.Min(health, 90);
				state = State_Walking;
			}
	
			InteractWithObjects ();
	
			ShaderUpdate ();
		}
	}
	
	void State_Initialize () {
		animator.Play ("Ball");
		// Below the spawn point the boss rises at a fixed 16 per unit, and genericTimer holds that
		// speed.
		if (position.y < start.y) {
			genericTimer = 16.0f;
			position.y += genericTimer * FPStage.deltaTime;
		} else {
			// Past the spawn point, speed drops by 0.75 per unit, so the boss coasts about 16²/1.5
			// ≈ 171 units higher before it stops and launches.
			genericTimer -= 0.75f * FPStage.deltaTime;
			position.y += genericTimer * FPStage.deltaTime;
			if (genericTimer <= 0) {
				genericTimer = 0;
				state = State_BallMode;
				
				// Speed grows as thresholds are used up: healthToFlinch 150 gives 10 + 50·0.05 =
				// 12.5, and each flinch adds 2.5 more.
				float speed = 10.0f + (200.0f - healthToFlinch) * 0.05f;
				velocity = new Vector2 (speed, speed);

				if (bgmBoss != null) {
					FPAudio.PlayMusic (bgmBoss);
				}
			}
		}
	
		InteractWithObjects ();
	
		ShaderUpdate ();
	}
	
	void State_BallMode () {
		// This dereferences targetPlayer, which is non-null here because activation required a
		// player.
		if (bgmBoss != null) {
			targetPlayer.zoomOutFlag = true;
		}

		animator.Play ("Ball");
		halfHeight = 64;

		genericTimer += FPStage.deltaTime;
		// Above 10 hitStun the animation pauses and no movement runs, so each bounce holds for
		// about two units.
		if (hitStun <= 10.0f) {
			animator.speed = 2.0f;
			onGround = false;
			
			float speed = 10.0f + (200.0f - healthToFlinch) * 0.05f;
			// A zero component is reset to the launch speed, so the ball can never settle into a
			// purely horizontal or vertical path.
			if (velocity.x == 0) {
				velocity.x = speed;
			}

			if (velocity.y == 0) {
				velocity.y = speed;
			}
			
			Process360Movement ();
			
			// Bounce checks and gravity are skipped until hitStun runs out, so the ball cannot
			// reflect again while it is still leaving a surface.
			if (hitStun <= 0) {
				velocity.y -= 0.5f * FPStage.deltaTime;
				if (colliderWall != null) {
					hitStun = 12.0f;
					// prevVelocity is used because Process360Movement may have already zeroed
					// velocity on contact.
					velocity.x = -prevVelocity.x;
					FPAudio.PlaySfx (sfxRebound);
				}

				if (colliderRoof != null) {
					hitStun = 12.0f;
					velocity.y = -prevVelocity.y;
					FPAudio.PlaySfx (sfxRebound);
				} else if (colliderGround != null) {
					// A floor hit always relaunches upward at the full speed instead of
					// reflecting, and it drops a StingerBomb 56 units below the centre.
					hitStun = 13.0f;
					velocity.y = speed;
					FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 20.0f);

					StingerBomb o = FPStage.CreateStageObject (StingerBomb.classID, position.x, position.y - 56) as StingerBomb;
					o.explodeTimer = 999;
					
					// Ball form ends only on a floor hit after 100 units, so the boss lands from a
					// small hop at half its horizontal speed.
					if (genericTimer > 100.0f) {
						state = State_BallModeExit;
						velocity.y = 8.0f;
						velocity.x *= 0.5f;
						onGround = false;
						animator.speed = 1;
						genericTimer = 0;
						FPAudio.PlaySfx (sfxBallFormExit);
					}
				}
			}

			FPBaseObject p = null;
			while (FPStage.ForEach (FPPlayer.classID, ref p)) {
				FPPlayer ply = p as FPPlayer;
				// Contact costs 1 health point, and the knockback is 60% of the ball's current
				// velocity.
				if (FPCollision.CheckOOBB (this, hbAttack, p, ply.hbTouch)) {
					if (ply.invincibilityTime <= 0) {
						ply.healthDamage += 1;
						ply.hurtKnockbackX = velocity.x * 0.6f;
						ply.hurtKnockbackY = velocity.y * 0.6f;
					
						// The spark sits three quarters of the way from the boss to the player,
						// jittered by up to 20 units.
						FPStage.CreateStageObject (HitSpark.classID, (ply.position.x * 3 + position.x) / 4.0f + UnityEngine.Random.Range (-20f, 20f), (ply.position.y * 3 + position.y) / 4.0f + UnityEngine.Random.Range (-20f, 20f));

						FPSaveManager.previousBoss = "ProtoPincer";
					}
				}
			}
		} else {
			animator.speed = 0;
		}

		if (hitStun > 0)
			hitStun -= FPStage.deltaTime;

		InteractWithObjects ();

		ShaderUpdate ();
	}

	void State_BallModeExit () {
		// The unfold plays only after landing while no longer rising, and the walk starts once 5
		// units have passed and the clip has finished.
		if (onGround == true && velocity.y <= 0) {
			animator.Play ("Ball_Exit");
			velocity.x = 0;
			groundVel = 0;
			genericTimer += FPStage.deltaTime;
			if (genericTimer > 5.0f) {
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
					state = State_Walking;
					genericTimer = 0;
				}
			}
		} else {
			// While airborne this state moves vertically by itself, with the same 0.5 gravity as
			// ball form.
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
			if (velocity.y < 0) {
				// The taller walking height is restored only while falling, so the body does not
				// clip into the floor as it unfolds.
				halfHeight = 88;
			}
		}

		Process360Movement ();

		InteractWithObjects ();

		ShaderUpdate ();
	}

	void State_BallModeEnter () {
		if (bgmBoss != null) {
			targetPlayer.zoomOutFlag = true;
		}

		halfHeight = 64;
		animator.Play ("Ball_Enter");
		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		// InteractWithObjects is not called while curling up, so hits and further flinches are not
		// processed until ball form starts.
		if (genericTimer > 5.0f) {
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				genericTimer = 0;
				state = State_BallMode;

				float speed = 10.0f + (200.0f - healthToFlinch) * 0.05f;
				velocity = new Vector2 (speed, speed);
			}
		}

		ShaderUpdate ();
	}

	void State_Walking () {
		animator.Play ("Walk");
		animator.speed = walkSpeed;
		genericTimer += FPStage.deltaTime;

		// Within 160 units of the player, the timer runs three times as fast and attacks come
		// sooner.
		if (position.x > targetPlayer.position.x - 160 && position.x < targetPlayer.position.x + 160) {
			genericTimer += 2.0f * FPStage.deltaTime;
		}

		if (genericTimer > 120.0f) {
			// The attack waits for the walk cycle to complete so the pose change lines up with the
			// animation.
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				if (position.x < targetPlayer.position.x) {
					direction = FPDirection.FACING_LEFT;
				} else {
					direction = FPDirection.FACING_RIGHT;
				}

				animator.speed = 1;

				// The kick sets nextAction to 0 and its own finish adds 1, so the first cycle is
				// claw, claw, slam, claw, kick, and later cycles start at 1.
				switch (nextAction) {
				case 0:
				case 1:
					genericTimer = 0;
					state = State_Claw;
					FPAudio.PlaySfx (sfxClaw);
					break;

				case 2:
					genericTimer = 0;
					state = State_Slam;
					FPAudio.PlaySfx (sfxSlamAttack);
					break;

				case 3:
					genericTimer = 0;
					state = State_Claw;
					FPAudio.PlaySfx (sfxClaw);
					break;

				case 4:
					genericTimer = 0;
					state = State_Kick;
					nextAction = 0;
					FPAudio.PlaySfx (sfxKick);
					break;
				}
			}
		}

		Process360Movement ();

		InteractWithObjects ();

		ShaderUpdate ();

		FloorCheck ();
	}
	
	void State_Claw () {
		animator.Play ("LeftClaw");

		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		// The 5-unit wait stops a finished clip from the previous state from ending this one at
		// once.
		if (genericTimer > 5.0f) {
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				state = State_Walking;
				nextAction++;
				genericTimer = 0;
			}
		}

		FPBaseObject p = null;
		while (FPStage.ForEach (FPPlayer.classID, ref p)) {
			FPPlayer ply = p as FPPlayer;
			// The claw deals 0.5 health, with knockback of 6 both upward and sideways; the sign of
			// the sideways push depends on facing.
			if (FPCollision.CheckOOBB (this, hbAttack, p, ply.hbTouch)) {
				if (ply.invincibilityTime <= 0) {
					ply.healthDamage += 0.5f;
					if (direction == FPDirection.FACING_RIGHT) {
						ply.hurtKnockbackX = -6.0f;
					} else {
						ply.hurtKnockbackX = 6.0f;
					}
					ply.hurtKnockbackY = 6.0f;
					
					FPStage.CreateStageObject (HitSpark.classID, (ply.position.x * 3 + position.x) / 4.0f + UnityEngine.Random.Range (-20f, 20f), (ply.position.y * 3 + position.y) / 4.0f + UnityEngine.Random.Range (-20f, 20f));

					FPSaveManager.previousBoss = "ProtoPincer";
				}
			}
		}

		Process360Movement ();

		InteractWithObjects ();

		ShaderUpdate ();
		
		FloorCheck ();
	}

	void State_Kick () {
		animator.Play ("Kick");

		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5.0f) {
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				state = State_Walking;
				nextAction++;
				genericTimer = 0;
			}
		}

		FPBaseObject p = null;
		while (FPStage.ForEach (FPPlayer.classID, ref p)) {
			FPPlayer ply = p as FPPlayer;
			if (FPCollision.CheckOOBB (this, hbAttack, p, ply.hbTouch)) {
				if (ply.invincibilityTime <= 0) {
					ply.hitStun = 4;
					// Vector2.Angle is unsigned, from 0 to 180, so a player straight to the right
					// gets (-5, 3), and one straight above or below gets about (0, -2).
					ply.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, ply.position - position)) * -5.0f;
					ply.hurtKnockbackY = Mathf.Sin (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, ply.position - position)) * -5.0f + 3.0f;
					ply.healthDamage += 0.5f;
					FPStage.CreateStageObject (HitSpark.classID, (ply.position.x * 3 + position.x) / 4.0f + UnityEngine.Random.Range (-20f, 20f), (ply.position.y * 3 + position.y) / 4.0f + UnityEngine.Random.Range (-20f, 20f));
					FPSaveManager.previousBoss = "ProtoPincer";
				} else if (ply.state == ply.State_Hurt && ply.invincibilityTime <= 54.0f) {
					ply.hitStun = 4;
					ply.hurtKnockbackX = Mathf.Cos (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, ply.position - position)) * -5.0f;
					ply.hurtKnockbackY = Mathf.Sin (Mathf.Deg2Rad * Vector2.Angle (Vector2.right, ply.position - position)) * -5.0f + 3.0f;
					ply.healthDamage += 0.1f;
					ply.invincibilityTime = 0;
					FPStage.CreateStageObject (HitSpark.classID, (ply.position.x * 3 + position.x) / 4.0f + UnityEngine.Random.Range (-20f, 20f), (ply.position.y * 3 + position.y) / 4.0f + UnityEngine.Random.Range (-20f, 20f));
					FPSaveManager.previousBoss = "ProtoPincer";
				}
			}
		}

		Process360Movement ();

		InteractWithObjects ();

		ShaderUpdate ();
	}
	
	void State_Slam () {
		animator.Play ("Slam");

		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5.0f) {
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
				state = State_Walking;
				nextAction++;
				genericTimer = 0;
			}
		}

		Process360Movement ();

		InteractWithObjects ();

		ShaderUpdate ();
		
		FloorCheck ();
	}

	void State_Death () {
		genericTimer += FPStage.deltaTime;
		bool collisionCheck;
		// Marks whether the boss is within 50 units of its spawn x, which the final explosion
		// needs.
		if (position.x > start.x - 50 && position.x < start.x + 50) {
			collisionCheck = true;
		} else {
			collisionCheck = false;
		}

		// The KO phase freezes the body and keeps both eyes at zero health.
		if (genericTimer < 70.0f) {
			animator.Play ("KO");

			genericFlag = false;

			groundVel = 0;
			halfHeight = 64;
			velocity = new Vector2 (0, 0);

			childLeftEye.health = 0;
			childRightEye.health = 0;

			// Explosions fall in the first quarter unit of each 2-unit window, and sounds in the
			// first quarter of each 4-unit window.
			if (Mathf.Repeat (genericTimer, 2.0f) < 0.25f) {
				flashTime = 2;
				FPStage.CreateStageObject (Explosion.classID, position.x + UnityEngine.Random.Range (-24f, 24f), position.y + UnityEngine.Random.Range (-24f, 24f));
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 5);
			}

			if (Mathf.Repeat (genericTimer, 4.0f) < 0.25f) {
				FPAudio.PlaySfx (sfxExplode [UnityEngine.Random.Range (0,2)]);
			}
		} else if ((genericTimer >= 70.0f && genericTimer < 280) || (genericTimer >= 280 && (colliderGround == null || collisionCheck == false))) {
			if (!genericFlag) {
				// genericFlag restores normal game speed once here, and later lets the final
				// explosion block run only once.
				FPStage.SetGameSpeed (1.0f);
				genericFlag = true;
			}
			animator.Play ("Ball");
			animator.speed = 2;
			
			explodeTimer += FPStage.deltaTime;
			if (explodeTimer > 8.0f) {
				// A reset to between -2 and 1 puts the next blast 7 to 10 units later.
				explodeTimer = UnityEngine.Random.Range (-2f, 1f);
				flashTime = 4.0f;
				Vector2 explodeVector = new Vector2 (transform.position.x + UnityEngine.Random.Range (-80f, 80f), transform.position.y + UnityEngine.Random.Range (-80f, 80f));
				FPStage.CreateStageObject (Explosion.classID, explodeVector.x, explodeVector.y);
				FPAudio.PlayStaticSfx (sfxBigExplode);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 10);
			}
			
			// The boss bounces at speed 32 only when it has a theme song; otherwise it just sinks
			// under the downward drift at the end of this method.
			if (bgmBoss != null) {
				onGround = false;
				
				float speed = 32.0f;
				if (velocity.x == 0) {
					velocity.x = speed;
				}
				
				if (velocity.y == 0) {
					velocity.y = speed;
				}
				
				Process360Movement ();
				if (colliderWall != null) {
					velocity.x = -prevVelocity.x;
				}
				
				if (colliderRoof != null) {
					velocity.y = -speed;
					// After 260 units a roof hit steers the boss toward its spawn x at half speed,
					// so it can land inside the 50-unit window.
					if (genericTimer > 260) {
						if (position.x > start.x) {
							velocity.x = -speed * 0.5f;
						} else {
							velocity.x = speed * 0.5f;
						}
					}
				} else if (colliderGround != null) {
					// Before 280 the floor bounces the boss back up; after 280 it stays grounded
					// so the final phase can begin.
					if (genericTimer < 280) {
						velocity.y = speed;
						onGround = false;
					} else {
						onGround = true;
					}
				}
			}
		} else if (genericTimer >= 280.0f && colliderGround != null && collisionCheck == true) {
			if (genericFlag) {
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 40);
				genericFlag = false;
				// The prefab field is replaced by its spawned instance, so this block must not run
				// twice.
				deathExplosion = Instantiate (deathExplosion) as GameObject;
				deathExplosion.transform.position = gameObject.transform.position;
				FPAudio.PlaySfx(sfxBossExplode);
				velocity = new Vector2 (0, 0);
				// Rewinding to 280 makes the item drop and removal happen exactly 50 units after
				// the big explosion.
				genericTimer = 280;
			}
			if (genericTimer >= 330) {
				// The star card is created only when FPStage.FindObjectType returns a non-negative
				// result for that type.
				if (FPStage.FindObjectType ("ItemStarCard") > -1) {
					FPStage.CreateStageObject (ItemStarCard.classID, position.x, position.y);
				}
				FPStage.CreateStageObject (Shade.classID, position.x, position.y);
				FPStage.DestroyStageObject (this);
			}
		}

		if (onGround == false) {
			// Every death phase sinks the boss by 20 per unit while it is not on the ground.
			position.y -= 20.0f * FPStage.deltaTime;
		}

		ShaderUpdate ();
	}

	void Movement (float distance) {
		// The boundaries are offsets from the spawn x; with start.x 1000 and leftBoundary -200,
		// the boss turns right below 800.
		if (position.x < start.x + leftBoundary) {
			walkDirection = 1;
		}

		if (position.x > start.x + rightBoundary) {
			walkDirection = -1;
		}

		groundVel = distance * walkDirection * walkSpeed;
	}

	void PlaySound (AudioClip clip) {
		FPAudio.PlaySfx (clip);
	}
	
	void CreateWarning () {
		// Attaches a 64-by-200 warning to the boss for 120 units, on the left side when facing
		// right and on the right side otherwise.
		Warning w = FPStage.CreateStageObject (Warning.classID, position.x, position.y) as Warning;
		w.parentObject = this;
		w.warningBoxSize.x = 64;
		w.warningBoxSize.y = 200;
		
		w.top = false;
		if (direction == FPDirection.FACING_RIGHT) {
			w.left = true;
			w.right = false;
		} else {
			w.left = false;
			w.right = true;
		}
		w.bottom = false;
		
		w.duration = 120;
		
		w.snapToParent = true;
		w.parentOffset.x = 0;
		w.parentOffset.y = 0;
	}
	
	void FloorCheck () {
		// Airborne gravity here is 0.375 per unit; on the ground, vertical speed is cleared.
		if (onGround == false) {
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 1.5f * 0.25f * FPStage.deltaTime;
		} else {
			velocity.y = 0;
		}
	}

	void Action_StepSound () {
		FPAudio.PlaySfx(sfxStep);
	}

	void Action_ClawSnap (float yOffset) {
		FPStage.CreateStageObject (HitSpark.classID, position.x + UnityEngine.Random.Range (-10f, 10f), position.y + yOffset + UnityEngine.Random.Range (-10f, 10f));
	}

	void Action_Shockwave () {
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 20.0f);

		// Places two bombs 160 units to either side and 80 units below the centre; the
		// explodeTimer value of 999 matches the bomb dropped by ball form.
		StingerBomb o = FPStage.CreateStageObject (StingerBomb.classID, position.x - 160, position.y - 80) as StingerBomb;
		o.explodeTimer = 999;
		
		StingerBomb p = FPStage.CreateStageObject (StingerBomb.classID, position.x + 160, position.y - 80) as StingerBomb;
		p.explodeTimer = 999;
	}

	void Action_Debris (int sprite) {
		// Chunks of rock
		Debris d = FPStage.CreateStageObject (Debris.classID, position.x, position.y) as Debris;
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 10);
		
		// The base x speed spreads the sprites evenly across ±8; with 4 sprites, sprite 0 gets -6
		// and sprite 3 gets 6, before up to 8 units of jitter either way.
		d.velocity.x = UnityEngine.Random.Range (-8f, 8f) - 8 + ((float)sprite + 0.5f) * (16.0f / debrisSprites.Length);
		// Pieces thrown farther sideways get less lift, so a piece with an x speed of 8 starts 6
		// units slower upward.
		d.velocity.y = UnityEngine.Random.Range (8f, 20f) - Mathf.Abs (d.velocity.x) * 0.75f;
		d.gravityStrength = -0.7f;
		d.debrisSprite = debrisSprites [sprite];
		d.playSound = true;
	}
}
