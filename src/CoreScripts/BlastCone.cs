/*
 * Runs a hovering turret enemy that bobs in place, faces the horizontally nearest player and fires
 * arcing projectiles. Update steps a delegate state machine: State_Default bobs and counts up to a
 * volley, State_Shooting fires two shots with a turret flip between them, State_Frozen encases it
 * in ice, and State_Death makes it fall and spin until it hits terrain and bursts into debris and
 * crystals. Every state ends with InteractWithObjects or a damage check, then ShaderUpdate, which
 * share flashTime to drive the hit flash. The jetpack and turret child sprites are per-instance
 * copies whose yOffset the states rewrite each frame.
 */
using UnityEngine;

public class BlastCone : FPBaseEnemy
{
    /// <summary>
    /// Static, so every BlastCone shares the ID returned by the latest registration in Start.
    /// </summary>
    public static int classID;

    // Settings
    [Header("BlastCone Settings")]
    public FPChildSprite jetpackSprite;
    public FPChildSprite turretSprite;
    /// <summary>
    /// Bob phase in degrees, kept in [0, 360) by the states' wrap checks.
    /// </summary>
    float floatStep;
    /// <summary>
    /// Baseline height for the bob, captured once in Start.
    /// </summary>
    float startY;

    /// <summary>
    /// Sign flips at the middle of each volley, so the turret's desired offset (this plus 64)
    /// alternates between 96 and 32.
    /// </summary>
    float turretTargetY = 32;
    /// <summary>
    /// Current turret offset, eased toward the desired offset by InteractWithObjects at 4 units per
    /// time unit.
    /// </summary>
    float turretY = 84;

    /// <summary>
    /// Starts at 30 rather than 0, so the first volley comes after 20 time units instead of the
    /// usual 50.
    /// </summary>
    float shootTimer = 30;

    /// <summary>
    /// Time left on the hit flash; ShaderUpdate counts it down and swaps materials.
    /// </summary>
    float flashTime;
    bool flashing;

    public float shotVelocityX = 7;
    public float shotVelocityY = 6;
    public float shotGravity = -0.5f;

    public RuntimeAnimatorController projectileAnimator;

    [Header("Sfx Settings")]
    public AudioClip sfxShoot;
    public AudioClip sfxProjectileHit;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    Renderer render;

    //-----------------

