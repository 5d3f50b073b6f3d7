/*
 * Swings a hanging enemy like a pendulum around the point where it was placed, and spawns a chain
 * of CocoonSegment objects that work out their own positions each frame from this object's swing
 * fields. Update runs a state delegate. State_Default and State_Shooting take turns based on
 * shootTimer, and both swing, hurt any player touching the attack box and handle hits, while
 * State_Frozen holds position. The cocoon dies from a weak-point hit, or once SegmentCheck finds
 * every segment at zero health or below. Either way it sets releaseChildObjects so the segments
 * detach, then falls until it touches terrain and bursts into shuffled debris, three crystals and
 * an explosion.
 */
using System;
using UnityEngine;

public class Cocoon : FPBaseEnemy
{
	/// <summary>
	/// Every instance's Start overwrites this with the result of FPStage.RegisterObjectType and
	/// copies it into objectID.
	/// </summary>
	public static int classID;

	[Header("Cocoon Settings")]
	public int segments;
	/// <summary>
	/// Pendulum phase in degrees; each swing update adds swingSpeed without FPStage.deltaTime
	/// scaling and wraps the sum with %. Segments read this field directly.
	/// </summary>
	public float swingOffset;
	/// <summary>
	/// Peak swing angle in degrees, the factor applied to sin(phase).
	/// </summary>
	public float swingIntensity;
	public float swingSpeed;
	public FPHitBox hbAttack;

	public CocoonSegment pfSegment;
	/// <summary>
	/// One slot per segment, indexed by segmentID, filled lazily by State_Default; sized once in
	/// Start, so segments must not grow afterwards.
	/// </summary>
	private CocoonSegment[] _segmentRef;
	
	/// <summary>
	/// Starting at 50 makes the first shot come after 10 time units instead of the full 60.
	/// </summary>
	private float shootTimer = 50;
	[HideInInspector] public float startX;
	[HideInInspector] public float startY;
	private float offsetX;
	private float offsetY;
	private float flashTime;
	private bool flashing;
	/// <summary>
	/// Set from outside this class; State_Shooting fires only while it is true, and hasShot limits
	/// that to one bomb per Shooting state.
	/// </summary>
	[HideInInspector] public bool shootFlag;
	private bool hasShot;
	private bool createChildObjects;
	/// <summary>
	/// Each segment reads this in CheckParent; once it is true the segment detaches and starts
	/// falling.
	/// </summary>
	[HideInInspector] public bool releaseChildObjects;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[HideInInspector] public Animator animator;
	
	/// <summary>
	/// Outlines the weak-point and attack hitboxes as rectangles relative to the current transform,
	/// each only when its visible flag is set.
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

