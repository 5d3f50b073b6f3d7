/*
 * A breakable floating box that opens when a player's attack hitbox, a BoostExplosion's attack box
 * or an Explosion's touch box overlaps it; otherwise it acts as a solid block for players. Update
 * runs the current state. State_Idle shows sparkles for the crystal types and checks for hits.
 * BoxHit plays the opening animation and sounds for the item type. State_Open then releases the
 * contents and switches to State_Done. Petals and crystals fly out in a fan of seven directions
 * rotated by the box's z angle, while the crystal-ring type spawns a single LinePulse.
 */
using UnityEngine;

public class ItemFloatingBox : FPBaseObject
{
    [Header("Item Box Settings")]
    public FPItemFloatingBoxTypes itemType;

    [Header ("Sfx Settings")]
    public AudioClip sfxItemFloatingBoxGet;
    public AudioClip sfxGlass;

    [Header("Debris Sprites")]
    public Sprite debrisSprites;

    // ====================

    public static int classID;

    private    FPObjectState  state;
    private    FPPlayer       playerClassRef;
    private    Animator       animator;
    /// <summary>
    /// Extends 20 to each side, 16 up and 24 down; it is used for hit detection and as the solid
    /// shape.
    /// </summary>
    private    FPHitBox       hbTouch;
    private    float          timer;
    /// <summary>
    /// Wraps within [0, 8) while idle to time the sparkles.
    /// </summary>
    private    float          effectTimer;

    // ====================

    private void Start()
    {
        state = State_Idle;

        hbTouch.left = -20;
        hbTouch.top = 16;
        hbTouch.right = 20;
        hbTouch.bottom = -24;
        hbTouch.enabled = true;

        animator = GetComponent<Animator>();

        base.Start();

        classID     = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID    = classID;
    }

    // ====================

    private void Update ()
    {
        if (state != null)
        {
            state ();
        }
    }
    private void BoxHit ()
    {
        // Activation is forced to ALWAYS_ACTIVE here; State_Done later lowers it to XY_RANGE once
        // the box is out of range.
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        switch (itemType)
        {
            case FPItemFloatingBoxTypes.BOX_PETALS:
            {
                animator.Play ("BoxPetals_Open", -1, 0);
                FPAudio.PlaySfx (sfxItemFloatingBoxGet);
            }
            break;

            case FPItemFloatingBoxTypes.BOX_CRYSTALS:
            {
                animator.Play ("BoxCrystals_Open", -1, 0);

                FPAudio.PlaySfx(sfxGlass);
                FPAudio.PlaySfx (sfxItemFloatingBoxGet);
            }
            break;

            case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
            {
    	        animator.Play ("BoxCrystalRing_Open", 0, 0.0f);

                FPAudio.PlaySfx(sfxGlass);
                FPAudio.PlaySfx (sfxItemFloatingBoxGet);
            }
            break;
        }

        // Reset so the petal delay in State_Open counts from the moment of the hit.
        timer   = 0.0f;
        state   = State_Open;
    }

