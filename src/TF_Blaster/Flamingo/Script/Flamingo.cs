/*
 * Drives a walking, turning, beam-firing flamingo enemy built from a body plus nine separately
 * posed child sprites. Start clones the shoulder and leg sprite prefabs and installs
 * State_Default. Each frame, Update ticks the timers, runs the current state delegate and mirrors
 * the body by facing. The walk is a phase angle, walkStep, that eases toward targetStep in
 * 180-degree steps between minStep and maxStep, and every leg pose, the body bob and the
 * horizontal travel are derived from it. InteractWithObjects turns player positions and damage
 * results into turns, flashes and state changes; a KO leads to State_Death, which ends by spawning
 * debris and crystals and destroying the enemy and its child sprites.
 */
using System.Linq;
using UnityEngine;

public class Flamingo : FPBaseEnemy
{
	// REQUIRED VARIABLES
	public static int classID;
	
	/// <summary>
	/// In each walking frame, walkStep moves walkSpeed times deltaTime degrees toward targetStep,
	/// while position.x moves walkSpeed times 0.4, which is not scaled by deltaTime.
	/// </summary>
	[Header("Flamingo Settings")]
	public float walkSpeed;
	/// <summary>
	/// Rest length. genericTimer is zeroed when a step is ordered and only grows while walkStep
	/// sits on targetStep, so the next step comes once it has rested this long.
	/// </summary>
	public float walkFrequency;
	/// <summary>
	/// Current gait phase in degrees, with multiples of 180 as the standing poses. The approach is
	/// clamped with Mathf.Min/Max, so it lands exactly on targetStep and the equality tests against
	/// targetStep hold.
	/// </summary>
	public float walkStep;
	
	/// <summary>
	/// Captured in Start. The walking branches rebuild position.y from it every frame instead of
	/// accumulating.
	/// </summary>
	private float startY;
	
	public float targetStep;
	/// <summary>
	/// A step is ordered only while targetStep is below maxStep (going up) or above minStep (going
	/// down). For example, limits of -360 and 360 make the phase shuttle between them in four
	/// 180-degree steps.
	/// </summary>
	public float minStep;
	public float maxStep;
	
	/// <summary>
	/// +1 raises targetStep and -1 lowers it. It flips only at a limit, independently of facing,
	/// and raising targetStep moves the body toward smaller x.
	/// </summary>
	private int walkDirection = 1;
	
	/// <summary>
	/// Multi-use timer. While walking it measures rest and is pushed to -40 or 30 to lengthen or
	/// shorten a pause; in State_Death it times the sequence from 0.
	/// </summary>
	private float genericTimer;

	/// <summary>
	/// Set to 2 when a turn completes. While it is positive, it blocks both firing and the ordering
	/// of a new step.
	/// </summary>
	private float shootDelayTimer;
	
	private bool turning;
	/// <summary>
	/// Starts at 10 when a turn begins and is counted down by deltaTime in State_Default.
	/// </summary>
	private float turnTime;
	
	/// <summary>
	/// Hit-flash countdown consumed by ShaderUpdate. The flashing flag records whether the flash
	/// material is applied, so materials are swapped only on transitions.
	/// </summary>
	private float flashTime;
	private bool flashing;
	
	/// <summary>
	/// Firing needs weaponCountdown at or below zero. A shot resets it to stepsBeforeShooting, and
	/// each ordered step subtracts one, so with 3 it fires after every third step; reversals at a
	/// limit do not count.
	/// </summary>
	public int stepsBeforeShooting = 3;
	public int weaponCountdown;
	
	/// <summary>
	/// Per-rest flags, cleared when the next step is ordered. hasShot and hasTurned allow at most
	/// one shot and one turn per rest; stepped limits the footstep sound to once per step.
	/// </summary>
	private bool hasShot;
	private bool stepped;
	private bool hasTurned;
	
	[HideInInspector]
	public Animator animator;
	/// <summary>
	/// Cached in Start from this object or a parent. ShaderUpdate swaps its material.
	/// </summary>
	private Renderer render;
	
	[Header("Child Sprite")]
	public float spriteYOffset;
	public FPChildSprite shoulderSprite;
	