		if (hbAttack.visible)
		{
			Gizmos.color = new Color(0.75f, 0.00f, 0.00f, 1.00f);
			
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(start, end);
			
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.bottom;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			
			start.x = transform.position.x + hbAttack.left;
			end.x = transform.position.x + hbAttack.left;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
			
			start.x = transform.position.x + hbAttack.right;
			end.x = transform.position.x + hbAttack.right;
			start.y = transform.position.y + hbAttack.top;
			end.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(start, end);
		}
	}
	
	private void Start ()
	{
		// The anchor is captured from the placed position before base.Start, and every swing
		// position is measured from it.
		startX = transform.position.x;
		startY = transform.position.y;
		state = new FPObjectState(State_Default);
		_segmentRef = new CocoonSegment[segments];
		animator = GetComponent<Animator>();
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
		
		if (state != null)
		{
			state();
		}
	}
	
	private void InteractWithObjects ()
	{
		FPBaseObject playerObject = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref playerObject))
		{
			FPPlayer player = (FPPlayer)playerObject;
			
			// A player overlapping the attack box takes 0.5 pending damage on every frame of
			// contact while not invincible, so damage builds the longer they stay inside.
			if (FPCollision.CheckOOBB(this, hbAttack, playerObject, player.hbTouch))
			{
				if (player.invincibilityTime <= 0)
				{
					player.healthDamage += 0.5f;
				}
			}
		}
		
		switch (DamageCheck())
		{
			case 0:  /* NONE  */ break;
			case 1:  /* BLOCK */ flashTime = 2.0f; break;

			case 2:  /* WEAK  */
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				animator.Play("Destroyed");
				state = new FPObjectState(State_Death);
				// ALWAYS_ACTIVE keeps the falling body updating, and releaseChildObjects makes
				// every segment detach on its next CheckParent.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				releaseChildObjects = true;
				invincibility = 20;
				break;
			
			case 4:  /* FREEZE */
				// Health is reset to 1 before entering State_Frozen, which neither swings nor
				// shoots.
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
			// The flashing flag makes the material swap happen once when a flash starts and once
			// when flashTime runs out, not every frame.
			if (flashTime > 0)
			{
				flashTime -= FPStage.deltaTime;
				if (flashing == false)
				{
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing == true)
			{
				GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}
	
	private void SwingUpdate ()
	{
		// The pendulum angle is sin(phase) * swingIntensity degrees and the radius is segments *
		// 28, so the cocoon hangs at the end of the chain below the anchor. Example: segments 3,
		// swingIntensity 30, swingOffset 135 gives phase 90, angle 30, radius 84, offsetX 42 and
		// offsetY about -72.7.
		offsetX = Mathf.Sin(Mathf.Sin((swingOffset - (segments * 15.00f)) * Mathf.Deg2Rad) * Mathf.Deg2Rad * swingIntensity) * segments * 28;
		offsetY = -Mathf.Cos(Mathf.Sin((swingOffset - (segments * 15.00f)) * Mathf.Deg2Rad) * Mathf.Deg2Rad * swingIntensity) * segments * 28;

		position.x = startX + offsetX;
		position.y = startY + offsetY;
		swingOffset = (swingOffset + swingSpeed) % 360;

		// Checked on every swing, so losing all segments kills the cocoon even without a
		// weak-point hit.
		if (SegmentCheck() == false)
		{
			health = 0;
			FPAudio.PlaySfx(sfxKO);
			animator.Play("Destroyed");
			state = new FPObjectState(State_Death);
			releaseChildObjects = true;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
		}
	}

	/// <summary>
	/// Returns true if any slot is null or any segment still has health above zero. Returns false
	/// only when every slot holds a segment at zero health or below, or when segments is zero.
	/// </summary>
	private bool SegmentCheck ()
	{
		for (int s = 0; s < segments; s++)
		{
			if (_segmentRef[s] == null)
				return true;

			if (_segmentRef[s].health <= 0)
				continue;
			
			return true;
		}
		return false;
	}
	
	private void State_Default ()
	{	
		// This state lasts until shootTimer passes 60; State_Shooting then resets the timer and
		// runs 45 more units before coming back, so a full cycle is about 105 units.
		shootTimer += FPStage.deltaTime;
		if (shootTimer > 60)
		{
			shootTimer = 0;
			hasShot = false;
			animator.Play("Shooting");
			state = new FPObjectState(State_Shooting);
		}

		// Segments are created here rather than in Start, and any slot that is null gets a new
		// instance. Each one receives this cocoon and its index, which fix its place on the chain.
		for (int i = 0; i < segments; i++)
		{
			if (_segmentRef[i] == null)
			{
				_segmentRef[i] = (CocoonSegment)Instantiate(pfSegment);
				_segmentRef[i].parentObject = this;
				_segmentRef[i].segmentID = i;
			}
		}

		SwingUpdate ();
		InteractWithObjects ();
		ShaderUpdate();
	}

	private void State_Shooting ()
	{
		shootTimer += FPStage.deltaTime;
		if (shootFlag && !hasShot)
		{
			// The bomb spawns 16 units below the centre with y velocity -12.
			StingerBomb sb = (StingerBomb)FPStage.CreateStageObject(StingerBomb.classID, position.x, position.y - 16);
			sb.velocity.y = -12;
			FPAudio.PlaySfx(sfxShoot);
			hasShot = true;
		}
		if (shootTimer > 45)
		{
			shootTimer = 0;
			state = new FPObjectState(State_Default);
			hasShot = false;
		}

		SwingUpdate ();
		InteractWithObjects ();
		ShaderUpdate();
	}
	
	private void State_Frozen ()
	{
		// The ice blocks are made only once, because frozen blocks repeats; they are stretched to
		// 1.25 height and shifted -12 in y.
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3(1,1.25f,1);
			iceBlockBack.yOffset = -12;
			iceBlock = (FPChildSprite)Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3(1,1.25f,1);
			iceBlock.yOffset = -12;
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}
	
	private void State_Death ()
	{
		// Gravity takes 0.3 per time unit from velocity.y, and the body spins by deathSpinSpeed
		// each frame. It can still flash or be refrozen, but a weak hit no longer changes state.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		switch (DamageCheck())
		{
			case 0:  /* NONE  */ break;

			case 2:  /* WEAK  */
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				break;

			case 4:  /* FREEZE */
				health = 1.0f;
				state = new FPObjectState(State_Frozen);
				animator.speed = 0;
				break;
		}

		// Only terrain contact within a 24-unit circle ends the fall.
		if (FPCollision.CheckTerrainCircle(this, 24))
		{
			// Fisher-Yates shuffle: Random.Range with int bounds excludes the upper bound, so slot
			// i swaps with a random slot from i to the end, which varies the direction each sprite
			// flies.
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
			
			Action_ReleaseCrystals();
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			
			FPAudio.PlaySfx(sfxExplode);
		}

		ShaderUpdate();
	}
	
	private void Action_ReleaseCrystals ()
	{
		float crystalAngle;
		
		// The loop runs at 55, 90 and 125 degrees, giving three crystals in a fan at speed 5.
		for (crystalAngle = 55; crystalAngle <= 125; crystalAngle += 35)
		{
			ItemCrystal itemCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			itemCrystal.state = itemCrystal.State_Released;
			itemCrystal.velocity.x = Mathf.Cos(crystalAngle * Mathf.Deg2Rad) * 5f;
			itemCrystal.velocity.y = Mathf.Sin(crystalAngle * Mathf.Deg2Rad) * 5f;
		}
	}
	
	private void Action_Debris (int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Screen shake is raised to at least 10 and never lowered.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
		// The sprite index sets a centre x speed spread evenly over -8..8, and random noise of ±8
		// is added; with four sprites the centres are -6, -2, 2 and 6. The y speed then loses 0.75
		// of the absolute x speed, so pieces thrown wider rise less.
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - (Mathf.Abs(debris.velocity.x) * 0.75f);
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
	}
}
