/*
 * A chest that a player opens in one of two ways: by standing inside its wide touch box on the
 * ground, moving slowly, and pressing up, or by hitting its solid box with an attack hitbox.
 * Update runs the current state delegate, which moves from State_Idle to State_Open to State_Done,
 * and then pays out any pending crystals. Opening records the player, puts them in the item-get
 * state and spawns the item sprite. Over the next 80 time units the item floats above the player
 * and a label appears, and then the contents are granted. When solid is set, the chest also blocks
 * players like a platform.
 */
using UnityEngine;

public class ItemChest : FPBaseObject
{
    [Header("Item Chest Settings")]
    public FPItemChestTypes chestType;
    /// <summary>
    /// Read once, when State_Open's timer passes 80. CRYSTALS queues 50 crystals, GOLD_GEM adds one
    /// gold gem, and POWERUP increments the collectedPowerups entry indexed by powerupType.
    /// </summary>
    public FPItemChestContent contents;
    public FPPowerup powerupType;
    /// <summary>
    /// Holds a prefab until BoxHit replaces it with the spawned instance, so after opening this
    /// field refers to the live item sprite.
    /// </summary>
    public FPChildSprite item;
    public Sprite itemSprite;
    public ItemLabel label;
    /// <summary>
    /// Cleared right after the label is spawned, so State_Open creates the label only once.
    /// </summary>
    public string labelMessage;
    /// <summary>
    /// When true, players that are not attacking are pushed back by hbSolid in InteractWithObjects.
    /// </summary>
    public bool solid;

    [Header("Sfx Settings")]
    public AudioClip sfxOpen;
    public AudioClip sfxItemGet;

    [Header("Debris Sprites")]
    public Sprite debrisSprites;

    // ====================

    public static int classID;

    /// <summary>
    /// A 64x32 box, used both to detect attacks and as the solid collision shape.
    /// </summary>
    private    FPHitBox  hbSolid;
    private    bool      animationSet;

    private    FPObjectState      state;
    private    FPPlayer          playerClassRef;
    private    Animator          animator;
    /// <summary>
    /// A 128x64 area, twice the size of hbSolid, in which pressing up opens the chest.
    /// </summary>
    private    FPHitBox         hbTouch;
    private    float             timer;
    private    float       effectTimer;
    /// <summary>
    /// Set in BoxHit; State_Open and the crystal payout in Update read it only after that.
    /// </summary>
    private    FPPlayer     targetPlayer;
    /// <summary>
    /// Where the item sprite eases to, relative to the chest.
    /// </summary>
    private    Vector2      targetOffset;
    /// <summary>
    /// Crystals still to pay out; Update spends one per frame.
    /// </summary>
    private    int               crystals;
    private    float       sparkleTimer;
    
	// ====================

    private void Start ()
    {
        state = State_Idle;

        hbTouch.left = -64;
        hbTouch.top  =  32;
        hbTouch.right = 64;
        hbTouch.bottom =-32;
        hbTouch.enabled  = true;

        hbSolid.left   =-32;
        hbSolid.top    = 16;
        hbSolid.right  = 32;
        hbSolid.bottom =-16;
        hbSolid.enabled  = true;

        animator = GetComponent<Animator> ();

        base.Start ();

        // Set on every Start; objectID copies the registered ID.
        classID = FPStage.RegisterObjectType (gameObject, GetType ().Name, 0);
        objectID = classID;
    }
	
	// ====================

    private void Update ()
    {
        if (state != null)
        {
            state ();
        }

        // Payout is counted per frame, not per time unit, so 50 crystals take 50 frames, and each
        // one drains the player's energy by five times their recovery rate.
        if (crystals > 0)
        {
            crystals--;

            FPSaveManager.AddCrystal (targetPlayer);
            targetPlayer.energy -= targetPlayer.energyRecoverRate * 5.0f;
        }
    }

	// ====================

