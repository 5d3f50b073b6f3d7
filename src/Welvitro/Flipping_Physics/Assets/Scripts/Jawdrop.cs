/*
 * An enemy that patrols sideways around its spawn point, drops when a player enters a trigger box
 * below it, then lands and swings its two jaw child sprites open to hurt players touching its
 * attack hitbox. Update runs the current state delegate each frame. Each state calls
 * InteractWithObjects for target choice and damage results, and ShaderUpdate for the hit flash.
 * shootTimer and turnTimer are shared across states but mean different things in each. With
 * respawnEnabled, an opened enemy that goes far off camera and then comes back into range resets
 * to its spawn point and patrol; on death it falls until it hits terrain, then bursts into debris.
 */
using UnityEngine;

public class Jawdrop : FPBase360Enemy {
	/// <summary>
	/// Static, so all instances share it; Start assigns it from FPStage.RegisterObjectType.
	/// </summary>
	public static int classID;

	[Header("Jawdrop Settings")]
	public FPWaterSurface targetWaterSurface;

	public Sprite spriteFront;
	public Sprite spriteLeft;
	public Sprite spriteRight;
	public Sprite spriteTaunt;

	public FPChildSprite childLeft;
	public FPChildSprite childRight;

	/// <summary>
	/// Half the patrol span on each side of spawnPoint.x; patrolWidth and patrolHeight are also the
	/// half-sizes of the editor gizmo box.
	/// </summary>
	public float patrolWidth;
	public float patrolHeight;
	public float patrolVelocity;
	/// <summary>
	/// The trigger spans ±triggerRangeX horizontally and reaches triggerRangeY below the body, but
	/// only a fixed 50 above it.
	/// </summary>
	public float triggerRangeX;
	public float triggerRangeY;

	public FPHitBox hbAttack;
	public FPHitBox hbSpike;

	public bool respawnEnabled;

	[Header("Sfx Settings")]
	public AudioClip sfxFall;
	public AudioClip sfxLand;
	public AudioClip sfxOpen;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	// Other variables
	private float turnTimer;
	/// <summary>
	/// Starts at 50 so the first State_Default frame pushes it past the 50 cooldown and the drop
	/// can trigger at once; after a respawn it restarts at 0, which imposes a 50-unit wait.
	/// </summary>
	private float shootTimer = 50.0f;
	private float flashTime;
	private bool flashing;
	private bool inWater;
	/// <summary>
	/// spawnPoint stays fixed for patrol and respawn, while start is overwritten on landing and is
	/// the resting height for the open-state shake.
	/// </summary>
	private Vector2 spawnPoint;
	private Vector2 start;
	private FPPlayer targetPlayer;
	private SpriteRenderer spriteRenderer;

	private bool readyToReset;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Outlines the weakpoint and attack boxes relative to the transform, then a white box
	/// measuring patrolWidth*2 by patrolHeight*2 centred on the current position rather than on
	/// spawnPoint.
	/// </summary>
	void OnDrawGizmosSelected() {
		Vector3 point1;
		point1.z = 0.0f;
		Vector3 point2;
		point2.z = 0.0f;
		if (hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

			point1.x = transform.position.x + hbWeakpoint.left;
			point2.x = transform.position.x + hbWeakpoint.right;
			point1.y = transform.position.y + hbWeakpoint.top;
			point2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(point1, point2);

			point1.x = transform.position.x + hbWeakpoint.left;
			point2.x = transform.position.x + hbWeakpoint.right;
			point1.y = transform.position.y + hbWeakpoint.bottom;
			point2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(point1, point2);

			point1.x = transform.position.x + hbWeakpoint.left;
			point2.x = transform.position.x + hbWeakpoint.left;
			point1.y = transform.position.y + hbWeakpoint.top;
			point2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(point1, point2);

			point1.x = transform.position.x + hbWeakpoint.right;
			point2.x = transform.position.x + hbWeakpoint.right;
			point1.y = transform.position.y + hbWeakpoint.top;
			point2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(point1, point2);
		}
		if (hbAttack.visible) {
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

			point1.x = transform.position.x + hbAttack.left;
			point2.x = transform.position.x + hbAttack.right;
			point1.y = transform.position.y + hbAttack.top;
			point2.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(point1, point2);

			point1.x = transform.position.x + hbAttack.left;
			point2.x = transform.position.x + hbAttack.right;
			point1.y = transform.position.y + hbAttack.bottom;
			point2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(point1, point2);

			point1.x = transform.position.x + hbAttack.left;
			point2.x = transform.position.x + hbAttack.left;
			point1.y = transform.position.y + hbAttack.top;
			point2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(point1, point2);

			point1.x = transform.position.x + hbAttack.right;
			point2.x = transform.position.x + hbAttack.right;
			point1.y = transform.position.y + hbAttack.top;
			point2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(point1, point2);
		}

		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		Vector3 center;
		center.z = 0.0f;
		Vector3 size;
		size.z = 1.0f;
		size.y = patrolHeight*2;
		size.x = patrolWidth*2;

		center.y = transform.position.y;
		center.x = transform.position.x;

		Gizmos.DrawWireCube(center, size);
	}

