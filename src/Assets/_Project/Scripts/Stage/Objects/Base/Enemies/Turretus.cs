/*
 * Runs a stationary enemy that turns toward the nearest player, fires one arcing projectile per
 * shooting cycle, and falls and explodes when knocked out. Update lowers invincibility, runs
 * whichever state delegate is current, and flips the sprite by direction. Each live state ends by
 * calling InteractWithObjects and then ShaderUpdate. InteractWithObjects turns DamageCheck results
 * into a flash, a switch to State_Death, or a switch to State_Frozen. The death state arcs the
 * body under gravity until it touches terrain, then scatters debris and crystals, spawns an
 * explosion and removes itself.
 */
using System;
using UnityEngine;

public class Turretus : FPBaseEnemy
{
	#region Unity Objects
		/// <summary>
		/// Shared by every Turretus; each Start overwrites it with the id returned by
		/// FPStage.RegisterObjectType.
		/// </summary>
		public static int classID;
		/// <summary>
		/// Counts down in ShaderUpdate; while it is above zero the flash material stays on.
		/// </summary>
		private float flashTime;
		private bool flashing;
		/// <summary>
		/// Makes sure each pass through State_Shooting spawns one projectile; State_Default clears
		/// it before entering that state.
		/// </summary>
		private bool hasShot;
		[HideInInspector]
		public Animator animator;
		[Header("Turretus Settings")]
		public RuntimeAnimatorController projectileAnimator;
		[Header("Sfx Settings")]
		public AudioClip sfxShoot;
		public AudioClip sfxProjectileHit;
		public AudioClip sfxKO;
		public AudioClip sfxExplode;
		private Renderer render;
		/// <summary>
		/// Starting at 40 rather than 0 means the first shot begins after 60 time units; later
		/// cycles wait the full 100.
		/// </summary>
		private float shootTimer = 40f;
		public float shotVelocityX = 7f;
		public float shotVelocityY = 6f;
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

			// animation
			animator = GetComponent<Animator>();
			// ShaderUpdate swaps this cached renderer's material, but it looks up the parent
			// Renderer again on each call before touching it.
			render = GetComponentInParent<Renderer>();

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
			// The state can replace itself during this call, and the new delegate runs from the
			// next frame.
			if (state != null) state();