    private void InteractWithObjects ()
    {
        FPBaseObject current = null;

        while (FPStage.ForEach (FPPlayer.classID, ref current))
        {
            FPPlayer player = (FPPlayer)current;

            // An attack hitbox that overlaps the solid box opens the chest from any side, whether
            // or not solid is set.
            if (FPCollision.CheckOOBB (this, hbSolid, current, player.hbAttack))
            {
                BoxHit (player);
            }
            else
            {
                if (solid)
                {
                    // The result picks the response. Case 1 lands the player on top: grounded,
                    // flat angle, no vertical speed. Cases 2 and 3 stop horizontal motion. Case 4
                    // only cancels upward velocity.
                    switch (FPCollision.SolidAABB (this, hbSolid, current, player.hbTouch))
                    {
                        case 1:
                        {
                            player.onGround = true;
                            player.groundAngle = 0.0f;
                            player.mustRotate = true;
                            player.velocity.y = 0.0f;
                        }
                        break;

                        case 2:
                        case 3:
                        {
                            player.groundVel = 0.0f;
                            player.velocity.x = 0.0f;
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
    }

    /// <summary>
    /// Opens the chest for the given player. It is reached only from State_Idle and
    /// InteractWithObjects, which run only while idle, and it switches the state to State_Open.
    /// </summary>
    private void BoxHit (FPPlayer playerClassRef)
    {
        targetPlayer                  = playerClassRef;

        playerClassRef.genericTimer   = 0.0f;
        playerClassRef.state          = playerClassRef.State_ItemGet;

        if (item != null)
        {
            // The prefab reference is replaced by the clone, which is parented to this chest so
            // its offsets are relative to it.
            item              = Instantiate (item);
            item.parentObject = this;

            if (itemSprite != null)
            {
                item.GetComponent<SpriteRenderer> ().sprite = itemSprite;
            }
        }

        // The item first rises toward a point 80 units above the chest.
        targetOffset.y = 80.0f;

        Action_SetAnimation ();

        state = State_Open;

        FPAudio.PlaySfx (sfxOpen);
    }

	// ====================

    private void State_Idle ()
    {
        FPBaseObject current = null;

        while (FPStage.ForEach (FPPlayer.classID, ref current))
        {
            FPPlayer player = (FPPlayer)current;

            if (FPCollision.CheckOOBB (this, hbTouch, current, player.hbTouch))
            {
                if (player.input.up && player.onGround && Mathf.Abs (player.groundVel) < 4)
                {
                    BoxHit (player);
                }
            }
        }

        InteractWithObjects ();
    }

    private void State_Open ()
    {
        // Timeline: until 30 the item rises to 80 above the chest; from 30 it follows the player
        // at (+16, +64); at 45 the label spawns; past 80 the contents are granted.
        timer += FPStage.deltaTime;

        if (item != null)
        {
            // Each frame the offset moves 10% of the way to its target, counted per frame and not
            // by deltaTime. Starting at 0 with a target of 80, it goes to 8, then 15.2, then
            // 21.68.
            item.xOffset = (item.xOffset * 9 + targetOffset.x) * 0.1f;
            item.yOffset = (item.yOffset * 9 + targetOffset.y) * 0.1f;
        }

        sparkleTimer += FPStage.deltaTime;

        // Once more than 12 time units have built up, a small sparkle spawns within 16 units of
        // the item, with its sprite cleared so the animation sets it.
        if (sparkleTimer > 12.0f && item != null)
        {
            sparkleTimer = 0.0f;

            Sparkle sparkle    = (Sparkle)FPStage.CreateStageObject (Sparkle.classID, item.transform.position.x + Random.Range (-16.0f, 16.0f), item.transform.position.y + Random.Range (-16.0f, 16.0f));
                    sparkle.spriteRenderer.sprite = null;
                    sparkle.animator.Play ("SparkleSmall");
        }

        if (timer > 80.0f)
        {
            switch (contents)
            {
                case FPItemChestContent.CRYSTALS:
                {
                    crystals = 50;
                }
                break;

                case FPItemChestContent.GOLD_GEM:
                {
                    targetPlayer.goldGems++;
                }
                break;

                case FPItemChestContent.POWERUP:
                {
                    targetPlayer.collectedPowerups[(int)powerupType]++;
                }
                break;
            }

            // Reset so that State_Done counts a further 20 units before hiding the item sprite.
            timer = 0.0f;
            state = State_Done;
        }
        else
        {
            // The label branch and the follow branch exclude each other, so targetOffset is not
            // updated on the frame the label spawns; clearing labelMessage lets following resume
            // on the next frame.
            if (timer >= 45.0f && labelMessage != string.Empty)
            {
                label             = Instantiate (label);
                label.itemName    = labelMessage;
                labelMessage      = string.Empty;
            }
            else    
            {
                if (timer >= 30.0f)
                {
                    targetOffset.x = targetPlayer.position.x - position.x + 16.0f;
                    targetOffset.y = targetPlayer.position.y - position.y + 64.0f;
                }
            }
        }
    }

    private void State_Done ()
    {
        if (timer < 20.0f)
        {
            timer += FPStage.deltaTime;
        }
        else
        {
            if (item != null && item.childSprite.sprite != null)
            {
                item.childSprite.sprite = null;
            }
        }

        // Once the chest is done and out of range, its animator stops and its activation mode
        // becomes XY_RANGE, so this block can run at most once.
        if (activationMode == FPActivationMode.ALWAYS_ACTIVE && !FPStage.IsStageObjectInRange (this))
        {
            animator.enabled   = false;
            activationMode     = FPActivationMode.XY_RANGE;
        }
    }

	// ====================

    private void Action_SetAnimation ()
    {
        // Restarts the matching open clip from time 0; any other chest type plays no animation.
        switch (chestType)
        {
            case FPItemChestTypes.CHEST_COMMON:
            {
                animator.Play ("Common_Open", -1, 0.0f);
            }
            break;

            case FPItemChestTypes.CHEST_FANCY:
            {
                animator.Play ("Fancy_Open", -1, 0.0f);
            }
            break;

            case FPItemChestTypes.CHEST_OLD:
            {
                animator.Play ("Old_Open", -1, 0.0f);
            }
            break;
        }
    }

    private void Action_PlaySound (AudioClip sfx)
    {
        FPAudio.PlaySfx (sfx);
    }
}
