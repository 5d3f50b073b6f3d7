/*
 * Moves a projectile each frame under its velocity and gravity, damages players of another
 * faction, and gets reflected by Milla's shield, which turns it to the shield owner's side. Update
 * runs motion, then CollisionCheck, then the sound-range test, then the self-destruct timer. Each
 * path that ends the projectile calls CreateExplosion before DestroyStageObject, so the chosen
 * effect is spawned where the projectile stood. Start registers the type and sets classID, and
 * ObjectCreated resets the per-instance state.
 */
using UnityEngine;

public class ProjectileBasic : FPBaseObject
{
	public static int classID = -99;
	[Header("Projectile Settings")]
	public string faction;
	public RuntimeAnimatorController animatorController;
	/// <summary>
	/// Selects which effect CreateExplosion spawns; NONE matches no case, so only the sprite is
	/// cleared.
	/// </summary>
	public FPExplodeType explodeType = FPExplodeType.NONE;
	public bool destroyOnHit = false;
	public float gravityStrength = 0.0f;
	public bool ignoreTerrain = false;
	public FPHitBox hbTouch;
	[HideInInspector] public FPBaseObject parentObject = null;
	[HideInInspector] public bool collision = false;
	[HideInInspector] public Animator animator = null;
	/// <summary>
	/// A value of -1 or below disables self-destruct; otherwise this is the lifetime in stage time
	/// units.
	/// </summary>
	public float explodeTimer = -1.0f;
	private float timeToExplode = 0.0f;
	/// <summary>
	/// Set to 5 on a non-destroying terrain hit, while hbTouch stays disabled until it counts back
	/// down to zero.
	/// </summary>
	private float hitstun = 0.0f;
	[Header("Sfx Settings")]
	public float soundRange;
	private bool playSounds;
	public float attackPower = 5.0f;
	public AudioClip sfxExplode;
	public int sfxEnemyHit = 5;


	// Use this for initialization
	void Start () 
	{
		animator = GetComponent<Animator>();
		// The controller is assigned from a field so that one prefab can show different projectile
		// animations.
		animator.runtimeAnimatorController = animatorController;
		
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
	public override void ObjectCreated ()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		collision = false;
		timeToExplode = 0.0f;
		if (GetComponent<SpriteRenderer>() != null)
			GetComponent<SpriteRenderer>().sortingOrder = 2;
	}
	
	// Update is called once per frame
	void Update () 
	{
		//gravity
		velocity.y += gravityStrength * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		if (direction == FPDirection.FACING_LEFT)
		{
			// The sprite is mirrored through scale rather than through rotation.
			scale.x = -1;
		}else
			scale.x = +1;


		CollisionCheck();

		//Within camera: activate sound
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			playSounds = true;
		}else
		{
			playSounds = false;
		}
		
