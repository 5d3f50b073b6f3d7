/*
 * Petal pickup driven by a state delegate that moves between idle, magnet, released and collected.
 * Every frame its sprite is synced to a stage-wide petal frame. Both the idle and magnet states
 * scan all players. A shielded or magnetic petal gets pulled toward a player inside magnetRange,
 * and touching a player converts its position into camera-relative screen units and launches it
 * toward a fixed screen point. Once it rises near the top of the screen, the collected state
 * rewards the player, spawns two hearts and destroys the petal. If a player has the NO_PETALS
 * powerup, the petal swaps itself for a crystal prefab instead.
 */
using UnityEngine;

public class ItemPetal : FPBaseObject
{
    [Header("Frame Settings")]
    public Sprite[] petalFrames;

    [HideInInspector]
    public  FPObjectState state;

    private SpriteRenderer petalRenderer;
    private FPPlayer       playerClassRef;

    [Header ("Petal Conversion")]
    public  ItemCrystal pfCrystal;

    [Header ("Sfx Settings")]
    public AudioClip sfxPetalGet1;
    public AudioClip sfxPetalGet2;
    

    private bool        isMagnetic;
    public  Vector2    magnetRange;
    private Vector2           start;
    private float         magnetPos;
    

    private float       magnetAccel;
    private FPPlayer    targetPlayer;

	// ===============================

    public static int classID;

    void Start ()
    {
        state           = State_Idle;
        petalRenderer   = GetComponent <SpriteRenderer> ();

        base.Start ();

        classID = FPStage.RegisterObjectType (gameObject, GetType().Name, 128);
        objectID = classID;
    }

	// ===============================

    private void Update ()
    {
        if (petalRenderer != null)
        {
            // The frame index comes from a stage-wide counter, so all petals animate in step, and
            // petalFrames must hold an entry for every value that counter reaches.
            petalRenderer.sprite = petalFrames[(int)FPStage.petalFrame];
        }

        if (state != null)
        {
            state ();
        }
    }

    public override void ObjectCreated ()
    {
        activationMode = FPActivationMode.XY_RANGE;
        state          = State_Idle;
    }

	// ====================

    public void State_Idle ()
    {
        CollisionCheck ();
    }

    public void State_Released ()
    {
        velocity.y -= 0.25f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        if (FPCollision.CheckTerrainCircle (this, 12))
        {
            state = State_Idle;
        }
    }

    public void State_Collected ()
    {
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        // Position is camera-relative here, so this fires once the petal rises above 32 units
        // below the top of the screen.
        if (position.y > -32)
        {
            // Full health or the ONE_HIT_KO powerup turns the petal into a crystal. Otherwise it
            // heals half a point, or, if the player is knocked out, adds ten times the energy
            // recovery rate.
            if (playerClassRef.health >= playerClassRef.healthMax || playerClassRef.IsPowerupActive(FPPowerup.ONE_HIT_KO))
            {
                FPSaveManager.AddCrystal (playerClassRef);
                playerClassRef.crystalBonusTimer = 40.0f;

                CrystalBonus bonus  = (CrystalBonus)FPStage.CreateStageObject (CrystalBonus.classID, 32, -64 - playerClassRef.crystalBonus * 16);
                             bonus.duration = 20.0f;

                // The counter wraps after 14, and each bonus label is placed 16 units lower than
                // the last, so a count of 3 puts it at y -112.
                playerClassRef.crystalBonus = (playerClassRef.crystalBonus + 1) % 14;
            }
            else
            {
                if (playerClassRef.health < playerClassRef.healthMax && playerClassRef.state != playerClassRef.State_KO)
                {
                    playerClassRef.health += 0.5f;
                }
                else
                {
                    playerClassRef.energy += playerClassRef.energyRecoverRate * 10.0f;
                }
            }

            FPAudio.PlaySfx (sfxPetalGet2);
            FPStage.CreateStageObject (Heart.classID, position.x + Random.Range (-24.0f, 24.0f), position.y + Random.Range (-24.0f, 24.0f));
            FPStage.CreateStageObject (Heart.classID, position.x + Random.Range (-24.0f, 24.0f), position.y + Random.Range (-24.0f, 24.0f));

            FPStage.DestroyStageObject (this);
        }
    }

