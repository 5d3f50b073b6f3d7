/*
 * Runs a flying enemy through a state delegate called each frame from Update. In State_Default it
 * retargets every 20 time units to a point beside and 70 above the horizontally nearest player,
 * flying straight at it with speed moveSpeed. Once shootTimer passes shootDelay it switches to
 * State_Shooting, drops bombs for a while, then returns and retargets immediately. Damage, flash,
 * freeze and death follow the same scheme as MeteorRoller, except that each debris piece here also
 * releases a bomb.
 */
using System;
using UnityEngine;

public class Peller : FPBase360Enemy
{
    // Peller: New Enemy

    // Peller will track down and follow the players around closely, occasionally dropping round bombs.

    public static int classID;

    /// <summary>
    /// Both start at the placed position. SetTarget resets target to start before looking for
    /// players.
    /// </summary>
    private Vector2 start, target;
    private float genericTimer = 0.0f;
    /// <summary>
    /// Starts at 30, so the first attack comes 30 sooner than shootDelay. For example, with
    /// shootDelay 100 the first attack comes after 70.
    /// </summary>
    private float shootTimer = 30.0f;
    private float flashTime = 0.0f;
    private bool flashing = false;
    private bool hasShot = false;

    // Peller components
    [HideInInspector]
    public Animator animator;
    private Renderer render;

    [Header("Peller Settings")]
    public float moveSpeed;
    public float shootDelay;

    // Sfx
    [Header("Sfx Settings")]
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    // Debris
    public Sprite[] debrisSprites = new Sprite[4];

    private void Start()
    {
        // Startup behaviour
        start.x = transform.position.x;
        start.y = transform.position.y;

        target.x = transform.position.x;
        target.y = transform.position.y;

        state = State_Default;

        // Get components
        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();

        // Parent Start() function
        base.Start();

        // Allow this object to be spawned into a stage by the editor.
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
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

        if (direction == FPDirection.FACING_LEFT)
            scale.x = -1.0f;
        else
            scale.x = 1.0f;
    }

    private void InteractWithObjects()
    {
        // A result of 1 flashes, 2 moves to State_Death and 4 freezes; other values are ignored.
        int damage = DamageCheck();

        switch (damage)
        {
            case 1:
                flashTime = 2.0f;
                break;

            case 2:
                flashTime = 2.0f;
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                invincibility = 20.0f; // Prevent this obj from being revived immediately
                break;
            
            case 4:
                health = 1.0f;
                state = State_Frozen;
                animator.speed = 0.0f;
                break;
        }
    }

