/*
 * A falling projectile that moves by its velocity under gravity each frame and turns into an
 * explosion when its fuse runs out, when it touches a player other than parentObject who is not
 * invincible, when enemyCollision has been set, or when it touches terrain. Update picks the
 * flying state while collision is false and the finishing state once it is true. In the finishing
 * state it no longer moves and waits for animationFinished before removing itself. Explosion
 * sounds play only while the cube is within soundRange of the camera.
 */
using UnityEngine;

public class MillaCube : FPBaseObject
{
    public static int classID = 0; // The classID will help us refer to our object without the use of strings (see this.Start())

    public float gravityStrength;
    public bool ignoreTerrain = false;

    public FPHitBox hbTouch;
    public float attackPower;
    [HideInInspector] public FPPlayer parentObject = null;
    [HideInInspector] public bool collision = false;
    [HideInInspector] public bool enemyCollision = false;
    [HideInInspector] public bool animationFinished = false;
    [Header("Sfx Settings")]
    public float soundRange;
    private bool playSounds = false;
    public AudioClip sfxExplode;
    [HideInInspector] public float attackEnemyInvTime = 0f;
    [HideInInspector] public Vector2 attackKnockback;

    private Animator animator;

    [Header("Projectile Settings")]
    public float explodeTimer = -1f;

    void Start()
    {
        animator = GetComponent<Animator>();
        base.Start();
        // classID is static, so every instance's Start writes it again, and each instance copies
        // it into objectID.
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32); // We use RegisterObjectType both to identify the object and to set up pooling (via the second parameter).
        objectID = classID;
    }
    public override void ObjectCreated()
    {
        // Resets the per-spawn flags so that a reused instance starts in flight with a fuse of 15
        // time units.
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        explodeTimer = 15f;
        animationFinished = false;
        collision = false;
        enemyCollision = false;
    }
    void Update()
    {
        if (collision == false)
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
        // Gravity / movement
        velocity.y += gravityStrength * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        // Knockback is half the current velocity, so a velocity of (8, -4) gives (4, -2).
        attackKnockback = new Vector2(velocity.x * 0.5f, velocity.y * 0.5f);
        // The camera rectangle is widened by soundRange on every side, and sounds are allowed only
        // inside it.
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
            // The timer counts down only while it is above -1. The field's default of -1 would
            // turn the fuse off, but ObjectCreated sets it to 15.
            explodeTimer -= FPStage.deltaTime;
            if (explodeTimer < 0)
            {
                // A timed-out cube explodes without calling Collide, so no sound plays. The return
                // skips the player and terrain checks for this frame.
                animator.Play("Explode");
                collision = true;
                return;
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
                        // The owner is never hurt. Any other player who is not invincible takes
                        // 0.5 healthDamage and horizontal knockback of 0.6 times velocity.x, so a
                        // velocity.x of 10 gives 6.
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
            // This class only reads enemyCollision and clears it once it has been used.
            Collide();
            enemyCollision = false;
        }

        // Check for terrain
        if (!ignoreTerrain &&
            FPCollision.CheckTerrainCircle(this, 12f))
        {
            // Terrain is tested with a circle of radius 12 unless ignoreTerrain is set.
            Collide();
        }
    }
    /// <summary>
    /// Starts the explosion and, by setting collision, moves Update into State_Done from the next
    /// frame on.
    /// </summary>
    public void Collide()
    {
        animator.Play("Explode");
        collision = true;
        if (playSounds)
            FPAudio.PlaySfx(sfxExplode);
    }
    private void State_Done()
    {
        //---Destroy time---
        if (animationFinished)
        {
            // Removal waits until animationFinished becomes true, so the explosion animation can
            // play out.
            FPStage.DestroyStageObject(this);
        }
    }
}