	/// <summary>
	/// Each leg is a chain. A is the hip segment, B and C sit at the knee computed from A's swing,
	/// and D is the foot placed one ankle length from C along C's angle.
	/// </summary>
	public FPChildSprite frontLegSpriteA;
	public FPChildSprite frontLegSpriteB;
	public FPChildSprite frontLegSpriteC;
	public FPChildSprite frontLegSpriteD;
	
	public FPChildSprite backLegSpriteA;
	public FPChildSprite backLegSpriteB;
	public FPChildSprite backLegSpriteC;
	public FPChildSprite backLegSpriteD;
	
	/// <summary>
	/// The foot frame index formula yields 0, 1 or 2, so up to the third entry is read.
	/// </summary>
	public Sprite[] frontLegSpriteDFrames = new Sprite[1];
	public Sprite[] backLegSpriteDFrames = new Sprite[1];
	
	[Header("Sfx Settings")]
	public AudioClip sfxStep;
	public AudioClip sfxShoot;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	/// <summary>
	/// Each death burst picks an entry by truncating a random float between 0 and 2.
	/// </summary>
	public AudioClip[] sfxExplode = new AudioClip[3];
	public AudioClip sfxBigExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	/// <summary>
	/// Draws the outlines of the weak-point hitbox in red and the block hitbox in green, each as
	/// four lines between its edges offset from the transform. A box is drawn only when its hitbox
	/// is marked visible.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 v1 = new Vector3();
		Vector3 v2 = new Vector3();
		v1.z = 0;
		v2.z = 0;
		
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(v1, v2);
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.bottom;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(v1, v2);
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.left;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(v1, v2);
			v1.x = transform.position.x + hbWeakpoint.right;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(v1, v2);
		}
		
		if (hbBlock.visible)
		{
			Gizmos.color = new Color(0, 0.75f, 0, 1);
			v1.x = transform.position.x + hbBlock.left;
			v2.x = transform.position.x + hbBlock.right;
			v1.y = transform.position.y + hbBlock.top;
			v2.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(v1, v2);
			v1.x = transform.position.x + hbBlock.left;
			v2.x = transform.position.x + hbBlock.right;
			v1.y = transform.position.y + hbBlock.bottom;
			v2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(v1, v2);
			v1.x = transform.position.x + hbBlock.left;
			v2.x = transform.position.x + hbBlock.left;
			v1.y = transform.position.y + hbBlock.top;
			v2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(v1, v2);
			v1.x = transform.position.x + hbBlock.right;
			v2.x = transform.position.x + hbBlock.right;
			v1.y = transform.position.y + hbBlock.top;
			v2.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(v1, v2);
		}
	}
	
	/// <summary>
	/// Marks the patrol span below the enemy. With x moving 0.4 units per degree, opposite to
	/// walkStep (taking deltaTime as 1), the phase range covers x from -0.4 times maxStep to -0.4
	/// times minStep. Limits of -360 and 360 therefore give a 288-unit box centred on the start,
	/// drawn 81 units lower.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 1, 1, 1);
		Vector3 v1 = new Vector3();
		Vector3 v2 = new Vector3();
		v1.z = 0;
		v2.z = 1;
		
		v2.x = (maxStep - minStep) * 0.4f;
		v2.y = 12;
	
		v1.x = transform.position.x - (maxStep * 0.2f) + (-minStep * 0.2f);
		v1.y = transform.position.y - 81;
		
		Gizmos.DrawWireCube(v1,v2);
	}

	// Called at level start
	private void Start()
	{
		/* STATE INITIALIZATION */
		// Set default state
		state = new FPObjectState(State_Default);

		// Recorded before any movement happens.
		startY = transform.position.y;
		
		/* CHILD SPRITE INITIALIZATION */
		shoulderSprite = Object.Instantiate(shoulderSprite);
		shoulderSprite.parentObject = this;
		
		// Each child sprite field is swapped from its prefab to a fresh clone linked back through
		// parentObject. State_Default writes offsets and angles to these clones every frame, so
		// this must run before the first state call.
		frontLegSpriteA = Object.Instantiate(frontLegSpriteA);
		frontLegSpriteA.parentObject = this;
		frontLegSpriteB = Object.Instantiate(frontLegSpriteB);
		frontLegSpriteB.parentObject = this;
		frontLegSpriteC = Object.Instantiate(frontLegSpriteC);
		frontLegSpriteC.parentObject = this;
		frontLegSpriteD = Object.Instantiate(frontLegSpriteD);
		frontLegSpriteD.parentObject = this;
		
		backLegSpriteA = Object.Instantiate(backLegSpriteA);
		backLegSpriteA.parentObject = this;
		backLegSpriteB = Object.Instantiate(backLegSpriteB);
		backLegSpriteB.parentObject = this;
		backLegSpriteC = Object.Instantiate(backLegSpriteC);
		backLegSpriteC.parentObject = this;
		backLegSpriteD = Object.Instantiate(backLegSpriteD);
		backLegSpriteD.parentObject = this;
		
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		
		/* BASE INITIALIZATION */
		base.Start();
		
		/* OBJECT INITIALIZATION */
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
		objectID = classID;
	}
	
	// Called once per frame, before rendering
	private void Update()
	{
		// Timers are reduced before the state runs, so the state sees this frame's values.
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}
		
		if (shootDelayTimer > 0)
		{
			shootDelayTimer -= FPStage.deltaTime;
		}
		
		// The state delegate runs only once FPStage reports its objects registered and a state has
		// been set.
		if (FPStage.objectsRegistered && state != null)
		{
			state.Invoke();
		}
		
		// Facing is shown by mirroring scale.x. The leg formulas also branch on facing, so the two
		// stay tied to the same direction field.
		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
	}
	
	private void InteractWithObjects()
	{
		FPBaseObject player = null;
		
		float targetDistance = 10000;
		// Visits every object of the player class through the ref cursor.
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			float differenceCurrent = Mathf.Abs(player.position.x - position.x);
			if (differenceCurrent < targetDistance)
			{
				targetDistance = differenceCurrent;
			}
			
			// Check if the player transitioned from behind the flamingo to in front of it
			
			
			if ((player.position.x < position.x && 
				direction == FPDirection.FACING_RIGHT &&
				walkStep == targetStep &&
				!turning &&
				!hasShot &&
				!hasTurned) ||
				(player.position.x > position.x && 
				direction == FPDirection.FACING_LEFT &&
				walkStep == targetStep &&
				!turning &&
				!hasShot &&
				!hasTurned))
			{
				// A turn starts only when a player is on the side the flamingo is not facing, the
				// flamingo is standing at its target, and no shot or turn has happened this rest.
				// For example, facing right with a player at smaller x starts a 10-unit turn.
				turning = true;
				turnTime = 10;
				hasTurned = true;
			}
		}
		
		// Damage & Collision Check
		switch (DamageCheck())
		{
			case (int)FPDamageCheck.VULNERABLE:
				
				// Two units of flash, counted down by ShaderUpdate.
				flashTime = 2;
				
				break;
			case (int)FPDamageCheck.BLOCKED:
				
				FPAudio.PlaySfx(sfxBlock);
				
				break;
			case (int)FPDamageCheck.KO:
				
				flashTime = 2;
				
				FPAudio.PlaySfx(sfxKO);
				
				// Zeroing genericTimer makes State_Death's explosion cadence and 10-unit length
				// start fresh. The activation mode is set to ALWAYS_ACTIVE for the sequence.
				genericTimer = 0;
				state = new FPObjectState(State_Death);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				
				break;
			case (int)FPDamageCheck.FROZEN:
				
				health = 1;
				
				state = new FPObjectState(State_Frozen);
				
				// Pausing the animator holds the frame. State_Frozen never reposes the legs, so
				// they stay where the last walking frame left them.
				animator.speed = 0;
				
				break;
		}
	}
	
	/// <summary>
	/// Counts flashTime down and swaps the cached renderer between the flash and default materials.
	/// A renderer lookup in the parent chain guards each swap.
	/// </summary>
	private void ShaderUpdate()
	{
		if (this != null)
		{
			if (flashTime > 0)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing && GetComponentInParent<Renderer>() != null)
				{
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else
			{
				if (flashing && GetComponentInParent<Renderer>() != null)
				{
					render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					flashing = false;
				}
			}
		}
	}
	
	// EXMPLE STATE: Ran by default
	private void State_Default()
	{
		// Player and damage checks run first. A KO or freeze replaces the state delegate, but the
		// rest of this pass still completes.
		InteractWithObjects();
		
		// Segment lengths for hip-to-knee and knee-to-foot. They are negative so the legs extend
		// downward.
		float pubeheight = -46;
		float ankleheight = -36;
		
		
		
		if (turning)
		{
			// During a turn the shoulder is hidden and the legs are parked at x of 15 and -15.
			// walkStep does not change in this branch, so the knee and foot poses stay fixed until
			// the turn ends.
			animator.Play("Turn");
			
			shoulderSprite.childSprite.enabled = false;
						
			
			frontLegSpriteA.xOffset = 15;
			frontLegSpriteA.angle = 0;
			frontLegSpriteB.xOffset = 15;
			frontLegSpriteB.yOffset = pubeheight;
			frontLegSpriteC.xOffset = 15;
			frontLegSpriteC.yOffset = pubeheight;
			frontLegSpriteC.angle = (Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * -90) + 90;
			
			
			frontLegSpriteD.xOffset = 15;
			frontLegSpriteD.yOffset = frontLegSpriteC.yOffset + (Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * -60) + 60)) * ankleheight);
			// The index is int(clamp(-2 cos(walkStep) + 1, 0, 2)). walkStep 0 gives -1 and frame
			// 0, 90 gives frame 1, and 180 gives 3 and frame 2.
			frontLegSpriteD.childSprite.sprite = frontLegSpriteDFrames[(int)Mathf.Min(Mathf.Max(0,Mathf.Sin(Mathf.Deg2Rad * (walkStep + 270))*2+1),2)];
			
			backLegSpriteA.xOffset = -15;
			backLegSpriteA.angle = 0;
			backLegSpriteB.xOffset = -15;
			backLegSpriteB.yOffset = pubeheight;
			backLegSpriteC.xOffset = -15;
			backLegSpriteC.yOffset = pubeheight;
			backLegSpriteC.angle = (Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * -90) + 90;
			
			backLegSpriteD.xOffset = -15;
			backLegSpriteD.yOffset = backLegSpriteC.yOffset + (Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * -60) + 60)) * ankleheight);
			backLegSpriteD.childSprite.sprite = backLegSpriteDFrames[(int)Mathf.Min(Mathf.Max(0,Mathf.Sin(Mathf.Deg2Rad * (walkStep + 90))*2+1),2)];
			
			
			// When the countdown ends, facing flips and a shootDelayTimer of 2 holds off both
			// firing and the next step.
			turnTime -= FPStage.deltaTime * 1;
			if (turnTime <= 0)
			{
				if (direction == FPDirection.FACING_RIGHT)
				{
					direction = FPDirection.FACING_LEFT;
				}
				else
				{
					direction = FPDirection.FACING_RIGHT;
				}
				turning = false;
				shootDelayTimer = 2;
				shoulderSprite.childSprite.enabled = true;
			}
		}
		else
		{
			
		if (direction == FPDirection.FACING_RIGHT)
		{
			animator.Play("Default");
			
			// The body bobs by |cos(walkStep)| times 22: it is at startY + 1 on multiples of 180
			// and dips to startY - 21 at 90. Facing left uses startY - 24.
			position.y = startY - 21 + (Mathf.Abs(Mathf.Cos(Mathf.Deg2Rad * (walkStep))) * 22);
			
			// Hip height is re-applied only at an exact standing phase. Otherwise segment A keeps
			// its last yOffset.
			if (walkStep == 0)
			{
				shoulderSprite.yOffset = (int)spriteYOffset;
				frontLegSpriteA.yOffset = (int)spriteYOffset;
			}
			
			shoulderSprite.xOffset = -15;
			
			frontLegSpriteA.xOffset = -15;
			// The thigh swings ±30 degrees with sin(walkStep). The knee sits 46 units along a
			// swing of sin(walkStep) times 0.5 radians, which is about 28.6 degrees at the
			// extremes.
			frontLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * walkStep) * -30;
			frontLegSpriteB.xOffset = frontLegSpriteA.xOffset + (Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * walkStep) * 0.5f) * pubeheight);
			frontLegSpriteB.yOffset = frontLegSpriteA.yOffset + (Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * walkStep) * 0.5f) * pubeheight);
			frontLegSpriteC.xOffset = frontLegSpriteB.xOffset;
			frontLegSpriteC.yOffset = frontLegSpriteB.yOffset;
			// The shin angle runs from 0 to 120 degrees and lags the phase by 80. The foot is
			// placed ankleheight along it, so at angle 0 it sits 36 units straight below C.
			frontLegSpriteC.angle = (Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * -60) + 60;
			
			frontLegSpriteD.xOffset = frontLegSpriteC.xOffset - (Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * -60) + 60)) * ankleheight);
			frontLegSpriteD.yOffset = frontLegSpriteC.yOffset + (Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * -60) + 60)) * ankleheight);
			// Uses the opposite formula to the back foot, so the feet alternate: at walkStep 0
			// this foot shows frame 2 and the back foot frame 0.
			frontLegSpriteD.childSprite.sprite = frontLegSpriteDFrames[(int)Mathf.Min(Mathf.Max(0,Mathf.Sin(Mathf.Deg2Rad * (walkStep + 90))*2+1),2)];
			
			
			if (walkStep == 180)
			{
				backLegSpriteA.yOffset = (int)spriteYOffset;
			}
			backLegSpriteA.xOffset = -1;
			// The back leg runs the same chain 180 degrees out of phase with the front leg.
			backLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * -30;
			backLegSpriteB.xOffset = backLegSpriteA.xOffset + (Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * 0.5f) * pubeheight);
			backLegSpriteB.yOffset = backLegSpriteA.yOffset + (Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * 0.5f) * pubeheight);
			backLegSpriteC.xOffset = backLegSpriteB.xOffset;
			backLegSpriteC.yOffset = backLegSpriteB.yOffset;
			backLegSpriteC.angle = (Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * -60) + 60;
			
			backLegSpriteD.xOffset = backLegSpriteC.xOffset - (Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * -60) + 60)) * ankleheight);
			backLegSpriteD.yOffset = backLegSpriteC.yOffset + (Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * -60) + 60)) * ankleheight);
			backLegSpriteD.childSprite.sprite = backLegSpriteDFrames[(int)Mathf.Min(Mathf.Max(0,Mathf.Sin(Mathf.Deg2Rad * (walkStep + 270))*2+1),2)];
			
			// x moves opposite to the phase change, so a rising targetStep walks toward smaller x.
			if (walkStep > targetStep)
			{
				position.x += walkSpeed * 0.4f;
				walkStep = Mathf.Max(targetStep, walkStep - (FPStage.deltaTime * walkSpeed));
			}
			if (walkStep < targetStep)
			{
				position.x -= walkSpeed * 0.4f;
				walkStep = Mathf.Min(targetStep, walkStep + (FPStage.deltaTime * walkSpeed));
			}
			
			// The footstep plays once per step, when the phase comes within 90 degrees of the
			// target, i.e. halfway through a 180-degree step.
			if (!stepped)
			{
				if (Mathf.Abs(targetStep - walkStep) <= 90)
				{
					FPAudio.PlaySfx(sfxStep);
					stepped = true;
				}
			}
		}
		else if (direction == FPDirection.FACING_LEFT)
		{
			animator.Play("Default");
			
			// Facing left mirrors the leg offsets and shin angles. It also swaps which standing
			// phase re-applies hip height: 180 for the front leg and 0 for the back leg.
			position.y = startY - 24 + (Mathf.Abs(Mathf.Cos(Mathf.Deg2Rad * (walkStep))) * 22);
			
			if (walkStep == 180)
			{
				shoulderSprite.yOffset = (int)spriteYOffset;
				frontLegSpriteA.yOffset = (int)spriteYOffset;
			}
			
			shoulderSprite.xOffset = 15;
			
			frontLegSpriteA.xOffset = 15;
			frontLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * -30;
			frontLegSpriteB.xOffset = frontLegSpriteA.xOffset + (Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * 0.5f) * pubeheight);
			frontLegSpriteB.yOffset = frontLegSpriteA.yOffset + (Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180)) * 0.5f) * pubeheight);
			frontLegSpriteC.xOffset = frontLegSpriteB.xOffset;
			frontLegSpriteC.yOffset = frontLegSpriteB.yOffset;
			frontLegSpriteC.angle = (Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * 60) - 60;
			
			frontLegSpriteD.xOffset = frontLegSpriteC.xOffset + (Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * -60) + 60)) * ankleheight);
			frontLegSpriteD.yOffset = frontLegSpriteC.yOffset + (Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep + 180 - 80)) * -60) + 60)) * ankleheight);
			frontLegSpriteD.childSprite.sprite = frontLegSpriteDFrames[(int)Mathf.Min(Mathf.Max(0,Mathf.Sin(Mathf.Deg2Rad * (walkStep + 270))*2+1),2)];
			
			if (walkStep == 0)
			{
				backLegSpriteA.yOffset = (int)spriteYOffset;
			}
			backLegSpriteA.xOffset = 1;
			backLegSpriteA.angle = Mathf.Sin(Mathf.Deg2Rad * (walkStep + 0)) * -30;
			backLegSpriteB.xOffset = backLegSpriteA.xOffset - (Mathf.Sin(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 0)) * 0.5f) * -pubeheight);
			backLegSpriteB.yOffset = backLegSpriteA.yOffset + (Mathf.Cos(Mathf.Sin(Mathf.Deg2Rad * (walkStep + 0)) * 0.5f) * pubeheight);
			backLegSpriteC.xOffset = backLegSpriteB.xOffset;
			backLegSpriteC.yOffset = backLegSpriteB.yOffset;
			backLegSpriteC.angle = (Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * 60) - 60;
			
			backLegSpriteD.xOffset = backLegSpriteC.xOffset - (Mathf.Sin(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * -60) + 60)) * -ankleheight);
			backLegSpriteD.yOffset = backLegSpriteC.yOffset + (Mathf.Cos(Mathf.Deg2Rad * ((Mathf.Sin(Mathf.Deg2Rad * (walkStep - 80)) * -60) + 60)) * ankleheight);
			backLegSpriteD.childSprite.sprite = backLegSpriteDFrames[(int)Mathf.Min(Mathf.Max(0,Mathf.Sin(Mathf.Deg2Rad * (walkStep + 90))*2+1),2)];
			
			if (walkStep > targetStep)
			{
				position.x += walkSpeed * 0.4f;
				walkStep = Mathf.Max(targetStep, walkStep - (FPStage.deltaTime * walkSpeed));
			}
			if (walkStep < targetStep)
			{
				position.x -= walkSpeed * 0.4f;
				walkStep = Mathf.Min(targetStep, walkStep + (FPStage.deltaTime * walkSpeed));
			}
			
			if (!stepped)
			{
				if (Mathf.Abs(targetStep - walkStep) <= 90)
				{
					FPAudio.PlaySfx(sfxStep);
					stepped = true;
				}
			}
		}
		}
		
		// Rest time accrues only while walkStep equals targetStep.
		if (walkStep == targetStep)
		{
			genericTimer += FPStage.deltaTime * 1;
			
			// Firing needs a spent countdown, no shot yet this rest, more than 2 units of rest, no
			// post-turn delay and no turn in progress.
			if (weaponCountdown <= 0 && !hasShot && genericTimer > 2 && shootDelayTimer <= 0 && !turning)
			{
				hasShot = true;
				weaponCountdown = stepsBeforeShooting;
				// This lengthens the rest: the next step waits until genericTimer climbs from -40
				// back past walkFrequency.
				genericTimer = -40;
				
				ChargeBeam chargebeam = (ChargeBeam)FPStage.CreateStageObject(ChargeBeam.classID,position.x,position.y);
				if (direction == FPDirection.FACING_LEFT)
				{
					chargebeam.direction = FPDirection.FACING_LEFT;
				}
				else
				{
					chargebeam.direction = FPDirection.FACING_RIGHT;
				}
				// The beam starts from a foot, added to the body position. It uses the front foot
				// when that foot's yOffset is above its shin joint C, and the back foot otherwise.
				if (frontLegSpriteD.yOffset > frontLegSpriteC.yOffset)
				{
					chargebeam.position.x += frontLegSpriteD.xOffset;
					chargebeam.position.y += frontLegSpriteD.yOffset;
				}
				else
				{				
					chargebeam.position.x += backLegSpriteD.xOffset;
					chargebeam.position.y += backLegSpriteD.yOffset;
				}
				
				FPAudio.PlaySfx(sfxShoot);
			}
		}
		
		// shootDelayTimer and turning block this, so a turn never overlaps a step.
		if (genericTimer > walkFrequency && shootDelayTimer <= 0 && !turning)
		{
			genericTimer = 0;

			hasShot = false;
			hasTurned = false;
			
			// At a limit the direction flips and genericTimer is set to 30. The next step then
			// waits only walkFrequency minus 30 more, or comes on the next frame when
			// walkFrequency is below 30.
			if (walkDirection == 1 && targetStep < maxStep)
			{
				targetStep += 180;
				weaponCountdown -= 1;
				stepped = false;
			}
			else
			if (walkDirection == -1 && targetStep > minStep)
			{
				targetStep -= 180;
				weaponCountdown -= 1;
				stepped = false;
			}
			else
			{
				walkDirection *= -1;
				genericTimer = 30;
			}
		}
		
		// Runs last, so a hit registered earlier this frame flashes at once.
		ShaderUpdate();
	}
	
	// EXAMPLE STATE: Frozen
	private void State_Frozen()
	{
		// The ice blocks are built once, on the first frame freezeTimer is positive, and the
		// frozen flag stops repeats. Both blocks are stretched to twice their height and lowered 8
		// units.
		if (!frozen)
		{
			if (freezeTimer > 0)
			{
				// Initialization
				base.useScaling = false;
				iceBlockBack = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
				iceBlockBack.parentObject = this;
				iceBlockBack.transform.localScale = new Vector3(1,2,1);
				iceBlockBack.yOffset = -8;
				iceBlock = Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
				iceBlock.parentObject = this;
				iceBlock.transform.localScale = new Vector3(1,2,1);
				iceBlock.yOffset = -8;
				frozen = true;
			}
		}
		
		// Damage checks keep running, so the frozen enemy still reacts to hits.
		InteractWithObjects();
		ShaderUpdate();
	}
	
	// EXAMPLE STATE: DEATH
	private void State_Death()
	{
		animator.speed = 0;
		
		genericTimer += FPStage.deltaTime * 1;
		// A burst fires while genericTimer modulo 6 is below 1. The KO zeroed the timer, so the
		// first burst is immediate and later ones start every 6 units, lasting as many frames as
		// fall in that window.
		if (Mathf.Repeat(genericTimer, 6) < 1)
		{
			FPStage.CreateStageObject(Explosion.classID, position.x + Random.Range(-24f,24f), position.y + Random.Range(-24f,24f));
			flashTime = 2;
			FPAudio.PlaySfx(sfxExplode[(int)Random.Range(0f, 2f)]);
		}
		
		if (genericTimer > 10)
		{	
			// Shuffle the debris sprites
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				// Fisher-Yates shuffle: each slot swaps with a random slot at or after it, so any
				// order can result.
				Sprite temp = debrisSprites[i];
				int randomIndex = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = temp;
			}
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				// The index also sets this piece's launch spread in Action_Debris.
				Action_Debris(i);
			}
			Action_ReleaseCrystals();
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			// The child sprite clones made in Start are separate objects, so each is destroyed
			// explicitly here.
			FPStage.DestroyStageObject(this);
		Object.Destroy(shoulderSprite.gameObject);
		Object.Destroy(frontLegSpriteA.gameObject);
		Object.Destroy(frontLegSpriteB.gameObject);
		Object.Destroy(frontLegSpriteC.gameObject);
		Object.Destroy(frontLegSpriteD.gameObject);
		Object.Destroy(backLegSpriteA.gameObject);
		Object.Destroy(backLegSpriteB.gameObject);
		Object.Destroy(backLegSpriteC.gameObject);
		Object.Destroy(backLegSpriteD.gameObject);
			FPAudio.PlaySfx(sfxBigExplode);
		}
		
		ShaderUpdate();
	}
	
	// EXAMPLE ACTION: Released Crystals
	private void Action_ReleaseCrystals()
	{
		// Angles of 55, 90 and 125 degrees give three crystals fanning upward at speed 5: about
		// (2.87, 4.10), (0, 5) and (-2.87, 4.10).
		for (float angle = 55; angle <= 125; angle += 35)
		{
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			crystal.state = new FPObjectState(crystal.State_Released);
			crystal.velocity.x = Mathf.Cos(angle * Mathf.Deg2Rad) * 5.0f;
			crystal.velocity.y = Mathf.Sin(angle * Mathf.Deg2Rad) * 5.0f;
		}
	}
	
	private void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// The base x speed spreads the sprite indexes evenly over -8 to 8, then adds ±8 of jitter;
		// with four sprites the bases are -6, -2, 2 and 6. Vertical speed is 8 to 20 minus three
		// quarters of the absolute x speed, so wider pieces rise less.
		debris.velocity.x = Random.Range(-8f, 8f) + -8 + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x * 0.75f);
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
	}
}
