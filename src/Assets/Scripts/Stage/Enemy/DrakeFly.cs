/*
 * Flies an enemy back and forth across start.x ± flyRange while it bobs on a sine wave of
 * amplitude flyHeight, trailed by child body sprites. After each turn their x offsets slide to the
 * other side, and their y offsets ripple behind the head. shootTimer drives a repeating cycle:
 * from 0 to 40 it fires a projectile at each multiple of 4, from 40 to 80 it puffs dust at each
 * multiple of 8, then it resets, and every turn sets it to -20 for a pause. A weak-point hit cuts
 * the body parts loose and switches to State_Death, which moves the drake until terrain contact or
 * y above 100 destroys it.
 */
using System;
using UnityEngine;

public class DrakeFly : FPBaseEnemy
{
	public static int classID;
	
	[Header("DrakeFly Settings")]
	public float flySpeed;
	public float flyHeight;
	public float flyRange;
	/// <summary>
	/// Holds prefabs set in the inspector; Start replaces each entry with its own instance.
	/// </summary>
	public FPChildSprite[] body;
	public float bodySpacing;
	public Sprite tailSprite;

	[Header("Projectile Settings")]
	public RuntimeAnimatorController projectileAnimator;
	public float shotVelocityX;
	public float shotVelocityY;

	private Vector2 start;
	private float hoverStep;
	private float flashTime;
	private bool flashing;
	/// <summary>
	/// Where each body part should sit relative to the head. Action_FlipDirection negates it on
	/// every turn, and the actual xOffset slides toward it in Action_UpdateSegments.
	/// </summary>
	private float[] targetXOffset;
	
	/// <summary>
	/// Starting at 70 puts the drake in the dust part of the cycle, so the timer resets to 0 and
	/// the first volley begins after 10 time units.
	/// </summary>
	private float shootTimer = 70;

	[Header("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	[HideInInspector] public Animator animator;
	
	private Renderer render;
	
	/// <summary>
	/// The white box spans flyRange either side and flyHeight above and below the current
	/// transform, so it matches the patrol area only while the object is at its starting point.
	/// </summary>
	private void OnDrawGizmosSelected ()
	{
		Vector3 start;
		start.z = 0;
		Vector3 end;
		end.z = 0;
		
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0.00f, 0.00f, 1.00f);
			
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(start, end);
			
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.bottom;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			
			start.x = transform.position.x + hbWeakpoint.left;
			end.x = transform.position.x + hbWeakpoint.left;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
			
			start.x = transform.position.x + hbWeakpoint.right;
			end.x = transform.position.x + hbWeakpoint.right;
			start.y = transform.position.y + hbWeakpoint.top;
			end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(start, end);
		}

		Gizmos.color = new Color(1.00f, 1.00f, 1.00f, 1.00f);

		Vector3 center;
		center.z = 0;
		
		Vector3 box;
		box.z = 1;
		box.y = flyHeight * 2;
		box.x = flyRange * 2;

		center.y = transform.position.y;
		center.x = transform.position.x;
		
		Gizmos.DrawWireCube(center, box);
	}
	
	/// <summary>
	/// Spheres of radius 16 mark where the body parts start, bodySpacing apart on the side away
	/// from the facing direction.
	/// </summary>
	private void OnDrawGizmos ()
	{			
		Gizmos.color = new Color(0.50f, 0.80f, 0.50f, 1.00f);
		
		for (int p = 0; p < body.Length; p++)
		{
			Vector3 pOffset;

			if (direction == FPDirection.FACING_RIGHT)
			{
				pOffset.x = transform.position.x - ((p + 1.0f) * bodySpacing);
			}
			else
			{
				pOffset.x = transform.position.x + ((p + 1.0f) * bodySpacing);
			}
			pOffset.y = transform.position.y;
			pOffset.z = transform.position.z;
			
			Gizmos.DrawWireSphere(pOffset, 16.0f);
		}
	}

