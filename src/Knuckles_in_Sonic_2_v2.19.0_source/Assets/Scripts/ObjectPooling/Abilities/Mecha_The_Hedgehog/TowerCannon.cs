/*
 * A ground cannon enemy that alternates between idling and firing volleys of projectiles, turning
 * around before each volley. Update runs a state delegate: State_Default, State_Shooting,
 * State_Frozen or State_Death. Each of these states calls ShaderUpdate for the hit-flash material,
 * and all but State_Death first call InteractWithObjects to react to damage. The idle and shooting
 * states share shootTimer as their clock and reset it whenever they hand over to each other. A
 * weak point hit leads to State_Death, which scatters shuffled debris, three crystals and an
 * explosion in one call and removes the cannon from the stage.
 */
using UnityEngine;

public class TowerCannon : FPBase360Enemy {
	public static int classID;

	private Renderer render;
	private float flashTime;
	private bool flashing;

	/// <summary>
	/// Counts projectiles in the current volley and is reset to zero when a volley starts and when
	/// it ends.
	/// </summary>
	private int shotsFired;

	[HideInInspector] public Animator animator;

	[Header("TowerCannon Settings")]
	public RuntimeAnimatorController projectileAnimator;
	public float shotVelocityX = 7.0f;
	public float shotVelocityY;
	public int shotsToFire;
	/// <summary>
	/// Counts up in FPStage.deltaTime units. Past 50 the idle state turns the cannon, and during a
	/// volley it spaces the shots.
	/// </summary>
	public float shootTimer;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	/// <summary>
	/// Outlines the weak point and block hitboxes when the object is selected in the editor. Each
	/// box's left, right, top and bottom are offsets from the transform position.
	/// </summary>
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

