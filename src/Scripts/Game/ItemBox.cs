/*
 * Runs an item box as a per-frame state machine: Update invokes whichever method is stored in
 * state, and each state method replaces that delegate to move on. While idle, the box can swap its
 * contents to match the powerups players hold. It opens when a player attack or another listed
 * object overlaps it, or, for a bomb, after a touch-started countdown. BoxHit is the single way
 * into State_Open, which runs the release action for itemType and usually goes straight to
 * State_Done. targetObject records who opened the box; the shield and invincibility paths later
 * cast it to FPPlayer to reward that player.
 */
using System;
using UnityEngine;

public class ItemBox : FPBaseObject
{
	/// <summary>
	/// Set in Start from FPStage.RegisterObjectType. Every instance overwrites this shared value
	/// with the call's result and copies it into objectID.
	/// </summary>
	public static int classID;

	/// <summary>
	/// Chooses the idle and open animations, the sounds and the release action. State_Idle can
	/// rewrite it at run time from player powerups.
	/// </summary>
	[Header("Item Box Settings")] public FPItemBoxTypes itemType;
	/// <summary>
	/// When set, State_Idle swaps itemType for the shield of the first charm found, checked in the
	/// order wood, earth, water, fire, metal. It then clears this flag even if no charm was found,
	/// so the check runs once.
	/// </summary>
	public bool isShield;
	/// <summary>
	/// Makes a non-attacking player collide with hbSolid as solid ground and walls instead of
	/// passing through.
	/// </summary>
	public bool solid;

	/// <summary>
	/// Damage area used only while exploding; State_Explode sizes and enables it each update.
	/// </summary>
	[HideInInspector] public FPHitBox hbAttack;
	
	private bool animationSet;
	/// <summary>
	/// Method run each Update. Each state assigns the next one, and a null value stops all box
	/// logic.
	/// </summary>
	private FPObjectState state;
	private FPPlayer playerClassRef;
	private Animator animator;
	/// <summary>
	/// Body of the box, used both to detect hits and for solid collision. Start sets it to x from
	/// -20 to 20 and y from -24 to 16 around position.
	/// </summary>
	private FPHitBox hbSolid;
	/// <summary>
	/// BoxHit resets this. State_Open uses it to delay the petal release. In State_Done, shield
	/// boxes count it to 30, then it is set to 300 so the shield reward runs only once.
	/// </summary>
	private float timer;

	[Header("Sfx Settings")] public AudioClip sfxItemBoxGet;
	public AudioClip sfxGlass;
	public AudioClip[] sfxShield;
	public AudioClip sfxBombActivate;
	public AudioClip sfxExplode;
	public AudioClip[] sfxExplodeChain;
	/// <summary>
	/// Played as a jingle by Action_Invincibility.
	/// </summary>
	public AudioClip bgmPowerup;
	
	[Header("Debris Sprites")] public Sprite debrisSprites;
	/// <summary>
	/// Shared by three states: the idle sparkle cycle, the bomb countdown and the explosion
	/// duration. State_Countdown's entry and Action_Bomb reset it to 0.
	/// </summary>
	private float effectTimer;

	/// <summary>
	/// Object credited with opening the box. Action_Shield, Action_Invincibility and State_Done
	/// cast it to FPPlayer, so it must hold a player by the time those run.
	/// </summary>
	private FPBaseObject targetObject;

	/// <summary>
	/// Anchor point for the post-open shake, captured by Action_CrystalRing.
	/// </summary>
	private float originX;
	private float originY;

	/// <summary>
	/// Counts down in State_Done. The shake offset is random within plus or minus half its
	/// remaining value, so the shake fades as it falls.
	/// </summary>
	private float shakeTimer;
	
