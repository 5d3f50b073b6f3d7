/*
 * Runs a boss-style enemy through a state delegate that Update calls every frame once the stage
 * has registered its objects. It waits in State_Default until a player enters spawnRange around
 * its placed position, stores that spot in start, and jumps 600 units up and to one side.
 * State_Falling moves it diagonally back to start, and State_Crash flies it on a ballistic arc
 * until it touches ground. State_Active then rolls it along the terrain with flames and a damaging
 * hitbox. InteractWithObjects turns DamageCheck results into a flash, a KO or a freeze, and
 * State_Death falls until it touches terrain, then scatters debris and removes the object. The
 * inWater flag is kept by Update against targetWaterSurface and lowers gravity and movement while
 * it is set.
 */
using System;
using UnityEngine;

public class MeteorRoller : FPBase360Enemy
{
    // MeteorRoller: New Boss Enemy logic

    // MeteorRoller spawns above the player once they come in range and falls down until it hits the ground.
    // Upon impact, MeteorRoller will roll back and forth with jet flames on its sides.

    // It will remain dangerous to the player until it is defeated.

    public static int classID;

    /// <summary>
    /// Landing spot and reset point, copied from the placed position when a player is detected;
    /// State_Falling aims at it and State_Crash emits its smoke around it.
    /// </summary>
    private Vector2 start;
    /// <summary>
    /// Facing captured in Start before any state runs, restored when the boss respawns.
    /// </summary>
    private FPDirection startDirection;
    /// <summary>
    /// Reset to 0 on landing; State_Crash uses it to space out three smoke bursts.
    /// </summary>
    private float genericTimer = 0.0f;
    /// <summary>
    /// Remaining flash time. Hits set it to 2 and ShaderUpdate counts it down.
    /// </summary>
    private float flashTime = 0.0f;
    /// <summary>
    /// Whether the flash material is applied, so the material is swapped only when the flash starts
    /// or ends.
    /// </summary>
    private bool flashing = false;
    /// <summary>
    /// Set while the boss is far outside the camera; the reset happens on the first frame it is
    /// back within range.
    /// </summary>
    private bool readyToReset = false;
    /// <summary>
    /// Flipped only when the surface height is crossed, so each entry or exit splashes once.
    /// </summary>
    private bool inWater = false;

    // MeteorRoller components
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// Renderer whose material ShaderUpdate swaps for the flash.
    /// </summary>
    private Renderer render;

    [Header("MeteorRoller Settings")]
    public FPChildSprite flameSpriteA;
    public FPChildSprite flameSpriteB;
    /// <summary>
    /// Half-width and half-height of the trigger box around the placed position.
    /// </summary>
    public Vector2 spawnRange = new Vector2();
    /// <summary>
    /// x is the horizontal speed after landing, signed by facing; y is the upward launch speed of
    /// the bounce.
    /// </summary>
    public Vector2 crashVelocity = new Vector2();
    /// <summary>
    /// When null, Update skips the water check and inWater stays false.
    /// </summary>
    public FPWaterSurface targetWaterSurface;
    public FPHitBox hbAttack;
    /// <summary>
    /// Enables the off-screen reset in State_Active.
    /// </summary>
    public bool respawnEnabled;
    [HideInInspector]
    public float flameOffsetY;

    // Sfx
    [Header("Sfx Settings")]
    public AudioClip sfxSpawn;
    public AudioClip sfxCrash;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    // Debris
    public Sprite[] debrisSprites = new Sprite[4];

    // Editor visuals
    private void OnDrawGizmosSelected()
    {
        // Draws each visible hitbox as a rectangle offset from the transform position: top edge,
        // bottom edge, left edge, then right edge.
        Vector3 gPos = new Vector3();
        Vector3 gTarget = new Vector3();
        gPos.z = 0.0f;
        gTarget.z = 0.0f;

        // Hitbox
        if (hbWeakpoint.visible == true)
        {
            // The weakpoint is drawn dark red.
            Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

            gPos.x = transform.position.x + hbWeakpoint.left;
            gTarget.x = transform.position.x + hbWeakpoint.right;
            gPos.y = transform.position.y + hbWeakpoint.top;
            gTarget.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(gPos, gTarget);

            gPos.x = transform.position.x + hbWeakpoint.left;
            gTarget.x = transform.position.x + hbWeakpoint.right;
            gPos.y = transform.position.y + hbWeakpoint.bottom;
            gTarget.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gPos, gTarget);

            gPos.x = transform.position.x + hbWeakpoint.left;
            gTarget.x = transform.position.x + hbWeakpoint.left;
            gPos.y = transform.position.y + hbWeakpoint.top;
            gTarget.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gPos, gTarget);

