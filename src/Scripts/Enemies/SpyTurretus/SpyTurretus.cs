/*
 * An enemy that sways sideways on a sine path around its spawn point while its base height drifts
 * up and down between fixed bounds. It keeps turning to face the nearest player, and when its shot
 * timer runs out with that player in range, it opens and fires two projectiles. Update runs the
 * current state delegate, and each state ends with InteractWithObjects followed by ShaderUpdate.
 * Damage results switch it into the frozen or death state. The death state falls and spins until
 * it touches terrain, then bursts into debris and an explosion.
 */
using UnityEngine;

public class SpyTurretus : FPBaseEnemy {
	// Set these in the inspector
	[Header("SpyTurretus Settings")]
	public float patrolWidth;
	public float patrolHeight;
	public float patrolSpeedX;
	public float patrolSpeedY;
	public float patrolOffsetX;
	public float patrolOffsetY;
	public RuntimeAnimatorController projectileAnimator;
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	[HideInInspector]
	public Animator animator;
	
	// Local variables
	Vector2 start;
	Vector2 target;
	/// <summary>
	/// Base height before Levitate adds its bob; the patrol bounds and the firing window both test
	/// this value, not position.y.
	/// </summary>
	float actualY;
	/// <summary>
	/// Half-height of the vertical window around the player's y in which the turret will open fire.
	/// </summary>
	float targetSensitivity = 20;
	
	/// <summary>
	/// Counts down in State_Default; State_Shooting counts it up from 0 and uses it to time its
	/// phases.
	/// </summary>
	float shootTimer = 30;
	public float shotVelocityX = 7;
	public float shotVelocityY = 6;
	
	float flashTime;
	bool flashing;
	bool hasShot;
	
	Renderer render;

	/// <summary>
	/// Set by FPStage.RegisterObjectType in Start and shared by every instance.
	/// </summary>
	public static int classID;
	
	private void OnDrawGizmosSelected() {
		Vector3 a;
		a.z = 0;
		Vector3 b;
		b.z = 0;
		
		// Draws the weakpoint box as four edges, offset from the transform position.
		if(hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			a.x = transform.position.x + hbWeakpoint.left; b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top; b.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.left; b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.bottom; b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.left; b.x = transform.position.x + hbWeakpoint.left;
			a.y = transform.position.y + hbWeakpoint.top; b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbWeakpoint.right; b.x = transform.position.x + hbWeakpoint.right;
			a.y = transform.position.y + hbWeakpoint.top; b.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(a, b);
		}
		
		// Debug Patrol Bounds
		Gizmos.color = new Color(1, 1, 1, 1);
		Vector3 left;
		left.z = 0;
		Vector3 right;
		right.z = 1;
		right.y = patrolHeight * 2;
		right.x = patrolWidth * 2;
		left.y = transform.position.y;
		left.x = transform.position.x;
		Gizmos.DrawWireCube(left, right);
	}
	
	// Runs when object is created
	void Start () {
		start.x = transform.position.x;
		start.y = transform.position.y;
		actualY = transform.position.y;
		
		// Patrol starts moving downward; State_Default reverses this at the bounds.
		velocity.y = -patrolSpeedY;
		
		state = new FPObjectState(State_Default);
		
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		
		base.Start();
		
		// Register this object type
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}
	
	void Update () {
		// Tick invincibility
		if(invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}
		
		// Call the state method
		if(FPStage.objectsRegistered) {
			if(state != null) {
				state();
			}
		}
		
		if(direction == FPDirection.FACING_RIGHT) {
			scale.x = 1;
		}else{
			scale.x = -1;
		}
	}
	