	// Start is called before the first frame update
	void Start()
	{
		state = State_Idle;
		
		// Sets up the box body before base.Start runs. The box is 40 units wide and 40 tall,
		// sitting 4 units lower than it is high.
		hbSolid.left = -20f;
		hbSolid.top = 16f;
		hbSolid.right = 20f;
		hbSolid.bottom = -24f;
		hbSolid.enabled = true;
		
		animator = GetComponent<Animator>();

		base.Start();
		
		// Registers this object type with the stage so the stage can create and iterate boxes by
		// ID.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	// Update is called once per frame
	void Update()
	{
		if (state != null)
			state.Invoke();
	}

	/// <summary>
	/// Checks each object class in turn against hbSolid, and any overlap calls BoxHit. The loops
	/// keep going after a hit, so several overlaps in one update replay the open animation and
	/// sound. The last match then decides targetObject.
	/// </summary>
	private void InteractWithObjects()
	{
        FPBaseObject objectRef = null;
        while (FPStage.ForEach(FPPlayer.classID, ref objectRef))
        {
            FPPlayer player = (FPPlayer)objectRef;

            // Only the player's attack hitbox opens the box; plain contact falls through to the
            // solid handling.
            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, player.hbAttack))
            {
                // The spark sits one third of the way from the box to the player, at (player + 2 *
                // box) / 3. With the player at x 90 and the box at 0, that is 30, plus up to 20
                // units of random jitter.
                FPStage.CreateStageObject(HitSpark.classID, (player.position.x + position.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (player.position.y + position.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                BoxHit();
                targetObject = player;
            }
            else if (solid)
            {
                // The result code picks the response. 1 is handled as standing on top, so the
                // player is grounded and vertical speed cleared. 2 and 3 stop horizontal motion. 4
                // only cancels upward speed, as when bumping from below.
                switch (FPCollision.SolidAABB(this, hbSolid, objectRef, player.hbTouch))
                {
                    case 1:
                        player.onGround = true;
                        player.groundAngle = 0;
                        player.mustRotate = true;
                        player.velocity.y = 0;
                        break;
                    case 2:
                    case 3:
                        player.groundVel = 0;
                        player.velocity.x = 0;
                        break;
                    case 4:
                        if (player.velocity.y > 0)
                            player.velocity.y = 0;
                        break;
                }
            }
        }
        // The iterator walks from the object passed in, so objectRef is reset to null before each
        // class's loop to start from the first object.
        objectRef = null;
        while (FPStage.ForEach(BoostExplosion.classID, ref objectRef))
        {
            BoostExplosion explosion = (BoostExplosion)objectRef;

            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, explosion.hbAttack))
            {
                FPStage.CreateStageObject(HitSpark.classID, (explosion.position.x + position.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (explosion.position.y + position.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                BoxHit();
                // Credits the explosion's parent, not the explosion itself.
                targetObject = explosion.parentObject;
            }
        }
        objectRef = null;
        while (FPStage.ForEach(Explosion.classID, ref objectRef))
        {
            Explosion explosion = (Explosion)objectRef;

            // Explosions and shockwaves are tested with their touch box and make no spark. The
            // camera's target player is credited for them.
            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, explosion.hbTouch))
            {
                targetObject = FPCamera.stageCamera.targetPlayer;
                BoxHit();
            }
        }
        objectRef = null;
        while (FPStage.ForEach(SmallShockwave.classID, ref objectRef))
        {
            SmallShockwave shockwave = (SmallShockwave)objectRef;

            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, shockwave.hbTouch))
            {
                targetObject = FPCamera.stageCamera.targetPlayer;
                BoxHit();
            }
        }
        objectRef = null;
        while (FPStage.ForEach(CarolJumpDisc.classID, ref objectRef))
        {
            CarolJumpDisc disc = (CarolJumpDisc)objectRef;

            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, disc.hbTouch))
            {
                FPStage.CreateStageObject(HitSpark.classID, (disc.position.x + position.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (disc.position.y + position.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                targetObject = disc.parentObject;
                BoxHit();
            }
        }
        objectRef = null;
        while (FPStage.ForEach(MillaShield.classID, ref objectRef))
        {
            MillaShield shield = (MillaShield)objectRef;

            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, shield.hbAttack))
            {
                FPStage.CreateStageObject(HitSpark.classID, (shield.position.x + position.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (shield.position.y + position.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                targetObject = shield.parentObject;
                BoxHit();
            }
        }
        objectRef = null;
        while (FPStage.ForEach(MillaCube.classID, ref objectRef))
        {
            MillaCube cube = (MillaCube)objectRef;

            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, cube.hbTouch))
            {
                // Cubes and basic projectiles use a tighter jitter of 10 units. They are also
                // flagged as having collided.
                FPStage.CreateStageObject(HitSpark.classID, (cube.position.x + position.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (cube.position.y + position.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
                cube.enemyCollision = true;
                targetObject = cube.parentObject;
                BoxHit();
            }
        }
        objectRef = null;
        while (FPStage.ForEach(NeeraFreeze.classID, ref objectRef))
        {
            NeeraFreeze neeraFreeze = (NeeraFreeze)objectRef;

            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, neeraFreeze.hbTouch))
            {
                FPStage.CreateStageObject(HitSpark.classID, (neeraFreeze.position.x + position.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (neeraFreeze.position.y + position.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                targetObject = neeraFreeze.parentObject;
                BoxHit();
            }
        }
        objectRef = null;
        while (FPStage.ForEach(ProjectileBasic.classID, ref objectRef))
        {
            ProjectileBasic projectile = (ProjectileBasic)objectRef;

            if (FPCollision.CheckOOBB(this, hbSolid, objectRef, projectile.hbTouch))
            {
                FPStage.CreateStageObject(HitSpark.classID, (projectile.position.x + position.x * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (projectile.position.y + position.y * 2f) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
                projectile.collision = true;
                targetObject = projectile.parentObject;
                BoxHit();
            }
        }
    }

    /// <summary>
    /// Forces constant updates so the opening finishes even off screen; State_Done returns the box
    /// to range-based activation. BOX_MONITORICON has no case here, so it plays nothing but still
    /// enters State_Open.
    /// </summary>
    private void BoxHit()
    {
	    activationMode = FPActivationMode.ALWAYS_ACTIVE;
	    switch (itemType)
	    {
		case FPItemBoxTypes.BOX_PETALS:
			// Petals and crystals play on layer -1 while the other types name layer 0. Every open
			// animation restarts from time 0.
			animator.Play("BoxPetals_Open", -1, 0f);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_CRYSTALS:
			animator.Play("BoxCrystals_Open", -1, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_CRYSTALRING:
			animator.Play("BoxCrystalRing_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_CRATE:
			animator.Play("BoxCrate_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_WOODSHIELD:
			animator.Play("BoxWoodShield_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_EARTHSHIELD:
			animator.Play("BoxEarthShield_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_WATERSHIELD:
			animator.Play("BoxWaterShield_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_FIRESHIELD:
			animator.Play("BoxFireShield_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_METALSHIELD:
			animator.Play("BoxMetalShield_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_INVINCIBILITY:
			animator.Play("BoxInvincibility_Open", 0, 0f);
			FPAudio.PlaySfx(sfxGlass);
			FPAudio.PlaySfx(sfxItemBoxGet);
			break;
		case FPItemBoxTypes.BOX_BOMB:
			animator.Play("BoxBomb_Open", 0, 0f);
			// Bombs play only the explosion sound on opening, with no glass or item-get sound.
			FPAudio.PlaySfx(sfxExplode);
			break;
	    }

	    // Starts the delay used by State_Open and by the shield reward in State_Done.
	    timer = 0;
	    state = State_Open;
    }
	
	// ====================================================
	// StateMachine
	
	// ===========
	//   General
	// ===========
	void State_Idle()
	{
		// While the animator is still on Box_Start, the idle animation for the current itemType is
		// forced each update.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Box_Start"))
			Action_SetAnimation();
			
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_CRYSTALS:
				// effectTimer wraps within 0 to 8, and a sparkle spawns while it is below 1. At a
				// step of 1 per update, that is one sparkle every eighth update.
				effectTimer = (effectTimer + FPStage.deltaTime) % 8f;
				
				if (UnityEngine.Mathf.Repeat(effectTimer, 8f) < 1f)
				{
					Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-18f, 18f), position.y + UnityEngine.Random.Range(-18f, 18f));
					sparkle.spriteRenderer.sprite = null;
					sparkle.animator.Play("SparkleSmall");
				}
				break;
			case FPItemBoxTypes.BOX_CRYSTALRING:
				effectTimer = (effectTimer + FPStage.deltaTime) % 8f;
				
				if (UnityEngine.Mathf.Repeat(effectTimer, 8f) < 1f)
				{
					Sparkle sparkle2 = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-18f, 18f), position.y + UnityEngine.Random.Range(-18f, 18f));
					sparkle2.spriteRenderer.sprite = null;
					sparkle2.animator.Play("SparkleSmall");
				}
				break;
		}
				
            FPBaseObject objectRef = null;
            while (FPStage.ForEach(FPPlayer.classID, ref objectRef))
            {
                FPPlayer player = (FPPlayer)objectRef;
                
                // Compares the delegate to State_Idle. Once one player has started a bomb
                // countdown, later players in the same loop skip all conversion.
                if (state == State_Idle)
                {
                    player = (FPPlayer)objectRef;
                    // Bombs are armed by plain touch, unlike other boxes, which need an attack.
                    if (itemType == FPItemBoxTypes.BOX_BOMB && FPCollision.CheckOOBB(this, hbSolid, objectRef, player.hbTouch))
                    {
                        effectTimer = 0;
                        state = State_Countdown;
                        animator.Play("BoxBomb_Active", -1, 0f);
                        FPAudio.PlaySfx(sfxBombActivate);
                    }

                    // Conversions are re-checked every idle update in this priority: any box to
                    // bomb, except crystal rings and existing bombs, then petals to crystals, then
                    // crystals to petals. A player with both NO_PETALS and MORE_PETALS makes the
                    // box switch between the two on alternate updates.
                    if (player.IsPowerupActive(FPPowerup.ITEMS_TO_BOMBS))
                    {
                        if (itemType != FPItemBoxTypes.BOX_CRYSTALRING && itemType != FPItemBoxTypes.BOX_BOMB)
                        {
                            itemType = FPItemBoxTypes.BOX_BOMB;
                            animator.Play("BoxBomb", -1, 0f);
                        }
                    }
                    else if (itemType == FPItemBoxTypes.BOX_PETALS && player.IsPowerupActive(FPPowerup.NO_PETALS))
                    {
                        itemType = FPItemBoxTypes.BOX_CRYSTALS;
                        animator.Play("BoxCrystals", -1, 0f);
                    }
                    else if (itemType == FPItemBoxTypes.BOX_CRYSTALS && player.IsPowerupActive(FPPowerup.MORE_PETALS))
                    {
                        itemType = FPItemBoxTypes.BOX_PETALS;
                        animator.Play("BoxPetals", -1, 0f);
                    }
                    else if (isShield)
                    {
                        if (player.IsPowerupActive(FPPowerup.WOOD_CHARM))
                        {
                            itemType = FPItemBoxTypes.BOX_WOODSHIELD;
                            Action_SetAnimation();
                        }
                        else if (player.IsPowerupActive(FPPowerup.EARTH_CHARM))
                        {
                            itemType = FPItemBoxTypes.BOX_EARTHSHIELD;
                            Action_SetAnimation();
                        }
                        else if (player.IsPowerupActive(FPPowerup.WATER_CHARM))
                        {
                            itemType = FPItemBoxTypes.BOX_WATERSHIELD;
                            Action_SetAnimation();
                        }
                        else if (player.IsPowerupActive(FPPowerup.FIRE_CHARM))
                        {
                            itemType = FPItemBoxTypes.BOX_FIRESHIELD;
                            Action_SetAnimation();
                        }
                        else if (player.IsPowerupActive(FPPowerup.METAL_CHARM))
                        {
                            itemType = FPItemBoxTypes.BOX_METALSHIELD;
                            Action_SetAnimation();
                        }

                        isShield = false;
                    }
                }
            }

            // Runs after the conversions, so a hit in this update opens the updated type.
            InteractWithObjects();
    }
	
	// ===========
	//     Open
	// ===========
	void State_Open()
	{
		// Petals wait until timer passes 4; at a step of 1 per update, that is the fifth update.
		// Every other handled type acts on the first update in this state.
		timer += FPStage.deltaTime;

		switch (itemType)
		{
			case FPItemBoxTypes.BOX_PETALS:
				if (timer > 4f)
				{
					Action_ReleasePetals();
					state = State_Done;
				}
				break;
			case FPItemBoxTypes.BOX_CRYSTALS:
				// Crates share the crystal release.
				Action_ReleaseCrystals();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_CRYSTALRING:
				Action_CrystalRing();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_CRATE:
				Action_ReleaseCrystals();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_WOODSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_EARTHSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_WATERSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_FIRESHIELD:
				Action_Shield();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_METALSHIELD:
				Action_Shield();
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_INVINCIBILITY:
				Action_Invincibility(); 
				state = State_Done;
				break;
			case FPItemBoxTypes.BOX_BOMB:
				// Bombs do not go to State_Done here; Action_Bomb moves them to State_Explode.
				Action_Bomb();
				break;
		}
	}

	// =============
	//  Bomb Active
	// =============
	void State_Countdown()
	{
		// The animation speeds up from 0.25 as the countdown runs. At a step of 1, effectTimer
		// gains 0.03 per update and passes 2 after 67 updates, so the box opens on the next one.
		// InteractWithObjects still lets a hit open it sooner.
		if (effectTimer > 2f)
		{
			animator.speed = 1f;
			// Enters State_Open, whose bomb case calls Action_Bomb on the following update.
			BoxHit();
		}
		else
		{
			effectTimer += 0.03f * FPStage.deltaTime;
			animator.speed = 0.25f + effectTimer;
		}
		
		InteractWithObjects();
	}

	// ===========
	//   Explode
	// ===========
	void State_Explode()
	{
		// The blast ends once effectTimer passes 30. After 5, each update whose timer falls in the
		// first unit of a 5-unit cycle spawns three explosions at 4 * effectTimer to the left,
		// right and above. At a step of 1, waves come at 10, 15, 20, 25 and 30, spaced 40 to 120
		// units out.
		effectTimer += FPStage.deltaTime;
                        
		if (effectTimer > 30f)
		{
			state = State_Done;
		}
		else if (effectTimer > 5f && UnityEngine.Mathf.Repeat(effectTimer, 5f) < 1f)
		{
			FPStage.CreateStageObject(Explosion.classID, position.x - effectTimer * 4f, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x + effectTimer * 4f, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y + effectTimer * 4f);

			// Max keeps a stronger shake that is already running.
			FPCamera.stageCamera.targetPlayer.screenShake = UnityEngine.Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 15f);
		}

		// A 128 by 128 square centred on the box, re-applied every update of the explosion.
		hbAttack.left = -64f;
		hbAttack.right = 64f;
		hbAttack.bottom = -64f;
		hbAttack.top = 64f;
		hbAttack.enabled = true;

		FPBaseObject objectRef = null;
		while (FPStage.ForEach(FPPlayer.classID, ref objectRef))
		{
			FPPlayer player = (FPPlayer)objectRef;

			// Players with invincibility left take no damage. Overlap adds 2 to healthDamage on
			// each update it lasts.
			if (FPCollision.CheckOOBB(this, hbAttack, objectRef, player.hbTouch) && player.invincibilityTime <= 0)
			{
				player.healthDamage += 2;
				// Knockback follows the offset from the box, clamped to plus or minus 10. A player
				// 25 units right gets 10; one 4 units left gets -4.
				player.hurtKnockbackX = UnityEngine.Mathf.Max(-10f, UnityEngine.Mathf.Min(player.position.x - position.x, 10f));
				player.hurtKnockbackY = UnityEngine.Mathf.Max(-10f, UnityEngine.Mathf.Min(player.position.y - position.y, 10f));
			}
		}
	}

	// ===========
	//    Done
	// ===========
	void State_Done()
	{
		// Once the box is off screen, it stops animating and goes back to updating only when in
		// range.
		if (activationMode == FPActivationMode.ALWAYS_ACTIVE && !FPStage.IsStageObjectInRange(this))
		{
			animator.enabled = false;
			activationMode = FPActivationMode.XY_RANGE;
		}

		if (shakeTimer > 0f)
		{
			shakeTimer -= FPStage.deltaTime;

			position.x = originX + UnityEngine.Random.Range(shakeTimer * -0.5f, shakeTimer * 0.5f);
			position.y = originY + UnityEngine.Random.Range(shakeTimer * -0.5f, shakeTimer * 0.5f);
		}

		// Only shield boxes advance timer here. Other types keep the small value left from
		// State_Open and never reach the reward below.
		if (itemType == FPItemBoxTypes.BOX_WOODSHIELD || itemType == FPItemBoxTypes.BOX_EARTHSHIELD || itemType == FPItemBoxTypes.BOX_WATERSHIELD || itemType == FPItemBoxTypes.BOX_FIRESHIELD || itemType == FPItemBoxTypes.BOX_METALSHIELD)
		{
			if (timer < 30f)
				timer += FPStage.deltaTime;
		}

		// Runs once: jumping timer to 300 fails the test on every later update.
		if (timer >= 30f && timer < 300f)
		{
			timer = 300f;
			FPPlayer playerRef = (FPPlayer)targetObject;
			// Adds 2 shield points with a cap of 7, so 6 becomes 7.
			playerRef.shieldHealth = UnityEngine.Mathf.Min(playerRef.shieldHealth + 2, 7);

			switch (itemType)
			{
				case FPItemBoxTypes.BOX_WOODSHIELD:
					// shieldID runs 0 to 4 and indexes sfxShield below, so that array needs at
					// least five clips.
					playerRef.shieldID = 0;
					break;
				case FPItemBoxTypes.BOX_EARTHSHIELD:
					playerRef.shieldID = 1;
					break;
				case FPItemBoxTypes.BOX_WATERSHIELD:
					playerRef.shieldID = 2;
					break;
				case FPItemBoxTypes.BOX_FIRESHIELD:
					playerRef.shieldID = 3;
					break;
				case FPItemBoxTypes.BOX_METALSHIELD:
					playerRef.shieldID = 4;
					break;
			}

			FPAudio.PlaySfx(sfxShield[playerRef.shieldID]);
		}
	}
	
	// ===========
	//   Actions
	// ===========
	void Action_SetAnimation()
	{
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_PETALS:
				animator.Play("BoxPetals", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_CRYSTALS:
				animator.Play("BoxCrystals", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_CRYSTALRING:
				animator.Play("BoxCrystalRing", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_CRATE:
				animator.Play("BoxCrate", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_WOODSHIELD:
				animator.Play("BoxWoodShield", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_EARTHSHIELD:
				animator.Play("BoxEarthShield", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_WATERSHIELD:
				animator.Play("BoxWaterShield", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_FIRESHIELD:
				animator.Play("BoxFireShield", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_METALSHIELD:
				animator.Play("BoxMetalShield", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_INVINCIBILITY:
				animator.Play("BoxInvincibility", -1, 0f);
				break;
			case FPItemBoxTypes.BOX_BOMB:
				animator.Play("BoxBomb", -1, 0f);
				break;
		}
	}

	void Action_ReleasePetals() {
		// Steps from 22.5 to 157.5 degrees in 22.5-degree steps. These values are exact in float,
		// so the loop makes exactly 7 directions fanned over the upper half and turned by the
		// object's z rotation.
		for (float f = 22.5f; f <= 157.5f; f += 22.5f)
		{
			ItemPetal itemPetal = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y);
			// Each petal is put straight into its released state and launched at speed 4 along its
			// direction.
			itemPetal.state = itemPetal.State_Released;
			itemPetal.velocity.x = UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f;
			itemPetal.velocity.y = UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f;
		}
	}
	
	void Action_ReleaseCrystals()
	{
		for (float f = 22.5f; f <= 157.5f; f += 22.5f)
		{
			// For each of the 7 directions, a crystal starts 6 units out and moves at speed 6. Two
			// glass shards start at 4 and 8 units, with matching speeds plus up to 3 of random
			// jitter. That gives 7 crystals and 14 shards in total.
			ItemCrystal itemCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 6f, position.y + UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 6f);
			itemCrystal.state = itemCrystal.State_Released;
			itemCrystal.velocity.x = UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 6f;
			itemCrystal.velocity.y = UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 6f;
			
			Glass glass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f, position.y + UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f);
			glass.velocity.x = UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f + UnityEngine.Random.Range(-3f, 3f);
			glass.velocity.y = UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f + UnityEngine.Random.Range(-3f, 3f);
			// The negative gravity value is passed unchanged to each shard.
			glass.gravityStrength = -0.7f;
			glass.debrisSprite = debrisSprites;
			
			Glass glass2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f, position.y + UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f);
			glass2.velocity.x = UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(-3f, 3f);
			glass2.velocity.y = UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(-3f, 3f);
			glass2.gravityStrength = -0.7f;
			glass2.debrisSprite = debrisSprites;
		}
	}

	void Action_CrystalRing() {
		// Spawns the pulse and starts a 15-unit shake that State_Done plays out around the
		// captured origin.
		FPStage.CreateStageObject(LinePulse.classID, position.x, position.y);
		originX = position.x;
		originY = position.y;
		shakeTimer = 15;
	}

	void Action_Shield() {
		// The orb spawns 60 units above the box and is linked to both the box and the player. The
		// shield itself is granted later by State_Done, once timer reaches 30.
		FPPlayer playerRef = (FPPlayer)targetObject;
		ShieldOrb shieldOrb = (ShieldOrb)FPStage.CreateStageObject(ShieldOrb.classID, position.x, position.y + 60);
		shieldOrb.spawnLocation = this;
		shieldOrb.parentObject = playerRef;
		
		switch (itemType)
		{
			case FPItemBoxTypes.BOX_WOODSHIELD:
				shieldOrb.animator.Play("Wood", 0, 0f);
				break;
			case FPItemBoxTypes.BOX_EARTHSHIELD:
				shieldOrb.animator.Play("Earth", 0, 0f);
				break;
			case FPItemBoxTypes.BOX_WATERSHIELD:
				shieldOrb.animator.Play("Water", 0, 0f);
				break;
			case FPItemBoxTypes.BOX_FIRESHIELD:
				shieldOrb.animator.Play("Fire", 0, 0f);
				break;
			case FPItemBoxTypes.BOX_METALSHIELD:
				shieldOrb.animator.Play("Metal", 0, 0f);
				break;
		}
		
		// Same 7-direction, 14-shard glass burst as Action_ReleaseCrystals, but with no crystals.
		for (float f = 22.5f; f <= 157.5f; f += 22.5f)
		{
			Glass glass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f, position.y + UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f);
			glass.velocity.x = UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f + UnityEngine.Random.Range(-3f, 3f);
			glass.velocity.y = UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 4f + UnityEngine.Random.Range(-3f, 3f);
			glass.gravityStrength = -0.7f;
			glass.debrisSprite = debrisSprites;
			
			Glass glass2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f, position.y + UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f);
			glass2.velocity.x = UnityEngine.Mathf.Cos((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(-3f, 3f);
			glass2.velocity.y = UnityEngine.Mathf.Sin((transform.eulerAngles.z + f) * UnityEngine.Mathf.Deg2Rad) * 8f + UnityEngine.Random.Range(-3f, 3f);
			glass2.gravityStrength = -0.7f;
			glass2.debrisSprite = debrisSprites;
		}
	}
	
	void Action_Invincibility() {
		FPPlayer playerRef = (FPPlayer)targetObject;
		// Max keeps a longer invincibility the player already has instead of cutting it to 1200.
		playerRef.invincibilityTime = UnityEngine.Mathf.Max(playerRef.invincibilityTime, 1200);
		
		// Two stars are created off to the side and tied to the player. The second starts at 180
		// degrees, opposite the first.
		InvincibilityStar invincibilityStar = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100f, -100f);
		invincibilityStar.parentObject = playerRef;
		
		InvincibilityStar invincibilityStar2 = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100f, -100f);
		invincibilityStar2.parentObject = playerRef;
		invincibilityStar2.rotation = 180f;
		
		FPAudio.PlayJingle(bgmPowerup);
		// currentJingle is set to 0 after the jingle starts.
		FPAudio.currentJingle = 0;
	}

	void Action_Bomb()
	{
		// Spawns the first explosion at the box and hands over to State_Explode with a fresh
		// timer.
		FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
		effectTimer = 0f;
		state = State_Explode;
		FPCamera.stageCamera.targetPlayer.screenShake = UnityEngine.Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 15f);
	}
	
	void Action_PlaySound(AudioClip sfx)
	{
		// Plays the given clip through FPAudio.PlaySfx.
		FPAudio.PlaySfx(sfx);
	}
}

/// <summary>
/// Members after an explicit value count up from it: PETALS is 2 and CRYSTALS through METALSHIELD
/// are 5 to 13. No member has the value 3.
/// </summary>
public enum FPItemBoxTypes
{
	BOX_MONITORICON = 1,
	BOX_PETALS,
	BOX_INVINCIBILITY = 4,
	BOX_CRYSTALS,
	BOX_CRYSTALRING,
	BOX_WOODSHIELD,
	BOX_BOMB,
	BOX_CRATE,
	BOX_EARTHSHIELD,
	BOX_WATERSHIELD,
	BOX_FIRESHIELD,
	BOX_METALSHIELD,
}