		//if the explode timer is active (not -1) then countdown to where the projectile explodes on its own
		if (explodeTimer > -1)
		{
			timeToExplode += FPStage.deltaTime;
			if (timeToExplode >= explodeTimer)
			{
				CreateExplosion();
				FPStage.DestroyStageObject(this);
			}
		}
	}
	void CollisionCheck ()
	{
		FPBaseObject otherObj = null;
		while(FPStage.ForEach(FPPlayer.classID, ref otherObj))
		{
			FPPlayer player = (FPPlayer)otherObj;
			if (FPCollision.CheckOOBB(this, hbTouch, otherObj, player.hbTouch))
			{
				// Damage applies only when invincibilityTime is at least -5 and the player is on a
				// different faction, so projectiles never hurt their own side.
				if (player.invincibilityTime >= -5.0f && faction != player.faction)
				{
					// Damage is a tenth of attackPower, so the default 5 adds 0.5, and knockback
					// takes half the horizontal speed.
					player.healthDamage += attackPower * 0.1f;
					player.hurtKnockbackX = velocity.x * 0.5f;
					if (destroyOnHit)
					{
						CreateExplosion();
						FPStage.DestroyStageObject(this);
						if (playSounds)
							FPAudio.PlaySfx(sfxExplode);
					}
				}
			}
		}
		FPBaseObject otherObj2 = null;
		while(FPStage.ForEach(MillaShield.classID, ref otherObj2))
		{
			MillaShield shield = (MillaShield)otherObj2;
			if (FPCollision.CheckOOBB(this, hbTouch, otherObj2, shield.hbBlock))
			{
				if (faction != shield.parentObject.faction)
				{
					FPAudio.PlaySfx(shield.sfxBlock);
					velocity.x = -velocity.x;
					velocity.y = -velocity.y;
					// Taking over the shield owner's faction and parent makes the reflected shot
					// harm its original side, while the shield ignores it from then on.
					parentObject = shield.parentObject;
					faction = shield.parentObject.faction;
					// The block spark appears at the midpoint between shield and projectile,
					// jittered by up to 10 units on each axis.
					FPStage.CreateStageObject(HitBlock.classID, (shield.position.x + position.x) * 0.5f + Random.Range(-10f, 10f), (shield.position.y + position.y) * 0.5f + Random.Range(-10f, 10f));
				}
			}
		}
		if (collision)
		{
			if (destroyOnHit)
			{
				CreateExplosion();
				FPStage.DestroyStageObject(this);
				if (playSounds)
					FPAudio.PlaySfx(sfxExplode);
			}else
			{
				hitstun = 5.0f;
				hbTouch.enabled = false;
			}
		}
		if (hitstun > 0.0f)
		{
			hitstun -= FPStage.deltaTime;
		}else
		{
			if (!hbTouch.enabled)
				hbTouch.enabled = true;
		}
		

		// The terrain probe is a circle of radius 12; ignoreTerrain lets the projectile pass
		// through walls.
		if (!collision && !ignoreTerrain && FPCollision.CheckTerrainCircle(this, 12))
		{
			CreateExplosion();
			FPStage.DestroyStageObject(this);
			if (playSounds)
				FPAudio.PlaySfx(sfxExplode);
			
		}
	}

	void CreateExplosion ()
	{
		// Clearing the controller and the sprite hides the projectile at once, before the destroy
		// call.
		animator.runtimeAnimatorController = null;
		GetComponent<SpriteRenderer>().sprite = null;
		switch (explodeType)
		{
			case FPExplodeType.EXPLOSION:
				{
					FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
					break;
				}
			case FPExplodeType.SMOKEBLAST:
				{
					FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
					break;
				}
			case FPExplodeType.WHITEBURST:
				{
					// The burst lands at a random point within the inner half of the hitbox.
					WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x + Random.Range(hbTouch.left * 0.5f, hbTouch.right * 0.5f), position.y + Random.Range(hbTouch.bottom * 0.5f, hbTouch.top * 0.5f));
					whiteBurst.scale.x = 1;
					whiteBurst.scale.y = 1;
					break;
				}
			case FPExplodeType.EGGBOMB:
				{
					FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
					for (int i = 0; i < 20; i ++)
					{
						PellerBomb bomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID, position.x, position.y + 5);
						bomb.direction = direction;
						// Angles run (i*33 mod 150)+15, staying between 15 and 164 degrees; speed
						// is 3 for i 0 to 14 and 6 for i 15 to 19, so i=15 gives 60 degrees at
						// speed 6.
						bomb.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 33) % 150 + 15)) * ((i / 15 + 1) * 3.0f);
						bomb.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (((i * 33)) % 150 + 15)) * ((i / 15 + 1) * 3.0f) + Random.Range(0f, 3f);
						// Fuses vary from 60 to 120 along a sine of i*38 degrees, which staggers
						// the blasts.
						bomb.explodeTimer = 90 + Mathf.Sin(Mathf.Deg2Rad * (i * 38)) * 30.0f;
						bomb.parentObject = parentObject;
						bomb.faction = faction;
					}
					// Taking the maximum keeps a stronger shake that is already running.
					FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20);
					break;
				}
		}
	}

	void DoRotation (float degrees)
	{
		if (direction == FPDirection.FACING_RIGHT)
		{
			angle += degrees;
		}else
			angle -= degrees;
	}
	void UpdateAngle ()
	{
		// When facing left, 180 is added because the sprite is already mirrored, so velocity (-3,
		// 0) yields 360, the same as no tilt.
		angle = Mathf.Rad2Deg * (Mathf.Atan2(velocity.y, velocity.x));
		if (direction == FPDirection.FACING_LEFT)
		{
			angle += 180;
		}
	}
}