	private void Start ()
	{
		// Offsets are negated when facing right so the body trails behind the head; for example,
		// bodySpacing 20 facing right gives -20, -40 and -60.
		targetXOffset = new float[body.Length];
		
		for (int i = 0; i < body.Length; i++)
		{
			body[i] = (FPChildSprite)Instantiate(body[i]);
			body[i].parentObject = this;
			body[i].xOffset = (i + 1.0f) * bodySpacing;
			targetXOffset[i] = (i + 1.0f) * bodySpacing;

			if (direction == FPDirection.FACING_RIGHT)
			{
				body[i].xOffset *= -1;
				targetXOffset[i] *= -1;
			}
			
			// Each later part gets 0.01 more z offset, which gives the chain a fixed layering.
			body[i].zOffset = 0.01f * i + 0.01f;

			if (i == body.Length - 1)
			{
				body[i].GetComponent<SpriteRenderer>().sprite = tailSprite;
			}
		}
		
		start.x = transform.position.x;
		start.y = transform.position.y;
		state = new FPObjectState(State_Default);
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	private void Update ()
	{
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}
		
		// States run only after FPStage reports that objects are registered.
		if (FPStage.objectsRegistered)
		{
			if (state != null)
			{
				state();
			}
		}
	
		// The head mirrors by the sign of its x scale; the body parts do the same in
		// Action_UpdateSegments, based on the sign of their offset.
		if (direction == FPDirection.FACING_LEFT)
		{
			transform.localScale = new Vector3(-1,1,1);
		}
		else
		{
			transform.localScale = new Vector3(1,1,1);
		}
	}

	private void InteractWithObjects ()
	{
		switch (DamageCheck())
		{
			case 0:  /* NONE  */ break;
			
			case 1:  /* BLOCK */ flashTime = 2.0f; break;

			case 2:  /* WEAK  */
				flashTime = 2.0f;
				// Each body part gets half the drake's velocity plus up to ±2 random spread on
				// each axis, and is cut loose from the head.
				for (int c = 0; c < body.Length; c++)
				{
					body[c].detachFromParent = true;
					body[c].parentObject = null;
					body[c].velocity.x = velocity.x * 0.5f + UnityEngine.Random.Range(-2f, 2f);
					body[c].velocity.y = velocity.y * 0.5f + UnityEngine.Random.Range(-2f, 2f);
				}
				velocity.y -= 3.0f;
				FPAudio.PlaySfx(sfxKO);
				state = new FPObjectState(State_Death);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				break;

			case 4:  /* FREEZE */
				health = 1.0f;
				state = new FPObjectState(State_Frozen);
				animator.speed = 0;
				break;
		}
	}
	
	private void ShaderUpdate ()
	{
		if (this != null)
		{
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				if (flashing == false)
				{
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing == true && GetComponentInParent<Renderer>() != null)
			{
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	private void State_Default ()
	{		
		// Bounds are checked after moving, so the drake can pass start.x ± flyRange by up to one
		// step before it turns.
		if (direction == FPDirection.FACING_LEFT)
		{
			position.x -= flySpeed * FPStage.deltaTime;
			if (position.x < (start.x - flyRange))
			{
				direction = FPDirection.FACING_RIGHT;
				Action_FlipDirection();
			}
		}
		else
		{
			position.x += flySpeed * FPStage.deltaTime;
			if (position.x > (start.x + flyRange))
			{
				direction = FPDirection.FACING_LEFT;
				Action_FlipDirection();
			}
		}

		if (shootTimer < 40)
		{
			shootTimer += FPStage.deltaTime;
			if (shootTimer > 0)
			{
				// Mathf.Repeat wraps when the timer crosses a multiple of 4, so one projectile
				// fires per crossing; for example, 7.5 to 8.5 gives 0.5 < 3.5. The shootTimer > 0
				// gate keeps the pause after a turn silent.
				if (Mathf.Repeat(shootTimer, 4) < Mathf.Repeat(shootTimer - FPStage.deltaTime, 4))
				{
					float offset;

					if (direction == FPDirection.FACING_LEFT)
					{
						offset = -20;
					}
					else
					{
						offset = 20;
					}
					
					// Shots start 20 units ahead of the head and 20 below it. Their x velocity is
					// mirrored when facing left, and they have explodeType NONE and no explosion
					// sound.
					ProjectileBasic p = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + offset, position.y - 20);
					p.animatorController = projectileAnimator;
					p.animator = p.GetComponent<Animator>();
					p.animator.runtimeAnimatorController = p.animatorController;
					p.direction = direction;
					p.angle = 0;
					p.velocity.x = shotVelocityX;
					if (direction == FPDirection.FACING_LEFT)
					{
						p.velocity.x *= -1;
					}
					p.velocity.y = shotVelocityY;
					p.explodeType = FPExplodeType.NONE;
					p.sfxExplode = null;
					p.parentObject = this;
					p.faction = this.faction;
				}
			}
		}
		else if (shootTimer < 80)
		{
			shootTimer += FPStage.deltaTime;
			// A dust puff every 8 units, at 30% of the shot velocity, mirrored in x the same way.
			if (Mathf.Repeat(shootTimer, 8) < Mathf.Repeat(shootTimer - FPStage.deltaTime, 8))
			{
				float offset;
				
				if (direction == FPDirection.FACING_LEFT)
				{
					offset = -20;
				}
				else
				{
					offset = 20;
				}
				
				Dust d = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + offset, position.y - 20);
				d.parentObject = null;
				d.velocity.x = shotVelocityX * 0.30f;
				if (direction == FPDirection.FACING_LEFT)
				{
					d.velocity.x *= -1;
				}
				d.velocity.y = shotVelocityY * 0.30f;
				d.xOffset = 0;
				d.yOffset = 0;
				d.scale = new Vector3(1, 1, 1);
			}
		}
		else
		{
			// At 80 or more the cycle restarts at 0, so the next volley begins.
			shootTimer = 0;
		}
		
		Action_UpdateSegments();
		InteractWithObjects ();
		ShaderUpdate();
	}

	private void State_Frozen ()
	{
		if (!frozen && freezeTimer > 0)
		{
			// The ice blocks are made only once, because frozen blocks repeats, and they are
			// shifted 6 in y.
			iceBlockBack = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			iceBlock = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}
	
	private void State_Death ()
	{
		// velocity.y grows by 0.2 per time unit, and the body spins by deathSpinSpeed each frame.
		velocity.y += 0.2f * FPStage.deltaTime;
		position.x += (velocity.x * FPStage.deltaTime);
		position.y += (velocity.y * FPStage.deltaTime);
		angle -= deathSpinSpeed;
		
		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite temp = debrisSprites[i];
				int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = temp;
			}
			
			for (int d = 0; d < debrisSprites.Length; d++)
			{
				Action_Debris(d);
			}
			
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			
			FPAudio.PlaySfx(sfxExplode);
		}
		
		// Also removed once y passes 100, even without terrain contact.
		if (position.y > 100)
		{
			FPStage.DestroyStageObject(this);
		}
	
		ShaderUpdate();
	}
	
