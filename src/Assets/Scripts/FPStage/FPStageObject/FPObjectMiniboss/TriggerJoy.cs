/*
 * Runs a walking miniboss as a state machine. Each frame, Update ticks invincibility down, calls
 * the current state delegate, mirrors the sprite to its facing and retargets the horizontally
 * nearest player. Before activation the boss hops along activationPoint: it drops in, shoots,
 * walks and jumps away until the last point is used, and that use starts the real fight. Active
 * states loop through Default and Walking into Shoot, BackShoot or Jumping. nextAction chooses the
 * attack, and every state shares genericTimer and genericFlag for timing and one-shot effects.
 * Most states call InteractWithObjects for flinches and death, then ShaderUpdate for the flash
 * material.
 */
using System;
using UnityEngine;

public class TriggerJoy : FPBase360Enemy
{
	/// <summary>
	/// Type ID returned by FPStage.RegisterObjectType in Start. It is static, so every instance
	/// shares the value from the latest registration.
	/// </summary>
	public static int classID;

	[Header("Boss Settings")]

	public FPHitBox walkRange;

	/// <summary>
	/// World-space walk limits, fixed from transform.position at trigger time, so later movement
	/// does not shift them. Movement turns the walk around past them, and Walking uses them with a
	/// 200 unit margin to pick attacks.
	/// </summary>
	private float leftBoundary;
	private float rightBoundary;

	/// <summary>
	/// Below this health, the nextAction 3 branch jumps across the arena instead of firing a plain
	/// shot.
	/// </summary>
	public float desperationAttackHealth;

	[Header("Activation Points")]

	public Vector2[] activationPoint;
	public int currentActivationPoint;

	[Header("Child Settings")]

	public GameObject childTorso;
	public GameObject childCannon;
	public BossWeakpoint childCannonBase;

	public GameObject deathExplosion;

	[Header("Projectile Settings")]

	public RuntimeAnimatorController eggBombAnimator;
	public RuntimeAnimatorController laserAnimator;
	public RuntimeAnimatorController bulletAnimator;
	public RuntimeAnimatorController bulletCaseAnimator;
	public RuntimeAnimatorController jetFlameAnimator;

	[Header("Theme Song")]

	public AudioClip bgmBoss;

	[Header("Sfx Settings")]

	public AudioClip sfxStep;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxShoot;
	public AudioClip sfxLaserHit;
	public AudioClip sfxBomb;
	public AudioClip sfxSquawk;
	public AudioClip sfxBlock;
	public AudioClip sfxBossFlash;
	public AudioClip sfxKO;
	public AudioClip sfxBigExplode;
	public AudioClip sfxBossExplode;
	public AudioClip[] sfxExplode = new AudioClip[3];

	[Header("Debris Sprites")]
	
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// False during the drop-in and hop sequence; it gates flinching, death and the walking loop.
	/// It is set true in State_Default, and no shown line sets it back to false once true.
	/// </summary>
	private bool bossActivated;

	public float walkSpeed = 1.0f;
	/// <summary>
	/// Either +1 or -1. Movement multiplies it into groundVel, and the states compare it with the
	/// facing to decide whether the walk animation plays backwards.
	/// </summary>
	private float walkDirection = 1.0f;
	/// <summary>
	/// Health captured in Start and restored on activation, so damage taken during the hop sequence
	/// does not carry into the fight.
	/// </summary>
	private float startHealth;
	private Animator animator;
	
	public float shotGravity = -2.0f;
	/// <summary>
	/// Given to each spread projectile in BackShoot as its explodeTimer.
	/// </summary>
	public float shotDecay = -1.0f;

	/// <summary>
	/// Frame counter shared by all states, each reading it from where the previous state left it. A
	/// state's exit value therefore sets how long the next one waits: Falling leaves 28, so
	/// Default's 30 threshold passes about two ticks later.
	/// </summary>
	private float genericTimer;

	/// <summary>
	/// Edge flag, so one wall contact reverses walkDirection once rather than on every frame the
	/// wall is touched.
	/// </summary>
	private bool wallCollision;

	private float targetX;

	private FPPlayer targetPlayer;

	/// <summary>
	/// Ticks left showing the flash material. ShaderUpdate counts it down and swaps materials only
	/// when the state changes, which it tracks with flashing.
	/// </summary>
	private float flashTime;
	private bool flashing;

	/// <summary>
	/// Attack selector, advanced by one when Shoot or BackShoot finishes. A plain run goes 0 shoot,
	/// 1 taunt spread, 2 egg bomb, then 3 jump or shoot, and case 3 resets it to 0. Walking can
	/// redirect 0 to 1 or 2, and 1 or 2 to 4.
	/// </summary>
	private int nextAction;