    private void State_Magnet ()
    {
        velocity.x = 0;
        velocity.y = 0;

        // magnetPos blends from the start point at 0 to the player at 1, so a moving player drags
        // the petal along with them.
        position.x = start.x * (1 - magnetPos) + targetPlayer.position.x * magnetPos;
        position.y = start.y * (1 - magnetPos) + targetPlayer.position.y * magnetPos;

        float  distance     = Vector2.Distance (position, targetPlayer.position);

        magnetAccel         = Mathf.Min (magnetAccel + 0.005f, 0.1f);
        // Acceleration grows by 0.005 per frame up to 0.1, and the step gets larger as the
        // distance shrinks. At 100 units and full acceleration, magnetPos rises by 0.1 per frame.
        magnetPos          += magnetAccel / (distance * 0.01f);

        CollisionCheck ();
    }

    private void CollisionCheck ()
    {
        FPBaseObject current = null;

        while (FPStage.ForEach (FPPlayer.classID, ref current))
        {
            playerClassRef = (FPPlayer)current;

            if (state == State_Idle)
            {
                // && binds tighter than ||, so magnetism needs either isMagnetic or a shield with
                // ID 0 that still has health.
                if (isMagnetic || playerClassRef.shieldID == 0 && playerClassRef.shieldHealth > 0)
                {
                    if (playerClassRef.position.x > position.x - magnetRange.x &&
                        playerClassRef.position.x < position.x + magnetRange.x && 
                        playerClassRef.position.y > position.y - magnetRange.y && 
                        playerClassRef.position.y < position.y + magnetRange.y)
                    {
                        targetPlayer    = playerClassRef;
                        start           = position;
                        state           = State_Magnet;
                    }
                }
            }

            if (state == State_Idle || state == State_Magnet)
            {
                if (FPCollision.CheckAABB (this, -20, 20, 20, -20, current, playerClassRef.hbTouch) &&
                    playerClassRef.state != playerClassRef.State_KO)
                {
                    // The x velocity is zero when the petal sits 108 units right of the camera's
                    // left edge. A petal 300 units right at zoom 1 gets -9, and the clamp keeps it
                    // moving left at no less than 1.5.
                    velocity.x      = (position.x - FPCamera.stageCamera.left - 108) * -0.046875f / FPCamera.stageCamera.zoom;

                    if (velocity.x > -1.5f)
                    {
                        velocity.x  = -1.5f;
                    }

                    // The target height is 32 units below the top edge, and the clamp keeps the
                    // petal rising at no less than 1.5.
                    velocity.y      = (position.y - FPCamera.stageCamera.top  +  32) * -0.046875f / FPCamera.stageCamera.zoom;

                    if (velocity.y < 1.5f)
                    {
                        velocity.y = 1.5f;
                    }

                    gameObject.layer = 5;

                    // From here on, position is relative to the camera and divided by zoom,
                    // matching the layer change above.
                    position.x -= FPCamera.stageCamera.left;
                    position.x /= FPCamera.stageCamera.zoom;

                    position.y -= FPCamera.stageCamera.top;
                    position.y /= FPCamera.stageCamera.zoom;

                    // Screen-relative coordinates would fall outside the XY activation range, so
                    // the petal is kept always active.
                    activationMode  = FPActivationMode.ALWAYS_ACTIVE;

                    FPAudio.PlaySfx (sfxPetalGet1);
                    state           = State_Collected;
                }
            }

            // With NO_PETALS active, the petal is replaced by an instance of the crystal prefab
            // placed at the same transform position.
            if (playerClassRef.IsPowerupActive (FPPowerup.NO_PETALS))
            {
                ItemCrystal crystal = Instantiate (pfCrystal);
                            crystal.transform.position = transform.position;

                FPStage.DestroyStageObject (this);
            }
        }
    }
}
