/*
 * Runs a hopping enemy that loops through a set of states. It waits in Default, then faces the
 * nearest player and winds up in JumpingPt1, leaps and falls in JumpingPt2, and pauses after
 * Landing. It then opens, and in Shooting extends a tongue whose hitbox damages overlapping
 * players before retracting and returning to Default. genericTimer is shared by all these states,
 * and each transition resets it. Update applies gravity and zeroes velocity on the ground after
 * the state runs. InteractWithObjects and ShaderUpdate handle damage and the hit flash as in the
 * other enemies, and a knockout leads to a death fall that ends in debris and an explosion.
 */
using System;
using UnityEngine;

public class WoodHopper : FPBase360Enemy
{

	#region Unity Objects
		/// <summary>
		/// Shared by every WoodHopper; each Start overwrites it with the registered id.
		/// </summary>
		public static int classID;
		[HideInInspector]
		private float flashTime;
		[HideInInspector]
		private bool flashing;
		[HideInInspector]
		private bool hasShot;
		[HideInInspector]
		public Animator animator;
		[Header("WoodHopper Settings")]
		public FPChildSprite tongueSprite;
		/// <summary>
		/// The tongue length drives both hbAttack.right and the tongue sprite's x scale
		/// (tongueScale × 0.0125). At 160 the sprite is scaled by 2, and at 10 by 0.125.
		/// </summary>
		private float tongueScale;
		public FPHitBox hbAttack;
		[Header("Sfx Settings")]
		public AudioClip sfxJump;
		public AudioClip sfxLand;
		public AudioClip sfxShoot;
		public AudioClip sfxKO;
		public AudioClip sfxExplode;
		[HideInInspector]
		private float genericTimer = 50f;
		/// <summary>
		/// State_Shooting reads indexes 0 to 2 through "% 3", so this array needs at least three
		/// sprites.
		/// </summary>
		public Sprite[] tongueSpriteFrames = new Sprite[1];
		[Header("Debris Sprites")]
		public Sprite[] debrisSprites = new Sprite[4];
	#endregion

	#region Debug methods
		/// <summary>
		/// In-editor debug information
		/// </summary>
		void OnDrawGizmosSelected()
		{
			Vector3 a;
			a.z = 0;

			Vector3 b;
			b.z = 0;

			#region Weakpoint hitbox
				if (hbWeakpoint.visible)
				{
					Gizmos.color = new Color(0.75f, 0.00f, 0.00f, 1.00f);

					a.x = transform.position.x + hbWeakpoint.left;
					b.x = transform.position.x + hbWeakpoint.right;

					a.y = transform.position.y + hbWeakpoint.top;
					b.y = transform.position.y + hbWeakpoint.top;
					Gizmos.DrawLine(a, b);

					a.x = transform.position.x + hbWeakpoint.left;
					b.x = transform.position.x + hbWeakpoint.right;

					a.y = transform.position.y + hbWeakpoint.bottom;
					b.y = transform.position.y + hbWeakpoint.bottom;
					Gizmos.DrawLine(a, b);

					a.x = transform.position.x + hbWeakpoint.left;
					b.x = transform.position.x + hbWeakpoint.left;

					a.y = transform.position.y + hbWeakpoint.top;
					b.y = transform.position.y + hbWeakpoint.bottom;
					Gizmos.DrawLine(a, b);

					a.x = transform.position.x + hbWeakpoint.right;
					b.x = transform.position.x + hbWeakpoint.right;

					a.y = transform.position.y + hbWeakpoint.top;
					b.y = transform.position.y + hbWeakpoint.bottom;
					Gizmos.DrawLine(a, b);
				}
				#endregion
		}
		#endregion

	#region Standard stage object methods

		/// <summary>
		/// Called when the first frame of a stage begins.
		/// </summary>
		private void Start()
		{
			// Set up state event
			state = new FPObjectState(State_Default);

			//Component
			tongueSprite = Instantiate(tongueSprite);
			tongueSprite.parentObject = this;

			animator = GetComponent<Animator>();

			// This code is needed for all stage objects.
			// =============

			// Run object's start event
			base.Start();

			// Register the object to the game code.
			classID = FPStage.RegisterObjectType (gameObject, ((System.Reflection.MemberInfo) this.GetType()).Name, 0); // Get classname
			objectID = classID; // assign object class id's to the instance variable so you don't have to reference the class name
			// =============
		}

		private void Update()
		{
			if (invincibility > 0) invincibility -= FPStage.deltaTime;
			// States run only after FPStage reports that objects are registered.
			if (FPStage.objectsRegistered && state != null) state();

			if (direction == FPDirection.FACING_LEFT)
				scale.x = -1f;
			else
				scale.x = 1f;
			
			// This runs after the state, so a jump state that sets onGround false and gives
			// velocity in the same frame keeps that velocity. On the ground, all motion is zeroed
			// each frame.
			if (onGround)
			{
				velocity.x = 0; groundVel = 0; velocity.y = 0;
			}
			else
			{
				// Airborne gravity is 0.375 per time unit, and falling speed is capped at -24.
				velocity.y += -0.375f * FPStage.deltaTime;
				if (velocity.y < -24f)
					velocity.y = -24f;
			}
		}