    void OnDrawGizmosSelected()
    {
        Vector3 start;
        Vector3 end;

        // Weakpoint Hitbox
        start.z = 0;
        end.z = 0;
        // Outlines the weakpoint hitbox in dark red as four edges offset from the object's
        // position, only while the object is selected in the editor.
        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0);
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
    }

    void Start()
    {
        // Replaces the assigned template with a fresh copy, so each enemy owns and later destroys
        // its own child sprites.
        jetpackSprite = Instantiate(jetpackSprite);

        jetpackSprite.parentObject = this;

        turretSprite = Instantiate(turretSprite);

        turretSprite.parentObject = this;

        startY = transform.position.y;

        render = GetComponentInParent<Renderer>();

        state = State_Default;

        // base.Start runs before registration, and objectID is then set from the returned class
        // ID.
        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);

        objectID = classID;
    }

    //-----------------

    void Update()
    {
        // Counts down and may go below zero; only the positive check matters.
        if(invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        // Holds every state until the stage has finished registering object types.
        if (FPStage.objectsRegistered)
        {
            if (state != null) state();
        }

        // Mirrors the sprite horizontally to match the facing chosen by DirCheck.
        if(direction == FPDirection.FACING_LEFT)
        {
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }
    }

    //-----------------

    void InteractWithObjects()
    {
        // Example: with the target at 32 the turret climbs from its start of 84 to 96 in 3 time
        // units; after the flip to -32 it sinks to 32.
        float desiredTurretY = turretTargetY + 64;

        if (turretY < desiredTurretY)
        {
            // Min and Max clamp at the desired value, so the turret stops exactly there instead of
            // overshooting.
            turretY = Mathf.Min(turretY + (4 * FPStage.deltaTime), desiredTurretY);
        }
        else if (turretY > desiredTurretY)
        {
            turretY = Mathf.Max(turretY - (4 * FPStage.deltaTime), desiredTurretY);
        }

        // Check for collisions
        switch (DamageCheck())
        {
            // Hit without death: only a short flash.
            case 1:
                flashTime = 2;
                break;
            // Switches to State_Death and keeps the object active off screen so the fall can
            // finish; the 20 units of invincibility are counted down in Update.
            case 2:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                invincibility = 20;
                break;
            // Enters State_Frozen with health reset to 1.
            case 4:
                health = 1;
                state = State_Frozen;
                break;
        }
    }

    //--------------------

    void ShaderUpdate()
    {
        if (this != null)
        {
            // The flash material is set only once per flash, and the default is restored once on
            // the first frame after flashTime runs out; the flashing flag stops the material being
            // reassigned every frame.
            if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
            {
                flashTime -= FPStage.deltaTime;

                if (!flashing)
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

    //-----------------

    void State_Default()
    {
        // 10 degrees per time unit gives a 36-unit bob cycle; State_Shooting uses 18 for a faster
        // 20-unit cycle.
        floatStep += 10 * FPStage.deltaTime;

        if (floatStep >= 360)
        {
            floatStep -= 360;
        }

        // Body bobs plus or minus 4 around startY; the jetpack moves in step, and the turret
        // swings plus or minus 6 on top of its eased offset.
        position.y = startY + (Mathf.Sin(floatStep * FPMath.degToRad) * 4);

        jetpackSprite.yOffset = Mathf.Sin(floatStep * FPMath.degToRad) * 4;
        turretSprite.yOffset = turretY + Mathf.Sin(floatStep * FPMath.degToRad) * 6;

        // Direction Check
        DirCheck();

        // Shoot
        shootTimer += FPStage.deltaTime;

        // After 50 units the counter resets and the volley state takes over.
        if (shootTimer > 50)
        {
            shootTimer = 0;
            state = State_Shooting;
        }

        // Interact with objects
        InteractWithObjects();

        ShaderUpdate();
    }

    /// <summary>
    /// Volley timeline from shootTimer 0: fire in the 20–30 window, flip the turret and re-aim in
    /// the 50–60 window, fire again in the 90–100 window, and return to State_Default after 110.
    /// </summary>
    void State_Shooting()
    {
        floatStep += 18 * FPStage.deltaTime;

        if (floatStep >= 360)
        {
            floatStep -= 360;
        }

        position.y = startY + (Mathf.Sin(floatStep * FPMath.degToRad) * 4);

        jetpackSprite.yOffset = Mathf.Sin(floatStep * FPMath.degToRad) * 4;
        turretSprite.yOffset = turretY + Mathf.Sin(floatStep * FPMath.degToRad) * 6;

        // Shoot
        shootTimer += FPStage.deltaTime;

        if (shootTimer > 110)
        {
            shootTimer = 0;
            state = State_Default;
        }
        else if (shootTimer > 90 && shootTimer < 100)
        {
            // Adding 10 pushes the timer out of its window, so each window triggers only once; for
            // example 92 becomes 102, which skips the 20–30 and 50–60 checks and waits for 110.
            shootTimer += 10;

            Action_Shoot();
        }
        else if (shootTimer > 50 && shootTimer < 60)
        {
            shootTimer += 10;

            turretTargetY = -turretTargetY;
            // Re-aims only here during a volley, so both shots of a half-volley go the same way
            // even if the player crosses over.
            DirCheck();
        }
        else if (shootTimer > 20 && shootTimer < 30)
        {
            shootTimer += 10;

            Action_Shoot();
        }

        // Interact with objects
        InteractWithObjects();

        ShaderUpdate();
    }

    void State_Frozen()
    {
        // Ice sprites are created once, on the first frame that freezeTimer is positive while
        // frozen is still false; the state neither moves nor bobs, and InteractWithObjects can
        // still send it to State_Death.
        if (frozen == false && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;

            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;

            frozen = true;
        }

        // Interact with objects
        InteractWithObjects();

        ShaderUpdate();
    }

    void State_Death()
    {
        // Falls under a gravity of 0.3 per time unit and spins every frame by deathSpinSpeed.
        velocity.y -= 0.3f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        angle -= deathSpinSpeed;

        switch (DamageCheck())
        {
            // A further hit while falling flashes and plays the sound, and frozen is cleared; case
            // 4 can re-freeze the falling body.
            case 2:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            case 4:
                health = 1;
                state = State_Frozen;
                break;
        }
        
        // Touching terrain within a radius of 24 ends the fall and breaks the enemy apart.
        if (FPCollision.CheckTerrainCircle(this, 24))
        {
            // In-place Fisher–Yates shuffle: each slot swaps with a random slot at or after it, so
            // the sprite-to-direction mapping varies per explosion.
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                var tempSprite = debrisSprites[i];

                int randIndex = Random.Range(i, debrisSprites.Length);

                debrisSprites[i] = debrisSprites[randIndex];
                debrisSprites[randIndex] = tempSprite;
            }

            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }

            Action_ReleaseCrystals();

            // Child sprites are destroyed here, since they were instantiated separately in Start.
            Destroy(jetpackSprite.gameObject);
            Destroy(turretSprite.gameObject);

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx(sfxExplode);
        }

        ShaderUpdate();
    }

    // --------------------
    // FUNCTIONS
    // --------------------

    void DirCheck()
    {
        FPBaseObject player = null;
        // Starting distance is 10000, so players farther away than that are ignored and the facing
        // stays as it was.
        float dx = 10000;

        while (FPStage.ForEach(FPPlayer.classID, ref player))
        {
            float tempDx = Mathf.Abs(player.position.x - position.x);
            // While frozen no player qualifies, so the facing stays unchanged; otherwise the
            // horizontally closest player wins.
            if (frozen == false && tempDx < dx)
            {
                dx = tempDx;

                if ((player.position.x < position.x))
                {
                    direction = FPDirection.FACING_LEFT;
                }
                else
                {
                    direction = FPDirection.FACING_RIGHT;
                }
            }
        }
    }

    void Action_Shoot()
    {
        // Spawns at the turret sprite's world height, so the shot leaves from wherever the turret
        // currently sits.
        ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, turretSprite.transform.position.y);
        
        shot.animatorController = projectileAnimator;
        shot.animator = shot.GetComponent<Animator>();
        shot.animator.runtimeAnimatorController = shot.animatorController;

        shot.direction = direction;
        shot.angle = 0;

        shot.attackPower = 5;

        shot.velocity.y = shotVelocityY;
        // Starting with an upward speed of 6 and gravity of -0.5, the shot follows an arc.
        shot.gravityStrength = shotGravity;

        shot.explodeTimer = 60;
        shot.explodeType = FPExplodeType.WHITEBURST;

        shot.sfxExplode = sfxProjectileHit;

        shot.parentObject = this;

        shot.faction = faction;

        // The shot is pushed 16 units ahead of the body and flies horizontally in the facing
        // direction.
        if (direction == FPDirection.FACING_LEFT)
        {
            shot.position.x -= 16;
            shot.velocity.x = -shotVelocityX;
        }
        else
        {
            shot.position.x += 16;
            shot.velocity.x = shotVelocityX;
        }

        FPAudio.PlaySfx(sfxShoot);
    }

    void Action_ReleaseCrystals()
    {
        // Loop values are 55, 90 and 125 degrees, giving three crystals at speed 5: one up-right
        // at about (2.9, 4.1), one straight up and one up-left.
        for (float i = 125 - (35 * 2); i <= 125; i += 35)
        {
            var item = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
            item.state = item.State_Released;
            item.velocity.x = Mathf.Cos(i * FPMath.degToRad) * 5;
            item.velocity.y = Mathf.Sin(i * FPMath.degToRad) * 5;
        }
    }

    void Action_Debris(int sprite)
    {
        var debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);

        // Spreads the pieces across the horizontal range by index: with 4 sprites each band is
        // 16/4 = 4 wide, so sprite 0 gets a base of -8 + 2 = -6 and sprite 3 gets -8 + 14 = 6,
        // each with up to ±8 jitter added.
        debris.velocity.x = Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16 / (float)debrisSprites.Length));
        // Faster sideways pieces are thrown less high: 0.75 of the horizontal speed is subtracted
        // from a random 8–20.
        debris.velocity.y = Random.Range(8f, 20f) - (Mathf.Abs(debris.velocity.x) * 0.75f);
        debris.gravityStrength = -0.7f;

        debris.debrisSprite = debrisSprites[sprite];
    }
}
