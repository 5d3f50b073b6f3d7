/*
 * A bouncing bomb that falls under gravity, spins, rebounds off floors, and speeds up each time it
 * hits a wall. It explodes when its fuse runs out, when it touches a player other than its parent,
 * when the collision flag is set, or when it meets terrain. Update computes whether sounds should
 * play and then runs the current state. State_Default moves the bomb and checks every detonation
 * trigger. State_Explode keeps damaging players inside hbTouch until explodeTimer reaches 3, then
 * destroys the object. Touching an opposing MillaShield reflects the bomb and transfers it to the
 * shield owner's faction.
 */
using UnityEngine;

public class PellerBomb : FPBase360
{
    public static int classID = 0; // The classID will help us refer to our object without the use of strings (see this.Start())
    /// <summary>
    /// This class keeps its own state delegate, which ObjectCreated resets and Update invokes each
    /// frame.
    /// </summary>
    public FPObjectState state;

    [Header("Projectile Settings")]
    public string faction;
    public FPExplodeType explodeType;
    public float gravityStrength;
    public bool ignoreTerrain = false;

    public FPHitBox hbTouch;
    /// <summary>
    /// The parent is excluded from player damage. A shield reflection replaces it with the shield's
    /// owner.
    /// </summary>
    [HideInInspector] public FPBaseObject parentObject = null;
    /// <summary>
    /// When true, the next State_Default frame detonates the bomb. ObjectCreated clears it, and
    /// within this class nothing else sets it.
    /// </summary>
    [HideInInspector] public bool collision = false;

    [HideInInspector] public Animator animator;
    private bool playSounds = false;
    [Header("Sfx Settings")]
    public float soundRange;
    private AudioSource audioChannel;
    public AudioClip sfxBounce;
    public AudioClip[] sfxExplode;

    /// <summary>
    /// Any value of -1 or below means no fuse. A positive value counts down before detonation, and
    /// the timer counts up to 3 during State_Explode.
    /// </summary>
    public float explodeTimer = -1f;

    void Start()
    {
        GameObject audioChannel = new GameObject("PellerBombAudioSource");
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
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        collision = false;
        // The touch hitbox starts disabled on each spawn. It is enabled either at once, when there
        // is no fuse, or on the fuse's final frame.
        hbTouch.enabled = false;

        state = State_Default;
    }
    void Update()
    {
        audioChannel.volume = FPSaveManager.volumeSfx;

        // The camera bounds are widened by soundRange on each side to decide whether bounce sounds
        // play.
        if (position.x >= FPCamera.stageCamera.left - soundRange && 
           position.x <= FPCamera.stageCamera.right + soundRange && 
           position.y <= FPCamera.stageCamera.top + soundRange && 
           position.y >= FPCamera.stageCamera.bottom - soundRange)
           playSounds = true;
        else
            playSounds = false;
        // State Machine
        if (FPStage.objectsRegistered)
        {
            // States run only after FPStage finishes registering objects.
            if (this.state != null)
                this.state();
        }
    }