		void InteractWithObjects ()
		{
			
			int dmg = DamageCheck();
			switch(dmg)
			{
			case -1:
				break;
			case 0:
				break;

			case 1:
				flashTime = 2;
				break;

			case 2:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				animator.Play("Destroyed");
            // The tongue is a separate object, so it is destroyed here; otherwise it would outlive
            // the knocked-out body.
            if (tongueSprite != null)
                Destroy(tongueSprite.gameObject);
				// Clearing onGround keeps Update from zeroing the death velocity on this frame.
				onGround = false;
				state = new FPObjectState(State_Death);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20;
				break;

			case 4:
				health = 1;
				state = new FPObjectState(State_Frozen);
				animator.speed = 0;
				break;

			case 3:
				break;
			}
		}

		void ShaderUpdate ()
		{
			if (this != null)
				{
					if (flashTime > 0)
					{
						flashTime -= FPStage.deltaTime;
						if (flashing == false)
						{
							GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
							flashing = true;
						}
					}
					else if (flashing)
					{
						GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
						flashing = false;
					}
				}
		}

	#endregion

	#region

		/// <summary>
		/// Faces the player with the smallest horizontal gap. It is called only at the jump start
		/// and before opening, so the hopper does not turn mid-attack.
		/// </summary>
		void LookAtPlayer()
		{
			FPBaseObject player = null;
			float closestDistance = 10000;
			while (FPStage.ForEach (FPPlayer.classID, ref player))
				{
				float dist = Mathf.Abs(player.position.x - position.x);
				if (dist < closestDistance)
					{
					closestDistance = dist;

					if (player.position.x < position.x) 
						direction = FPDirection.FACING_LEFT;
					else
						direction = FPDirection.FACING_RIGHT;
					}
				}
		}
	#endregion

	#region States
		/// <summary>
		/// State: Default
		/// </summary>
		void State_Default ()
		{
			genericTimer += FPStage.deltaTime;
			// Hidden every frame while idle, so the tongue only shows during Shooting.
			tongueSprite.childSprite.enabled = false;
			if(genericTimer > 30f)
			{
				genericTimer = 0f;
				LookAtPlayer();
				animator.Play("Jumping");
				state = new FPObjectState (State_JumpingPt1);
			}
			InteractWithObjects ();
			ShaderUpdate ();
			Process360Movement();
		}

		void State_JumpingPt1 ()
		{
			genericTimer += FPStage.deltaTime;
			if(genericTimer > 15)
			{
				genericTimer = 0f;
				// The jump launches at (±5, 12); when direction is neither left nor right,
				// velocity.x keeps its previous value.
				velocity.y = 12f;
				if(direction == FPDirection.FACING_LEFT)
				{
					velocity.x = -5;
				}
				else if(direction == FPDirection.FACING_RIGHT)
				{
					velocity.x = 5;
				}
				onGround = false;
				state = new FPObjectState (State_JumpingPt2);
				FPAudio.PlaySfx(sfxJump);
			}
			InteractWithObjects ();
			ShaderUpdate ();
			Process360Movement();
		}

		void State_JumpingPt2 ()
		{
			
			//Still in the air, Increased gravity being added
			if(!onGround)
			{
			// This adds 0.5 per frame without deltaTime, on top of Update's gravity.
			velocity.y -= 0.5f;
			// Normalized time 1 holds the jump animation on its last frame while airborne.
			animator.Play("Jumping", -1, 1);
			}

			//Hit the ground!
			else if(onGround)
			{
				genericTimer = 0;
				animator.Play("Landing");
				state = new FPObjectState (State_Landing);
				FPAudio.PlaySfx(sfxLand);
			}
			
			InteractWithObjects ();
			ShaderUpdate ();
			Process360Movement();
		}

		void State_Landing ()
		{
			genericTimer += FPStage.deltaTime;
			if(genericTimer > 20)
			{
				genericTimer = 0f;
				hasShot = false;
				animator.Play("Open");
				LookAtPlayer();
				state = new FPObjectState (State_Open);
			}
			InteractWithObjects ();
			ShaderUpdate ();
			Process360Movement();
		}

		void State_Open ()
		{
			genericTimer += FPStage.deltaTime;
			if(genericTimer > 18)
			{
				genericTimer = 0f;
				animator.Play("Shooting");
				// tongueScale starts at 10, the same value at which retraction later ends.
				tongueSprite.childSprite.enabled = true;
				tongueSprite.childSprite.sprite = tongueSpriteFrames[0];
				tongueScale = 10f;
				state = new FPObjectState (State_Shooting);
				useScaling = false;
			}
			InteractWithObjects ();
			ShaderUpdate ();
			Process360Movement();
		}	

