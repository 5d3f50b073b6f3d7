/*
 * A flying enemy that patrols on a sine-wave path, circled by a ring of orb sprites, and
 * periodically traps the nearest player between pairs of orbs joined by lasers. State_Default
 * moves the body, spins the orbs, picks the target and starts an attack. State_Shooting runs a
 * timed aim, charge, sweep and recall sequence, driven by shootTimer and the blend factor
 * snapRatio. Laser i uses orbs 2i and 2i+1, childLaser[i], hbLaser[i] and targetCoordinates[i]. A
 * weak point hit drops the enemy, which explodes on touching terrain.
 */
using UnityEngine;

public class Traumagotcha : FPBaseEnemy {
	public static int classID;

	private float flashTime;
	private bool flashing;

	/// <summary>
	/// Nearest player by horizontal distance, refreshed on every idle frame. An attack needs it and
	/// returns to idle if it is null.
	/// </summary>
	private FPPlayer targetPlayer;

	private bool playSound;

	/// <summary>
	/// Spawn position, which the patrol is centred on.
	/// </summary>
	private Vector2 startPos;

	/// <summary>
	/// Phase in degrees of the vertical bob, kept in [0, 360).
	/// </summary>
	private float patrolStep;

	[HideInInspector] public Animator animator;

	[Header("Traumagotcha Settings")]
	public float patrolWidth;
	public float patrolHeight;
	public FPChildSprite[] childOrb;
	public FPChildSprite[] childLaser;
	public FPHitBox[] hbLaser;
	/// <summary>
	/// Offsets from the player where each laser aims. Scaled by -0.2, the same values become the
	/// sweep velocity.
	/// </summary>
	public Vector2[] targetCoordinates;
	public Sprite orbSpriteOff;
	public Sprite orbSpriteOn;

	/// <summary>
	/// start holds the orb offsets when an attack begins, and end holds their last aimed or swept
	/// offsets. snapRatio blends orbit positions toward attack positions, rising and falling by
	/// 0.05 per unit.
	/// </summary>
	private Vector2[] start;
	private Vector2[] end;
	private Vector2[] targetVelocity;
	private float snapRatio;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxLaserSet;
	public AudioClip sfxLaserGo;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	private Renderer render;

	/// <summary>
	/// Starts at 50, so the first attack can come 50 units after spawn rather than 100.
	/// </summary>
	private float shootTimer = 50.0f;

	private void OnDrawGizmosSelected () {
		Vector3 p1;
		p1.z = 0.0f;
		Vector3 p2;
		p2.z = 0.0f;

		// Weakpoint hitbox
		if (hbWeakpoint.visible) {
			Gizmos.color = new Color (0.75f, 0.0f, 0.0f, 1.0f);

			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine (p1, p2);

			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.bottom;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (p1, p2);

			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.left;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (p1, p2);

			p1.x = transform.position.x + hbWeakpoint.right;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine (p1, p2);
		}

		// Patrol area
		Gizmos.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		// The box is centred on the current transform position, 2 × patrolWidth by 2 ×
		// patrolHeight, so it matches the patrol range only while the enemy is at its spawn point.
		Vector3 center;
		center.z = 0.0f;
		Vector3 size;
		size.z = 1.0f;
		size.y = patrolHeight * 2.0f;
		size.x = patrolWidth * 2.0f;
		center.y = transform.position.y;
		center.x = transform.position.x;
		Gizmos.DrawWireCube (center, size);
	}

	void Start () {
		state = new FPObjectState (State_Default);

		startPos.x = transform.position.x;
		startPos.y = transform.position.y;

		// Prefab references in both arrays are replaced with live instances parented to this
		// enemy, and the lasers start hidden.
		for (int i = 0; i < childOrb.Length; i++) {
			childOrb [i] = Instantiate (childOrb [i]);
			childOrb [i].parentObject = this;
		}

		for (int i = 0; i < childLaser.Length; i++) {
			childLaser [i] = Instantiate (childLaser [i]);
			childLaser [i].parentObject = this;
			childLaser [i].childSprite = childLaser [i].GetComponent<SpriteRenderer> ();
			childLaser [i].childSprite.enabled = false;
		}

		animator = GetComponent<Animator> ();
		render = GetComponentInParent<Renderer> ();

		base.Start ();
		classID = FPStage.RegisterObjectType (gameObject, GetType ().Name);
		objectID = classID;
	}