	private void Action_UpdateSegments ()
	{
		// 4 degrees per time unit, so a full bob takes 90 units.
		hoverStep += 4 * FPStage.deltaTime;
		if (hoverStep >= 360)
		{
			hoverStep -= 360;
		}

		position.y = start.y + (Mathf.Sin(-hoverStep * Mathf.Deg2Rad) * flyHeight);
		
		// offset removes the head's own bob from each yOffset, leaving a wave term lagged by 30
		// degrees per part (30 for part 0, 60 for part 1), so the chain ripples behind the head.
		float offset = start.y - position.y;
		
		for (int b = 0; b < this.body.Length; b++)
		{
			body[b].yOffset = offset + (Mathf.Sin((-hoverStep + ((b + 1.0f) * 30)) * Mathf.Deg2Rad) * flyHeight);
						
			// Max and Min clamp the slide, so xOffset stops exactly on the target instead of
			// overshooting it.
			if (body[b].xOffset > targetXOffset[b])
			{
				body[b].xOffset = Mathf.Max(body[b].xOffset - flySpeed * FPStage.deltaTime, targetXOffset[b]);
			}
			else if (body[b].xOffset < targetXOffset[b])
			{
				body[b].xOffset = Mathf.Min(body[b].xOffset + flySpeed * FPStage.deltaTime, targetXOffset[b]);
			}
			
			// Parts at or to the right of the head (xOffset >= 0) are mirrored, the same as the
			// head when it faces left.
			if (body[b].xOffset >= 0)
			{
				body[b].transform.localScale = new Vector3(-1,1,1);
			}
			else
			{
				body[b].transform.localScale = new Vector3(1,1,1);
			}
		}
	}
	
	private void Action_FlipDirection ()
	{
		// -20 makes State_Default wait 20 time units before it restarts the 0–40 firing phase.
		shootTimer = -20;
		
		for (int i = 0; i < body.Length; i++)
		{
			targetXOffset[i] *= -1;
		}
	}
	
	private void Action_ReleaseCrystals ()
	{
		float angle;
		
		for (angle = 55; angle <= 125; angle += 35)
		{
			ItemCrystal itemCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			itemCrystal.state = itemCrystal.State_Released;
			itemCrystal.velocity.x = Mathf.Cos(angle * Mathf.Deg2Rad) * 5;
			itemCrystal.velocity.y = Mathf.Sin(angle * Mathf.Deg2Rad) * 5;
		}
	}
	
	private void Action_Debris (int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Same fan as Cocoon's debris: with four sprites the x speed centres are -6, -2, 2 and 6
		// with ±8 noise, and the y speed loses 0.75 of the absolute x speed.
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - (Mathf.Abs(debris.velocity.x) * 0.75f);
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
