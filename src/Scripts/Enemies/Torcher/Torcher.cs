/*
 * An enemy anchored at its spawn point whose position is recomputed every frame by rotating a
 * local offset through its angle. It idles with a small bob and frame animation. Every 90 time
 * units it winds up, then sends out projectiles that alternate between its angle and the opposite
 * direction. Separate base and gun child sprites are instantiated in Start and moved along with
 * it. Each state ends with InteractWithObjects, which places the body and applies damage, then
 * ShaderUpdate. On death it detaches the base, falls and spins, and explodes into debris when it
 * hits terrain.
 */
using UnityEngine;

public class Torcher : FPBaseEnemy {
	// Set these in the inspector
	[Header("Torcher Settings")]
	public RuntimeAnimatorController projectileAnimator;
	public float shotVelocityX;
	public float shotVelocityY;
	/// <summary>
	/// Prefab references that Start replaces with instances parented to this enemy.
	/// </summary>
	public FPChildSprite baseSprite;
	public FPChildSprite gunSprite;
	/// <summary>
	/// Indexed modulo their length, so each must be non-empty; gunFrames needs at least two entries
	/// because State_Shooting uses index 1.
	/// </summary>
	public Sprite[] headFrames;
	public Sprite[] baseFrames;
	public Sprite[] gunFrames;
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	[HideInInspector]
	public Vector2 offset;
	[HideInInspector]
	public Animator animator;
	
	// Local variables
	Vector2 start;
	
	/// <summary>
	/// Starts at 60 against the 90 threshold, so the first attack comes after 30 time units rather
	/// than 90.
	/// </summary>
	float shootTimer = 60;
	
	float flashTime;
	bool flashing;
	bool hasShot;
	
	SpriteRenderer spriteRenderer;
	/// <summary>
	/// Direction of the next projectile; it starts at angle and turns 180° after each shot.
	/// </summary>
	float shotAngle;
	
	Renderer render;

	public static int classID;
	
	private void OnDrawGizmosSelected() {
		Vector3 a;
		a.z = 0;
		Vector3 b;
		b.z = 0;
		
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
		
		if(hbBlock.visible) {
			Gizmos.color = new Color(0, 0.75f, 0, 1);
			a.x = transform.position.x + hbBlock.left; b.x = transform.position.x + hbBlock.right;
			a.y = transform.position.y + hbBlock.top; b.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbBlock.left; b.x = transform.position.x + hbBlock.right;
			a.y = transform.position.y + hbBlock.bottom; b.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbBlock.left; b.x = transform.position.x + hbBlock.left;
			a.y = transform.position.y + hbBlock.top; b.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbBlock.right; b.x = transform.position.x + hbBlock.right;
			a.y = transform.position.y + hbBlock.top; b.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(a, b);
		}
	}
	