	void Start (){
		// Create childSprites
		childLeft = Instantiate(childLeft);
		childLeft.parentObject = this;

		childRight = Instantiate(childRight);
		childRight.parentObject = this;

		spriteRenderer = GetComponent<SpriteRenderer>();

		// Initialize distances
		velocity.x = patrolVelocity;

		spawnPoint.x = transform.position.x;
		spawnPoint.y = transform.position.y;
		start.x = transform.position.x;
		start.y = transform.position.y;

		// Initialize at default state
		state = State_Default;

		// The state is set before base.Start runs, so it is already in place when the base setup
		// happens.
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		objectID = classID;
	}
	/// <summary>
	/// Counts invincibility down, runs the state only once FPStage reports objects registered, then
	/// tracks water-surface crossings.
	/// </summary>
	void Update() {
		// Increment invincibility time
		if (invincibility > 0.0f) {
			invincibility -= FPStage.deltaTime;
		}

		// Perform current state
		if (FPStage.objectsRegistered == true) {
			if (state != null) {
				state();
			}
		}

		// Water handling
		if (targetWaterSurface != null) {
			// Crossings are ignored while patrolling, so splashes only come from dropping, opened
			// or dying enemies. Entering the water zeroes vertical speed, and the fall then builds
			// up again from 0.
			if (state != State_Default) {
				if (inWater) {
					if (position.y > targetWaterSurface.transform.position.y) {
						inWater = false;
						targetWaterSurface.CreateSplash(position.x, -24);
						FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
					}
				}
				else {
					if (position.y < targetWaterSurface.transform.position.y) {
						inWater = true;
						targetWaterSurface.CreateSplash(position.x, 24);
						FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
						velocity.y = 0.0f;
					}
				}
			}
		}
	}