    private void State_Idle ()
    {
        switch (itemType)
        {
            case FPItemFloatingBoxTypes.BOX_CRYSTALS:
            {
                // effectTimer wraps into [0, 8), and a sparkle spawns on frames where it is below
                // 1. With a deltaTime of 1 that is one sparkle every 8 frames, within 18 units of
                // the box.
                effectTimer = (effectTimer + FPStage.deltaTime) % 8.0f;

                if (Mathf.Repeat (effectTimer, 8.0f) < 1.0f)
                {
                    Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range (-18.0f, 18.0f), position.y + Random.Range(-18.0f, 18.0f));
                            sparkle.spriteRenderer.sprite = null;
                            sparkle.animator.Play ("SparkleSmall");
                }
            }
            break;

            case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
            {
                effectTimer = (effectTimer + FPStage.deltaTime) % 8.0f;

                if (Mathf.Repeat (effectTimer, 8.0f) < 1)
                {
                    Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range (-18.0f, 18.0f), position.y + Random.Range(-18.0f, 18.0f));
                            sparkle.spriteRenderer.sprite = null;
                            sparkle.animator.Play ("SparkleSmall");
                }
            }
            break;
        }

        FPBaseObject current = null;

        while (FPStage.ForEach (FPPlayer.classID, ref current))
        {
            // Rechecked for each player so that, once BoxHit has switched to State_Open, later
            // players in the same loop neither hit the box nor collide with it.
            if (state == State_Idle)
            {
                FPPlayer player = (FPPlayer)current;

                if (FPCollision.CheckOOBB (this, hbTouch, current, player.hbAttack))
                {
                    BoxHit ();
                }
                else
                {
                    // Same responses as the chest: 1 stands the player on top, 2 and 3 stop
                    // horizontal motion, and 4 cancels upward velocity.
                    switch (FPCollision.SolidAABB (this, hbTouch, current, player.hbTouch))
                    {
                        case 1:
                        {
                            player.onGround     = true;
                            player.groundAngle  = 0.0f;
                            player.mustRotate   = true;
                            player.velocity.y   = 0.0f;
                        }
                        break;

                        case 2:
                        case 3:
                        {
                            player.groundVel    = 0.0f;
                            player.velocity.x   = 0.0f;
                        }
                        break;

                        case 4:
                        {
                            if (player.velocity.y > 0.0f)
                            {
                                player.velocity.y = 0.0f;
                            }
                        }
                        break;
                    }
                }
            }
        }

        // The cursor is reset before each ForEach so the next object type is iterated from the
        // start.
        current = null;

        // Explosions are checked without the state test, so they can reach BoxHit even after a
        // player has opened the box this frame.
        while (FPStage.ForEach (BoostExplosion.classID, ref current))
        {
            BoostExplosion boostExplosion       = (BoostExplosion)current;

            if (FPCollision.CheckOOBB (this, hbTouch, current, boostExplosion.hbAttack))
            {
                BoxHit ();
            }
        }

        current = null;

        while (FPStage.ForEach (Explosion.classID, ref current))
        {
            Explosion explosion         = (Explosion)current;

            if (FPCollision.CheckOOBB (this, hbTouch, current, explosion.hbTouch))
            {
                BoxHit ();
            }
        }
    }

    private void State_Open ()
    {
        timer   += FPStage.deltaTime;

        switch (itemType)
        {
            case FPItemFloatingBoxTypes.BOX_PETALS:
            {
                // Petals wait until more than 4 time units have passed; crystals and the ring
                // release on the first State_Open call.
                if (timer > 4.0f)
                {
                    Action_ReleasePetals ();
                    state   = State_Done;
                }
            }
            break;

            case FPItemFloatingBoxTypes.BOX_CRYSTALS:
            {
                Action_ReleaseCrystals ();
                state   = State_Done;
            }
            break;

            case FPItemFloatingBoxTypes.BOX_CRYSTALRING:
            {
                Action_CrystalRing ();
                state = State_Done;
            }
            break;
        }
    }

    private void State_Done ()
    {
        // Runs the same one-time switch to XY_RANGE with the animator off as the chest, once the
        // box is out of range.
        if (activationMode == FPActivationMode.ALWAYS_ACTIVE && !FPStage.IsStageObjectInRange (this))
        {
            animator.enabled    = false;
            activationMode      = FPActivationMode.XY_RANGE;
        }
    }

	// ===============================

    private void Action_ReleasePetals ()
    {
        // The step of 22.5 is exact in binary floating point, so the loop always runs seven times:
        // 22.5, 45, 67.5, 90, 112.5, 135 and 157.5 degrees. These are added to the box's z
        // rotation, so at rotation 0 the fan covers the upper half with 90 pointing straight up.
        for (float a = 22.5f; a <= 157.5f; a += 22.5f)
        {
            ItemPetal petal             = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y);
                      petal.state       = petal.State_Released;
                      petal.velocity.x  = Mathf.Cos ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 4.0f;
                      petal.velocity.y  = Mathf.Sin ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 4.0f;
        }
    }

    private void Action_ReleaseCrystals ()
    {
        for (float a = 22.5f; a <= 157.5f; a += 22.5f)
        {
            // Each crystal spawns 6 units out along its direction, moving at speed 6 in
            // State_Released, so it falls until it hits terrain and then becomes magnetic.
            ItemCrystal crystal     = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + Mathf.Cos ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 6.0f, position.y + Mathf.Sin ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 6.0f);
                        crystal.state       = crystal.State_Released;
                        crystal.velocity.x  = Mathf.Cos ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 6.0f;
                        crystal.velocity.y  = Mathf.Sin ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 6.0f;


            // One glass shard per direction, at speed 3 plus a random ±3 on each axis, with a
            // gravityStrength of -0.7 and the box's debris sprite.
            Glass glass                         = (Glass)FPStage.CreateStageObject (Glass.classID, position.x, position.y);
                      glass.velocity.x          = Mathf.Cos ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 3.0f + Random.Range (-3.0f, 3.0f);
                      glass.velocity.y          = Mathf.Sin ((transform.eulerAngles.z + a) * Mathf.Deg2Rad) * 3.0f + Random.Range (-3.0f, 3.0f);
                      glass.gravityStrength     = -0.7f;
                      glass.debrisSprite        = debrisSprites;
        }
    }

    private void Action_CrystalRing ()
    {
        // A single LinePulse spawns at the box's position; no crystals are created here.
        FPStage.CreateStageObject (LinePulse.classID, position.x, position.y);
    }
}