    private void ShaderUpdate()
    {
        // Applies the flash material once while flashTime counts down, then restores the default
        // material once when it runs out.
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
        animator.Play("Default");

        // Floating in the air
        onGround = false;
        Process360Movement();

        // Moving to target
        genericTimer += FPStage.deltaTime;

        // Retargets after 20 time units. Shooting sets the timer to 99 so that a retarget happens
        // on the first frame back.
        if (genericTimer > 20.0f)
        {
            genericTimer = 0.0f;
            SetTarget();
        }

        // Shooting
        shootTimer += FPStage.deltaTime;

        if (shootTimer > shootDelay)
        {
            shootTimer = 0.0f;
            // Stays active while shooting, even out of range.
            activationMode = FPActivationMode.ALWAYS_ACTIVE;
            state = State_Shooting;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void State_Shooting()
    {
        animator.Play("Bomb");

        // Shoot bombs at random
        shootTimer += FPStage.deltaTime;

        // Mathf.Repeat wraps at 5, so a bomb drops on each frame the timer crosses a multiple of 5
        // below 50. With deltaTime 1 that is at 5, 10 and so on to 45: nine bombs. No movement
        // step runs in this state.
        if (shootTimer < 50.0f && Mathf.Repeat(shootTimer, 5.0f) < Mathf.Repeat(shootTimer - FPStage.deltaTime, 5.0f))
        {
            PellerBomb bomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID, position.x, position.y - 10.0f);
            bomb.direction = direction;

            if (direction == FPDirection.FACING_LEFT)
                bomb.velocity.x = UnityEngine.Random.Range(-3.0f, 0.0f);
            else
                bomb.velocity.x = UnityEngine.Random.Range(0.0f, 3.0f);
            
            bomb.velocity.y = UnityEngine.Random.Range(-2.0f, 0.0f);
            // Later bombs get longer fuses: 65 for the bomb at 5, 105 for the one at 45.
            bomb.explodeTimer = 60.0f + shootTimer;
            bomb.parentObject = this;
            bomb.faction = faction;
        }

        // Shoot until timer reaches X then move
        if (shootTimer > 70.0f)
        {
            // After 70 it returns to range activation and the default state.
            shootTimer = 0.0f;
            genericTimer = 99.0f;
            activationMode = FPActivationMode.XY_RANGE;
            state = State_Default;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    private void SetTarget()
    {
        // Only horizontal distance picks the player; players 10000 or more away are ignored. With
        // no match, target stays at start and velocity is left unchanged.
        target = start;

        FPBaseObject obj = null;
        float minDist = 10000.0f;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            float dist = Mathf.Abs(obj.position.x - position.x);
            // Closest player
            if (dist < minDist)
            {
                // Player check
                minDist = dist;
                if (obj.position.x < position.x)
                {
                    direction = FPDirection.FACING_LEFT;
                    // The target lies 40 past the player on the far side from the Peller.
                    target.x = obj.position.x - 40.0f;
                }
                else
                {
                    direction = FPDirection.FACING_RIGHT;
                    target.x = obj.position.x + 40.0f;
                }

                target.y = obj.position.y + 70.0f;

                // Go towards player
                float angleToPoint = Mathf.Atan2(position.y - target.y, target.x - position.x);
                velocity.x = Mathf.Cos(angleToPoint) * moveSpeed;
                velocity.y = Mathf.Sin(angleToPoint) * -moveSpeed;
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

        // Another KO hit flashes again and clears frozen; a freeze hit re-freezes it mid-fall.
        int damage = DamageCheck();

        switch (damage)
        {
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

        // Touching terrain within radius 24 shuffles the debris sprites, spawns the pieces,
        // explodes and removes the object.
        if (FPCollision.CheckTerrainCircle(this, 24.0f) == true)
        {
            // Shuffle debris sprites
            for (int i = 0; i < debrisSprites.Length; ++i)
            {
                Sprite temp = debrisSprites[i];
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
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    private void Action_ReleaseCrystals()
    {
        // Release crystals
        for (float a = 55.0f; a <= 125.0f; a += 35.0f)
        {
            ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
            crystal.state = crystal.State_Released;
            crystal.velocity.x = Mathf.Cos(Mathf.Deg2Rad * a) * 5.0f;
            crystal.velocity.y = Mathf.Sin(Mathf.Deg2Rad * a) * 5.0f;
        }
    }

    private void Action_Debris(int sprite)
    {
        // Spawn debris object
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);

        // Screen shaking
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);

        // Affect velocity
        debris.velocity.x = UnityEngine.Random.Range(-8.0f, 8.0f) - 8.0f + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
        debris.velocity.y = UnityEngine.Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        debris.gravityStrength = -0.70f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;

        PellerBomb bomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID, position.x, position.y - 10.0f);
        bomb.direction = direction;
        bomb.velocity.x = UnityEngine.Random.Range(-6.0f, 6.0f);
        // Higher indexes throw their bomb higher and give it a longer fuse. With 4 pieces the
        // fuses are 60, 70, 80 and 90.
        bomb.velocity.y = UnityEngine.Random.Range(2.0f, 3.0f) + (sprite * 1.5f);
        bomb.explodeTimer = 60.0f + (sprite * 10.0f);
        bomb.parentObject = this;
        bomb.faction = faction;
    }
}
