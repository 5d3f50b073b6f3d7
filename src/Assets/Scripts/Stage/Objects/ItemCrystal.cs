/*
 * A collectible crystal that waits idle until a player touches it, or glides to a player once it
 * is magnetised. Update runs the current state delegate. State_Idle and State_Magnet both call
 * CollisionCheck, which can switch Idle to Magnet and either of them to collected. State_Released
 * applies gravity until the crystal touches terrain, then makes it magnetic with a very large
 * range. CollisionCheck adds the crystal to the save data, while Action_Get, which is also public,
 * only starts the collected effect; State_Collected then spirals the bit outward and destroys it.
 */
using UnityEngine;

public class ItemCrystal : FPBaseObject
{
    [Header ("Sfx Settings")]
    public AudioClip sfxCrystalGet;


	// ====================

    public static int classID;

    /// <summary>
    /// Public so that spawners such as ItemFloatingBox can start a crystal in State_Released.
    /// </summary>
    public FPObjectState  state;

    private    float            spinAngle;
    private    float         spinVelocity;
    private    float            spinTimer;
    private    Animator          animator;
    private    FPHitBox           hbItem;


    private    bool       isMagnetic;
    /// <summary>
    /// Half-extents of the box around the crystal in which a player starts the magnet pull: 100x80
    /// after ObjectCreated, 64000x36000 after a release.
    /// </summary>
    public     Vector2   magnetRange;
    private    Vector2           start;
    /// <summary>
    /// Interpolation factor from the start position (0) to the player (1); reaching 1 forces
    /// collection.
    /// </summary>
    private    float       magnetPos;


    private    float      magnetAccel;
    private    FPPlayer   targetPlayer;

	// ===============================

    void Start ()
    {
        state       = State_Idle;
        spinAngle   = 0.0f;

        hbItem.left     = -16;
        hbItem.top      =  16;
        hbItem.right    =  16;
        hbItem.bottom   = -16;
        hbItem.enabled  =  true;

        animator = GetComponent<Animator> ();

        base.Start ();

        classID = FPStage.RegisterObjectType (gameObject, GetType ().Name, 256);
        objectID = classID;
    }

    public override void ObjectCreated ()
    {
        isMagnetic        = false;
        magnetRange       = new Vector2 (100.0f, 80.0f);
        magnetPos         = 0.0f;
        activationMode    = FPActivationMode.ALWAYS_ACTIVE;
    }

	// ===============================

    private void Update ()
    {
        if (state != null)
        {
            state ();
        }
    }

	// ====================

    private void State_Idle ()
    {
        CollisionCheck ();
    }

    public void State_Released ()
    {
        // Gravity of 0.5 per time unit, applied before moving.
        velocity.y     -= 0.5f * FPStage.deltaTime;

        position.x     += velocity.x * FPStage.deltaTime;
        position.y     += velocity.y * FPStage.deltaTime;

        // Touching terrain with a 12-unit circle ends the fall and magnetises the crystal.
        if (FPCollision.CheckTerrainCircle (this, 12))
        {
            isMagnetic  = true;
            magnetRange = new Vector2 (64000, 36000);
            state       = State_Idle;
        }
    }

    public void State_ReleasedInAir ()
    {
        isMagnetic  = true;
        magnetRange = new Vector2 (64000, 36000);
        state       = State_Idle;
    }

    private void State_Collected ()
    {
        // The direction turns 24 degrees per time unit while the speed decays by 0.075 per unit.
        // Starting at 8, it only falls to about 6.9 over the 15-unit lifetime, so the bit spirals
        // outward.
        velocity.x      = Mathf.Sin (spinAngle * Mathf.Deg2Rad) * spinVelocity;
        velocity.y      = Mathf.Cos (spinAngle * Mathf.Deg2Rad) * -spinVelocity;

        if (spinVelocity > 0.0f)
        {
            spinVelocity -= 0.075f * FPStage.deltaTime;
        }

        position.x     += velocity.x * FPStage.deltaTime;
        position.y     += velocity.y * FPStage.deltaTime;

        spinAngle      += 24.0f * FPStage.deltaTime;
        spinTimer      -= FPStage.deltaTime;

        if (spinTimer <= 0.0f)
        {
            FPStage.CreateStageObject (Sparkle.classID, position.x, position.y);
            FPStage.DestroyStageObject (this);
        }
    }

    private void State_Magnet ()
    {
        velocity.x = 0;
        velocity.y = 0;

        // Linear interpolation from the start position toward the player's current position, so
        // the crystal tracks a moving player.
        position.x = start.x * (1 - magnetPos) + targetPlayer.position.x * magnetPos;
        position.y = start.y * (1 - magnetPos) + targetPlayer.position.y * magnetPos;

        float  distance = Vector2.Distance (position, targetPlayer.position);

        magnetAccel     = Mathf.Min (magnetAccel + 0.005f, 0.1f);
        // Step is accel divided by distance/100. With accel 0.005 the step is 0.0025 at 200 units
        // and 0.01 at 50 units, so the pull speeds up as the crystal closes in.
        magnetPos      += magnetAccel / (distance * 0.01f);

        CollisionCheck ();
    }

    private void CollisionCheck ()
    {
        FPBaseObject current = null;

        while (FPStage.ForEach (FPPlayer.classID, ref current))
        {
            FPPlayer player = (FPPlayer)current;

            // The magnet can start only from Idle, and needs isMagnetic or a player with shieldID
            // 1 and positive shieldHealth.
            if (state == State_Idle)
            {
                if (isMagnetic || player.shieldID == 1 && player.shieldHealth > 0)
                {
                    if (player.position.x > position.x - magnetRange.x &&
                        player.position.x < position.x + magnetRange.x && 
                        player.position.y > position.y - magnetRange.y && 
                        player.position.y < position.y + magnetRange.y)
                    {
                        targetPlayer    = player;
                        start           = position;
                        state           = State_Magnet;
                    }
                }
            }

            if (state == State_Idle || state == State_Magnet)
            {
                // && binds tighter than ||, so magnetPos >= 1 collects for whichever player the
                // loop is on, even without overlap. After Action_Get the state is State_Collected,
                // so later players in the loop skip both checks.
                if (FPCollision.CheckOOBB (this, hbItem, current, player.hbTouch) && 
                    player.state != player.State_KO && ((targetPlayer == null || targetPlayer == player)) || 
                    magnetPos >= 1.0f)
                {
                    FPSaveManager.AddCrystal (player);
                    Action_Get ();
                }
            }
        }
    }

    public void Action_Get ()
    {
        // Unparents a float-positioned crystal so its position can move freely during the spin.
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        if (allowFloatPositions)
        {
            allowFloatPositions = false;
            transform.parent    = null;
        }

        FPStage.CreateStageObject (Sparkle.classID, position.x, position.y);
        // The spin lasts 15 time units, starting at a random angle between 0 and 180 and a speed
        // of 8.
        spinTimer           = 15.0f;
        spinAngle           = UnityEngine.Random.Range (0.0f, 180.0f);
        spinVelocity        = 8.0f;

        animator.Play ("CrystalBit");

        FPAudio.PlaySfx (sfxCrystalGet);
        state               = State_Collected;
    }
}