		void State_Shooting ()
		{
			// The attack hitbox always extends as far as the tongue.
			hbAttack.right = tongueScale;
			if(direction == FPDirection.FACING_LEFT)
			{
				
				tongueSprite.xOffset = -18;
				tongueSprite.angle = -10f;
				// A negative x scale mirrors the tongue for the left-facing side.
				tongueSprite.transform.localScale = new Vector3(-tongueScale * 0.0125f, 1f, 1f);
			}
			else if(direction == FPDirection.FACING_RIGHT)
			{
				
				tongueSprite.xOffset = 18;
				tongueSprite.angle = 10f;
				tongueSprite.transform.localScale = new Vector3(tongueScale * 0.0125f, 1f, 1f);
			}

			if (!hasShot)
			{
				// Grows at 20 per time unit, so reaching 160 from 10 takes 7.5 units. Only then
				// does the hitbox turn on.
				tongueScale += 20f * FPStage.deltaTime;
				if(tongueScale >= 160)
				{
					hasShot = true;
					hbAttack.enabled = true;
					FPAudio.PlaySfx(sfxShoot);
				}
			}
			else if(hasShot && genericTimer < 10f)
			{
				genericTimer += FPStage.deltaTime;
				tongueSprite.childSprite.sprite = tongueSpriteFrames[(int)(genericTimer * 0.5f) % 3];
				FPBaseObject player = null;
				if(direction == FPDirection.FACING_LEFT)
				{
					// The body is tilted only while the overlap checks run and is reset to 0
					// afterward.
					angle = -10;
				}
				else if(direction == FPDirection.FACING_RIGHT)
				{
					angle = 10;
				}
				while (FPStage.ForEach (FPPlayer.classID, ref player))
				{
					FPPlayer p = (FPPlayer)player;
					// Each frame a player's hbTouch overlaps the attack box while they are not
					// invincible, they take 0.5 healthDamage.
					if(FPCollision.CheckOOBB(this, hbAttack, player, p.hbTouch) && p.invincibilityTime <= 0)
					{
						p.healthDamage += 0.5f;
						// The spark appears three quarters of the way from the hopper toward the
						// player, ±20 on each axis.
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x * 3 + position.x) * 0.25f + UnityEngine.Random.Range(-20f, 20f), (p.position.y * 3 + position.y) * 0.25f + UnityEngine.Random.Range(-20f, 20f));
					}
				}
			angle = 0;
			}
			
			else
			{
				// Retraction shrinks the tongue by 20 per time unit, taking 7.5 units from 160
				// back to 10, then returns to Default.
				hbAttack.enabled = false;
				tongueScale -= 20f * FPStage.deltaTime;
				tongueSprite.childSprite.sprite = tongueSpriteFrames[0];
				if(tongueScale <= 10f)
				{
					hasShot = false;
					animator.Play("Default");
					tongueSprite.childSprite.enabled = false;
					genericTimer = 0f;
					state = new FPObjectState(State_Default);
					useScaling = true;
				}
			}
			
			InteractWithObjects ();
			ShaderUpdate ();
		}	

			void State_Frozen ()
		{
			if (frozen == false && freezeTimer > 0)
				{
				// child back
				iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);		
				iceBlockBack.parentObject = this;
				// child front
				iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);		
				iceBlock.parentObject = this;

				frozen = true;
				}
			// A frozen hopper still feels the extra gravity and moves, so it falls as an ice
			// block.
			velocity.y -= 0.5f;
			Process360Movement();
			InteractWithObjects ();
			ShaderUpdate ();
		}

		/// <summary>
		/// State: Death
		/// </summary>
		void State_Death ()
		{
			// Terrain collision is switched off before moving, and the fall ends when the
			// radius-24 terrain check hits or onGround is set.
			terrainCollision = false;
			Process360Movement();

			angle -= deathSpinSpeed;

			int dmg = DamageCheck();
			switch(dmg)
			{
			case -1:
				break;
			case 0:
				break;

			// A hit while dying only flashes and plays the KO sound; the fall continues.
			case 2:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				break;

			case 4:
				health = 1;
				state = new FPObjectState(State_Frozen);
				animator.speed = 0;
				break;

			case 3:
				break;
			}

			if (FPCollision.CheckTerrainCircle(this, 24) || onGround)
			{
				// An in-place Fisher–Yates shuffle, as integer Random.Range excludes its maximum.
				for (int i = 0; i < debrisSprites.Length; i++)
				{
					Sprite tempSprite = debrisSprites[i];
					int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
					debrisSprites[i] = debrisSprites[randomIndex];
					debrisSprites[randomIndex] = tempSprite;
				}

				for (int i = 0; i < debrisSprites.Length; i++)
				{
					Action_Debris(i);
				}

				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				FPAudio.PlaySfx(sfxExplode);
			}
			ShaderUpdate();
		}
		#endregion
	#region Custom Actions
		/// <summary>
		/// Generate debris
		/// </summary>
		void Action_Debris(int sprite)
		{
			Debris d = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
			// Later sprites fly higher: slot 3 gets vy between 13 and 15, while slot 0 gets 4 to
			// 6.
			d.velocity.x = UnityEngine.Random.Range(-6f, 6f);
			d.velocity.y = UnityEngine.Random.Range(4f, 6f) + sprite * 3f;
			d.gravityStrength = -0.7f;
			d.debrisSprite = debrisSprites [sprite];
		}
	#endregion
}