		// Block hitbox
		if (hbBlock.visible) {
			Gizmos.color = new Color (0.0f, 0.75f, 0.0f, 1.0f);

			p1.x = transform.position.x + hbBlock.left;
			p2.x = transform.position.x + hbBlock.right;
			p1.y = transform.position.y + hbBlock.top;
			p2.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine (p1, p2);

			p1.x = transform.position.x + hbBlock.left;
			p2.x = transform.position.x + hbBlock.right;
			p1.y = transform.position.y + hbBlock.bottom;
			p2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine (p1, p2);

			p1.x = transform.position.x + hbBlock.left;
			p2.x = transform.position.x + hbBlock.left;
			p1.y = transform.position.y + hbBlock.top;
			p2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine (p1, p2);

			p1.x = transform.position.x + hbBlock.right;
			p2.x = transform.position.x + hbBlock.right;
			p1.y = transform.position.y + hbBlock.top;
			p2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine (p1, p2);
		}
	}

	void Start () {
		state = new FPObjectState (State_Default);

		animator = GetComponent<Animator> ();
		// Only the left-facing idle clip is set at spawn, and State_Default replays the matching
		// idle clip every frame.
		if (direction == FPDirection.FACING_LEFT)
			animator.Play ("Left");

		render = GetComponentInParent<Renderer> ();

		base.Start ();
		classID = FPStage.RegisterObjectType (gameObject, GetType ().Name);
		objectID = classID;
	}

	void Update () {
		// Invincibility counts down in stage time whatever the state. States run only once FPStage
		// reports that objects are registered.
		if (this.invincibility > 0.0f)
			this.invincibility -= FPStage.deltaTime;

		if (FPStage.objectsRegistered && state != null)
			state ();
	}

	void InteractWithObjects () {
		// Any other DamageCheck result, including no hit, leaves the state unchanged.
		switch (DamageCheck ()) {
		case 1: // Hit by standard hitbox
			flashTime = 2.0f;
			break;
		case 3: // Hit by block hitbox
			FPAudio.PlaySfx (sfxBlock);
			break;
		case 2: // Hit by weak point hitbox
			flashTime = 2.0f;
			FPAudio.PlaySfx (sfxKO);
			state = new FPObjectState (State_Death);
			this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		case 4: // Hit by ice hitbox
			// Health is pinned to 1 and the animator stopped while State_Frozen runs.
			health = 1.0f;
			state = new FPObjectState (State_Frozen);
			animator.speed = 0.0f;
			break;
		}
	}

	/// <summary>
	/// The this != null test uses Unity's overloaded equality, so a destroyed cannon skips the
	/// material work. Materials are swapped only on transitions: index 1 while flashTime counts
	/// down, then index 0 once it runs out, with flashing recording which one is set.
	/// </summary>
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
		shootTimer += FPStage.deltaTime;
		// After 50 idle units the facing flips and a volley starts. The turn clip is chosen from
		// the new facing, so a cannon now facing left plays Right_Turn.
		if (shootTimer > 50.0f) {
			shootTimer = 0.0f;
			shotsFired = 0;
			direction = direction ^ FPDirection.FACING_RIGHT;
			if (direction == FPDirection.FACING_LEFT)
				animator.Play ("Right_Turn");
			else
				animator.Play ("Left_Turn");
			state = new FPObjectState (State_Shooting);
		} else {
			if (direction == FPDirection.FACING_LEFT)
				animator.Play ("Left");
			else
				animator.Play ("Right");
		}

		InteractWithObjects ();
		ShaderUpdate ();

		// Gravity of 0.375 per unit applies while airborne. On the ground vertical speed is
		// cleared, and groundVel is zeroed every frame so the cannon never moves sideways.
		if (!onGround) {
			velocity.y -= 0.375f * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		} else
			velocity.y = 0.0f;
		groundVel = 0.0f;

		Process360Movement ();
	}

	void State_Shooting () {
		shootTimer += FPStage.deltaTime;

		// If shotsToFire is zero or less, the volley ends on the first shooting frame.
		if (shotsFired < shotsToFire) {
			// Shots begin after 15 units and fire each time the timer crosses a multiple of 6,
			// which shows up as Repeat wrapping to a smaller value. For example, with deltaTime
			// 0.5 the timer goes from 17.75 to 18.25, Repeat gives 5.75 and then 0.25, and one
			// shot fires. Shots therefore land at 18, 24, 30 and so on.
			if (shootTimer > 15.0f && Mathf.Repeat (shootTimer, 6.0f) < Mathf.Repeat (shootTimer - FPStage.deltaTime, 6.0f)) {
				// Spawned 16 units above the cannon, then pushed 40 units along the facing below.
				ProjectileBasic newShot = (ProjectileBasic)FPStage.CreateStageObject (ProjectileBasic.classID, position.x, position.y + 16.0f);
				newShot.animatorController = projectileAnimator;
				newShot.animator = newShot.GetComponent<Animator> ();
				newShot.animator.runtimeAnimatorController = newShot.animatorController;
				newShot.direction = direction;
				newShot.angle = 0.0f;
				newShot.velocity.y = shotVelocityY;
				newShot.explodeType = FPExplodeType.WHITEBURST;
				newShot.sfxExplode = sfxProjectileHit;
				newShot.parentObject = this;

				newShot.faction = faction;

				if (direction == FPDirection.FACING_LEFT) {
					newShot.position.x -= 40.0f;
					newShot.velocity.x = -shotVelocityX;
				} else {
					newShot.position.x += 40.0f;
					newShot.velocity.x = shotVelocityX;
				}

				FPAudio.PlaySfx (sfxShoot);
				shotsFired++;
			}
		} else {
			shootTimer = 0.0f;
			shotsFired = 0;
			state = new FPObjectState (State_Default);
		}

		InteractWithObjects ();
		ShaderUpdate ();

		if (!onGround) {
			velocity.y -= 0.375f * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		} else
			velocity.y = 0.0f;
		groundVel = 0.0f;

		Process360Movement ();
	}

	void State_Frozen () {
		if (!frozen && freezeTimer > 0.0f) {
			iceBlockBack = Instantiate (FPResources.childSprite [1]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3 (1.0f, 1.25f, 1.0f);

			iceBlock = Instantiate (FPResources.childSprite [0]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3 (1.0f, 1.25f, 1.0f);

			frozen = true;
		}

		InteractWithObjects ();
		ShaderUpdate ();
	}

	void State_Death () {
		// A Fisher–Yates shuffle in which each slot swaps with a random slot at or after it (the
		// int Random.Range excludes its upper bound). This randomises which sprite lands in which
		// horizontal spread bin of Action_Debris.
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

		ShaderUpdate ();
	}

	void Action_ReleaseCrystals () {
		// Angles of 55, 90 and 125 degrees give three crystals in an upward fan at speed 5. For
		// example, 55 degrees gives a velocity of about (2.87, 4.10).
		for (float i = 55.0f; i <= 125.0f; i += 35.0f) {
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject (ItemCrystal.classID, position.x, position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos (i * Mathf.Deg2Rad) * 5.0f;
			crystal.velocity.y = Mathf.Sin (i * Mathf.Deg2Rad) * 5.0f;
		}
	}

	void Action_Debris (int sprite) {
		Debris debris = (Debris)FPStage.CreateStageObject (Debris.classID, position.x, position.y);
		// Horizontal speed is split into equal bins by index. With 4 sprites the bin centres are
		// -6, -2, 2 and 6, each jittered by up to ±8. Vertical speed is 8 to 20 minus three
		// quarters of the horizontal speed, so pieces thrown wide rise less.
		debris.velocity.x = UnityEngine.Random.Range (-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
		debris.velocity.y = UnityEngine.Random.Range (8.0f, 20.0f) - Mathf.Abs (debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites [sprite];
		debris.playSound = true;
	}
}
