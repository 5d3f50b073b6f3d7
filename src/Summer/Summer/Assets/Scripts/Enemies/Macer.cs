/*
 * Macer is an enemy that whirls a spiked ball on a chain around itself, turns to face the nearest
 * player, posts a warning, then hurls the ball as a separate MacerBall projectile before growing a
 * new one. Update runs the delegate held in state each frame, and every state ends by calling
 * ShaderUpdate; the default and frozen states also call InteractWithObjects, which can switch
 * state to State_Frozen or State_Death. shootTimer is the shared clock: in State_Default it sets
 * the swing speed, the aim window, the warning and the throw, and after a KO it is reset and
 * reused to time the death explosions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Macer : FPBaseEnemy
{
    /// <summary>
    /// Shared by every Macer; Start overwrites it with the type ID from FPStage.RegisterObjectType.
    /// </summary>
    public static int classID;
    private float flashTime;
    private bool flashing;
    /// <summary>
    /// Starting at 50 rather than 0 puts a new Macer partway into its cycle, so its swing starts
    /// faster and its first throw comes sooner.
    /// </summary>
    private float shootTimer = 50;
    public float shotVelocityX = 7;
    public float shotVelocityY = 6;
    public float shotGravity = -0.5f;
    public float shotDuration = 120;
    public float speed = 1;
    private bool hasShot;
    [HideInInspector]
    public Animator animator;
    private Renderer render;

    [Header("Macer Settings")]
    public FPChildSprite[] chainSprites;
    public MacerBall spikeballSprite;

    [Header("Sfx Settings")]
    public AudioClip sfxShoot;
    public AudioClip sfxProjectileHit;
    public AudioClip sfxKO;
    public AudioClip sfxBigExplode;
    public AudioClip[] sfxExplode = new AudioClip[3];

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Draws the four edges of the weakpoint hitbox in dark red, offset from the object's position,
    /// when that hitbox is visible.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 pointA;
        pointA.z = 0.0f;
        Vector3 pointB;
        pointB.z = 0.0f;

        //Hitboxes
        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
            pointA.x = transform.position.x + hbWeakpoint.left;
            pointB.x = transform.position.x + hbWeakpoint.right;
            pointA.y = transform.position.y + hbWeakpoint.top;
            pointB.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(pointA, pointB);

            pointA.x = transform.position.x + hbWeakpoint.left;
            pointB.x = transform.position.x + hbWeakpoint.right;
            pointA.y = transform.position.y + hbWeakpoint.bottom;
            pointB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(pointA, pointB);

            pointA.x = transform.position.x + hbWeakpoint.left;
            pointB.x = transform.position.x + hbWeakpoint.left;
            pointA.y = transform.position.y + hbWeakpoint.top;
            pointB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(pointA, pointB);

            pointA.x = transform.position.x + hbWeakpoint.right;
            pointB.x = transform.position.x + hbWeakpoint.right;
            pointA.y = transform.position.y + hbWeakpoint.top;
            pointB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(pointA, pointB);
        }
    }

    void Start()
    {
        // Each chain link is cloned and parented to this Macer so several Macers never share the
        // same link objects.
        for (int i = 0; i < chainSprites.Length; i++)
        {
            chainSprites[i] = Instantiate(chainSprites[i]) as FPChildSprite;
            chainSprites[i].parentObject = this;
        }
        spikeballSprite = Instantiate(spikeballSprite) as MacerBall;
        spikeballSprite.parentObject = this;
        spikeballSprite.faction = this.faction;

        state = State_Default;

        animator = GetComponent<Animator>();
        render = GetComponentInParent<Renderer>();

        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
        this.objectID = classID;
    }

    void Update()
    {
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        // States run only after FPStage reports that objects are registered, and only when a state
        // is set.
        if ((FPStage.objectsRegistered) && (state != null))
        {
            state.Invoke();
        }

        // Flips the whole body sprite. The chain and ball are separate objects, so
        // Action_SwingSpikeball mirrors their offsets itself.
        if (direction == FPDirection.FACING_LEFT)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Handles the DamageCheck result: 1 only flashes, 2 is a KO and starts State_Death, and 4
    /// freezes the enemy. Any other value does nothing.
    /// </summary>
    void InteractWithObjects()
    {
        switch (DamageCheck())
        {
            default: break;
            case 1:
                {
                    flashTime = 2;
                    break;
                }
            case 2:
                {
                    flashTime = 2;
                    FPAudio.PlaySfx(sfxKO);
                    shootTimer = 0;
                    state = State_Death;
                    // Keeps the enemy active while it plays out the death sequence.
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    for (int i = 0; i < chainSprites.Length; i++)
                    {
                        chainSprites[i].detachFromParent = true;
                        chainSprites[i].parentObject = null;
                    }
                    Action_DetachSpikeball();
                    break;
                }
            // Health is set to 1, and the chain and ball are cut loose just as on a KO, so a
            // frozen Macer cannot swing.
            case 4:
                {
                    health = 1;
                    state = State_Frozen;
                    animator.speed = 0;
                    for (int i = 0; i < chainSprites.Length; i++)
                    {
                        chainSprites[i].detachFromParent = true;
                        chainSprites[i].parentObject = null;
                    }
                    Action_DetachSpikeball();
                    break;
                }
        }
    }

    /// <summary>
    /// Swaps to the flash material once when flashTime becomes positive, and back to the default
    /// material once it runs out. The flashing flag stops the material from being set again on
    /// every frame.
    /// </summary>
    void ShaderUpdate()
    {
        if (this != null)
        {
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

    #region States
    /// <summary>
    /// animator.speed is tied to shootTimer, so the swing starts from a standstill after each throw
    /// and speeds up until it reaches full speed.
    /// </summary>
    void State_Default()
    {
        float currentTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1.0f;
        shootTimer += speed * FPStage.deltaTime;

        Action_SwingSpikeball();

        // Aim window: while the timer is between 30 and 80, the Macer faces whichever player is
        // horizontally closest.
        if (shootTimer > 30 && shootTimer < 80)
        {
            FPBaseObject currentObject = null;
            float currentPlayerDist = 10000;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                float objectDist = Mathf.Abs(currentObject.position.x - this.position.x);
                if ((frozen == false) && (objectDist < currentPlayerDist))
                {
                    currentPlayerDist = objectDist;
                    if (currentObject.position.x < this.position.x)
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

        // The ball grows back only after 80, late in the swing (normalized time of at least 0.75),
        // and only if it is hidden. The white burst marks where it reappears.
        if (shootTimer > 80 && currentTime >= 0.75f && spikeballSprite.GetComponent<SpriteRenderer>().enabled == false)
        {
            for (int i = 0; i < chainSprites.Length; i++)
            {
                chainSprites[i].childSprite.enabled = true;
            }
            spikeballSprite.GetComponent<SpriteRenderer>().enabled = true;
            spikeballSprite.hbBlock.enabled = true;

            WhiteBurst spawnedBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, spikeballSprite.position.x, spikeballSprite.position.y);
            spawnedBurst.scale.x = 1;
            spawnedBurst.scale.y = 1;
        }
        else if ((spikeballSprite.GetComponent<SpriteRenderer>().enabled == false) || (spikeballSprite.transform.position.z > 0))
        {
            // The ball cannot block while hidden or while its z is positive, which happens on the
            // far half of its orbit when the Macer sits at z 0.
            spikeballSprite.hbBlock.enabled = false;
        }
        else
        {
            spikeballSprite.hbBlock.enabled = true;
        }

        // For example, at timer 0 the speed is 0, at 66 it is about 0.5, and from about 133 onward
        // it is capped at 1.
        animator.speed = Mathf.Min(shootTimer * 0.0075f, 1.0f);

        if (shootTimer > 60 && shootTimer < 70)
        {
            // Pushing the timer from the 60–70 band up past 70 makes this block fire only once per
            // cycle. For example, 61 becomes 71.
            shootTimer += 10;
            Warning spawnedWarning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
            spawnedWarning.parentObject = this;
            spawnedWarning.warningBoxSize.x = 64;
            spawnedWarning.warningBoxSize.y = 64;
            spawnedWarning.top = false;
            spawnedWarning.left = true;
            spawnedWarning.right = true;
            spawnedWarning.bottom = false;
            spawnedWarning.duration = 90;
            spawnedWarning.snapToParent = true;
            spawnedWarning.parentOffset.x = 0;
            spawnedWarning.parentOffset.y = 0;
        }

        // The throw happens at the start of a swing loop (normalized time at most 0.1), where the
        // cosine is near 1, so the ball leaves at close to full forward speed.
        if (shootTimer > 160 && currentTime <= 0.1f)
        {
            shootTimer = 0;
            Action_Throw();
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Frozen()
    {
        // The frozen flag makes sure the ice block sprites are created only once, on the first
        // frame with a positive freezeTimer.
        if ((frozen == false) && (freezeTimer > 0))
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]) as FPChildSprite;
            iceBlockBack.parentObject = this;
            iceBlockBack.transform.localScale = new Vector3(1.25f, 1.25f, 1);
            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]) as FPChildSprite;
            iceBlock.parentObject = this;
            iceBlock.transform.localScale = new Vector3(1.25f, 1.25f, 1);
            frozen = true;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Death()
    {
        animator.speed = 0;

        // shootTimer was reset to 0 on KO, so here it counts time since death.
        shootTimer += FPStage.deltaTime;

        // Fires while the timer is in [0,1) of each 6-unit span. With a deltaTime of 1, it fires
        // once at 6 before the final blast at 11.
        if (Mathf.Repeat(shootTimer, 6) < 1)
        {
            FPStage.CreateStageObject(SmokeBlast.classID, position.x + Random.Range(-24f, 24f), position.y + Random.Range(-24f, 24f));
            flashTime = 2;
            // The float range cast to int picks index 0 or 1 almost every time.
            FPAudio.PlaySfx(sfxExplode[(int)Random.Range(0f, 2f)]);
        }
        if (shootTimer > 10)
        {
            // Shuffles debrisSprites in place with random swaps, so each piece of debris gets a
            // random sprite.
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Sprite tempSprite = debrisSprites[i];
                int randomIndex = (int)Random.Range(i + 0, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randomIndex];
                debrisSprites[randomIndex] = tempSprite;
            }
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }
            FPStage.CreateStageObject(Shade.classID, position.x, position.y);
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
        }
        ShaderUpdate();
    }
    #endregion
    #region Actions
    /// <summary>
    /// Places each link and the ball on a circle traced by the normalized animation time. The
    /// cosine gives the horizontal offset and the sine gives depth.
    /// </summary>
    void Action_SwingSpikeball()
    {
        float currentTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1.0f;
        // The shade runs from 0.5 to 1.5, so the ball darkens on one side of the orbit and
        // brightens on the other.
        float currentShade = (Mathf.Sin(currentTime * 360 * Mathf.Deg2Rad) * 0.5f) + 1.0f;

        for (int i = 0; i < chainSprites.Length; i++)
        {
            // Link i sits at radius 12 × (i+1). For example, the third link swings up to 36 units
            // out.
            chainSprites[i].xOffset = Mathf.Cos(currentTime * 360 * Mathf.Deg2Rad) * (i + 1) * 12;
            if (direction == FPDirection.FACING_LEFT)
            {
                chainSprites[i].xOffset *= -1;
            }
            chainSprites[i].yOffset = -4;
            chainSprites[i].zOffset = Mathf.Sin(currentTime * 360 * Mathf.Deg2Rad) * -(i + 1);
            chainSprites[i].childSprite.color = new Color(currentShade, currentShade, currentShade, 1.0f);
            // A negative z (toward the camera) makes the sprite larger. For example, a zOffset of
            // -3 gives a scale of 1.15.
            chainSprites[i].transform.localScale = new Vector3(1.0f + chainSprites[i].zOffset * -0.05f, 1.0f + chainSprites[i].zOffset * -0.05f, 1.0f);
        }
        if (direction == FPDirection.FACING_LEFT)
        {
            // The ball sits two link spacings beyond the chain. For example, with 3 links its
            // radius is 60.
            spikeballSprite.position.x = position.x + (Mathf.Cos(currentTime * 360 * Mathf.Deg2Rad) * (chainSprites.Length + 2) * -12);
        }
        else
        {
            spikeballSprite.position.x = position.x + (Mathf.Cos(currentTime * 360 * Mathf.Deg2Rad) * (chainSprites.Length + 2) * 12);
        }
        spikeballSprite.position.y = position.y - 4;
        // The transform keeps the Macer's x and y here, while the ball's position field holds the
        // orbit point. Its z drives the depth and scale below and the hitbox check in
        // State_Default.
        spikeballSprite.transform.position = new Vector3(position.x, position.y, this.transform.position.z - (Mathf.Sin(currentTime * 360 * Mathf.Deg2Rad) * (chainSprites.Length + 2)));
        spikeballSprite.GetComponent<SpriteRenderer>().color = new Color(currentShade, currentShade, currentShade, 1.0f);
        spikeballSprite.scale = new Vector3(1.0f + (spikeballSprite.transform.position.z * -0.05f), 1.0f + (spikeballSprite.transform.position.z * -0.05f), 1.0f);
        spikeballSprite.velocity.x = Mathf.Cos(currentTime * 360 * Mathf.Deg2Rad) * -shotVelocityX;
    }

    void Action_Throw()
    {
        float currentTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1.0f;
        MacerBall spawnedBall = (MacerBall)FPStage.CreateStageObject(MacerBall.classID, spikeballSprite.position.x, spikeballSprite.position.y);
        spawnedBall.parentObject = null;
        // With a shotVelocityX of 7 and a normalized time of 0.05, cos 18° ≈ 0.95, so the ball
        // leaves at about 6.66 before the direction flip.
        spawnedBall.velocity.x = Mathf.Cos(currentTime * 360 * Mathf.Deg2Rad) * shotVelocityX;
        if (direction == FPDirection.FACING_LEFT)
        {
            spawnedBall.velocity.x *= -1;
        }
        spawnedBall.velocity.y = shotVelocityY;
        spawnedBall.explodeTimer = shotDuration;

        // This warning follows the thrown ball, not the Macer, and covers all four sides.
        Warning spawnedWarning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
        spawnedWarning.parentObject = spawnedBall;
        spawnedWarning.warningBoxSize.x = 64;
        spawnedWarning.warningBoxSize.y = 64;
        spawnedWarning.top = true;
        spawnedWarning.left = true;
        spawnedWarning.right = true;
        spawnedWarning.bottom = true;
        spawnedWarning.duration = 200;
        spawnedWarning.snapToParent = true;
        spawnedWarning.parentOffset.x = 0;
        spawnedWarning.parentOffset.y = 0;

        // The attached chain and ball are hidden until State_Default grows them back once the
        // timer passes 80.
        for (int i = 0; i < chainSprites.Length; i++)
        {
            chainSprites[i].childSprite.enabled = false;
        }
        spikeballSprite.GetComponent<SpriteRenderer>().enabled = false;
        spikeballSprite.hbBlock.enabled = false;

        FPAudio.PlaySfx(sfxShoot);

        // Restarts the swing animation from its start. Because the timer is now 0, the animator
        // speed also falls to 0.
        animator.Play("Default", -1, 0);
    }

    /// <summary>
    /// If the ball is still visible, it is launched as a free MacerBall with the same velocity
    /// rules as a throw. The attached ball is then destroyed either way.
    /// </summary>
    void Action_DetachSpikeball()
    {
        // A destroyed Unity object compares equal to null, so a second call, such as a KO after a
        // freeze, returns here.
        if (spikeballSprite == null) return;
            if (spikeballSprite.GetComponent<SpriteRenderer>().enabled == true)
            {
                float currentTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1.0f;
                MacerBall spawnedBall = (MacerBall)FPStage.CreateStageObject(MacerBall.classID, spikeballSprite.position.x, spikeballSprite.position.y);
                spawnedBall.parentObject = null;
                spawnedBall.velocity.x = Mathf.Cos(currentTime * 360 * Mathf.Deg2Rad) * shotVelocityX;
                if (direction == FPDirection.FACING_LEFT)
                {
                    spawnedBall.velocity.x *= -1;
                }
                spawnedBall.velocity.y = shotVelocityY;
                spawnedBall.explodeTimer = shotDuration;
            }
        
        Destroy(spikeballSprite.gameObject);
    }

    void Action_Debris(int sprite)
    {
        Debris newDebris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Each piece gets its own slot across a 16-unit spread, plus up to ±8 of random speed.
        // With 4 sprites the slot centers are -6, -2, 2 and 6.
        newDebris.velocity.x = Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
        // Faster sideways pieces are thrown lower. For example, a vx of 6 gives a vy between 3.5
        // and 15.5.
        newDebris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(newDebris.velocity.x) * 0.75f;
        newDebris.gravityStrength = -0.7f;
        newDebris.debrisSprite = debrisSprites[sprite];
        newDebris.playSound = true;
    }
    #endregion
}