	void Update () {
		if (this.invincibility > 0.0f)
			this.invincibility -= FPStage.deltaTime;

		if (FPStage.objectsRegistered && state != null)
			state ();

		// Facing is applied through scale.x after the state has run, so a direction change made
		// this frame shows at once.
		if (direction == FPDirection.FACING_LEFT)
			scale.x = -1.0f;
		else
			scale.x = 1.0f;
	}

	void InteractWithObjects () {
		switch (DamageCheck ()) {
		case 1: // Hit by standard hitbox
			flashTime = 2.0f;
			break;
		case 2: // Hit by weak point hitbox
			flashTime = 2.0f;

			// The lasers are destroyed. The orbs are detached and flung with half the body's
			// velocity plus up to ±2 per axis, then their slots are nulled.
			for (int i = 0; i < childLaser.Length; i++) {
				if (childLaser [i] != null)
					Destroy (childLaser [i].gameObject);
			}

			for (int i = 0; i < childOrb.Length; i++) {
				if (childOrb [i] != null) {
					childOrb [i].detachFromParent = true;
					childOrb [i].parentObject = null;
					childOrb [i].velocity.x = velocity.x * 0.5f + Random.Range(-2.0f, 2.0f);
					childOrb [i].velocity.y = velocity.y * 0.5f + Random.Range(-2.0f, 2.0f);
					childOrb [i] = null;
				}
			}

			FPAudio.PlaySfx (sfxKO);
			state = new FPObjectState (State_Death);
			this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			this.invincibility = 20.0f;
			break;
		case 4: // Hit by ice hitbox
			for (int i = 0; i < childLaser.Length; i++) {
				if (childOrb [i] != null)
					childLaser [i].childSprite.enabled = false;
			}
			health = 1.0f;
			state = new FPObjectState (State_Frozen);
			animator.speed = 0.0f;
			break;
		}
	}

	void ShaderUpdate () {
		if (this != null) {
			if (flashTime > 0.0f && GetComponentInParent<Renderer> () != null) {
				flashTime -= FPStage.deltaTime;
				if (!flashing) {
					render.material = FPResources.material [1];
					flashing = true;
				}
			} else if (flashing && GetComponentInParent<Renderer> () != null) {
				render.material = FPResources.material [0];
				flashing = false;
			}
		}
	}

	void State_Default () {
		// Speed 2 toward the facing. The facing reverses only once the enemy is past startPos ±
		// patrolWidth, so it overshoots by up to one step.
		if (direction == FPDirection.FACING_LEFT)
			velocity.x = -2.0f;
		else
			velocity.x = 2.0f;

		if (position.x < startPos.x - patrolWidth)
			direction = FPDirection.FACING_RIGHT;
		else if (position.x > startPos.x + patrolWidth)
			direction = FPDirection.FACING_LEFT;

		position.x += velocity.x * FPStage.deltaTime;
		// Height follows a sine around startPos.y. The phase advances 3 degrees per unit, so one
		// bob takes 120 units.
		position.y = startPos.y + Mathf.Sin (Mathf.Deg2Rad * patrolStep) * patrolHeight;
		patrolStep += 3.0f * FPStage.deltaTime;

		if (patrolStep >= 360.0f)
			patrolStep -= 360.0f;

		for (int i = 0; i < childOrb.Length; i++) {
			// Orbs come in groups of four. i % 4 adds 30 degrees of phase and 6 (horizontal) and 8
			// (vertical) of radius per step, and i / 4 puts the next group 180 degrees round. For
			// example, i = 5 gets phase +210 degrees and radii 30 and 40. The -8 × shootTimer term
			// spins the ring, and ±16 shifts it by facing.
			childOrb [i].xOffset = Mathf.Cos (Mathf.Deg2Rad * ((shootTimer * -8.0f) + (i % 4 * 30) + (i / 4 * 180))) * (24.0f + (i % 4 * 6));

			if (direction == FPDirection.FACING_LEFT)
				childOrb [i].xOffset += 16.0f;
			else
				childOrb [i].xOffset -= 16.0f;

			childOrb [i].yOffset = Mathf.Sin (Mathf.Deg2Rad * ((shootTimer * -8.0f) + (i % 4 * 30) + (i / 4 * 180))) * (32.0f + (i % 4 * 8));
		}

		shootTimer += FPStage.deltaTime;

		// An attack saves the orb offsets into start and turns each targetCoordinates entry into a
		// sweep velocity. Activation becomes ALWAYS_ACTIVE for the attack and goes back to
		// XY_RANGE when it ends.
		if (shootTimer > 100.0f && targetPlayer != null) {
			shootTimer = 0.0f;
			animator.Play ("Shooting");

			start = new Vector2[childOrb.Length];

			for (int i = 0; i < start.Length; i++) {
				start [i].x = childOrb [i].xOffset;
				start [i].y = childOrb [i].yOffset;
			}

			targetVelocity = new Vector2[targetCoordinates.Length];

			for (int i = 0; i < targetVelocity.Length; i++) {
				targetVelocity [i].x = targetCoordinates [i].x * -0.2f;
				targetVelocity [i].y = targetCoordinates [i].y * -0.2f;
			}

			end = new Vector2[childOrb.Length];

			state = new FPObjectState (State_Shooting);
			this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			FPAudio.PlaySfx (sfxShoot);
		}

		// The search runs after the attack check, so an attack started this frame uses last
		// frame's target. On a tie in distance, the earlier player is kept.
		FPBaseObject obj = null;
		float dist = 10000.0f;

		while (FPStage.ForEach (FPPlayer.classID, ref obj)) {
			FPPlayer player = (FPPlayer)obj;
			float testDist = Mathf.Abs (obj.position.x - position.x);

			if (testDist < dist) {
				dist = testDist;
				targetPlayer = player;
			}
		}

		InteractWithObjects ();
		ShaderUpdate ();
	}