            gPos.x = transform.position.x + hbWeakpoint.right;
            gTarget.x = transform.position.x + hbWeakpoint.right;
            gPos.y = transform.position.y + hbWeakpoint.top;
            gTarget.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(gPos, gTarget);
        }

        // Attack
        if (hbAttack.visible == true)
        {
            // The attack box is drawn orange.
            Gizmos.color = new Color(1.0f, 0.5f, 0.0f, 1.0f);

            gPos.x = transform.position.x + hbAttack.left;
            gTarget.x = transform.position.x + hbAttack.right;
            gPos.y = transform.position.y + hbAttack.top;
            gTarget.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(gPos, gTarget);

            gPos.x = transform.position.x + hbAttack.left;
            gTarget.x = transform.position.x + hbAttack.right;
            gPos.y = transform.position.y + hbAttack.bottom;
            gTarget.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(gPos, gTarget);

            gPos.x = transform.position.x + hbAttack.left;
            gTarget.x = transform.position.x + hbAttack.left;
            gPos.y = transform.position.y + hbAttack.top;
            gTarget.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(gPos, gTarget);

            gPos.x = transform.position.x + hbAttack.right;
            gTarget.x = transform.position.x + hbAttack.right;
            gPos.y = transform.position.y + hbAttack.top;
            gTarget.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(gPos, gTarget);
        }
    }

    private void Start()
    {
        // Spawn in the child sprites and attach this parent object to them
        flameSpriteA = Instantiate(flameSpriteA);
        // Clones the flame prefabs so each boss owns its own flames and the fields point at the
        // clones. This must happen before State_Default runs, because it disables their
        // childSprite.
        flameSpriteA.parentObject = this;
        flameSpriteB = Instantiate(flameSpriteB);
        flameSpriteB.parentObject = this;

        // Startup behaviour
        startDirection = direction;
        state = State_Default;

        // Get components
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        render = GetComponentInParent<Renderer>();

        // Parent Start() function
        base.Start();

        // Allow this object to be spawned into a stage by the editor.
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
        // classID is static, so every instance shares the value returned by registration.
        objectID = classID;
    }

    private void Update()
    {
        // Invincibility period after being revived
        if (invincibility > 0.0f)
            invincibility -= FPStage.deltaTime;
        
        // No state logic runs until the stage has registered its objects.
        if ((FPStage.objectsRegistered == true) && (state != null))
            state();

        // Mirrors the sprite to match direction, which the states and wall bounces change.
        if (direction == FPDirection.FACING_LEFT)
            scale.x = -1.0f;
        else
            scale.x = 1.0f;

        // Water check
        if (targetWaterSurface != null && state != State_Default)
        {
            // Skipped in State_Default. Entering the water makes a downward splash of 24 and
            // zeroes the vertical speed at the surface. Leaving it makes a splash of -24 and keeps
            // the speed.
            if (inWater == false)
            {
                // Check for collision with the water surface
                if (position.y < targetWaterSurface.transform.position.y)
                {
                    inWater = true;
                    targetWaterSurface.CreateSplash(position.x, 24.0f);
                    FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                    velocity.y = 0.0f;
                }
            }
            else
            {
                // Check for collision with the water surface
                if (position.y > targetWaterSurface.transform.position.y)
                {
                    inWater = false;
                    targetWaterSurface.CreateSplash(position.x, -24.0f);
                    FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                }
            }
        }
    }

    private void InteractWithObjects()
    {
        // A result of 1 only flashes, 2 moves to State_Death and 4 moves to State_Frozen; any
        // other value changes nothing here.
        int damage = DamageCheck();

        switch (damage)
        {
            case 1:
                flashTime = 2.0f;
                break;

            case 2:
                flashTime = 2.0f;

                // The flames are destroyed only when the KO happens while rolling. In the falling
                // and crash states they stay in the scene with their sprites as last set.
                if (state == State_Active)
                {
                    // Deactivate child sprites
                    if (flameSpriteA != null)
                        Destroy(flameSpriteA.gameObject);

                    if (flameSpriteB != null)
                        Destroy(flameSpriteB.gameObject);
                }

                animator.Play("Destroyed");
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE; // Prevents cheesing a boss by leaving
                // Counted down by Update.
                invincibility = 20.0f; // Prevent this obj from being revived immediately
                break;
            
            case 4:
                // Freezing sets health to 1 and halts the animator with speed 0.
                health = 1.0f;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }
    }

    private void ShaderUpdate()
    {
        // While flashTime is above 0 it is reduced by deltaTime and the flash material is applied
        // once; after it runs out the default material is restored once. For example, flashTime 2
        // with a deltaTime of 1 gives two flashing frames, and the third frame restores the
        // material.
        if (this != null)
        {
            // Shader temp change (white)
            if (flashTime > 0.0f && GetComponentInParent<Renderer>() != null)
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

    private void State_Default()
    {
        // Replays the spawn animation and hides the flames every frame while waiting.
        animator.Play("Spawn");

        flameSpriteA.childSprite.enabled = false;
        flameSpriteB.childSprite.enabled = false;

        FPBaseObject obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            // Player check
            if (obj.position.x < position.x + spawnRange.x && obj.position.x > position.x - spawnRange.x &&
                obj.position.y < position.y + spawnRange.y && obj.position.y > position.y - spawnRange.y)
            {
                // Store starting position
                start.x = position.x;
                start.y = position.y;

                // Spawn in a warning first before actually dropping down
                Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
                // The warning is created at the landing spot before the boss moves; it is 64 by
                // 64, open at the bottom, lasts 50 and snaps to this object with zero offset.
                warning.parentObject = this;
                warning.warningBoxSize.x = 64.0f;
                warning.warningBoxSize.y = 64.0f;
                warning.top = true;
                warning.left = true;
                warning.right = true;
                warning.bottom = false; // This should let the user leave under it
                warning.duration = 50.0f;
                warning.snapToParent = true;
                warning.parentOffset.x = 0.0f;
                warning.parentOffset.y = 0.0f;

                // Move off-screen
                if (direction == FPDirection.FACING_LEFT)
                    position.x = start.x + 600.0f;
                else
                    position.x = start.x - 600.0f;
                
                // State_Falling moves 15 per unit of deltaTime on both axes, so a 600 offset on
                // each axis reaches start x just as y reaches start y. For example, facing right
                // with start at (1000,500), the boss appears at (400,1100) and lands after 40 time
                // units.
                position.y = start.y + 600.0f;
                // Keeps updating while off-screen during the drop.
                activationMode = FPActivationMode.ALWAYS_ACTIVE;

                // Large white-out effect
                WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                burst.scale.x = 1.0f;
                burst.scale.y = 1.0f;

                // Re-enable weakpoint hitbox
                hbWeakpoint.enabled = true;

                FPAudio.PlaySfx(sfxSpawn);
                state = State_Falling;
            }
        }
    }

    private void State_Falling()
    {
        InteractWithObjects();
        ShaderUpdate();
        // Each step moves by a fixed 15 rather than by velocity. velocity.x is set only so the
        // crash arc inherits it.
        animator.Play("Crash");

        // Movement
        if (direction == FPDirection.FACING_LEFT)
        {
            position.x -= 15.0f * FPStage.deltaTime;
            velocity.x = -crashVelocity.x;
        }
        else
        {
            position.x += 15.0f * FPStage.deltaTime;
            velocity.x = crashVelocity.x;
        }

        position.y -= 15.0f * FPStage.deltaTime;

        // Snaps exactly to start to remove overshoot from the last step. It then launches upward
        // with crashVelocity.y and clears onGround, so State_Crash waits for a fresh ground
        // contact.
        if (position.y <= start.y)
        {
            position.x = start.x;
            position.y = start.y;
            velocity.y = crashVelocity.y;
            onGround = false;
            genericTimer = 0.0f;

            // Shake the camera when the boss lands
            FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20.0f);
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

            FPAudio.PlaySfx(sfxCrash);
            state = State_Crash;
        }
    }

    private void State_Crash()
    {
        InteractWithObjects();
        ShaderUpdate();
        animator.Play("Crash");

        // Moves on a manual arc before Process360Movement. In water both the movement and the
        // gravity are halved (0.25 instead of 0.5).
        if (inWater == true)
        {
            // Movement
            position.x += velocity.x * 0.5f * FPStage.deltaTime;
            position.y += velocity.y * 0.5f * FPStage.deltaTime;
            velocity.y -= 0.25f * FPStage.deltaTime;
        }
        else
        {
            // Movement
            position.x += velocity.x * FPStage.deltaTime;
            position.y += velocity.y * FPStage.deltaTime;
            velocity.y -= 0.5f * FPStage.deltaTime;
        }

        Process360Movement();

        // Smoke production
        genericTimer += 1.0f * FPStage.deltaTime;
        // Each burst pushes the timer forward so it fires once. With deltaTime 1, the bursts come
        // at 3 (pair at ±32), 13 (±64) and 23 (±96), each centred on start and rising. After 30
        // there is no more smoke.
        if (genericTimer >= 3.0f && genericTimer < 10.0f)
        {
            FPStage.CreateStageObject(SmokeBlast.classID, start.x - 32.0f, start.y + 32.0f);
            FPStage.CreateStageObject(SmokeBlast.classID, start.x + 32.0f, start.y + 32.0f);
            genericTimer = 10.0f;
        }
        else if (genericTimer >= 13.0f && genericTimer < 20.0f)
        {
            FPStage.CreateStageObject(SmokeBlast.classID, start.x - 64.0f, start.y + 64.0f);
            FPStage.CreateStageObject(SmokeBlast.classID, start.x + 64.0f, start.y + 64.0f);
            genericTimer = 20.0f;
        }
        else if (genericTimer >= 23.0f && genericTimer < 30.0f)
        {
            FPStage.CreateStageObject(SmokeBlast.classID, start.x - 96.0f, start.y + 96.0f);
            FPStage.CreateStageObject(SmokeBlast.classID, start.x + 96.0f, start.y + 96.0f);
            genericTimer = 30.0f;
        }

        // Wait until we are on the ground to activate the boss
        if (onGround)
        {
            // Combat mode
            activationMode = FPActivationMode.XY_RANGE;

            // Landing hands activation back to range checks and converts the motion to a ground
            // speed of 4 in the facing direction. Zeroing velocity.x stops the air speed from
            // carrying over.
            if (direction == FPDirection.FACING_LEFT)
                groundVel = -4.0f;
            else
                groundVel = 4.0f;

            velocity.x = 0.0f;
            state = State_Active;
        }
    }

    private void State_Active()
    {
        InteractWithObjects();
        ShaderUpdate();
        animator.Play("Default");

        Process360Movement();
        // Tilts the sprite to the slope it is rolling on.
        angle = groundAngle;
        
        // Disable fireballs/damage when in water
        if (inWater == true)
        {
            // Underwater, both flames and the attack hitbox are switched off every frame.
            flameSpriteA.childSprite.enabled = false;
            flameSpriteB.childSprite.enabled = false;
            hbAttack.enabled = false;
        }
        else
        {
            flameSpriteA.childSprite.enabled = true;
            flameSpriteB.childSprite.enabled = true;
            hbAttack.enabled = true;
        }

        // Child sprite position/rotation
        if (direction == FPDirection.FACING_LEFT)
            flameSpriteA.xOffset = 30.0f;
        else
            flameSpriteA.xOffset = -30.0f;

        // Only flame A's horizontal offset follows facing; both get the same vertical offset.
        flameSpriteA.yOffset = flameOffsetY;
        flameSpriteB.yOffset = flameOffsetY;

        // Collision with walls
        if (colliderWall != null)
        {
            // Reverses using prevGroundVel and flips facing.
            groundVel = -prevGroundVel;
            direction ^= FPDirection.FACING_RIGHT; // XOR is used to flip the direction
        }

        // Flying logic
        if (onGround == false)
        {
            // Airborne gravity is 0.375, halved to 0.1875 in water. Vertical speed is cleared
            // while grounded.
            position.y += velocity.y * FPStage.deltaTime;

            if (inWater == false)
                velocity.y -= 0.375f * FPStage.deltaTime;
            else
                velocity.y -= 0.1875f * FPStage.deltaTime;
        }
        else
        {
            velocity.y = 0;
        }

        // Harm player on touch
        FPBaseObject obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            // Each overlapping player that is not invincible takes 0.5 damage, every frame the
            // overlap lasts. The spark sits 3/4 of the way from the boss to the player, plus up to
            // 20 of jitter. For example, a player at x 100 and the boss at 200 give (300+200)*0.25
            // = 125.
            FPPlayer player = (FPPlayer)obj;
            
            // Hit check
            if (FPCollision.CheckOOBB(this, hbAttack, obj, player.hbTouch) == true && player.invincibilityTime <= 0.0f)
            {
                player.healthDamage += 0.5f;
                FPStage.CreateStageObject(HitSpark.classID, (((player.position.x * 3.0f) + position.x) * 0.25f) + UnityEngine.Random.Range(-20.0f, 20.0f), (((player.position.y * 3.0f) + position.y) * 0.25f) + UnityEngine.Random.Range(-20.0f, 20.0f));
            }
        }

        // Respawn when far off-screen
        if (respawnEnabled == true)
        {
            // The reset zone is the camera rectangle grown by activationRange less 40. For
            // example, with camera left 0 and activationRange.x 400, any x below 360 marks the
            // boss for reset.
            float fpsLeft = FPCamera.stageCamera.left;
            float fpsRight = FPCamera.stageCamera.right;
            float fpsTop = FPCamera.stageCamera.top;
            float fpsBottom = FPCamera.stageCamera.bottom;

            if (position.x < fpsLeft - activationRange.x + 40.0f || position.x > fpsRight + activationRange.x - 40.0f ||
                position.y > fpsTop + activationRange.y - 40.0f || position.y < fpsBottom - activationRange.y + 40.0f)
            {
                readyToReset = true;
            }
            else if (readyToReset == true)
            {
                // Returns to the landing spot and its starting facing, so State_Default can
                // trigger the whole drop again.
                readyToReset = false;

                // Reset boss state
                animator.Play("Spawn");

                flameSpriteA.childSprite.enabled = false;
                flameSpriteB.childSprite.enabled = false;

                position.x = start.x;
                position.y = start.y;

                direction = startDirection;
                angle = 0.0f;
                state = State_Default;
            }
        }
    }

    private void State_Frozen()
    {
        // Create ice block sprites
        if (frozen == false && freezeTimer > 0.0f)
        {
            // The frozen flag makes the ice blocks get created only once per freeze.
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6.0f;

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6.0f;

            frozen = true;
        }

        // Null checks are needed because a KO while rolling destroys the flames.
        if (flameSpriteA != null)
            flameSpriteA.childSprite.enabled = false;
        if (flameSpriteB != null)
            flameSpriteB.childSprite.enabled = false;

        // Still reads damage, so a KO hit can break the freeze into State_Death.
        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Death()
    {
        // Movement
        velocity.y -= 0.3f * FPStage.deltaTime; // Gravity
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        int damage = DamageCheck();

        switch (damage)
        {
            // Another KO hit flashes again and clears frozen; a freeze hit re-freezes it mid-fall.
            case 2: 
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            
            case 4:
                health = 1.0f;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }

        // Touching terrain within radius 24 ends the fall.
        if (FPCollision.CheckTerrainCircle(this, 24.0f) == true)
        {
            // Shuffle debris sprites
            for (int i = 0; i < debrisSprites.Length; ++i)
            {
                Sprite temp = debrisSprites[i];
                // With int arguments Random.Range excludes its maximum, so the index runs from i
                // to Length-1; this makes it a uniform Fisher–Yates shuffle.
                int randomIndex = Mathf.FloorToInt(UnityEngine.Random.Range(i, debrisSprites.Length));

                debrisSprites[i] = debrisSprites[randomIndex];
                debrisSprites[randomIndex] = temp;
            }

            // Spawn debris at random positions
            for (int i = 0; i < debrisSprites.Length; ++i)
            {
                Action_Debris(i);
            }

            // Create explosion
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            // The explosion is spawned at the final position before the object is removed.
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    private void Action_Debris(int sprite)
    {
        // Screen shaking
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);

        // Spawn debris object
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);

        // Affect velocity
        debris.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8.0f + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
        // Fast sideways pieces rise less. For example, with vx 10 the upward speed falls between
        // 0.5 and 12.5.
        debris.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.70f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
}
