/*
 * A bouncing projectile that falls under gravity, spins faster the faster it moves vertically,
 * rebounds off floors and walls, and hurts any player it touches except its parent object. Update
 * tracks whether the ball is near enough to the camera to play sounds, then runs whichever state
 * delegate is current. State_Default either hands off to State_Bouncing, destroys a hidden ball,
 * or, while a parent is set, damages players in place. An optional fuse in explodeTimer leads to
 * CreateExplosion and State_Explode, which removes the object after its timer reaches 3. Touching
 * an opposing MillaShield reflects the ball and transfers it to the shield owner's side.
 */
using UnityEngine;

public class MacerBall : FPBase360Enemy
{
    /// <summary>
    /// RegisterObjectType's return value is written here by each Start call, and all instances
    /// share this single static value.
    /// </summary>
    public static int classID = 0; // The classID will help us refer to our object without the use of strings (see this.Start())

    [Header("Projectile Settings")]
    public FPChildSprite[] chainSprites;
    public FPExplodeType explodeType;
    public float gravityStrength;
    public bool ignoreTerrain = false;

    /// <summary>
    /// While set, State_Default keeps the ball in its damaging hold mode. In State_Bouncing the
    /// parent is never damaged, and a shield reflection replaces it with the shield's owner.
    /// </summary>
    [HideInInspector] public FPBaseObject parentObject = null;
    [HideInInspector] public bool collision = false;

    [HideInInspector] public Animator animator;
    private bool playSounds = false;
    /// <summary>
    /// Latched on the first frame of wall contact so velocity is mirrored once per contact instead
    /// of every frame the wall is touched.
    /// </summary>
    private bool collisionX = false;
    [Header("Sfx Settings")]
    public float soundRange;
    private AudioSource audioChannel;
    public AudioClip sfxBounce;
    public AudioClip sfxBlock;
    public AudioClip[] sfxExplode;

    /// <summary>
    /// Any value of -1 or below means no fuse. A positive value counts down in State_Bouncing, and
    /// after the explosion it counts up in State_Explode.
    /// </summary>
    public float explodeTimer = -1f;