	/// <summary>
	/// The timeline in units is 0 to 70 aim, 70 to 100 charge, 100 to 115 sweep, hold until 140,
	/// then recall. snapRatio caps at 1 after 20 units. After 140 it falls at the same rate, and
	/// the state ends when it reaches 0.
	/// </summary>
	void State_Shooting () {
		if (targetPlayer != null) {
			shootTimer += FPStage.deltaTime;

			if (shootTimer < 70.0f) {
				for (int i = 0; i < targetCoordinates.Length; i++) {
					// The laser sits at the player's position plus its target offset, measured
					// relative to this enemy. Its two orbs blend from their saved orbit spots
					// toward points 60 units either side of the laser, and the laser appears once
					// the blend is complete.
					Vector2 target = new Vector2 (-position.x + targetPlayer.position.x + targetCoordinates [i].x, -position.y + targetPlayer.position.y + targetCoordinates [i].y);
					childLaser [i].xOffset = target.x;
					childLaser [i].yOffset = target.y;

					if (snapRatio >= 1.0f) {
						Animator anim = childLaser [i].GetComponent<Animator> ();
						anim.Play ("Laser");
						childLaser [i].childSprite.enabled = true;
					}

					childOrb [i * 2].xOffset = start [i * 2].x * (1.0f - snapRatio) + (target.x - 60.0f) * snapRatio;
					childOrb [i * 2].yOffset = start [i * 2].y * (1.0f - snapRatio) + target.y * snapRatio;

					childOrb [i * 2 + 1].xOffset = start [i * 2 + 1].x * (1.0f - snapRatio) + (target.x + 60.0f) * snapRatio;
					childOrb [i * 2 + 1].yOffset = start [i * 2 + 1].y * (1.0f - snapRatio) + target.y * snapRatio;

					end [i * 2].y = childOrb [i * 2].yOffset;
					end [i * 2 + 1].y = childOrb [i * 2 + 1].yOffset;
				}

				// Cleared here and set on entering the charge phase, so the set sound plays once
				// there. It is then cleared again in the sweep, so the go sound also plays once.
				playSound = false;
			} else if (shootTimer >= 70.0f && shootTimer < 100.0f) {
				if (!playSound) {
					playSound = true;
					FPAudio.PlaySfx (sfxLaserSet);
				}

				for (int i = 0; i < targetCoordinates.Length; i++) {
					childLaser [i].childSprite.enabled = true;

					if (direction == FPDirection.FACING_RIGHT) {
						// Each laser hitbox is 120 wide and 20 tall. Facing left, it is built
						// around the negated x offset. For example, an offset of 80 spans 20 to
						// 140 facing right and -140 to -20 facing left.
						hbLaser [i].left = childLaser [i].xOffset - 60.0f;
						hbLaser [i].right = childLaser [i].xOffset + 60.0f;
					} else {
						hbLaser [i].left = -childLaser [i].xOffset - 60.0f;
						hbLaser [i].right = -childLaser [i].xOffset + 60.0f;
					}
					hbLaser [i].bottom = childLaser [i].yOffset - 10.0f;
					hbLaser [i].top = childLaser [i].yOffset + 10.0f;
					hbLaser [i].enabled = true;

					// shootTimer % 6 adds a sawtooth from -3 to +3 around the saved height,
					// shaking the laser and both orbs together.
					childLaser [i].yOffset = end [i * 2].y - 3.0f + shootTimer % 6.0f;
					childOrb [i * 2].yOffset = end [i * 2].y - 3.0f + shootTimer % 6.0f;
					childOrb [i * 2 + 1].yOffset = end [i * 2 + 1].y - 3.0f + shootTimer % 6.0f;
					childOrb [i * 2].childSprite.sprite = orbSpriteOn;
					childOrb [i * 2 + 1].childSprite.sprite = orbSpriteOn;
					Animator anim = childLaser [i].GetComponent<Animator> ();
					anim.Play ("Laser_Fire");
				}
			} else if (shootTimer >= 100.0f && shootTimer < 115.0f) {
				if (playSound) {
					playSound = false;
					FPAudio.PlaySfx (sfxLaserGo);
				}

				for (int i = 0; i < targetCoordinates.Length; i++) {
					// Lasers and orbs drift by targetVelocity. For a target offset of (100, 0)
					// that is -20 per unit, about 300 units over the 15-unit sweep. end records
					// where the orbs stop.
					childLaser [i].xOffset += targetVelocity [i].x * FPStage.deltaTime;
					childLaser [i].yOffset += targetVelocity [i].y * FPStage.deltaTime;

					childOrb [i * 2].xOffset += targetVelocity [i].x * FPStage.deltaTime;
					childOrb [i * 2].yOffset += targetVelocity [i].y * FPStage.deltaTime;
					childOrb [i * 2 + 1].xOffset += targetVelocity [i].x * FPStage.deltaTime;
					childOrb [i * 2 + 1].yOffset += targetVelocity [i].y * FPStage.deltaTime;

					childLaser [i].childSprite.enabled = true;

					if (direction == FPDirection.FACING_RIGHT) {
						hbLaser [i].left = childLaser [i].xOffset - 60.0f;
						hbLaser [i].right = childLaser [i].xOffset + 60.0f;
					} else {
						hbLaser [i].left = -childLaser [i].xOffset - 60.0f;
						hbLaser [i].right = -childLaser [i].xOffset + 60.0f;
					}
					hbLaser [i].bottom = childLaser [i].yOffset - 10.0f;
					hbLaser [i].top = childLaser [i].yOffset + 10.0f;
					hbLaser [i].enabled = true;

					end [i * 2].x = childOrb [i * 2].xOffset;
					end [i * 2].y = childOrb [i * 2].yOffset;
					end [i * 2 + 1].x = childOrb [i * 2 + 1].xOffset;
					end [i * 2 + 1].y = childOrb [i * 2 + 1].yOffset;
				}
			}

			// Each laser hitbox overlapping the player while the player's invincibilityTime is
			// zero or less adds one to healthDamage. It also spawns a spark three quarters of the
			// way from this enemy to the player, jittered by up to 20 units.
			for (int i = 0; i < hbLaser.Length; i++) {
				if (FPCollision.CheckOOBB (this, hbLaser [i], targetPlayer, targetPlayer.hbTouch) && targetPlayer.invincibilityTime <= 0.0f) {
					targetPlayer.healthDamage++;
					FPStage.CreateStageObject (HitSpark.classID, (targetPlayer.position.x * 3.0f + position.x) * 0.25f + Random.Range (-20.0f, 20.0f), (targetPlayer.position.y * 3.0f + position.y) * 0.25f + Random.Range (-20.0f, 20.0f));
				}
			}

			// After 140, the orbs sit between start and end at snapRatio, so as it falls they
			// glide back to the orbit positions saved when the attack began.
			if (shootTimer > 140.0f) {
				for (int i = 0; i < targetCoordinates.Length; i++) {
					childLaser [i].childSprite.enabled = false;
					hbLaser [i].enabled = false;
					childOrb [i * 2].xOffset = start [i * 2].x * (1.0f - snapRatio) + end [i * 2].x * snapRatio;
					childOrb [i * 2].yOffset = start [i * 2].y * (1.0f - snapRatio) + end [i * 2].y * snapRatio;
					childOrb [i * 2 + 1].xOffset = start [i * 2 + 1].x * (1.0f - snapRatio) + end [i * 2 + 1].x * snapRatio;
					childOrb [i * 2 + 1].yOffset = start [i * 2 + 1].y * (1.0f - snapRatio) + end [i * 2 + 1].y * snapRatio;
					childOrb [i * 2].childSprite.sprite = orbSpriteOff;
					childOrb [i * 2 + 1].childSprite.sprite = orbSpriteOff;
				}

				snapRatio = Mathf.Max (snapRatio - 0.05f * FPStage.deltaTime, 0.0f);

				if (snapRatio <= 0.0f) {
					shootTimer = 0.0f;
					animator.Play ("Default");
					state = new FPObjectState (State_Default);
					this.activationMode = FPActivationMode.XY_RANGE;
				}
			} else
				snapRatio = Mathf.Min (snapRatio + 0.05f * FPStage.deltaTime, 1.0f);

			InteractWithObjects ();
			ShaderUpdate ();
		} else {
			state = new FPObjectState (State_Default);
			this.activationMode = FPActivationMode.XY_RANGE;
		}
	}