    private void State_Default()
    {
        animator.Play("Default");
        velocity.y += gravityStrength * FPStage.deltaTime;
        // The spin rate follows vertical speed. At velocity.y of 3, angle gains 8 this frame.
        angle += Mathf.Abs(velocity.y) * 2 + 2;
        Process360Movement();

        if (velocity.y < 0 && onGround)
        {
            onGround = false;
            // Floor bounces reset vertical speed to a fixed 5, which is lower than a fixed-height
            // bounce of 10.
            velocity.y = 5.0f;
            if (playSounds)
            {
                audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioChannel.Play();
            }
        }
        else if (colliderWall != null)
        {
            // Wall contact has no latch, so this runs every frame the wall is touched. Each time,
            // speed is reversed and grows by half: a prevVelocity.x of 4 becomes -6.
            velocity.x = prevVelocity.x * -1.5f;
            if (playSounds)
            {
                audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioChannel.Play();
            }
        }

        if (explodeTimer > -1)
        {
            explodeTimer -= FPStage.deltaTime;
            // During a fuse longer than one frame, hbTouch keeps the disabled state that
            // ObjectCreated gave it.
            if (explodeTimer <= FPStage.deltaTime)
            {
                hbTouch.enabled = true;
            }
            if (explodeTimer < 0)
            {
                // A random clip from sfxExplode is played. The Random.Range upper bound is
                // exclusive, so any index in the array can be chosen.
                FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
                CreateExplosion();
                state = State_Explode;
                // Returning skips the contact, shield, collision and terrain checks on the fuse's
                // final frame.
                return;
            }
        }
        else
        {
            hbTouch.enabled = true;
        }
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer currentPlayer = (FPPlayer)currentObject;
                if (currentObject != parentObject && FPCollision.CheckOOBB(this, hbTouch, currentObject, currentPlayer.hbTouch))
                {
                    if (currentPlayer.invincibilityTime >= -5)
                    {
                        // A direct hit adds 0.5 damage with horizontal knockback only, detonates
                        // the bomb, and removes it from the stage.
                        currentPlayer.healthDamage += 0.5f;
                        currentPlayer.hurtKnockbackX = velocity.x * 0.6f;
                        CreateExplosion();
                        FPStage.DestroyStageObject(this);
                        FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
                    }
                }
            }
        }
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(MillaShield.classID, ref currentObject))
            {
                MillaShield currentHitbox = (MillaShield)currentObject;
                // Shields owned by the bomb's own faction are ignored, so a reflected bomb is not
                // bounced again by its new side.
                if (FPCollision.CheckOOBB(this, hbTouch, currentObject, currentHitbox.hbBlock) && faction != currentHitbox.parentObject.faction)
                {
                    FPAudio.PlaySfx(currentHitbox.sfxBlock);
                    velocity.x = 0 - velocity.x;
                    velocity.y = 0 - velocity.y;
                    parentObject = currentHitbox.parentObject;
                    faction = currentHitbox.parentObject.faction;
                    // The HitBlock effect spawns at the midpoint between shield and bomb, randomly
                    // offset by up to 10 on each axis.
                    FPStage.CreateStageObject(HitBlock.classID, (currentHitbox.position.x + position.x) * 0.5f + UnityEngine.Random.Range(-10f, 10f), (currentHitbox.position.y + position.y) * 0.5f + UnityEngine.Random.Range(-10f, 10f));
                }
            }
        }
        if (collision)
        {
            // Clamping the timer to at most 0 makes State_Explode last at least 3. A timer of 2
            // becomes 0, while a timer of -1 stays at -1 and gives 4.
            explodeTimer = Mathf.Min(explodeTimer, 0f);
            CreateExplosion();
            state = State_Explode;
            FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
        }
        if (!ignoreTerrain &&
            FPCollision.CheckTerrainCircle(this, 12f))
        {
            explodeTimer = Mathf.Min(explodeTimer, 0f);
            CreateExplosion();
            state = State_Explode;
            FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
        }
    }

    private void State_Explode()
    {
        animator.Play("Explode");
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer currentPlayer = (FPPlayer)currentObject;
                if (currentObject != parentObject && FPCollision.CheckOOBB(this, hbTouch, currentObject, currentPlayer.hbTouch))
                {
                    // Players inside the blast take 1 damage on each frame they overlap with
                    // invincibilityTime at or below 0.
                    if (currentPlayer.invincibilityTime <= 0)
                    {
                        currentPlayer.healthDamage += 1f;
                        currentPlayer.hurtKnockbackX = velocity.x * 0.6f;
                    }
                }
            }
        }
        // The timer counts up from its clamped value, and the object is destroyed at 3.
        explodeTimer += FPStage.deltaTime;
        if (explodeTimer >= 3f)
        {
            FPStage.DestroyStageObject(this);
        }
    }

    void CreateExplosion()
    {
        // An explodeType of NONE, or any value not listed, spawns no effect object.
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