	// Runs when object is created
	void Start () {
		start.x = transform.position.x;
		start.y = transform.position.y;
		
		state = new FPObjectState(State_Default);
		
		baseSprite = Instantiate(baseSprite);
		baseSprite.parentObject = this;
		
		gunSprite = Instantiate(gunSprite);
		gunSprite.parentObject = this;
		
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();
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
		
		// Adds offset rotated by angle to start. At angle 0 the position is start + offset; at 90°
		// it is (start.x − offset.y, start.y − offset.x).
		position.x = start.x + Mathf.Cos(angle * Mathf.Deg2Rad) * offset.x + Mathf.Sin(angle * Mathf.Deg2Rad) * -offset.y;
		position.y = start.y + Mathf.Cos(angle * Mathf.Deg2Rad) * offset.y + Mathf.Sin(angle * Mathf.Deg2Rad) * -offset.x;
		
		baseSprite.yOffset = -offset.y;
		
		// A result of 1 flashes and 3 plays the block sound. A result of 2 detaches the base
		// sprite so it stays behind, then switches to an always-active death. A result of 4
		// freezes with health 1.
		switch(DamageCheck()) {
		case 1:
			flashTime = 2;
			break;
		case 3:
			FPAudio.PlaySfx(sfxBlock);
			break;
		case 2:
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);
			// Die
			baseSprite.parentObject = null;
			state = new FPObjectState(State_Death);
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		case 4:
			health = 1;
			state = new FPObjectState(State_Frozen);
			animator.speed = 0;
			break;
		}
	}
	
	void ShaderUpdate() {
		if(this) {
			if(flashTime > 0) {
				flashTime -= FPStage.deltaTime;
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
	
	/* ---------- ROUTINES ---------- */
	
	void State_Default() {
		shootTimer += FPStage.deltaTime;
		// Bob and frame changes happen only in the first third of each 3-unit window; frame index
		// is floor(shootTimer/6) mod length, so timer 13 shows frame 2.
		if(Mathf.Repeat(shootTimer, 3f) <= 1f) {
			offset.y = Mathf.Sin(shootTimer * 12 * Mathf.Deg2Rad) * 1.5f;
			spriteRenderer.sprite = headFrames[(int)(shootTimer/6) % headFrames.Length];
			baseSprite.childSprite.sprite = baseFrames[(int)(shootTimer/6) % baseFrames.Length];
		}
		if(shootTimer > 90) {
			// Shoot
			shootTimer = 0;
			hasShot = false;
			offset.y = 0;
			spriteRenderer.sprite = headFrames[0];
			baseSprite.childSprite.sprite = baseFrames[0];
			shotAngle = angle;
			state = new FPObjectState(State_Shooting);
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Shooting() {
		shootTimer += FPStage.deltaTime;
		// Wind-up for the first 15 units, driven by sin(shootTimer·18°). At timer 5 the sine is 1,
		// which gives offset.y 10, body scale 0.9 by 1.1 and gun scale 0.75 by 1.25.
		if(shootTimer < 15) {
			offset.y = Mathf.Sin(shootTimer * 18 * Mathf.Deg2Rad) * 10;
			transform.localScale = new Vector3(Mathf.Sin(shootTimer * 18 * Mathf.Deg2Rad) * -0.1f + 1, Mathf.Sin(shootTimer * 18 * Mathf.Deg2Rad) * 0.1f + 1, 1);
			gunSprite.transform.localScale = new Vector3(Mathf.Sin(shootTimer * 18 * Mathf.Deg2Rad) * -0.25f + 1, Mathf.Sin(shootTimer * 18 * Mathf.Deg2Rad) * 0.25f + 1, 1);
		}else if(!hasShot) {
			// Shoot
			hasShot = true;
			FPAudio.PlaySfx(sfxShoot);
		}else{
			// Afterwards the body jitters around offset.y −10 with a squashed scale and shows gun
			// frame 1.
			offset.y = Mathf.Sin(shootTimer * 70 * Mathf.Deg2Rad) * 1f - 10;
			transform.localScale = new Vector3(Mathf.Sin(shootTimer * 70 * Mathf.Deg2Rad) * -0.025f + 1.1f, Mathf.Sin(shootTimer * 70 * Mathf.Deg2Rad) * 0.025f + 0.9f, 1);
			gunSprite.transform.localScale = new Vector3(Mathf.Sin(shootTimer * 70 * Mathf.Deg2Rad) * -0.025f + 1.25f, Mathf.Sin(shootTimer * 70 * Mathf.Deg2Rad) * 0.025f + 0.975f, 1);
			gunSprite.childSprite.sprite = gunFrames[1];
		}
		
		// Fires whenever Repeat wraps around, that is whenever shootTimer crosses a multiple of 3
		// after 15, so roughly one shot per 3 units until 60.
		if(shootTimer > 15 && Mathf.Repeat(shootTimer, 3f) < Mathf.Repeat(shootTimer - FPStage.deltaTime, 3f)) {
			// Dust appears 45 units out along shotAngle and moves at half the projectile's speed.
			Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + Mathf.Cos(shotAngle * Mathf.Deg2Rad) * 45f, position.y + Mathf.Sin(shotAngle * Mathf.Deg2Rad) * 45f);
			dust.parentObject = null;
			dust.velocity.x = Mathf.Cos(shotAngle * Mathf.Deg2Rad) * shotVelocityX * 0.5f;
			dust.velocity.y = Mathf.Sin(shotAngle * Mathf.Deg2Rad) * shotVelocityX * 0.5f;
			dust.xOffset = 0;
			dust.yOffset = 0;
			dust.scale = new Vector3(1, 1, 1);
			
			// Projectile spawns 50 units out and moves at shotVelocityX along shotAngle;
			// shotVelocityY is not used here.
			ProjectileBasic projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + Mathf.Cos(shotAngle * Mathf.Deg2Rad) * 50f, position.y + Mathf.Sin(shotAngle * Mathf.Deg2Rad) * 50f);
			projectile.animatorController = projectileAnimator;
			projectile.animator = projectile.GetComponent<Animator>();
			projectile.animator.runtimeAnimatorController = projectile.animatorController;
			projectile.direction = direction;
			projectile.angle = shotAngle;
			projectile.velocity.x = Mathf.Cos(shotAngle * Mathf.Deg2Rad) * shotVelocityX;
			projectile.velocity.y = Mathf.Sin(shotAngle * Mathf.Deg2Rad) * shotVelocityX;
			
			projectile.explodeType = FPExplodeType.NONE;
			projectile.sfxExplode = null;
			
			projectile.parentObject = this;
			projectile.faction = faction;
			
			shotAngle += 180f;
		}
		
		// Restores scales and gun frame, and points shotAngle back at angle for the next cycle.
		if(shootTimer > 60) {
			shootTimer = 0;
			transform.localScale = new Vector3(1, 1, 1);
			gunSprite.transform.localScale = new Vector3(1, 1, 1);
			gunSprite.childSprite.sprite = gunFrames[0];
			shotAngle = angle;
			state = new FPObjectState(State_Default);
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	
	void State_Frozen() {
		if(!frozen && freezeTimer > 0) {
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			// Ice blocks are raised 6 units, and the frozen flag prevents duplicates.
			iceBlockBack.yOffset = 6;
			
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
			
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
		
		// On terrain contact the sprites are shuffled, one debris piece is spawned per sprite, and
		// the gun sprite is destroyed explicitly alongside this object.
		if(FPCollision.CheckTerrainCircle(this, 24)) {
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
			Destroy(gunSprite.gameObject);
			FPStage.DestroyStageObject(this);
			
			FPAudio.PlaySfx(sfxExplode);
		}
		
		ShaderUpdate();
	}
	
	void Action_ReleaseCrystals() {
		// Loop values 55, 90 and 125 give three crystals fanned upward at speed 5.
		for(float i = 55; i <= 125; i += 35) {
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(i * Mathf.Deg2Rad) * 5;
			crystal.velocity.y = Mathf.Sin(i * Mathf.Deg2Rad) * 5;
		}
	}
	
	void Action_Debris(int sprite) {
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		// Same spread as elsewhere: for four pieces the centres are −6, −2, 2 and 6 plus a random
		// ±8, and upward speed shrinks with |vx|.
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite+0.5f)*(16f/debrisSprites.Length);
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x)*0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