	// Perform incoming damage checks
	void InteractWithObjects() {
		// Picks the player with the smallest horizontal distance only, ignoring height. Players
		// 10000 or more away are never picked, and with no candidate the previous targetPlayer is
		// kept.
		FPBaseObject testObject;

		// Find nearest player
		float closestDistance = 10000.0f;
		testObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref testObject) == true) {
			float testDistance = Mathf.Abs(testObject.position.x - position.x);
			if (testDistance < closestDistance) {
				closestDistance = testDistance;
				targetPlayer = (FPPlayer)testObject;
			}
		}

		// DamageCheck results per the case comments: 1 hit, 2 killed, 3 blocked, 4 frozen.
		switch (DamageCheck()) {
		case 1:
			//Collided with player attack
			flashTime = 2.0f;
			break;
		case 3:
			//Collided without player attack
			FPAudio.PlaySfx(sfxBlock);
			if (state == State_Open) {
				// A blocked hit while open shows the taunt sprite for 25 time units, because
				// State_Open counts turnTimer down.
				turnTimer = 25.0f;
			}
			break;
		case 2:
			//Dead
			flashTime = 2.0f;
			FPAudio.PlaySfx(sfxKO);
			state = State_Death;
			// Keeps the dying enemy updating even off camera, so the death fall can finish.
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		case 4:
			// Health is set to 1 before freezing, so the frozen enemy is not left at zero health.
			health = 1.0f;
			state = State_Frozen;
			break;
		}
	}
	// Handle shader
	void ShaderUpdate() {
		// The flashing flag makes the material swaps happen only on transitions, and it keeps the
		// body and both jaw sprites in step.
		if (this != null) {
			if (flashTime > 0.0f) {
				flashTime -= FPStage.deltaTime;
				if (flashing == false) {
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					childLeft.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					childRight.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else {
				if (flashing == true) {
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					childLeft.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					childRight.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					flashing = false;
				}
			}
		}
	}

	/// <summary>
	/// Patrols while turnTimer is not positive; at each edge it reverses and faces front for 12
	/// time units. Example: with spawnPoint.x 100 and patrolWidth 64, it walks right until x passes
	/// 164, then flips. If patrolVelocity is 0, neither branch moves it and it stays front-facing.
	/// </summary>
	void State_Default() {
		// Behaviour
		position.y = spawnPoint.y + shootTimer % 2.0f;

		if (turnTimer <= 0.0f && velocity.x > 0.0f) {
			position.x += velocity.x * FPStage.deltaTime;
			spriteRenderer.sprite = spriteRight;
			childLeft.childSprite.enabled = false;
			childRight.childSprite.enabled = false;
			if (position.x > spawnPoint.x + patrolWidth) {
				velocity.x *= -1;
				turnTimer = 12.0f;
			}
		}
		else if (turnTimer <= 0.0f && velocity.x < 0.0f){
			position.x += velocity.x * FPStage.deltaTime;
			spriteRenderer.sprite = spriteLeft;
			childLeft.childSprite.enabled = false;
			childRight.childSprite.enabled = false;
			if (position.x < spawnPoint.x - patrolWidth) {
				velocity.x *= -1;
				turnTimer = 12.0f;
			}
		}
		else {
			spriteRenderer.sprite = spriteFront;
			childLeft.childSprite.enabled = true;
			childRight.childSprite.enabled = true;
			turnTimer -= FPStage.deltaTime;
		}

		//Collision Setup
		hbBlock.left = -20.0f;
		hbBlock.right = 20.0f;
		hbBlock.bottom = 20.0f;
		hbBlock.top = 80.0f;

		shootTimer += FPStage.deltaTime;
		// Player trigger
		if (shootTimer > 50.0f && targetPlayer != null && targetPlayer.position.x > position.x - triggerRangeX && targetPlayer.position.x < position.x + triggerRangeX && targetPlayer.position.y > position.y - triggerRangeY && targetPlayer.position.y < position.y + 50) {
			velocity.x = 0.0f;
			spriteRenderer.sprite = spriteFront;
			childLeft.childSprite.enabled = true;
			childRight.childSprite.enabled = true;

			// Stays active off screen while falling and open; the respawn reset puts it back to
			// XY_RANGE.
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			shootTimer = 0.0f;
			turnTimer = 0.0f;
			state = State_Falling;

			hbSpike.enabled = true;
			hbBlock.enabled = false;

			FPAudio.PlaySfx(sfxFall);

			// Spawns a 64 by 64 warning that follows this enemy, marked on its top side, for 60
			// time units.
			Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
			warning.parentObject = this;
			warning.warningBoxSize.x = 64;
			warning.warningBoxSize.y = 64;
			warning.top = true;
			warning.left = false;
			warning.right = false;
			warning.bottom = false;
			warning.duration = 60;
			warning.snapToParent = true;
			warning.parentOffset.x = 0;
			warning.parentOffset.y = 0;
		}

		InteractWithObjects();
		ShaderUpdate();
	}
	/// <summary>
	/// shootTimer was reset on trigger, so the body hangs for 8 time units before gravity (0.375
	/// per unit) applies. Gravity is added only while the speed is above −20, so it can overshoot
	/// once, for example −19.9 to −20.275.
	/// </summary>
	void State_Falling() {
		shootTimer += FPStage.deltaTime;

		if (shootTimer > 8.0f && velocity.y > -20.0f) {
			velocity.y -= 0.375f * FPStage.deltaTime;
		}
		position.y += velocity.y*FPStage.deltaTime;

		Process360Movement();

		// Attack collision for players
		FPBaseObject testObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref testObject) == true) {
			FPPlayer tempPlayer = (FPPlayer)testObject;

			// The spike deals 0.5 damage to players that are not invincible, and pushes them by
			// half the fall speed.
			if (FPCollision.CheckOOBB(this, hbSpike, testObject, tempPlayer.hbTouch) == true && tempPlayer.invincibilityTime <= 0.0f) {
				tempPlayer.healthDamage += 0.5f;
				// Places the spark three quarters of the way from the enemy to the player,
				// (3·player + enemy)/4, with ±20 jitter on each axis.
				FPStage.CreateStageObject(HitSpark.classID, (tempPlayer.position.x*3.0f+position.x)*0.25f+Random.Range(-20.0f, 20.0f), (tempPlayer.position.y*3.0f+position.y)*0.25f+Random.Range(-20.0f, 20.0f));

				tempPlayer.velocity.y += velocity.y*0.5f;
			}
		}

		// Landing records start as the new resting point and resets shootTimer, which begins the
		// State_Open timeline at 0.
		if (onGround == true) {
			start.x = position.x;
			start.y = position.y;
			shootTimer = 0.0f;
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 12.0f);
			hbSpike.enabled = false;

			for (int i = 0; i < 6; ++i) {
				Dust tempDust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y-12);
				tempDust.parentObject = null;
				tempDust.xOffset = 0.0f;
				tempDust.yOffset = 0.0f;
				// The speeds 4 − i·1.6 give 4, 2.4, 0.8, −0.8, −2.4 and −4 along the ground angle,
				// so three puffs go each way.
				tempDust.velocity = new Vector2(Mathf.Cos(Mathf.Deg2Rad*angle)*(4.0f-i*1.6f), Mathf.Sin(Mathf.Deg2Rad*angle)*(4.0f-i*1.6f));
				tempDust.scale = new Vector3(1.0f, 1.0f, 1.0f);
			}

			state = State_Open;
			FPAudio.PlaySfx(sfxLand);
		}

		InteractWithObjects();
		ShaderUpdate();
	}
	/// <summary>
	/// Runs on the shootTimer timeline: shake until 6, squash until 20, open the jaws until 90,
	/// shake again until 97. After 97 it stays open with hbAttack still enabled.
	/// </summary>
	void State_Open() {
		shootTimer += FPStage.deltaTime;

		velocity.x = 0.0f;
		groundVel = 0.0f;

		if (turnTimer > 0.0f) {
			spriteRenderer.sprite = spriteTaunt;
			turnTimer -= FPStage.deltaTime;
		}else if(spriteRenderer.sprite != spriteFront){
			spriteRenderer.sprite = spriteFront;
		}
		// Primary attack behaviour
		// Stage 1: Vibration
		if (shootTimer < 6.0f) {
			position.y = start.y + Random.Range(-3.0f, 3.0f);
		}
		// Stage 2: Partial mouth opening
		else if (shootTimer < 20.0f) {
			position.y = start.y;
			// At 13 the scale is 1.14 by 0.86, and at 20 it reaches 1.28 by 0.72; stage 3 then
			// eases it back to 1 at 0.04 per unit.
			scale.x = 1.0f + (shootTimer-6.0f)*0.02f;
			scale.y = 1.0f - (shootTimer-6.0f)*0.02f;
		}
		// Stage 3: Full mouth opening
		else if (shootTimer < 90.0f) {
			scale.x = Mathf.Max(1.0f, scale.x-0.04f*FPStage.deltaTime);
			scale.y = Mathf.Min(1.0f, scale.y+0.04f*FPStage.deltaTime);

			// The swing speed grows with shootTimer, and Min and Max clamp the jaws at ±90
			// degrees. That exact clamp is what lets the equality test below fire.
			childLeft.angle = Mathf.Min(90.0f, childLeft.angle+shootTimer*0.4f*FPStage.deltaTime);
			childRight.angle = Mathf.Max(-90.0f, childRight.angle-shootTimer*0.4f*FPStage.deltaTime);
			// Only the left jaw is checked. Reaching 90 jumps the timer to stage 4 and swaps
			// hbBlock to a flat 160-wide box.
			if (childLeft.angle == 90.0f) {
				shootTimer = 90.0f;
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5.0f);
				hbBlock.left = -80.0f;
				hbBlock.right = 80.0f;
				hbBlock.bottom = -20.0f;
				hbBlock.top = 20.0f;
				hbBlock.enabled = true;
				FPAudio.PlaySfx(sfxOpen);
			}
		}
		// Stage 4: Shake and wait
		else if (shootTimer < 97.0f) {
			position.y = start.y + Random.Range(-3.0f, 3.0f);
			hbAttack.enabled = true;
		}

		// Attack collision for players
		FPBaseObject testObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref testObject) == true) {
			FPPlayer tempPlayer = (FPPlayer)testObject;

			// Damage applies only when a player touches the attack box but not the weakpoint, so
			// standing on the weakpoint is safe.
			if (FPCollision.CheckOOBB(this, hbAttack, testObject, tempPlayer.hbTouch) == true) {
				if (FPCollision.CheckOOBB(this, hbWeakpoint, testObject, tempPlayer.hbTouch) == false) {
					if (tempPlayer.invincibilityTime <= 0.0f) {
						tempPlayer.healthDamage += 0.5f;
						FPStage.CreateStageObject(HitSpark.classID, (tempPlayer.position.x*3.0f+position.x)*0.25f+Random.Range(-20.0f, 20.0f), (tempPlayer.position.y*3.0f+position.y)*0.25f+Random.Range(-20.0f, 20.0f));

						// Cancels any downward speed, so a hit player is never driven into the
						// jaws.
						tempPlayer.velocity.y = Mathf.Max(tempPlayer.velocity.y, 0.0f);
					}
				}
			}
		}

		Process360Movement();
		InteractWithObjects();
		ShaderUpdate();

		// Only an opened enemy can reset. Leaving the camera bounds plus activation range, with an
		// extra 100 sideways or 400 vertically, arms readyToReset, and the reset happens on the
		// first frame back inside.
		if (respawnEnabled) {
			FPCamera stageCam = FPCamera.stageCamera;
			float left = stageCam.left;
			float right = stageCam.right;
			float top = stageCam.top;
			float bottom = stageCam.bottom;
			// Check if behind camera
			if (position.x < left-activationRange.x-100.0f || position.x > right+activationRange.x+100.0f || position.y > top+activationRange.y+400.0f || position.y < bottom-activationRange.y-400.0f) {
				readyToReset = true;
			}
			else if (readyToReset == true) {
				// Restores patrol conditions: jaws closed, scale and angle cleared, ground contact
				// off, timers at 0, back at spawnPoint, and the attack box off.
				readyToReset = false;
				activationMode = FPActivationMode.XY_RANGE;
				childLeft.angle = 0.0f;
				childRight.angle = 0.0f;
				scale.x = 1.0f;
				scale.y = 1.0f;
				angle = 0.0f;
				onGround = false;
				velocity.x = patrolVelocity;
				velocity.y = 0.0f;
				shootTimer = 0.0f;
				turnTimer = 0.0f;
				position.x = spawnPoint.x;
				position.y = spawnPoint.y;
				inWater = false;
				hbAttack.enabled = false;
				state = State_Default;
			}
		}
	}
	/// <summary>
	/// The ice block sprites are created once, guarded by frozen, and only while freezeTimer is
	/// positive.
	/// </summary>
	void State_Frozen() {
		// For freezing mechanic
		if (frozen == false) {
			if (freezeTimer > 0.0f) {
				iceBlockBack = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
				iceBlockBack.parentObject = this;
				iceBlockBack.yOffset = 6;
				iceBlock = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
				iceBlock.parentObject = this;
				iceBlock.yOffset = 6;

				frozen = true;
			}
		}

		InteractWithObjects();
		ShaderUpdate();
	}
	void State_Death() {
		// Gravity of 0.3 per unit, plus whatever velocity it had at death, carries it until a
		// 24-radius terrain check succeeds.
		velocity.y -= 0.3f * FPStage.deltaTime;

		position.x += velocity.x*FPStage.deltaTime;
		position.y += velocity.y*FPStage.deltaTime;

		if (FPCollision.CheckTerrainCircle(this, 24.0f) == true) {
			// An in-place Fisher–Yates shuffle, so each debris slot gets a random sprite.
			for (int i = 0; i < debrisSprites.Length; ++i) {
				Sprite tempSprite = debrisSprites[i];
				int swap = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[swap];
				debrisSprites[swap] = tempSprite;
			}

			for (int i = 0; i < debrisSprites.Length; ++i) {
				Action_Debris(i);
			}

			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);

			FPAudio.PlaySfx(sfxExplode);
		}
		ShaderUpdate();
	}
	/// <summary>
	/// The speed is −8 + (slot + 0.5)·(16 / count) plus ±8 jitter; with 4 sprites the slot centres
	/// are −6, −2, 2 and 6. Upward speed is 8–20 minus 0.75·|vx|, so at vx 6 it falls between 3.5
	/// and 15.5.
	/// </summary>
	void Action_Debris(int sprite) {
		// Blowing up - Debris pieces
		Debris tempDebris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
		tempDebris.velocity.x = Random.Range(-8.0f, 8.0f)-8.0f+(sprite+0.5f)*(16.0f/debrisSprites.Length);
		tempDebris.velocity.y = Random.Range(8.0f, 20.0f)-Mathf.Abs(tempDebris.velocity.x)*0.75f;
		tempDebris.gravityStrength = -0.7f;
		tempDebris.debrisSprite = debrisSprites[sprite];
		tempDebris.playSound = true;
	}
}