    void Start()
    {
        GameObject audioChannel = new GameObject("MacerBallAudioSource");
        audioChannel.transform.parent = gameObject.transform;
        this.audioChannel = audioChannel.AddComponent<AudioSource>();
        this.audioChannel.clip = sfxBounce;
        this.audioChannel.playOnAwake = false;
        state = State_Default;
        animator = GetComponent<Animator>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 64); // We use RegisterObjectType both to identify the object and to set up pooling (via the second parameter).
        objectID = classID;
    }
    public override void ObjectCreated()
    {
        // Clears the per-spawn flags and returns to State_Default, so each creation begins in the
        // same starting state.
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        collision = false;
        collisionX = false;
        hbBlock.enabled = false;

        state = State_Default;
    }
    void Update()
    {
        audioChannel.volume = FPSaveManager.volumeSfx;

        // The camera rectangle is widened by soundRange on every side. With soundRange 64, a ball
        // 50 units past the camera's right edge still plays sounds.
        if (position.x >= FPCamera.stageCamera.left - soundRange && 
           position.x <= FPCamera.stageCamera.right + soundRange && 
           position.y <= FPCamera.stageCamera.top + soundRange && 
           position.y >= FPCamera.stageCamera.bottom - soundRange)
           playSounds = true;
        else
            playSounds = false;

        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;
        // Only a DamageCheck result of 3 plays the block sound here.
        if (DamageCheck() == 3) // Hit block sfx
        {
            FPAudio.PlaySfx(sfxBlock);
        }

        // State Machine
        if (FPStage.objectsRegistered)
        {
            // States run only once FPStage reports objectsRegistered, so no state logic executes
            // before registration finishes.
            if (this.state != null)
                this.state();
        }
    }

    private void State_Default()
    {
        if (parentObject == null)
        {
            // A ball with no parent and a visible sprite is reset to full opacity and unit scale
            // before it starts bouncing.
            if (GetComponent<SpriteRenderer>().enabled)
            {
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                scale = new Vector3(1.0f, 1.0f, 1.0f);
                state = State_Bouncing;
            }
            else
            {
                // A ball with no parent and a hidden sprite is removed instead of being launched.
                FPStage.DestroyStageObject(this);
            }
        }
        else
        {
            // With a parent set, the ball stays in this state and damages every overlapping
            // player, the parent included.
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer currentPlayer = (FPPlayer)currentObject;
                if (FPCollision.CheckOOBB(this, hbBlock, currentObject, currentPlayer.hbTouch))
                {
                    if (currentPlayer.invincibilityTime <= 0)
                    {
                        currentPlayer.healthDamage += 1f;
                        // Knockback is 60% of the ball's velocity. A velocity of (5, -10) gives
                        // knockback (3, -6).
                        currentPlayer.hurtKnockbackX = velocity.x * 0.6f;
                        currentPlayer.hurtKnockbackY = velocity.y * 0.6f;
                    }
                }
            }
        }
    }
    private void State_Bouncing()
    {
        hbBlock.enabled = true;
        velocity.y += gravityStrength * FPStage.deltaTime;
        // The spin grows with vertical speed. At velocity.y of -4, angle rises by 10 this frame.
        angle += Mathf.Abs(velocity.y) * 2 + 2;
        Process360Movement();

        // A downward-moving ball that is on the ground is sent back up at a fixed 10, so every
        // bounce reaches the same height.
        if (velocity.y < 0 && onGround)
        {
            onGround = false;
            velocity.y = 10.0f;
            if (playSounds)
            {
                audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioChannel.Play();
            }
        }
        if (!collisionX)
        {
            if (colliderWall != null)
            {
                direction ^= FPDirection.FACING_RIGHT;
                // The new speed mirrors prevVelocity.x rather than the current velocity.x.
                velocity.x = -prevVelocity.x;
                if (velocity.y == 0)
                {
                    // A ball stalled vertically against a wall gets an upward push of 6 so it does
                    // not slide along the wall.
                    velocity.y = 6f;
                }
                collisionX = true;
                if (playSounds)
                {
                    audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                    audioChannel.Play();
                }
            }
        }
        else
        {
            // The latch rearms only after the wall contact ends.
            if (colliderWall == null)
                collisionX = false;
        }
        if (explodeTimer > -1)
        {
            explodeTimer -= FPStage.deltaTime;
            // The block hitbox is enabled when the remaining fuse is one frame or less.
            if (explodeTimer <= FPStage.deltaTime)
            {
                hbBlock.enabled = true;
            }
            if (explodeTimer < 0)
            {
                // Returning here skips the player and shield checks on the frame the ball
                // explodes.
                CreateExplosion();
                state = State_Explode;
                return;
            }
        }
        else
        {
            hbBlock.enabled = true;
        }
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer currentPlayer = (FPPlayer)currentObject;
                if (currentObject != parentObject && FPCollision.CheckOOBB(this, hbBlock, currentObject, currentPlayer.hbTouch))
                {
                    if (currentPlayer.invincibilityTime <= 0)
                    {
                        currentPlayer.healthDamage += 1f;
                        currentPlayer.hurtKnockbackX = velocity.x * 0.6f;
                        currentPlayer.hurtKnockbackY = velocity.y * 0.6f;
                    }
                }
            }
        }
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(MillaShield.classID, ref currentObject))
            {
                MillaShield currentHitbox = (MillaShield)currentObject;
                // Shields whose owner is on the ball's own faction are ignored, so a ball that has
                // already been reflected passes through its new side's shields.
                if (FPCollision.CheckOOBB(this, hbBlock, currentObject, currentHitbox.hbBlock) && faction != currentHitbox.parentObject.faction)
                {
                    FPAudio.PlaySfx(currentHitbox.sfxBlock);
                    velocity.x = 0 - velocity.x;
                    velocity.y = 0 - velocity.y;
                    parentObject = currentHitbox.parentObject;
                    faction = currentHitbox.parentObject.faction;
                    // The HitBlock effect spawns at the midpoint between the shield and the ball,
                    // jittered by up to 10 on each axis. A shield at (100, 0) and a ball at (120,
                    // 20) give roughly (110, 10).
                    FPStage.CreateStageObject(HitBlock.classID, (currentHitbox.position.x + position.x) * 0.5f + UnityEngine.Random.Range(-10f, 10f), (currentHitbox.position.y + position.y) * 0.5f + UnityEngine.Random.Range(-10f, 10f));
                }
            }
        }
    }

    private void State_Explode()
    {
        // On entry the timer is below 0, because the fuse ended there, so this state lasts a
        // little over 3 time units.
        explodeTimer += FPStage.deltaTime;
        if (explodeTimer >= 3f)
        {
            FPStage.DestroyStageObject(this);
        }
    }

    void CreateExplosion()
    {
        // An explodeType of NONE, or any value not listed, spawns no effect.
        switch (explodeType)
        {
            case FPExplodeType.NONE:
                break;
            case FPExplodeType.EXPLOSION:
                FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
                break;
            case FPExplodeType.SMOKEBLAST:
                FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
                break;
            case FPExplodeType.WHITEBURST:
                FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                break;
        }
    }
}