	void State_Frozen () {
		// The ice block sprites are built only once, because frozen stops them being created
		// again.
		if (!frozen && freezeTimer > 0.0f) {
			iceBlockBack = Instantiate (FPResources.childSprite [1]);
			iceBlockBack.parentObject = this;

			iceBlock = Instantiate (FPResources.childSprite [0]);
			iceBlock.parentObject = this;

			frozen = true;
		}

		InteractWithObjects ();
		ShaderUpdate ();
	}

	void State_Death () {
		// The enemy falls under gravity of 0.3 per unit, spinning by deathSpinSpeed each frame,
		// and can still be hit. A further weak point hit clears frozen, and an ice hit sends it to
		// State_Frozen.
		velocity.y -= 0.3f * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		angle -= deathSpinSpeed;

		switch (DamageCheck ()) {
		case 2: // Hit by weak point hitbox
			flashTime = 2.0f;
			FPAudio.PlaySfx (sfxKO);
			frozen = false;
			break;
		case 4: // Hit by ice hitbox
			health = 1.0f;
			state = new FPObjectState (State_Frozen);
			animator.speed = 0.0f;
			break;
		}

		// It explodes only when a 24-unit circle around it touches terrain, and keeps falling
		// until then.
		if (FPCollision.CheckTerrainCircle (this, 24.0f)) {
			// Shuffles the sprites into the spread bins used by Action_Debris, swapping each slot
			// with a random slot at or after it.
			for (int i = 0; i < debrisSprites.Length; i++) {
				Sprite temp = debrisSprites [i];
				int rnd = UnityEngine.Random.Range (i, debrisSprites.Length);
				debrisSprites [i] = debrisSprites [rnd];
				debrisSprites [rnd] = temp;
			}

			for (int i = 0; i < debrisSprites.Length; i++) {
				Action_Debris (i);
			}

			Action_ReleaseCrystals ();

			FPStage.CreateStageObject (Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject (this);
			FPAudio.PlaySfx (sfxExplode);
		}

		ShaderUpdate ();
	}

	void Action_ReleaseCrystals () {
		// Angles 55, 90 and 125 give three crystals fanned upward at speed 5.
		for (float i = 55.0f; i <= 125.0f; i += 35.0f) {
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject (ItemCrystal.classID, position.x, position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos (i * Mathf.Deg2Rad) * 5.0f;
			crystal.velocity.y = Mathf.Sin (i * Mathf.Deg2Rad) * 5.0f;
		}
	}

	void Action_Debris (int sprite) {
		Debris debris = (Debris)FPStage.CreateStageObject (Debris.classID, position.x, position.y);
		// Each piece of debris raises the camera target's screen shake to at least 10 and never
		// lowers it.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
		// With 4 sprites the horizontal bin centres are -6, -2, 2 and 6, each jittered by ±8.
		// Vertical lift shrinks by three quarters of the horizontal speed.
		debris.velocity.x = Random.Range (-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
		debris.velocity.y = Random.Range (8.0f, 20.0f) - Mathf.Abs (debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites [sprite];
		debris.playSound = true;
	}
}