			if (direction == FPDirection.FACING_LEFT)
				scale.x = -1f;
			else
				scale.x = 1f;
		}

		void InteractWithObjects ()
		{

			// Code 1 only flashes and code 2 knocks the enemy out. Code 4 sets health to 1, pauses
			// the animator and enters the frozen state. Codes -1, 0 and 3, and any unlisted value,
			// change nothing.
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
		// Unity's overloaded equality makes this false once the object has been destroyed.
		if (this != null)
			{
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
				{
				flashTime -= FPStage.deltaTime;
				// The flashing flag limits material assignment to one per transition, not one per
				// frame.
				if (flashing == false)
					{
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
					}
				}
			else if (flashing && GetComponentInParent<Renderer>() != null)
				{
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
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
			FPBaseObject player = null;
			float closestDistance = 10000;
			// The loop keeps only the player with the smallest horizontal gap; a player 10000 or
			// more units away is never faced. While frozen, the facing is not updated.
			while (FPStage.ForEach (FPPlayer.classID, ref player))
				{
				float dist = Mathf.Abs(player.position.x - position.x);
				if (!frozen && dist < closestDistance)
					{
					closestDistance = dist;

					if (player.position.x < position.x) 
						direction = FPDirection.FACING_LEFT;
					else
						direction = FPDirection.FACING_RIGHT;
					}
				}

			shootTimer += FPStage.deltaTime;

			if (shootTimer > 100f)
			{
				shootTimer = 0f;
				hasShot = false;
				animator.Play("Shooting");
				state = new FPObjectState(State_Shooting);
			}

			InteractWithObjects();
			ShaderUpdate();
		}

		void State_Shooting ()
		{
			shootTimer += FPStage.deltaTime;

			if (!hasShot && shootTimer > 22.5f)
			{
				// The projectile spawns 16 units above centre and is then moved 32 units forward.
				// With the defaults it starts at velocity (-7, 6) when facing left or (7, 6) when
				// facing right.
				ProjectileBasic erin = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y+16f );
				erin.animatorController = projectileAnimator;
				erin.animator = erin.GetComponent<Animator>();
				erin.animator.runtimeAnimatorController = erin.animatorController;
				erin.direction = direction;
				erin.angle = 0;
				erin.velocity.y = shotVelocityY;
				erin.explodeType = FPExplodeType.EXPLOSION;

				erin.sfxExplode = sfxProjectileHit;
				erin.parentObject = this;
				erin.faction = faction;

				if (direction == FPDirection.FACING_LEFT)
					{
					erin.position.x -= 32f;
					erin.velocity.x = -shotVelocityX;
					}
				else
					{
					erin.position.x += 32f;
					erin.velocity.x = shotVelocityX;
					}

				FPAudio.PlaySfx(sfxShoot);
				hasShot = true;
			}

			// A shooting cycle lasts 45 time units, and the shot is fired at the 22.5 mark.
			if (shootTimer > 45f)
			{
				shootTimer = 0f;
				animator.Play ("Default");
				state = new FPObjectState (State_Default);
			}

			InteractWithObjects ();
			ShaderUpdate ();
		}


		void State_Frozen ()
		{
			// Ice blocks are created only on the first frame in which freezeTimer is positive;
			// setting frozen stops duplicates on later frames.
			if (frozen == false && freezeTimer > 0)
				{
				// child back
				iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);		
				iceBlockBack.parentObject = this;
				iceBlockBack.yOffset = 6;

				// child front
				iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);		
				iceBlock.parentObject = this;
				iceBlock.yOffset = 6;

				// Sorting order 3 draws the front ice block over the enemy.
				iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;

				frozen = true;
				}

			InteractWithObjects ();
			ShaderUpdate ();

		}

		/// <summary>
		/// State: Death
		/// </summary>
		void State_Death ()
		{
			// Gravity of 0.3 per time unit bends the knockout flight into an arc.
			velocity.y -= 0.3f * FPStage.deltaTime;

			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;

			angle -= deathSpinSpeed;

			int dmg = DamageCheck();
			switch(dmg)
			{
			case -1:
				break;
			case 0:
				break;

			// A hit while falling only flashes and plays the KO sound; the fall continues.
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

			case 3:
				break;
			}

			// The fall ends when a radius-24 circle around the body touches terrain.
			if (FPCollision.CheckTerrainCircle(this, 24))
			{
				// A Fisher–Yates shuffle: the integer Random.Range excludes its maximum, so each
				// slot swaps with a random slot from i to the end. The shared field array stays
				// permuted afterward.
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

				Action_ReleaseCrystals();

				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				FPAudio.PlaySfx(sfxExplode);
			}
			
			ShaderUpdate();
		}
		#endregion

	#region Custom Actions
		/// <summary>
		/// Generates crystals
		/// </summary>
		void Action_ReleaseCrystals ()
		{
			// Three crystals at 55, 90 and 125 degrees, each with speed 5. For example, 55 degrees
			// gives roughly (2.87, 4.10).
			for (float deg = 55; deg <= 125; deg += 35)
			{
				ItemCrystal crys = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
				crys.state = new FPObjectState(crys.State_Released);
				crys.velocity.x = Mathf.Cos(deg * Mathf.Deg2Rad) * 5;
				crys.velocity.y = Mathf.Sin(deg * Mathf.Deg2Rad) * 5;
			}
		}

		/// <summary>
		/// Generate debris
		/// </summary>
		void Action_Debris(int sprite)
		{
			Debris d = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
			// Debris slots are spaced evenly across -8 to 8, then jittered by ±8. With four
			// sprites the centres are -6, -2, 2 and 6; for i = 0 that is -8 + 0.5 × 4.
			d.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f/debrisSprites.Length);
			// Wider horizontal launches go lower: at |vx| = 6, vy falls between 3.5 and 15.5.
			d.velocity.y = UnityEngine.Random.Range(8f, 20) - Mathf.Abs(d.velocity.x) * 0.75f;
			d.gravityStrength = -0.7f;
			d.debrisSprite = debrisSprites[sprite];
			d.playSound = true;
		}

		#endregion
}