	/// <summary>
	/// One-shot latch reused by BackShoot, Falling and Death. States clear it when they end or
	/// change phase, so the next user starts from false.
	/// </summary>
	private bool genericFlag;

	/// <summary>
	/// Next health level that triggers a flinch, stepped down by 50 each time one fires.
	/// </summary>
	private float healthToFlinch;

	/// <summary>
	/// Set only for the first landing after activation, which stops the music and halves game speed
	/// until the landing animation ends.
	/// </summary>
	private bool slowdownOnLanding;

	/// <summary>
	/// Counts up between the torso explosions in the long death phase.
	/// </summary>
	private float explodeTimer;

	void OnDrawGizmosSelected()
	{
		Vector3 topLeft;
		topLeft.z = 0;
		Vector3 topRight;
		topRight.z = 0;

		// Outlines walkRange as a rectangle around the current position when the hit box is
		// visible. The boundaries used in play are fixed only later, at the trigger.
		if(walkRange.visible)
		{
			Gizmos.color = new Color(1f, 1f, 1f, 1.0f);

			topLeft.x = transform.position.x + walkRange.left;
			topRight.x = transform.position.x + walkRange.right;
			topLeft.y = transform.position.y + walkRange.top;
			topRight.y = transform.position.y + walkRange.top;

			Gizmos.DrawLine(topLeft, topRight);

			topLeft.x = transform.position.x + walkRange.left;
			topRight.x = transform.position.x + walkRange.right;
			topLeft.y = transform.position.y + walkRange.bottom;
			topRight.y = transform.position.y + walkRange.bottom;

			Gizmos.DrawLine(topLeft, topRight);

			topLeft.x = transform.position.x + walkRange.left;
			topRight.x = transform.position.x + walkRange.left;
			topLeft.y = transform.position.y + walkRange.top;
			topRight.y = transform.position.y + walkRange.bottom;

			Gizmos.DrawLine(topLeft, topRight);

			topLeft.x = transform.position.x + walkRange.right;
			topRight.x = transform.position.x + walkRange.right;
			topLeft.y = transform.position.y + walkRange.top;
			topRight.y = transform.position.y + walkRange.bottom;

			Gizmos.DrawLine(topLeft, topRight);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// The flinch threshold starts 50 below full health; with 300 health the first flinch comes
		// at 250.
		startHealth = health;
		healthToFlinch = health-50;
		state = State_Default;
		animator = GetComponent<Animator>();
		base.Start();
		// The returned ID is stored both as the shared classID and as this object's objectID.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		// Invincibility counts down in stage time whether or not a state runs.
		if(invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}

		// States run only after FPStage reports objects registered.
		if(FPStage.objectsRegistered && state != null)
		{
			state();
		}

		// Flipping x scale mirrors the whole hierarchy, including the torso and cannon children.
		if(direction == FPDirection.FACING_LEFT)
		{
			transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
		}
		else
		{
			transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		FPBaseObject player = null;

		// Picks the nearest player by horizontal distance only. Players 1e5 or more away are
		// ignored, and with no players targetPlayer keeps its last value.
		float shortestDistance = 1e5f;

		while(FPStage.ForEach(FPPlayer.classID, ref player))
		{
			float distance = Mathf.Abs(player.position.x - position.x);

			if(distance < shortestDistance)
			{
				shortestDistance = distance;
				targetPlayer = (FPPlayer)player;
			}
		}
	}

	/// <summary>
	/// Called from the states each tick to handle flinch steps, flashing and the switch to death.
	/// Before activation only the flash check can act.
	/// </summary>
	private void InteractWithObjects()
	{
		// Only one threshold is passed per call, so a hit crossing two levels flinches again on
		// the following tick.
		if(bossActivated && health <= healthToFlinch)
		{
			healthToFlinch -= 50;
			// A flinch makes the cannon base invincible for 60 ticks, and that invincibility also
			// drives the blink below.
			childCannonBase.invincibility = 60.0f;
			FPAudio.PlaySfx(sfxBossFlash);
		}

		// While that invincibility stays above 5, the flash is refreshed during one tick of every
		// four, which produces a blink.
		if(childCannonBase.invincibility > 5.0f && Mathf.Repeat(childCannonBase.invincibility, 4.0f) < 1.0f)
		{
			flashTime = 2.0f;
		}
		
		// The state check makes death start once instead of restarting the sequence every frame.
		if(bossActivated && state != State_Death && health <= 0.0f)
		{
			FPAudio.PlaySfx(sfxKO);
			// Death starts its timer at 35, so the KO phase below 70 lasts about 35 ticks. It runs
			// at quarter speed until the debris burst restores speed 1.
			genericTimer = 35.0f;

			if(bgmBoss != null)
			{
				FPAudio.StopMusic();
			}

			FPStage.SetGameSpeed(0.25f);
			state = State_Death;
		}
	}

	/// <summary>
	/// Swaps the materials on the renderers above the cannon base and torso between flash and
	/// default. It reassigns them only when flashing changes, not every frame.
	/// </summary>
	private void ShaderUpdate()
	{
		if(this != null)
		{
			if(flashTime > 0.0f)
			{
				flashTime -= FPStage.deltaTime;
				if(!flashing)
				{
					childCannonBase.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					childTorso.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if(flashing)
			{
				childCannonBase.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				childTorso.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}
	
	private void State_Default()
	{
		// Before activation, the trigger fires when the target is ahead to the right, within 600
		// units.
		if(!bossActivated)
		{
			if(targetPlayer != null && targetPlayer.position.x > position.x && targetPlayer.position.x < position.x + 600.0f)
			{
				leftBoundary = transform.position.x + walkRange.left;
				rightBoundary = transform.position.x + walkRange.right;

				// Only after all activation points are used does the trigger start the real fight,
				// showing the boss HUD and refilling health.
				if(currentActivationPoint >= activationPoint.Length)
				{
					bossActivated = true;
					slowdownOnLanding = true;

					FPBossHud bossHud = GetComponent<FPBossHud>();

					if(bossHud != null)
					{
						bossHud.MoveIn();
					}

					health = startHealth;
				}

				// Either way the boss drops in. Unactivated it lands into Shoot; activated it
				// lands into Default.
				state = State_Falling;
			}
			else if(targetPlayer != null && currentActivationPoint < activationPoint.Length && targetPlayer.position.x > position.x + 600.0f)
			{
				// If the player has run more than 600 past, the boss skips ahead to the next point
				// without dropping in.
				position.x = activationPoint[currentActivationPoint].x;
				position.y = activationPoint[currentActivationPoint].y;
				currentActivationPoint++;
			}
		}
		else
		{
			animator.Play("Default");

			genericTimer += FPStage.deltaTime;

			// After 30 ticks the boss walks, starting Walking's timer at 90 minus health capped at
			// 90. Health 120 gives 0 and a full 180 tick walk; health 40 gives 50 and a 130 tick
			// walk.
			if(genericTimer > 30.0f)
			{
				genericTimer = 90 - Mathf.Min(health, 90);
				state = State_Walking;
			}

			InteractWithObjects();

			ShaderUpdate();
		}
	}

	/// <summary>
	/// Walks for 180 ticks, at speed 1.5, then 2 after tick 80 and 1 after tick 150. At 180 it
	/// picks the next attack from nextAction, the player's position and the walk boundaries.
	/// </summary>
	private void State_Walking()
	{
		animator.Play("Walking");
		
		Process360Movement();
		
		if(colliderWall != null)
		{
			if(!wallCollision)
			{
				wallCollision = true;
				walkDirection = -walkDirection;
			}
		}
		else
		{
			if(wallCollision)
			{
				wallCollision = false;
			}
		}

		// When walking against its facing, the animation runs backwards at the walk speed.
		if((direction == FPDirection.FACING_RIGHT && walkDirection == -1.0f) || (direction == FPDirection.FACING_LEFT && walkDirection == 1.0f))
		{
			animator.SetFloat("AnimationSpeed", -1.0f * walkSpeed);
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1.0f * walkSpeed);
		}

		// Off the ground the boss falls under its own gravity of 0.5 per tick; on the ground its
		// vertical speed is cleared.
		if(onGround)
		{
			velocity.y = 0;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
		}

		genericTimer += FPStage.deltaTime;

		if(genericTimer > 180)
		{
			genericTimer = 0;
			
			if(nextAction == 0)
			{
				if(targetPlayer != null)
				{
					// From 0, a player more than 400 units behind makes the boss bomb backwards.
					// Being within 200 of the boundary it faces makes it taunt and spray instead,
					// overriding the bomb choice.
					if((direction == FPDirection.FACING_RIGHT && targetPlayer.position.x < position.x - 400.0f) || (direction == FPDirection.FACING_LEFT && targetPlayer.position.x > position.x + 400.0f))
					{
						nextAction = 2;
					}
				}
				
				if((direction == FPDirection.FACING_RIGHT && position.x > rightBoundary - 200.0f) || (direction == FPDirection.FACING_LEFT && position.x < leftBoundary + 200.0f))
				{
					nextAction = 1;
				}
			}
			else if(nextAction == 1 || nextAction == 2)
			{
				if(targetPlayer != null)
				{
					// From 1 or 2, either of two cases switches to case 4: a player more than 300
					// ahead, or the boss's back within 200 of a boundary (the left-facing case
					// also needs nextAction 2). Case 4 is a warned forward shot, after which
					// Shoot's increment leaves nextAction at 3.
					if((direction == FPDirection.FACING_RIGHT && targetPlayer.position.x > position.x + 300.0f) || (direction == FPDirection.FACING_LEFT && targetPlayer.position.x < position.x - 300.0f))
					{
						nextAction = 4;
					}
				}

				if((nextAction == 2 && direction == FPDirection.FACING_LEFT && position.x > rightBoundary - 200.0f) || (direction == FPDirection.FACING_RIGHT && position.x < leftBoundary + 200.0f))
				{
					nextAction = 4;
				}
			}
			
			switch(nextAction)
			{
				case 0:
					CreateWarning();
					state = State_Shoot;
					break;
				case 1:
					state = State_BackShoot;
					break;
				case 2:
					state = State_BackShoot;
					break;
				case 3:
					// The desperation jump aims at the boundary the boss faces; above that health
					// it shoots without a warning box. Either way nextAction restarts at 0 here,
					// and a shot then advances it to 1.
					if(health < desperationAttackHealth)
					{
						if(direction == FPDirection.FACING_RIGHT)
						{
							targetX = rightBoundary;
						}
						else
						{
							targetX = leftBoundary;
						}
						state = State_Jumping;
					}
					else
					{
						state = State_Shoot;
					}

					nextAction = 0;
					break;
				case 4:
					CreateWarning();
					state = State_Shoot;
					nextAction = 2;
					break;
			}
		}
		else if(genericTimer > 150)
		{
			walkSpeed = 1.0f;
		}
		else if(genericTimer > 80)
		{
			walkSpeed = 2.0f;
		}
		else
		{
			walkSpeed = 1.5f;
		}

		InteractWithObjects();

		ShaderUpdate();
	}
	
	/// <summary>
	/// Pre-activation walk at a fixed speed of 2, entered after a drop-in shot. After 120 ticks the
	/// boss jumps off toward the next activation point.
	/// </summary>
	private void State_Ambush()
	{
		animator.Play("Walking");
		
		Process360Movement();
		
		if(colliderWall != null)
		{
			if(!wallCollision)
			{
				wallCollision = true;
				walkDirection = -walkDirection;
			}
		}
		else
		{
			if(wallCollision)
			{
				wallCollision = false;
			}
		}

		if((direction == FPDirection.FACING_RIGHT && walkDirection == -1.0f) || (direction == FPDirection.FACING_LEFT && walkDirection == 1.0f))
		{
			animator.SetFloat("AnimationSpeed", -1.0f * walkSpeed);
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1.0f * walkSpeed);
		}

		if(onGround)
		{
			velocity.y = 0;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
		}

		genericTimer += FPStage.deltaTime;

		if(genericTimer > 120)
		{
			genericTimer = 0;
			state = State_Jumping;
		}
		else
		{
			walkSpeed = 2.0f;
		}

		InteractWithObjects();

		ShaderUpdate();
	}
	
	/// <summary>
	/// Holds the shooting animation and fires between ticks 10 and 90. After tick 60 it plays the
	/// animation backwards, and the state ends once it rewinds to the start.
	/// </summary>
	private void State_Shoot()
	{
		animator.Play("Shooting");
		genericTimer += FPStage.deltaTime;
		
		InteractWithObjects();
		
		ShaderUpdate();
		
		if(genericTimer > 10 && genericTimer < 90)
		{
			// Fires only once the pose passes 60% of the animation, and then on one tick in each
			// six, since Repeat(t, 6) reaches 5 only in the last tick of each cycle.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f && Mathf.Repeat(genericTimer, 6.0f) >= 5)
			{
				Vector2 colliderOffset;
				if(direction == FPDirection.FACING_RIGHT)
				{
					colliderOffset.x = 160;
				}
				else
				{
					colliderOffset.x = -160;
				}
				colliderOffset.y = 0;
				
				ProjectileBasic laser =	(ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, childCannon.transform.position.x, childCannon.transform.position.y);
				laser.animatorController = bulletAnimator;
				laser.animator = laser.GetComponent<Animator>();
				laser.animator.runtimeAnimatorController = laser.animatorController;
				laser.direction = direction;
				if(direction == FPDirection.FACING_RIGHT)
				{
					// The bullet travels 20 per tick along the cannon's z rotation. Facing left
					// adds 180 degrees and negates y, to match the flipped scale.
					laser.velocity.x = Mathf.Cos((Mathf.Deg2Rad * childCannon.transform.rotation.eulerAngles.z)) * 20;
					laser.velocity.y = Mathf.Sin((Mathf.Deg2Rad * childCannon.transform.rotation.eulerAngles.z)) * 20;
					laser.angle = childCannon.transform.rotation.eulerAngles.z;
				}
				else
				{
					laser.velocity.x = Mathf.Cos((Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z + 180))) * 20;
					laser.velocity.y = Mathf.Sin((Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z + 180))) * -20;
					laser.angle = -childCannon.transform.rotation.eulerAngles.z;
				}
				laser.explodeType = FPExplodeType.EXPLOSION;
				laser.sfxExplode = sfxLaserHit;
				laser.parentObject = this;
				laser.faction = faction;
				
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5);
				
				FPAudio.PlaySfx(sfxShoot);

				// A casing drops from the cannon base with a random speed of 6 to 8, an extra 4
				// upward and random gravity, using the smoke blast explode type.
				ProjectileBasic bullet = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, childCannonBase.transform.position.x, childCannonBase.transform.position.y);
				bullet.animatorController = bulletCaseAnimator;
				bullet.animator = bullet.GetComponent<Animator>();
				bullet.animator.runtimeAnimatorController = bullet.animatorController;
				bullet.direction = direction;
				if(direction == FPDirection.FACING_RIGHT)
				{
					bullet.velocity.x = Mathf.Cos((Mathf.Deg2Rad * childCannon.transform.rotation.eulerAngles.z + 90)) * UnityEngine.Random.Range(6f, 8f);
					bullet.velocity.y = Mathf.Sin((Mathf.Deg2Rad * childCannon.transform.rotation.eulerAngles.z + 90)) * UnityEngine.Random.Range(6f, 8f) + 4;
					bullet.angle = childCannon.transform.rotation.eulerAngles.z;
				}
				else
				{
					bullet.velocity.x = Mathf.Cos((Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z - 90))) * UnityEngine.Random.Range(-8f, -6f);
					bullet.velocity.y = Mathf.Sin((Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z - 90))) * UnityEngine.Random.Range(-8f, -6f) + 4;
					bullet.angle = -childCannon.transform.rotation.eulerAngles.z;
				}
				bullet.gravityStrength = UnityEngine.Random.Range(-1, -0.5f);
				bullet.explodeType = FPExplodeType.SMOKEBLAST;
				bullet.sfxExplode = sfxLaserHit;
				bullet.parentObject = this;
				bullet.faction = faction;
			}
		}
		
		// After tick 60 the animation reverses. At normalized time 0 the timer is set from health
		// as in Default and nextAction advances; unactivated, the boss goes to Ambush rather than
		// Walking.
		if(genericTimer > 60)
		{
			animator.SetFloat("AnimationSpeed", -1.0f);
			
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0)
			{
				genericTimer = 90 - Mathf.Min(health, 90);
				genericFlag = false;
				nextAction++;
				
				if(bossActivated)
				{
					state = State_Walking;
				}
				else
				{
					state = State_Ambush;
				}
			}
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1.0f);
		}
	}

	/// <summary>
	/// Fires backwards once per visit: nextAction 2 lobs an egg bomb, and any other value plays
	/// Taunt and sprays seven shots. genericFlag limits each visit to one volley.
	/// </summary>
	private void State_BackShoot()
	{
		if(nextAction == 1)
		{
			animator.Play("Taunt");
		}
		else
		{
			animator.Play("ShootingBack");
		}

		genericTimer += FPStage.deltaTime;
		
		InteractWithObjects();

		ShaderUpdate();

		if(genericTimer > 10 && genericTimer < 40)
		{
			// Waits for the animation to finish. The return then skips the reverse logic, so the
			// final pose holds until tick 40.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				Vector2 bombOffset;
				Vector2 projectileOffset;

				if(direction == FPDirection.FACING_RIGHT)
				{
					// Offsets point behind the boss: bombs start 48 back and 32 up, spread shots
					// 64 back and 136 down.
					bombOffset.x = -48;
					projectileOffset.x = -64;
				}
				else
				{
					bombOffset.x = 48;
					projectileOffset.x = 64;
				}

				bombOffset.y = 32;
				projectileOffset.y = -136;

				if(!genericFlag)
				{
					genericFlag = true;

					if(nextAction == 2)
					{
						ProjectileBasic bomb = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + bombOffset.x, position.y + bombOffset.y);
						
						if(direction == FPDirection.FACING_RIGHT)
						{
							bomb.velocity.x = -10;
						}
						else
						{
							bomb.velocity.x = 10;
						}
						
					
						bomb.velocity.y = 10;
						bomb.animatorController = eggBombAnimator;
						bomb.animator = bomb.GetComponent<Animator>();
						bomb.animator.runtimeAnimatorController = bomb.animatorController;
						bomb.direction = direction;
						bomb.angle = 0;
						bomb.explodeType = FPExplodeType.EGGBOMB;
						bomb.sfxExplode = sfxProjectileHit;
						bomb.parentObject = this;
						bomb.faction = faction;

						FPStage.CreateStageObject(SmokeBlast.classID, position.x + bombOffset.x, position.y + bombOffset.y);
						FPAudio.PlaySfx(sfxBomb);
					}
					else
					{
						// Seven shots at 30 to 78 degrees in 8 degree steps, with y speed scaled
						// by 20 against 10 for x; i = 0 gives about 8.7 across and 10 up. Facing
						// right, the x speed is negated so the shots go left.
						for(int i = 0; i < 7; ++i)
						{
							ProjectileBasic projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + projectileOffset.x, position.y + projectileOffset.y);
							
							projectile.velocity.x = Mathf.Cos((Mathf.Deg2Rad * ((float)i * 8.0f + 30.0f))) * 10;
							projectile.velocity.y = Mathf.Sin((Mathf.Deg2Rad * ((float)i * 8.0f + 30.0f))) * 20;
							
							if(direction == FPDirection.FACING_RIGHT)
							{
								projectile.velocity.x = -projectile.velocity.x;
								projectile.direction = FPDirection.FACING_LEFT;
								projectile.angle = Mathf.Cos((Mathf.Deg2Rad * ((float)i * 8.0f + 210.0f))) * (180.0f / Mathf.PI);
							}
							else
							{
								projectile.direction = FPDirection.FACING_RIGHT;
								projectile.angle = Mathf.Cos((Mathf.Deg2Rad * ((float)i * 8.0f + 30.0f))) * (180.0f / Mathf.PI);
							}
							
							projectile.animatorController = laserAnimator;
							projectile.animator = projectile.GetComponent<Animator>();
							projectile.animator.runtimeAnimatorController = projectile.animatorController;
							projectile.explodeTimer = shotDecay;
							projectile.explodeType = FPExplodeType.EXPLOSION;
							projectile.sfxExplode = sfxProjectileHit;
							projectile.parentObject = this;
							projectile.faction = faction;
							
							// Each shot gets a 64 by 64 warning box that follows it. The first
							// lasts 50 ticks, and each later shot's lasts 10 more, up to 110.
							Warning projectileWarning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x + projectileOffset.x, position.y + projectileOffset.y);
							projectileWarning.parentObject = projectile;
							projectileWarning.warningBoxSize.x = 64;
							projectileWarning.warningBoxSize.y = 64;
							projectileWarning.top = true;
							projectileWarning.left = true;
							projectileWarning.right = true;
							projectileWarning.bottom = true;
							projectileWarning.duration = 50 + i * 10;
							projectileWarning.snapToParent = true;
							projectileWarning.parentOffset.x = 0;
							projectileWarning.parentOffset.y = 0;
						}

						FPAudio.PlaySfx(sfxSquawk);
					}
				}

				return;
			}
		}

		// After tick 40 it rewinds like Shoot, then sets the health-based timer, advances
		// nextAction and always returns to Walking.
		if(genericTimer > 40)
		{
			animator.SetFloat("AnimationSpeed", -1.0f);
			
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0)
			{
				genericTimer = 90 - Mathf.Min(health, 90);
				genericFlag = false;
				nextAction++;
				state = State_Walking;
			}
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1.0f);
		}
	}

	/// <summary>
	/// Crouches, then leaps and at tick 90 reappears. Unactivated, it reappears at the next
	/// activation point; activated, it reappears at targetX with its facing changed, then falls
	/// back in.
	/// </summary>
	private void State_Jumping()
	{
		animator.Play("Jumping");
		genericTimer += FPStage.deltaTime;
		
		// Once airborne, the velocity and a smoke blast are reapplied every tick.
		// InteractWithObjects runs only before take-off.
		if(genericTimer > 10 && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			onGround = false;
		
			if(direction == FPDirection.FACING_RIGHT)
			{
				velocity.x = 24;
			}
			else
			{
				velocity.x = -24;
			}
			
			velocity.y = 22;
			groundVel = 0;
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			
			FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
		}
		else
		{
			InteractWithObjects();
		}

		if(genericTimer > 90)
		{
			genericTimer = 0;
			position.x = targetX;
			
			if(!bossActivated)
			{
				position.x = activationPoint[currentActivationPoint].x;
				position.y = activationPoint[currentActivationPoint].y;
				currentActivationPoint++;
				bossActivated = false;
				state = State_Default;
			}
			else
			{
				// Health is raised to at least 1 so the landing's InteractWithObjects does not
				// start death straight away.
				if(health <= 0)
				{
					health = 1;
				}

				// Changes facing by XOR with FACING_RIGHT before the drop back in.
				direction = direction ^ FPDirection.FACING_RIGHT;
				state = State_Falling;
			}
		}

		ShaderUpdate();
	}

	/// <summary>
	/// Drops at a fixed 20 per tick until Process360Movement grounds the boss. It then plays
	/// Landing with a one-shot smoke and shake, and leaves once that animation completes after at
	/// least 5 ticks.
	/// </summary>
	private void State_Falling()
	{
		if(!onGround)
		{
			animator.Play("Falling");
			velocity.x = 0;
			velocity.y = -20;
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			genericFlag = false;
		}
		else
		{
			animator.Play("Landing");
			genericTimer += FPStage.deltaTime;
			velocity.x = 0;
			velocity.y = 0;
			groundVel = 0;
			if(!genericFlag)
			{
				genericFlag = true;
				// Three smoke blasts 168 below the position, 32 units apart.
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y - 168);
				FPStage.CreateStageObject(SmokeBlast.classID, position.x - 32, position.y - 168);
				FPStage.CreateStageObject(SmokeBlast.classID, position.x + 32, position.y - 168);
				
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 30);

				// On the first activated landing only, the music stops and the game runs at half
				// speed for the landing.
				if(slowdownOnLanding)
				{
					if(bgmBoss != null)
					{
						FPAudio.StopMusic();
					}

					FPStage.SetGameSpeed(0.5f);
				}
			}
			if(genericTimer > 5)
			{
				if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
				{
					if(slowdownOnLanding)
					{
						if(bgmBoss != null)
						{
							FPAudio.PlayMusic(bgmBoss);
						}

						FPStage.SetGameSpeed(1);
						slowdownOnLanding = false;
					}

					genericFlag = false;

					if(bossActivated)
					{
						// 28 leaves Default two ticks short of its 30 threshold. The unactivated
						// value of 8 opens Shoot's tick 10 window soon after.
						genericTimer = 28;
						state = State_Default;
					}
					else
					{
						genericTimer = 8;
						walkDirection = 1;
						state = State_Shoot;
					}
				}
			}

			InteractWithObjects();
		}

		Process360Movement();
		ShaderUpdate();
	}

	/// <summary>
	/// Timed from 35: KO flashes and small explosions until 70, then a debris burst between 70 and
	/// 130. Torso explosions follow until 280, then a fall, a final blast at 320, and removal at
	/// 370.
	/// </summary>
	private void State_Death()
	{
		genericTimer += FPStage.deltaTime;
		groundVel = 0;
		
		if(genericTimer < 70)
		{
            animator.Play("KO");
			genericFlag = false;
			// Cannon base health is held at 0 through the KO phase.
			childCannonBase.health = 0;

			// Every 2 ticks, a small random explosion within 24 units, plus a flash and shake.
			if(Mathf.Repeat(genericTimer, 2.0f) < 0.25f)
			{
				flashTime = 2.0f;
				FPStage.CreateStageObject(Explosion.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5);
			}

			if(Mathf.Repeat(genericTimer, 4.0f) < 0.25f)
			{
				FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, 2)]);
			}
		}
		else if(genericTimer >= 70 && genericTimer < 130)
		{
            if(!genericFlag)
            {
				// A Fisher-Yates shuffle gives each debris sprite a random slot, and so a random
				// spread direction in Action_Debris.
				for(int i = 0; i < debrisSprites.Length; ++i)
				{
					Sprite temp = debrisSprites[i];
					int newIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
					debrisSprites[i] = debrisSprites[newIndex];
					debrisSprites[newIndex] = temp;
				}

				for(int i = 0; i < debrisSprites.Length; ++i)
				{
					Action_Debris(i);
				}

				SpriteRenderer childRenderer;
				childRenderer = childCannon.GetComponent<SpriteRenderer>();
				childRenderer.enabled = false;
				childRenderer = childCannonBase.GetComponent<SpriteRenderer>();
				childRenderer.enabled = false;
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 30);
				FPAudio.PlaySfx(sfxBigExplode);
				// Restores normal game speed after the quarter-speed KO.
				FPStage.SetGameSpeed(1);

				genericFlag = true;
            }
		}
        else if(genericTimer >= 130 && genericTimer < 320)
        {
            if(genericTimer < 280)
            {
                animator.Play("KO_Loop");
            }
            else
            {
                animator.Play("KO_Fall");
            }

            genericFlag = false;

            explodeTimer += FPStage.deltaTime;

            // Explosions land within 80 units of the torso. Resetting explodeTimer to a random -2
            // to 1 spaces them roughly 7 to 10 ticks apart.
            if(genericTimer < 280 && explodeTimer > 8)
            {
                explodeTimer = UnityEngine.Random.Range(-2f, 1f);
                flashTime = 4.0f;
                Vector2 explodePoint = new Vector2(childTorso.transform.position.x + UnityEngine.Random.Range(-80f, 80f), childTorso.transform.position.y + UnityEngine.Random.Range(-80f, 80f));
                FPStage.CreateStageObject(Explosion.classID, explodePoint.x, explodePoint.y);
                FPAudio.PlayStaticSfx(sfxBigExplode);
                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
            }
        }
        else if(genericTimer >= 320)
        {
            if(!genericFlag)
            {
                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 40);
                genericFlag = true;
                // The field now holds the spawned copy, placed at the cannon base.
                deathExplosion = UnityEngine.Object.Instantiate(deathExplosion);
                deathExplosion.transform.position = childCannonBase.transform.position;
                FPAudio.PlaySfx(sfxBossExplode);
            }

            if(genericTimer >= 370)
            {
				// A star card drops only if that type is registered in the stage. The Shade always
				// spawns before the boss removes itself.
				if(FPStage.FindObjectType("ItemStarCard") > -1)
				{
                	FPStage.CreateStageObject(ItemStarCard.classID, childCannonBase.position.x, childCannonBase.position.y);
				}

				FPStage.CreateStageObject(Shade.classID, childCannonBase.position.x, childCannonBase.position.y);
                FPStage.DestroyStageObject(this);
            }
        }
		
		//Gravity
		if(!onGround)
		{
			// Falls a flat 20 per tick while dying, with no acceleration.
			position.y -= 20 * FPStage.deltaTime;
		}
		
		Process360Movement();
		ShaderUpdate();
	}
	
	/// <summary>
	/// Sets groundVel from a step distance times walkDirection and walkSpeed; 2 times -1 times 1.5
	/// gives -3. A zero step after motion counts as a footfall: it plays a sound and a shake and,
	/// once active, turns the boss back inside the boundaries.
	/// </summary>
	private void Movement(float distance)
	{
		if(groundVel != 0 && distance == 0)
		{
			FPAudio.PlaySfx(sfxStep);
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5);
			
			if(bossActivated)
			{
				if(position.x < leftBoundary)
				{
					walkDirection = 1;
				}
			}

			if(bossActivated)
			{
				if(position.x > rightBoundary)
				{
					walkDirection = -1;
				}
			}
		}
		
		groundVel = distance * walkDirection * walkSpeed;
	}
	
	private void PlaySound(AudioClip clip)
	{
		FPAudio.PlaySfx(clip);
	}
	
	/// <summary>
	/// Plays the sound only while the animation runs forwards, so reversed playback stays silent.
	/// </summary>
	private void PlaySoundForward(AudioClip clip)
	{
		if(animator.GetFloat("AnimationSpeed") > 0)
		{
			FPAudio.PlaySfx(clip);
		}
	}

	/// <summary>
	/// Puts a 64 by 200 warning box on the boss for 120 ticks, following it. Only the left edge
	/// shows when facing right, and only the right edge when facing left.
	/// </summary>
	private void CreateWarning()
	{
		Warning invWarning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		invWarning.parentObject = this;
		invWarning.warningBoxSize.x = 64;
		invWarning.warningBoxSize.y = 200;
		invWarning.top = false;
		if(direction == FPDirection.FACING_RIGHT)
		{
			invWarning.left = true;
			invWarning.right = false;
		}
		else
		{
			invWarning.left = false;
			invWarning.right = true;
		}
		invWarning.bottom = false;
		invWarning.duration = 120;
		invWarning.snapToParent = true;
		invWarning.parentOffset.x = 0;
		invWarning.parentOffset.y = 0;
	}
	
	/// <summary>
	/// Spreads debris by index: the base x speed is -8 + (index + 0.5) * 16 / count, plus a random
	/// ±8, so with four sprites the bases are -6, -2, 2 and 6. The upward speed of 8 to 20 is cut
	/// by 0.75 of the sideways speed.
	/// </summary>
	private void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + ((float)sprite + 0.5f) * (16.0f / debrisSprites.Length);
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