	void InteractWithObjects() {
		// A result of 1 only flashes. A result of 2 flashes, plays KO and switches to death, and
		// stays always active so the fall keeps running. A result of 4 freezes with health 1 and
		// the animator paused. Any other result changes nothing.
		switch(DamageCheck()) {
		case 1:
			flashTime = 2;
			break;
		case 2:
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);
			// Die
			state = new FPObjectState(State_Death);
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			invincibility = 20;
			break;
		case 4:
			health = 1;
			state = new FPObjectState(State_Frozen);
			animator.speed = 0;
			break;
		}
	}
	
	void ShaderUpdate() {
		// Unity's object check skips the material work once the object has been destroyed, as
		// State_Death does just before calling this.
		if(this) {
			if(flashTime > 0) {
				flashTime -= FPStage.deltaTime;
				// The material is swapped only when flashing changes, not on every frame.
				if(!flashing && GetComponentInParent<Renderer>()) {
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}else{
				if(flashing && GetComponentInParent<Renderer>()) {
					render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					flashing = false;
				}
			}
		}
	}
	
	public void Action_PlaySound(AudioClip sfx) {
		FPAudio.PlaySfx(sfx);
	}
	
	/* ---------- ROUTINES ---------- */
	
	void State_Default() {
		// Patrol
		actualY += velocity.y * FPStage.deltaTime;
		
		shootTimer -= FPStage.deltaTime;
		
		Levitate();
		
		// The range test uses the target stored by the previous frame's tracking, which runs
		// further down. If the player is out of range, the timer keeps going below zero and the
		// test repeats each frame.
		if(shootTimer <= 0) {
			// Check player positions and open up
			if(position.x > target.x-250 && position.x < target.x+250 && actualY > target.y-targetSensitivity && actualY < target.y+targetSensitivity) {
				shootTimer = 0;
				hasShot = false;
				animator.Play("Open");
				state = new FPObjectState(State_Shooting);
			}
		}
		
		// Direction flips only while moving outward past a bound, so an overshoot cannot flip it
		// back and forth.
		if((velocity.y > 0 && actualY > start.y + patrolHeight) || (velocity.y < 0 && actualY < start.y - patrolHeight)) {
			velocity.y = velocity.y * -1;
		}
		
		// Track the player
		FPBaseObject player = null;
		float closestPlayer = 10000;
		while(FPStage.ForEach(FPPlayer.classID, ref player)) {
			float distance = Mathf.Abs(player.position.x - position.x);
			if(distance < closestPlayer) {
				closestPlayer = distance;
				if(player.position.x < position.x) {
					direction = FPDirection.FACING_LEFT;
				}else{
					direction = FPDirection.FACING_RIGHT;
				}
				target.x = player.position.x;
				target.y = player.position.y;
			}
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Shooting() {
		Levitate();
		
		shootTimer += FPStage.deltaTime;
		
		// The first shot fires after 22.5, 28 units ahead of the turret. The second fires once
		// after 40, 16 units behind it, and jumping the timer to 100 keeps it from repeating.
		// After 120 the turret closes and re-arms at 30.
		if(!hasShot && shootTimer > 22.5f) {
			if(direction == FPDirection.FACING_RIGHT) {
				Shoot(28);
			}else{
				Shoot(-28);
			}
			hasShot = true;
		}
		
		if(shootTimer > 40 && shootTimer < 100) {
			if(direction == FPDirection.FACING_RIGHT) {
				Shoot(-16);
			}else{
				Shoot(16);
			}
			shootTimer = 100;
		}
		
		if(shootTimer > 120) {
			shootTimer = 30;
			animator.Play("Close");
			state = new FPObjectState(State_Default);
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	/// <summary>
	/// x = start.x + sin(patrolOffsetX°)·patrolWidth; for example, width 100 at 90° puts it at
	/// start.x + 100. Both phases wrap at 360, and y bobs 8 units at 4° per time unit.
	/// </summary>
	void Levitate() {
		patrolOffsetX += FPStage.deltaTime * patrolSpeedX;
		if(patrolOffsetX >= 360f) {
			patrolOffsetX -= 360;
		}
		position.x = start.x + Mathf.Sin(Mathf.Deg2Rad * patrolOffsetX) * patrolWidth;
		
		patrolOffsetY += FPStage.deltaTime * 4;
		if(patrolOffsetY >= 360f) {
			patrolOffsetY -= 360;
		}
		position.y = actualY + Mathf.Sin(Mathf.Deg2Rad * patrolOffsetY) * 8;
	}
	
	/// <summary>
	/// The spawn point is position.x + xOffset, then moved a further 32 units the way it faces.
	/// Facing right, Shoot(28) lands at +60 and Shoot(-16) at +16. The burst stays at the unshifted
	/// point.
	/// </summary>
	void Shoot(float xOffset) {
		ProjectileBasic projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + xOffset, position.y);
		projectile.animatorController = projectileAnimator;
		projectile.animator = projectile.GetComponent<Animator>();
		projectile.animator.runtimeAnimatorController = projectile.animatorController;
		projectile.direction = direction;
		projectile.angle = 0;
		projectile.velocity.y = shotVelocityY;
		
		projectile.explodeType = FPExplodeType.WHITEBURST;
		projectile.sfxExplode = sfxProjectileHit;
		
		projectile.parentObject = this;
		projectile.faction = this.faction;
		
		if(direction == FPDirection.FACING_LEFT) {
			projectile.position.x -= 32;
			projectile.velocity.x = -shotVelocityX;
		} else {
			projectile.position.x += 32;
			projectile.velocity.x = shotVelocityX;
		}
		
		WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x + xOffset, position.y);
		whiteBurst.scale.x = 0.5f;
		
		FPAudio.PlaySfx(sfxShoot);
	}
	
	void State_Frozen() {
		// The frozen flag stops the ice blocks from being created twice.
		if(!frozen && freezeTimer > 0) {
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Death() {
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;
		
		// While dying, a result of 2 only flashes again, but a result of 4 can still freeze it.
		switch(DamageCheck()) {
		case 2:
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);
			frozen = false;
			break;
		case 4:
			health = 1;
			state = new FPObjectState(State_Frozen);
			animator.speed = 0;
			break;
		}
		
		if(FPCollision.CheckTerrainCircle(this, 24)) {
			// Shuffles debrisSprites in place, so each debris index gets a random sprite.
			for(int i = 0; i < debrisSprites.Length; i++) {
				Sprite swap = debrisSprites[i];
				int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = swap;
			}
			for(int i = 0; i < debrisSprites.Length; i++) {
				Action_Debris(i);
			}
			
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			
			FPAudio.PlaySfx(sfxExplode);
		}
		
		ShaderUpdate();
	}
	
	/// <summary>
	/// Base x speed spreads pieces by index as (i+0.5)·16/n − 8, which gives −6, −2, 2 and 6 for
	/// four pieces, plus a random ±8. Upward speed drops by 0.75·|vx|, so wider pieces fly lower.
	/// </summary>
	void Action_Debris(int sprite) {
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite+0.5f)*(16f/debrisSprites.Length);
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x)*0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
