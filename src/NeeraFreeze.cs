/*
 * A bouncing projectile built on FPBase360. Process360Movement reports wall, ground and roof
 * contact, and the code answers each new contact by setting a fixed speed of 6. While flying it
 * leaves a sparkle every 15 time units. It freezes when its fuse runs out, when it touches a
 * player other than parentObject who is not invincible, or when enemyCollision is set. From then
 * on it spawns a sparkle every frame until animationFinished, then removes itself. It stays in
 * XY_RANGE activation while flying and switches to ALWAYS_ACTIVE when it freezes.
 */
using UnityEngine;

public class NeeraFreeze : FPBase360
{
    public static int classID = 0; // The classID will help us refer to our object without the use of strings (see this.Start())

    [Header("Projectile Settings")]
    public string faction;
    public float gravityStrength;
    public float attackPower;
    public float attackEnemyInvTime = 15f;
    public float freezeTime = 0;
    public bool ignoreTerrain = false;

    public FPHitBox hbTouch;
    [HideInInspector] public FPPlayer parentObject = null;
    [HideInInspector] public bool enemyCollision = false;
    [HideInInspector] public bool animationFinished = false;
    public float explodeTimer = -1f;

    private float sparkleTimer = 0;
    private bool stop = false;
    private bool collisionX = false;
    private bool collisionY = false;
    [Header("Sfx Settings")]
    public float soundRange;
    private bool playSounds = false;
    public AudioClip sfxRebound;
    public AudioClip sfxExplode;
    [HideInInspector] public Vector2 attackKnockback;

    private Animator animator;


    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
        base.Start();
        // classID is static and is reassigned by each instance's Start.
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32); // We use RegisterObjectType both to identify the object and to set up pooling (via the second parameter).
        objectID = classID;
    }
    public override void ObjectCreated()
    {
		// Resets the per-spawn state for a reused instance: range-based activation, a fuse of 15
		// time units, and cleared bounce latches. sparkleTimer is not reset.
		activationMode = FPActivationMode.XY_RANGE;
        explodeTimer = 15f;
        animationFinished = false;
        stop = false;
        collisionX = false;
        collisionY = false;
        enemyCollision = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (stop == false)
        {
            State_Default();
        }
        else
        {
            State_Done();
        }
    }
    private void State_Default()
    {
        // Sparkle
        sparkleTimer += FPStage.deltaTime;
        // Once 15 time units have built up, a sparkle spawns within ±32 horizontally and ±12
        // vertically of the transform, and its sprite is set to null.
        if (sparkleTimer > 15)
        {
            sparkleTimer = 0;
            Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + UnityEngine.Random.Range(-32f, 32f), transform.position.y + UnityEngine.Random.Range(-12f, 12f));
            s.spriteRenderer.sprite = null;
        }
        // Gravity / movement
        velocity.y += gravityStrength * FPStage.deltaTime;
        // Knockback is the full current velocity.
        attackKnockback = new Vector2(velocity.x, velocity.y);
        // Sounds are allowed only inside the camera rectangle widened by soundRange.
        if (position.x >= FPCamera.stageCamera.left - soundRange &&
           position.x <= FPCamera.stageCamera.right + soundRange &&
           position.y <= FPCamera.stageCamera.top + soundRange &&
           position.y >= FPCamera.stageCamera.bottom - soundRange)
            playSounds = true;
        else
            playSounds = false;

        // Check if we've reached our maximum time
        if (explodeTimer > -1)
        {
            explodeTimer -= FPStage.deltaTime;
            // Collide plays no sound here. Because nothing returns, the player, enemy and terrain
            // checks still run this frame.
            if (explodeTimer < 0)
            {
                Collide();
            }
        }
        // Check for players
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer currentPlayer = (FPPlayer)currentObject;
                if (FPCollision.CheckOOBB(this, hbTouch, currentObject, currentPlayer.hbTouch))
                {
                    if (currentPlayer.invincibilityTime <= 0)
                    {
                        // The owner is never hit. Any other player who is not invincible takes 0.5
                        // healthDamage and knockback of 0.6 times velocity.x.
                        if (parentObject != currentPlayer)
                        {
                            currentPlayer.healthDamage += 0.5f;
                            currentPlayer.hurtKnockbackX = velocity.x * 0.6f;
                            Collide();
                        }
                    }
                }
            }
        }

        if (enemyCollision)
        {
            Collide();
            enemyCollision = false;
            // Only the enemy path plays the explode sound, because Collide itself plays none.
            if (playSounds)
                FPAudio.PlaySfx(sfxExplode);
        }

        // Check for terrain
        onGround = false;
        // No line here adds velocity to position. onGround is cleared first, and the collider
        // fields read below are checked right after this call.
        Process360Movement();
        if (!collisionX)
        {
            if (colliderWall != null)
            {
                // XOR with FACING_RIGHT toggles that flag, and the new facing then picks the sign.
                // A projectile facing right that meets a wall is set to velocity.x -6.
                direction ^= FPDirection.FACING_RIGHT;
                if (direction == FPDirection.FACING_LEFT)
                    velocity.x = -6f;
                else
                    velocity.x = 6f;
                // A shot with no vertical speed gets an upward kick of 6, so it does not just
                // slide along after the bounce.
                if (velocity.y == 0)
                {
                    velocity.y = 6f;
                }
                // This latch holds until colliderWall clears, so a wall contact lasting several
                // frames bounces only once.
                collisionX = true;
                if (playSounds)
                    FPAudio.PlaySfx(sfxRebound);
            }
        }
        else
        {
            if (colliderWall == null)
                collisionX = false;
        }

        if (!collisionY)
        {
            // Ground is checked before roof. Ground sets velocity.y to 6 and roof sets it to -6.
            if (colliderGround != null)
            {
                velocity.y = 6f;
                collisionY = true;
                if (playSounds)
                    FPAudio.PlaySfx(sfxRebound);
            }
            else if (colliderRoof != null)
            {
                velocity.y = -6f;
                collisionY = true;
                if (playSounds)
                    FPAudio.PlaySfx(sfxRebound);
            }
        }
        else
        {
            // The vertical latch releases only when neither ground nor roof is touched.
            if (colliderRoof == null && colliderGround == null)
                collisionY = false;
        }
    }
    public void Collide()
    {
        animator.Play("Freeze");
        stop = true;
        // The shot freezes and stays ALWAYS_ACTIVE until it is removed.
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
    }
    private void State_Done()
    {
        // One sparkle spawns every frame within ±60 of the position, for as long as the freeze
        // animation runs.
        Sparkle s = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-60f, 60f), position.y + UnityEngine.Random.Range(-60f, 60f));
        s.spriteRenderer.sprite = null;
        //---Destroy time---
        if (animationFinished)
        {
            FPStage.DestroyStageObject(this);
        }
    }
}
