/*
 * Runs one playable character as a set of swappable delegate state machines. Each Update runs the
 * input delegate, then the current movement state, then energy regen and the base 360-degree
 * movement (skipped during hitstun), then the attack-stats delegate, then camera follow and zoom,
 * then facing, fall-out KO or pending damage. States switch by assigning a new FPObjectState to
 * state, and they share genericTimer, combo, nextAttack and the physics fields, so each state
 * seeds genericTimer on entry and reads it as its own clock. Branches on characterID choose the
 * move sets for LILAC, CAROL, BIKECAROL, MILLA and NEERA. The bike form can trade its physics,
 * sounds and animator for those of swapCharacter, and LateUpdate clamps meters, ticks timers,
 * buffers presses and drives hit flashing and per-character effects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// Describes our player controls and properties.

public class FPPlayer : FPBase360
{
    /// <summary>
    /// Static, so all FPPlayer instances share it. Start overwrites it with the type ID from
    /// FPStage.RegisterObjectType and copies it into this instance's objectID, and the other stage
    /// classes use their own classID the same way when FPStage.CreateStageObject is called.
    /// </summary>
    public static int classID;

    public int[] collectedPowerups = new int[28];

    //Temp variables
    [HideInInspector] public int attackSfx = 5;

    //Player Controls
    [HideInInspector] public float inputLock;
    /// <summary>
    /// Set to 16 when braking starts a skid in ApplyGroundForces and counted down in State_Ground,
    /// which plays Skidding with dust while it is above 0. The facing cannot change until it is
    /// back at 0, and reaching the turnaround point in ApplyGroundForces zeroes it at once.
    /// </summary>
    [HideInInspector] public float skidTimer;
    /// <summary>
    /// Counts frames of holding a direction while almost stopped: on the ground when |groundVel|
    /// stays under 0.25, and for Carol in the air when she also touches a wall. At 2 or more
    /// State_Ground plays Pushing, and above 2 Carol's air moves start the wall cling. Any other
    /// frame resets it to 0.
    /// </summary>
    [HideInInspector] public float pushTimer;

    /// <summary>
    /// One clock shared by every state. Each state zeroes or seeds it on entry and reads it its own
    /// way: frames elapsed, a countdown (digging), a lerp fraction (disc warp) or a phase marker
    /// (KO uses -20, 1 and 20). Any code that changes state must leave it in the range the new
    /// state expects.
    /// </summary>
    [HideInInspector] public float genericTimer;

    //Temporary values necessary for certain moves
    [HideInInspector] public float barTimer;
    /// <summary>
    /// LateUpdate clears this only on a frame where voiceTimer has already run out and
    /// crystalBonusTimer is 0 or less, because the reset sits in the else branch of the voiceTimer
    /// countdown.
    /// </summary>
    [HideInInspector] public int crystalBonus;
    [HideInInspector] public float crystalBonusTimer;

    /// <summary>
    /// While positive, LateUpdate calls SpeedGateBonus each frame. That method drains it by a fifth
    /// of deltaTime and drops tags as the player travels.
    /// </summary>
    [HideInInspector] public float bonusBarTimer;
    /// <summary>
    /// Negative means fight stance: attacks set it to -fightStanceTime, LateUpdate counts it back
    /// up toward 0, and State_Ground shows FightStance while it is below 0. From 0 it grows only
    /// while the plain Idle clip plays, and past 600 it triggers an idle pose and restarts at 0.
    /// </summary>
    [HideInInspector] public float idleTimer;
    /// <summary>
    /// Cooldown for special-move voice lines: 600 after Lilac's cyclone line and 800 after Neera's
    /// freeze line. LateUpdate counts it down, and its expiry also gates the crystalBonus reset.
    /// </summary>
    [HideInInspector] public float voiceTimer;

    /// <summary>
    /// Incremented each time a special idle pose plays and never reset, so once it passes idlePoses
    /// State_Ground folds it back to pose 1 or 3 by its parity.
    /// </summary>
    private int nextIdlePose;

    /// <summary>
    /// Adds deltaTime every LateUpdate for the bike form. Each time it passes 4 an exhaust puff
    /// spawns and it restarts at 0, giving roughly one puff per 4 units of deltaTime.
    /// </summary>
    private float bikeExhaustTimer;
    /// <summary>
    /// While above 0, Action_Hurt throws incoming damage away. Guards, boosts and revives raise it
    /// with Mathf.Max, so a longer window that is already running is never shortened. LateUpdate
    /// counts it down.
    /// </summary>
    [HideInInspector] public float invincibilityTime;
    /// <summary>
    /// Guard cooldown. Guards set it to 30, and every move set accepts a new guard press only once
    /// it is 0 or less. The EASY_GUARDING auto-guard in Action_Hurt also needs it spent.
    /// </summary>
    [HideInInspector] public float guardTime;
    /// <summary>
    /// Set to 3 by a jump press and decayed in LateUpdate. State_Ground treats a positive buffer
    /// plus a held button as a jump, so a press made a few frames before landing still counts.
    /// </summary>
    private float jumpBuffer;

    /// <summary>
    /// Refreshed to 3 on every special press and decayed by deltaTime in LateUpdate, in the same
    /// way as jumpBuffer.
    /// </summary>
    private float specialAttackBuffer;

    /// <summary>
    /// Values for shieldID. A fall-out KO in Update resets shieldID to 0, which is SHIELD_WOOD, and
    /// clears shieldHealth.
    /// </summary>
    public const int SHIELD_WOOD = 0;
    public const int SHIELD_EARTH = 1;
    public const int SHIELD_WATER = 2;
    public const int SHIELD_FIRE = 3;
    public const int SHIELD_METAL = 4;

    //Player Physics values
    [Header("Player Physics Stats")]
    public float topSpeed;
    /// <summary>
    /// Added to groundVel each frame while a direction is held on the ground. On flat ground below
    /// speed 3, eight times as much again is added, so the first few units come nine times faster.
    /// </summary>
    public float acceleration;
    /// <summary>
    /// Ground friction when no direction is held: four times this on flat ground (six times below
    /// speed 3) and once on slopes. Milla's super shield sets it to 0. LateUpdate and her shield
    /// states put the default 0.110625 back.
    /// </summary>
    public float deceleration;
    /// <summary>
    /// Air control per frame in the held direction. When slower than 3 that way, twice as much more
    /// is added. Action_SetWaterFlag always resets it to twice acceleration.
    /// </summary>
    public float airAceleration;
    /// <summary>
    /// Braking rate while pushing against the current ground motion. Once speed falls below this
    /// value it flips to the same value in the new direction.
    /// </summary>
    public float skidDeceleration;
    /// <summary>
    /// On flat ground (quadrant 0), braking only counts as a skid, with sound and the 16-frame skid
    /// lock, when speed exceeds this value.
    /// </summary>
    public float skidThreshold;
    /// <summary>
    /// Added to velocity.y each frame by ApplyGravityForce, except during hitstun. The fall cap of
    /// -24 there shows that downward is negative.
    /// </summary>
    public float gravityStrength;
    public float jumpStrength;
    /// <summary>
    /// When jump is let go early while jumpReleaseFlag is set, any upward speed above this is cut
    /// down to it. This is what makes a tap jump lower than a held one.
    /// </summary>
    public float jumpRelease;
    /// <summary>
    /// Vertical speed used by State_LadderClimb, upward for up and negated for down.
    /// </summary>
    public float climbingSpeed;
    /// <summary>
    /// Frames of fight stance after an attack. Attacks set idleTimer to the negative of this, and
    /// LateUpdate counts it back up to 0.
    /// </summary>
    public float fightStanceTime;
    /// <summary>
    /// Number of IdlePoseN clips to cycle through. Once nextIdlePose exceeds it, odd values play
    /// pose 1 and even values play pose 3.
    /// </summary>
    public int idlePoses;
    /// <summary>
    /// True from a jump until the early-release cut has been applied once, so the cut happens at
    /// most once per jump. Grounded states clear it every frame.
    /// </summary>
    [HideInInspector] public bool jumpReleaseFlag;
    /// <summary>
    /// Marks the single mid-air ability as used: cyclone, pounce, double jump or air uppercut.
    /// Grounded attack states, wall cling and ApplyWaterForces clear it.
    /// </summary>
    [HideInInspector] public bool jumpAbilityFlag;
    /// <summary>
    /// Set only by Action_SetWaterFlag, together with the water physics values.
    /// </summary>
    [HideInInspector] public bool inWater;
    /// <summary>
    /// Blocks facing changes from ground and air input. Milla's shield release holds it for about
    /// 15 frames so the shot keeps its facing.
    /// </summary>
    [HideInInspector] public bool directionLock;
    /// <summary>
    /// When true, Action_Hurt still applies damage and knockback but skips the Hit animation and
    /// the switch to State_Hurt, so the current move keeps running.
    /// </summary>
    [HideInInspector] public bool superArmor;
    /// <summary>
    /// While true, State_Hanging will not shimmy left. Shimmying right clears it.
    /// </summary>
    [HideInInspector] public bool hangingLeftEdge;
    /// <summary>
    /// While true, State_Hanging will not shimmy right. Shimmying left clears it.
    /// </summary>
    [HideInInspector] public bool hangingRightEdge;
    /// <summary>
    /// Every jump action adds this to the launch velocity and then zeroes it, so a jump carries the
    /// platform's motion exactly once.
    /// </summary>
    [HideInInspector] public Vector2 currentPlatformVelocity;
    /// <summary>
    /// While hanging, the player is pinned each frame to this object's position plus gimmickOffset.
    /// Letting go sets it to null.
    /// </summary>
    [HideInInspector] public FPBaseObject targetGimmick;
    /// <summary>
    /// Offset from targetGimmick while hanging. Shimmying moves x by 5 per frame, and letting go
    /// resets it to (0, 0).
    /// </summary>
    [HideInInspector] public Vector2 gimmickOffset;

    //Player details
    [Header("Player Info Stats")]
    public FPCharacterID characterID;
    /// <summary>
    /// Indexes into audioChannel: 0 voice, 1 the attack channel that Action_StopSound can cut, 2
    /// the uninterruptable channel. Indexes 3 and 4 exist only for CAROL and BIKECAROL, which get
    /// five sources instead of three, so the engine channels may be used only on Carol paths.
    /// </summary>
    private const int CHANNEL_VOICE = 0;
    private const int CHANNEL_ATTACKSFX = 1;
    private const int CHANNEL_SFX = 2;
    private const int CHANNEL_BIKEIDLE = 3;
    private const int CHANNEL_BIKEMOVE = 4;

    /// <summary>
    /// Starts as a prefab reference. Start replaces it with this player's own instance, whose
    /// Animator becomes childAnimator.
    /// </summary>
    public FPChildSprite childSprite;
    /// <summary>
    /// Source of physics values, sounds and the next link whenever the bike form swaps. Each swap
    /// copies from it and then advances to swapCharacter.swapCharacter, so the chain alternates the
    /// forms.
    /// </summary>
    public FPPlayer swapCharacter;
    public string faction;
    public int crystals;
    public int totalCrystals;
    /// <summary>
    /// Start lowers this by 50 for CHEAPER_STOCKS and raises it by 50 or 100 for PRICY_STOCKS or
    /// EXPENSIVE_STOCKS. Without an active checkpoint crystals move by the same amount, so crystals
    /// minus cost stays the same.
    /// </summary>
    public int extraLifeCost;
    /// <summary>
    /// Spent one per revive in State_KO. At 0 a KO fades the music and stops the stage timer for
    /// the camera's player.
    /// </summary>
    public int lives;

    /// <summary>
    /// Reduced by healthDamage at the end of Action_Hurt, twice with DOUBLE_DAMAGE. LateUpdate only
    /// clamps it at 0 from below.
    /// </summary>
    public float health;
    public float healthMax;
    /// <summary>
    /// A 0 to 100 meter that LateUpdate clamps. Update refills it by energyRecoverRate outside
    /// hitstun. Lilac's boost needs exactly 100, while Carol's disc and Neera's specials need 100
    /// or more.
    /// </summary>
    public float energy;
    public float energyRecoverRate;
    /// <summary>
    /// Elemental shield type, one of the SHIELD_ constants.
    /// </summary>
    public int shieldID;
    /// <summary>
    /// Shield hit points. While above 0, Update sends pending damage to Action_ShieldHurt instead
    /// of Action_Hurt.
    /// </summary>
    public int shieldHealth;

    /// <summary>
    /// Equipped modifiers. Start applies their one-time stat effects, and IsPowerupActive scans
    /// this array for everything checked during play.
    /// </summary>
    public FPPowerup[] powerups;
    public int goldGems;
    /// <summary>
    /// Enables Lilac's Wings boost and Carol's guard-held disc warp. POWERUP_START sets it at
    /// spawn, the bike swaps set it, and a bike KO clears it.
    /// </summary>
    public bool hasSpecialItem;
    /// <summary>
    /// Set by Start from the child sprite. Code paths that check it for null work without a child,
    /// but several Lilac and Milla paths use it directly.
    /// </summary>
    [HideInInspector] public Animator childAnimator;

    //Player hitboxes
    [Header("Player Hitboxes")]
    public FPHitBox hbAttack;
    public FPHitBox hbHurt;
    public FPHitBox hbTouch;

    /// <summary>
    /// The attackStats delegate run at the end of Update rewrites attackHitstun, attackPower,
    /// attackEnemyInvTime and attackKnockback every frame. A state picks its values by assigning a
    /// different AttackStats_ method rather than by writing these fields once.
    /// </summary>
    [HideInInspector] public float attackHitstun;
    [HideInInspector] public float attackPower;
    [HideInInspector] public float attackEnemyInvTime;
    [HideInInspector] public Vector2 attackKnockback;

    /// <summary>
    /// While positive, Update skips energy regen and Process360Movement and counts it down.
    /// ApplyGravityForce, the dragon boost timers and the disc warp timer also pause, so the player
    /// hangs in place for the freeze.
    /// </summary>
    [HideInInspector] public float hitStun;
    /// <summary>
    /// Combo step: 2 and 3 select the next Punch, HairWhip or Attack clip, and any other value
    /// restarts the combo at step 1. During KO it instead counts mash presses, and 8 triggers a
    /// revive.
    /// </summary>
    [HideInInspector] public int nextAttack;
    /// <summary>
    /// While set, LateUpdate deactivates the child sprite object every frame, overriding
    /// SetPlayerAnimation's reactivation.
    /// </summary>
    [HideInInspector] public bool hideChildObject;

    //Sound FX
    [Header("Player Sound FX")]
    public AudioClip sfxJump;
    public AudioClip sfxSkid;
    public AudioClip sfxHurt;
    public AudioClip sfxKO;
    public AudioClip sfxGuard;
    public AudioClip sfxHairWhip;
    public AudioClip sfxCrouchWhip;
    public AudioClip sfxUppercut;
    public AudioClip sfxBoostCharge;
    public AudioClip sfxBoostLaunch;
    public AudioClip sfxBigBoostLaunch;
    public AudioClip sfxBoostRebound;
    public AudioClip sfxBoostExplosion;
    public AudioClip sfxDivekick1;
    public AudioClip sfxDivekick2;
    public AudioClip sfxCyclone;
    public AudioClip sfxCarolAttack1;
    public AudioClip sfxCarolAttack2;
    public AudioClip sfxCarolAttack3;
    public AudioClip sfxPounce;
    public AudioClip sfxWallCling;
    public AudioClip sfxRolling;
    public AudioClip sfxMillaShieldSummon;
    public AudioClip sfxMillaShieldFire;
    public AudioClip sfxMillaSuperShield;
    public AudioClip sfxMillaCubeSpawn;
    public AudioClip sfxShieldHit;
    public AudioClip sfxShieldBreak;

    [Header("Voice Sound FX")]
    public AudioClip[] vaAttack;
    public AudioClip[] vaHardAttack;
    public AudioClip[] vaSpecialA;
    public AudioClip[] vaSpecialB;
    public AudioClip[] vaHit;
    public AudioClip vaKO;
    public AudioClip[] vaIdle;
    public AudioClip[] vaRevive;
    public AudioClip[] vaStart;
    public AudioClip[] vaItemGet;
    public AudioClip[] vaClear;
    public AudioClip[] vaJackpotClear;
    public AudioClip[] vaLowDamageClear;
    public AudioClip[] vaExtra;

    [Header("Vehicle Sound FX")]
    public AudioClip sfxIdle;
    public AudioClip sfxMove;

    [Header("Player Music")]
    public AudioClip bgmResults;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Effects raise this with Mathf.Max, so a weaker shake never lowers a stronger one.
    /// </summary>
    [HideInInspector] public float screenShake;

    /// <summary>
    /// Holds two encodings. Lilac's boost and Carol's shadow jump use 0 up, 1 down and 2 forward.
    /// Carol's disc throw and Milla's shield store an aim angle in degrees from -90 to 90, measured
    /// from the facing direction.
    /// </summary>
    [HideInInspector] public int specialAttackDirection;
    /// <summary>
    /// Lilac's ground move set resets it to 0. Each air boost and each chained shadow jump adds
    /// one.
    /// </summary>
    [HideInInspector] public int boostCount;

    [HideInInspector] public float attackPowerBoost;
    /// <summary>
    /// Set when a MillaMasterCube is created, so repeated guard presses only refill millaCubeEnergy
    /// instead of making more cubes.
    /// </summary>
    [HideInInspector] public bool cubeSpawned;

    /// <summary>
    /// Pending damage. While above 0, Update hands it to Action_ShieldHurt or Action_Hurt in the
    /// same frame, and both of them leave it at 0.
    /// </summary>
    [HideInInspector] public float healthDamage;
    /// <summary>
    /// Added to velocity when hurt, and its sign picks Hit1 or Hit2 and the minimum knockback
    /// direction. On a KO, hurtKnockbackX is reused to store the horizontal speed for the later
    /// bounce.
    /// </summary>
    [HideInInspector] public float hurtKnockbackX;
    [HideInInspector] public float hurtKnockbackY;

    /// <summary>
    /// Offset for the bike exhaust and the bike guard burst. When either coordinate is nonzero, the
    /// selection gizmo draws a cyan sphere there.
    /// </summary>
    [HideInInspector] public float effectSpawnX;
    [HideInInspector] public float effectSpawnY;

    //The player's input interface.
    [HideInInspector] public FPPlayerInput input;

    //Our player's FSM [input] structure - handles input from the player.
    public FPObjectState inputMethod;

    //Our player's FSM [state] structure - handles motions and physics simulation
    public FPObjectState state;

    //Our player's FSM [attack stats] structure - handles how our player's attack hitboxes behave.
    public FPObjectState attackStats;

    //Our player's animated sprite.
    [HideInInspector] public Animator animator;

    //Our player's current animation.
    [HideInInspector] public string currentAnimation;

    /// <summary>
    /// Hysteresis between Walking and Running: topSpeed while walking and topSpeed - 1 once
    /// running. Speed that hovers near topSpeed therefore does not flip between the two clips every
    /// frame.
    /// </summary>
    private float runThreshold;

    //Player Temp variables for Lilac
    [HideInInspector] public float flashTime;
    /// <summary>
    /// Records whether a hit material is on, so LateUpdate restores the default material exactly
    /// once when flashTime runs out.
    /// </summary>
    private bool flashing;

    /// <summary>
    /// Set by every character swap that replaces animator.runtimeAnimatorController.
    /// </summary>
    [HideInInspector] public bool hasSwitchedAnimators;

    //Player Temp variables for Carol
    private Vector2 jumpDiscStart;
    /// <summary>
    /// With jumpDiscStart, the two ends of the disc warp. State_Carol_JumpDiscWarp moves position
    /// between them using genericTimer as the fraction, and takes the exit direction from them.
    /// </summary>
    private Vector2 jumpDiscEnd;
    /// <summary>
    /// Buffered follow-up attack: set when attack is pressed late enough in the clip and used up
    /// when the clip reaches its chain point. Carol's disc throw reuses it to mark that the disc
    /// has already left her hand.
    /// </summary>
    private bool combo;

    /// <summary>
    /// Where the last speed gate tag dropped. SpeedGateBonus drops another once the player is more
    /// than 100 units away, then moves this point to the player.
    /// </summary>
    private Vector2 bonusPosition;
    /// <summary>
    /// Tags dropped so far. Each new tag's returnDelay is twice the count before it: 0, 2, 4 and so
    /// on.
    /// </summary>
    [HideInInspector] public int bonusTags;
    /// <summary>
    /// Smoothed engine speed for the bike. It chases the current speed by 0.25 per frame and sets
    /// both engine loops' pitch and volume.
    /// </summary>
    private float rpm;

    /// <summary>
    /// Set to 100 by every guard-time cube spawn. Milla's next attack press fires a super shield
    /// while it is above 0 and then zeroes it.
    /// </summary>
    [HideInInspector] public float millaCubeEnergy;
    /// <summary>
    /// Picks the stronger Wings variant of Lilac's boost, and marks a disc warp that also swaps
    /// Carol to the other form on arrival.
    /// </summary>
    private bool useSpecialItem;
    /// <summary>
    /// While set, Action_PlayVoice and Action_PlayVoiceArray play nothing. Calls straight to
    /// PlayOneShot on the voice channel are not gated by it.
    /// </summary>
    [HideInInspector] public bool isTalking;

    //Private components
    private Renderer render;

    /// <summary>
    /// Built in Start as child AudioSources, three of them or five for the Carol forms.
    /// </summary>
    [HideInInspector] public AudioSource[] audioChannel;

    /// <summary>
    /// Latched zoom-out request. In the auto-zoom branch it is cleared after every use, while in
    /// the speed-threshold branch it clears only once speed drops below a lower threshold.
    /// </summary>
    [HideInInspector] public bool zoomOutFlag;

    /// <summary>
    /// Carol's shadow jump hides and shows this renderer to make her vanish during the dash.
    /// </summary>
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// When true, Update leaves the camera's vertical slack and zoom alone even for the followed
    /// player.
    /// </summary>
    [HideInInspector] public bool manualCamera;

    /// <summary>
    /// Editor-only drawing while the object is selected. Each visible hitbox is drawn as four lines
    /// offset from the transform, attack in dark red, hurt in green and touch in blue, plus a
    /// sphere at the effect spawn point.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 hbStart, hbEnd;
        // z is fixed at 0 so the rectangles lie in the 2D plane whatever the transform's z.
        hbStart.z = 0; hbEnd.z = 0;

        if (hbAttack.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            // First the top edge at hbAttack.top from left to right, then the bottom edge, then
            // the left and right sides from top to bottom. The hurt and touch boxes repeat the
            // same pattern.
            hbStart.x = transform.position.x + hbAttack.left; hbEnd.x = transform.position.x + hbAttack.right;
            hbStart.y = transform.position.y + hbAttack.top; hbEnd.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(hbStart, hbEnd);
            hbStart.x = transform.position.x + hbAttack.left; hbEnd.x = transform.position.x + hbAttack.right;
            hbStart.y = transform.position.y + hbAttack.bottom; hbEnd.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);

            hbStart.x = transform.position.x + hbAttack.left; hbEnd.x = transform.position.x + hbAttack.left;
            hbStart.y = transform.position.y + hbAttack.top; hbEnd.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);
            hbStart.x = transform.position.x + hbAttack.right; hbEnd.x = transform.position.x + hbAttack.right;
            hbStart.y = transform.position.y + hbAttack.top; hbEnd.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);
        }
        if (hbHurt.visible)
        {
            Gizmos.color = new Color(0, 0.75f, 0, 1);
            hbStart.x = transform.position.x + hbHurt.left; hbEnd.x = transform.position.x + hbHurt.right;
            hbStart.y = transform.position.y + hbHurt.top; hbEnd.y = transform.position.y + hbHurt.top;
            Gizmos.DrawLine(hbStart, hbEnd);
            hbStart.x = transform.position.x + hbHurt.left; hbEnd.x = transform.position.x + hbHurt.right;
            hbStart.y = transform.position.y + hbHurt.bottom; hbEnd.y = transform.position.y + hbHurt.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);

            hbStart.x = transform.position.x + hbHurt.left; hbEnd.x = transform.position.x + hbHurt.left;
            hbStart.y = transform.position.y + hbHurt.top; hbEnd.y = transform.position.y + hbHurt.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);
            hbStart.x = transform.position.x + hbHurt.right; hbEnd.x = transform.position.x + hbHurt.right;
            hbStart.y = transform.position.y + hbHurt.top; hbEnd.y = transform.position.y + hbHurt.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);
        }
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0, 0, 0.75f, 1);
            hbStart.x = transform.position.x + hbTouch.left; hbEnd.x = transform.position.x + hbTouch.right;
            hbStart.y = transform.position.y + hbTouch.top; hbEnd.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(hbStart, hbEnd);
            hbStart.x = transform.position.x + hbTouch.left; hbEnd.x = transform.position.x + hbTouch.right;
            hbStart.y = transform.position.y + hbTouch.bottom; hbEnd.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);

            hbStart.x = transform.position.x + hbTouch.left; hbEnd.x = transform.position.x + hbTouch.left;
            hbStart.y = transform.position.y + hbTouch.top; hbEnd.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);
            hbStart.x = transform.position.x + hbTouch.right; hbEnd.x = transform.position.x + hbTouch.right;
            hbStart.y = transform.position.y + hbTouch.top; hbEnd.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(hbStart, hbEnd);
        }
        // A zero offset means unset, so no marker is drawn at the player's origin.
        if (effectSpawnX != 0 || effectSpawnY != 0)
        {
            Gizmos.color = new Color(0, 1, 1, 1);
            Gizmos.DrawWireSphere(new Vector3(transform.position.x + effectSpawnX, transform.position.y + effectSpawnY, transform.position.z), 3.0f);
        }
    }

    void Start()
    {
        //Set inital state of our player
        state = new FPObjectState(State_Init);
        // Base stats apply until a move assigns a different AttackStats_ delegate.
        attackStats = new FPObjectState(AttackStats_Idle);

        // Both ability flags start cleared, so the first jump arms the release cut and the first
        // air ability is available.
        jumpReleaseFlag = false;
        jumpAbilityFlag = false;

        if (childSprite != null)
        {
            // Replaces the prefab reference with a live instance, so from here on childSprite
            // refers to this player's own child.
            childSprite = Instantiate(childSprite);
            childSprite.parentObject = this;
            childAnimator = childSprite.GetComponent<Animator>();

            if (characterID == FPCharacterID.BIKECAROL)
            {
                // The bike form starts with the rider sprite hidden. Swapping back turns it on
                // again through childSprite.childSprite.
                childSprite.GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        //Fetch our animator.
        animator = GetComponent<Animator>();

        spriteRenderer = GetComponent<SpriteRenderer>();

        //Fetch our renderer.
        render = GetComponent<Renderer>();

        // The camera targets the object named "Player 1". State_Init also uses that name to decide
        // who is placed at the checkpoint.
        FPCamera.SetCameraTarget("Player 1");

        // Only the Carol forms get the two engine channels. CHANNEL_BIKEIDLE and CHANNEL_BIKEMOVE
        // do not exist for the other characters.
        if (characterID == FPCharacterID.CAROL || characterID == FPCharacterID.BIKECAROL)
        {
            audioChannel = new AudioSource[5];
            for (int s = 0; s < 5; s++)
            {
                // add an Audio Source component
                GameObject newSource = new GameObject("PlayerAudioSource");
                // Each channel is its own child GameObject, so a sound on one channel never cuts
                // another.
                newSource.transform.parent = gameObject.transform;
                audioChannel[s] = newSource.AddComponent<AudioSource>();
                audioChannel[s].volume = FPSaveManager.volumeSfx;
            }
            // Every channel starts at the sfx volume, and then the voice channel alone is set to
            // the voice volume.
            audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;
            // The engine loops are assigned once here. LateUpdate starts them with loop enabled
            // and sets their pitch and volume from rpm.
            audioChannel[CHANNEL_BIKEIDLE].clip = sfxIdle;
            audioChannel[CHANNEL_BIKEMOVE].clip = sfxMove;
        }
        else
        {
            audioChannel = new AudioSource[3];
            for (int s = 0; s < 3; s++)
            {
                // add an Audio Source component
                GameObject newSource = new GameObject("PlayerAudioSource");
                newSource.transform.parent = gameObject.transform;
                audioChannel[s] = newSource.AddComponent<AudioSource>();
                audioChannel[s].volume = FPSaveManager.volumeSfx;
            }
            audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;
        }

        // Applied once at spawn. Lives, crystals and current-health changes are skipped when
        // FPStage.checkpointEnabled is set. healthMax, extraLifeCost, hasSpecialItem and
        // ONE_HIT_KO apply on every spawn.
        if (powerups.Length > 0)
        {
            for (int p = 0; p < powerups.Length; p++)
            {
                switch (powerups[p])
                {
                    case FPPowerup.EXTRA_STOCK: if (!FPStage.checkpointEnabled) lives++; break;
                    case FPPowerup.MINUS_STOCK: if (!FPStage.checkpointEnabled) lives--; break;
                    // Example: extraLifeCost 300 becomes 250 and crystals drop by 50, so crystals
                    // minus cost stays the same.
                    case FPPowerup.CHEAPER_STOCKS:
                        extraLifeCost -= 50;
                        if (!FPStage.checkpointEnabled) crystals -= 50;
                        break;
                    case FPPowerup.PRICY_STOCKS:
                        extraLifeCost += 50;
                        if (!FPStage.checkpointEnabled) crystals += 50;
                        break;
                    case FPPowerup.MAX_LIFE_UP: healthMax++; if (!FPStage.checkpointEnabled) health++; break;
                    case FPPowerup.MAX_LIFE_DOWN: healthMax--; if (!FPStage.checkpointEnabled) health--; break;
                    case FPPowerup.POWERUP_START: hasSpecialItem = true; break;
                    case FPPowerup.STOCK_DRAIN: if (!FPStage.checkpointEnabled) lives = 0; break;
                    case FPPowerup.EXPENSIVE_STOCKS:
                        extraLifeCost += 100;
                        if (!FPStage.checkpointEnabled) crystals += 100;
                        break;
                    // With health at 0, Action_Hurt's KO check, which runs before damage is
                    // subtracted, sends the first hit straight to KO.
                    case FPPowerup.ONE_HIT_KO: health = 0; break;
                }
            }
        }
        base.Start();

        //Register us as a stage object;
        //our ID will automatically be assigned to our classID.
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        // The instance's objectID matches the shared classID just registered.
        objectID = classID;

        // Without an active checkpoint the spawn position becomes the checkpoint, and State_Init
        // then pins Player 1 there.
        if (!FPStage.checkpointEnabled)
        {
            FPStage.checkpointPos = position;
        }
    }

    /// <summary>
    /// Order each frame: input first so the state sees this frame's buttons, then the state, then
    /// movement, then attack stats from the velocity after movement, then camera, facing and
    /// damage. Damage is resolved after the state ran, so a guard or invincibility set this frame
    /// already protects against it.
    /// </summary>
    void Update()
    {
        //Get player input from our user input interface.
        if (inputMethod != null) inputMethod();

        //Call state behaviors.
        if (state != null) state();

        // During hitstun the state still runs and may change velocity, but no movement happens and
        // energy does not refill.
        if (hitStun > 0)
        {
            hitStun -= FPStage.deltaTime;
        }
        else
        {
            //Regain energy.
            if (energy < 100) energy += energyRecoverRate * FPStage.deltaTime;

            //Begin our 360-degree walking mode.
            Process360Movement();
        }

        //Perform attack stats.
        if (attackStats != null) attackStats();

        // Camera follow runs only for the player the stage camera targets, and not while
        // manualCamera is set.
        if (FPCamera.stageCamera.targetPlayer == this && !manualCamera)
        {
            if (onGround)
            {
                // On the ground the vertical slack shrinks by 4 per frame down to 0 or just below.
                // Any airborne frame resets it to 48.
                if (FPCamera.stageCamera.ySlack > 0)
                {
                    FPCamera.stageCamera.ySlack -= 4;
                }
            }
            else
            {
                FPCamera.stageCamera.ySlack = 48;
            }

            // autoZoom of 3 or more scales zoom with speed. Zoom eases toward 2.0 while it is
            // below min(speed / 10, 1.5), or while zoomOutFlag is set. Otherwise, on the ground
            // below speed 50, it eases back toward 1.0. Example: ground speed 12 gives a threshold
            // of 1.2, so zoom climbs until it passes 1.2.
            if (FPSaveManager.autoZoom >= 3)
            {
                float zoomCheck;
                if (!onGround) zoomCheck = Mathf.Sqrt(Mathf.Pow(velocity.x, 2) + Mathf.Pow(velocity.y, 2)) / 10;
                else zoomCheck = Mathf.Abs(groundVel) / 10;

                if (zoomOutFlag || FPCamera.stageCamera.zoom < Mathf.Min(zoomCheck, 1.5f))
                {
                    // Each step moves 1.25 percent of the remaining distance to 2.0, scaled by
                    // deltaTime, so zoom approaches 2.0 without reaching it. From 1.0 the first
                    // step is 0.0125.
                    FPCamera.stageCamera.zoom += ((2.0f - FPCamera.stageCamera.zoom) * 0.0125f) * FPStage.deltaTime;
                }
                else if (onGround && zoomCheck < 5)
                {
                    // Mathf.Min forces a shrink of at least 0.00025 per step even very close to
                    // 1.0. The clamp then stops it exactly at 1.0.
                    FPCamera.stageCamera.zoom += (Mathf.Min((1.0f - FPCamera.stageCamera.zoom) * (0.025f), -0.00025f)) * FPStage.deltaTime;
                    if (FPCamera.stageCamera.zoom < 1.0f)
                    {
                        FPCamera.stageCamera.zoom = 1.0f;
                    }
                }
                zoomOutFlag = false;
            }
            else
            {
                // Lower autoZoom values use two thresholds instead. Zoom-out starts at speed 32 -
                // 7 * autoZoom and ends below 13 - 3 * autoZoom. With autoZoom 1 these are 25 and
                // 10, and the gap keeps the flag from toggling. Ground speed gets +1 here, and
                // these steps are not scaled by deltaTime.
                float zoomCheck = 0;
                if (!onGround) zoomCheck = Mathf.Sqrt(Mathf.Pow(velocity.x, 2) + Mathf.Pow(velocity.y, 2));
                else zoomCheck = Mathf.Abs(groundVel) + 1;

                //Zoom out the camera after a certain velocity is reached.
                if (zoomCheck >= 32 - FPSaveManager.autoZoom * 7.0f) zoomOutFlag = true;
                if (zoomOutFlag && FPCamera.stageCamera.zoom < 1.5f)
                {
                    FPCamera.stageCamera.zoom += (2.0f - FPCamera.stageCamera.zoom) * 0.0125f;
                }
                else if (!zoomOutFlag)
                {
                    // Shrinks by at least 0.00625 per frame, then clamps at 1.0.
                    FPCamera.stageCamera.zoom += Mathf.Min((1.0f - FPCamera.stageCamera.zoom) * (0.025f), -0.00625f);
                    if (FPCamera.stageCamera.zoom < 1.0f)
                    {
                        FPCamera.stageCamera.zoom = 1.0f;
                    }
                }

                //Reset our zoom flag.
                if (zoomCheck <= 13 - FPSaveManager.autoZoom * 3.0f) zoomOutFlag = false;
            }
        }

        //Manual Flip
        if (direction == FPDirection.FACING_LEFT)
        {
            // Facing is shown by negating scale.x every frame, so any other write to scale.x is
            // replaced here.
            scale.x = -1.0f;
        }
        else
        {
            scale.x = 1.0f;
        }

        // Fall-out KO below the camera's lower bound minus halfHeight, unless already KO. Delegate
        // equality compares method and target, so a freshly built FPObjectState(State_KO) matches
        // the stored delegate.
        if ((state != new FPObjectState(State_KO)) && FPCamera.stageCamera.enableFallingKO && position.y < FPCamera.stageCamera.newYboundaryB - halfHeight)
        {
            // With genericTimer 20 none of State_KO's phase branches fire. Revive presses there
            // only count above the lower bound, so a player who fell out cannot mash back up.
            nextAttack = 0;
            genericTimer = 20;
            invincibilityTime = 200;
            velocity.x = 0;
            state = new FPObjectState(State_KO);
            // Falling out also removes any elemental shield.
            shieldHealth = 0;
            shieldID = 0;
            Action_PlaySoundUninterruptable(sfxKO);
            Action_PlayVoice(vaKO);

            // Music fades and the stage timer stops only on the last life, and only for the player
            // the camera follows.
            if (lives == 0 && FPCamera.stageCamera.targetPlayer == this)
            {
                FPAudio.FadeMusic();
                FPStage.timeEnabled = false;
            }
        }
        else if (healthDamage > 0.0f)
        {
            // While any shield health remains, the shield takes the whole hit and health is
            // untouched.
            if (shieldHealth > 0)
            {
                Action_ShieldHurt();
            }
            else
            {
                Action_Hurt();
            }
        }
    }

    /// <summary>
    /// Runs after every object's Update. It clamps meters that states changed freely this frame,
    /// counts down the timers, refreshes the input buffers and applies visuals that depend on the
    /// final state, then calls the base LateUpdate.
    /// </summary>
    void LateUpdate()
    {
        if (energy < 0) energy = 0;
        else if (energy > 100) energy = 100;

        // Health is clamped only from below. healthMax is not enforced here.
        if (health < 0) health = 0;

        // The invincibility, guard cooldown and bar timers only count down. Each can end slightly
        // below 0, and the code that reads them tests for > 0 or <= 0.
        if (invincibilityTime > 0) invincibilityTime -= FPStage.deltaTime;

        if (guardTime > 0) guardTime -= FPStage.deltaTime;

        if (barTimer > 0) barTimer -= FPStage.deltaTime;

        if (crystalBonusTimer > 0) crystalBonusTimer -= FPStage.deltaTime;
        // The crystalBonus reset sits in the else of the voiceTimer countdown, so it waits until
        // voiceTimer has run out as well.
        if (voiceTimer > 0) voiceTimer -= FPStage.deltaTime;
        else if (crystalBonusTimer <= 0 && crystalBonus > 0) crystalBonus = 0;

        if (jumpBuffer > 0) jumpBuffer -= FPStage.deltaTime;
        // The buffers are refreshed after they are decremented, so a press this frame leaves a
        // full 3 for the next frame's state.
        if (input.jumpPress)
        {
            jumpBuffer = 3;
        }

        if (specialAttackBuffer > 0) specialAttackBuffer -= FPStage.deltaTime;
        if (input.specialPress)
        {
            specialAttackBuffer = 3;
        }

        // Counts negative fight-stance time back up toward 0. Positive idle counting happens only
        // in State_Ground.
        if (idleTimer < 0) idleTimer += FPStage.deltaTime;

        // The speed gate runs only while its timer is positive. SpeedGateBonus is what drains that
        // timer.
        if (bonusBarTimer > 0) SpeedGateBonus();

        if (childAnimator != null && hideChildObject)
        {
            childAnimator.gameObject.SetActive(false);
        }

        //Vulnerability Flashing
        if (flashTime > 0)
        {
            flashTime -= FPStage.deltaTime;
            // The first flashing frame always shows PLAYERHIT and sets flashing. Later frames pick
            // a material from flashTime % 7.5: under 2.5 PLAYERHIT, over 5 PLAYERHIT2, otherwise
            // the default. Example: flashTime 59 gives 6.5, so PLAYERHIT2.
            if (!flashing)
            {
                render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
                flashing = true;
            }
            else if (flashTime % 7.5f < 2.5f)
            {
                render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
            }
            else if (flashTime % 7.5f > 5)
            {
                render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
            }
            else
            {
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            }
        }
        else if (flashing)
        {
            //Reset our hit flash.
            render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            flashing = false;
        }

        switch (characterID)
        {
            case FPCharacterID.LILAC:
                // During Lilac's cyclone the child sprite tilts from 20 degrees down by half a
                // degree per genericTimer unit, so it is level at 40 and at -20 by 80.
                if (state == new FPObjectState(State_Lilac_Cyclone))
                {
                    childSprite.angle = 20 - 0.5f * genericTimer;
                }
                else
                {
                    childSprite.angle = 0;
                }
                break;

            case FPCharacterID.CAROL:
                break;

            // The bike's engine loops restart whenever they stop, except during the disc throw
            // state, where the bike is thrown and Action_Carol_BikeThrow stops them.
            case FPCharacterID.BIKECAROL:
                //Vehicle audio effects.
                if (!audioChannel[CHANNEL_BIKEIDLE].isPlaying && state != new FPObjectState(State_Carol_JumpDiscThrow))
                {
                    audioChannel[CHANNEL_BIKEIDLE].loop = true;
                    audioChannel[CHANNEL_BIKEIDLE].Play();
                }
                if (!audioChannel[CHANNEL_BIKEMOVE].isPlaying && state != new FPObjectState(State_Carol_JumpDiscThrow))
                {
                    audioChannel[CHANNEL_BIKEMOVE].loop = true;
                    audioChannel[CHANNEL_BIKEMOVE].Play();
                }
                // The speed the engine sound chases: ground speed on the ground, the full velocity
                // magnitude on a ladder or wall, and otherwise horizontal speed only.
                float target;
                if (onGround) target = Mathf.Abs(groundVel);
                else if (state == new FPObjectState(State_LadderClimb) || state == new FPObjectState(State_Carol_Wall)) target = Mathf.Abs(Mathf.Sqrt(Mathf.Pow(velocity.x, 2) + Mathf.Pow(velocity.y, 2)));
                else target = Mathf.Abs(velocity.x);

                // rpm moves 0.25 per frame toward target and is not scaled by deltaTime. Unless
                // the gap is a multiple of 0.25 it steps back and forth around the target.
                if (rpm > target) rpm -= 0.25f;
                else if (rpm < target) rpm += 0.25f;

                // Both loops use pitch 1 + rpm / 10. Idle volume falls to 0 by rpm 20, and move
                // volume is already 1 at rpm 5. Both are then scaled by three times the sfx
                // volume. Example: rpm 10 gives pitch 2, idle 0.5 and move 2.0 before scaling.
                audioChannel[CHANNEL_BIKEIDLE].pitch = rpm * 0.1f + 1;
                audioChannel[CHANNEL_BIKEIDLE].volume = 1.0f - Mathf.Min(rpm * 0.05f, 1.0f);
                audioChannel[CHANNEL_BIKEIDLE].volume *= FPSaveManager.volumeSfx * 3.0f;
                audioChannel[CHANNEL_BIKEMOVE].pitch = rpm * 0.1f + 1;
                audioChannel[CHANNEL_BIKEMOVE].volume = Mathf.Max(rpm * 0.2f, 0);
                audioChannel[CHANNEL_BIKEMOVE].volume *= FPSaveManager.volumeSfx * 3.0f;

                //Engine exhaust dust trail.
                bikeExhaustTimer += FPStage.deltaTime;
                // About one exhaust puff every 4 units of deltaTime.
                if (bikeExhaustTimer > 4.0f)
                {
                    //Reset our timer.
                    bikeExhaustTimer = 0;

                    //Effect objects.
                    if (direction == FPDirection.FACING_RIGHT)
                    {
                        // The exhaust offset is rotated by the player's angle, and facing left
                        // mirrors its x term. Puffs drift backwards at 1.5 along the same angle at
                        // half size.
                        Dust stageObject = (Dust)FPStage.CreateStageObject(Dust.classID,
                            position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnX - Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnY,
                            position.y + Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnX + Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnY);
                        stageObject.parentObject = this;
                        stageObject.xOffset = 0;
                        stageObject.yOffset = 0;
                        stageObject.velocity = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle) * -1.5f, Mathf.Sin(Mathf.Deg2Rad * angle) * -1.5f);
                        stageObject.scale = new Vector3(0.5f, 0.5f, 1);
                    }
                    else if (direction == FPDirection.FACING_LEFT)
                    {
                        Dust stageObject = (Dust)FPStage.CreateStageObject(Dust.classID,
                            position.x - Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnX - Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnY,
                            position.y - Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnX + Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnY);
                        stageObject.parentObject = this;
                        stageObject.xOffset = 0;
                        stageObject.yOffset = 0;
                        stageObject.velocity = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle) * 1.5f, Mathf.Sin(Mathf.Deg2Rad * angle) * 1.5f);
                        stageObject.scale = new Vector3(0.5f, 0.5f, 1);
                    }
                }
                break;

            case FPCharacterID.MILLA:
                // Milla's super shield sets deceleration to 0. This puts the default back once she
                // is in neither shield state.
                if (deceleration == 0 && state != new FPObjectState(State_Milla_Shield) && state != new FPObjectState(State_Milla_ShieldRelease)) deceleration = 0.110625f;

                // A Spring animation fills her energy, so a spring always gives a full float.
                if (currentAnimation == "Spring" && energy < 100)
                {
                    energy = 100;
                }
                break;

            case FPCharacterID.NEERA:
                // Above ground speed 14 Neera leaves an ice floor piece every frame, 32 units
                // below her along the surface normal and rotated to the ground angle.
                if (onGround && Mathf.Abs(groundVel) > 14)
                {
                    IceFloor stageObject = (IceFloor)FPStage.CreateStageObject(IceFloor.classID,
                        position.x + Mathf.Sin(Mathf.Deg2Rad * angle) * 32,
                        position.y + Mathf.Cos(Mathf.Deg2Rad * angle) * -32);
                    stageObject.angle = angle;
                    stageObject.parentSpeed = Mathf.Abs(groundVel);
                    stageObject.genericTimer = 0;
                }
                break;
        }

        //Call base method 
        base.LateUpdate();
    }

    /// <summary>
    /// Polls Player 1's bindings into the shared input struct. It takes no arguments, matching the
    /// inputMethod delegate, so assigning it there makes Update poll it before the state runs.
    /// </summary>
    public void GetInputFromPlayer1()
    {
        if (InputControl.GetButton(Controls.buttons.left, false)) input.left = true;
        else input.left = false;

        if (InputControl.GetButton(Controls.buttons.right, false)) input.right = true;
        else input.right = false;

        // Up and down come from one vertical axis with a dead zone of Controls.sensitivity on each
        // side, so they can never both be true.
        float axial = InputControl.GetAxis(Controls.axes.vertical, false);
        if (axial > Controls.sensitivity) input.up = true;
        else input.up = false;

        if (axial < -Controls.sensitivity) input.down = true;
        else input.down = false;

        // Press fields are true only on the frame the button goes down, while hold fields stay
        // true while it is held. States clear left and right in place to lock movement, and that
        // lasts until the next poll.
        input.jumpPress = InputControl.GetButtonDown(Controls.buttons.jump, false);
        input.jumpHold = InputControl.GetButton(Controls.buttons.jump, false);

        input.attackPress = InputControl.GetButtonDown(Controls.buttons.attack, false);
        input.attackHold = InputControl.GetButton(Controls.buttons.attack, false);

        input.specialPress = InputControl.GetButtonDown(Controls.buttons.special, false);
        input.specialHold = InputControl.GetButton(Controls.buttons.special, false);

        input.guardPress = InputControl.GetButtonDown(Controls.buttons.guard, false);
        input.guardHold = InputControl.GetButton(Controls.buttons.guard, false);
    }

    /// <summary>
    /// Does nothing if aniName is already current, so states call it every frame without restarting
    /// the clip. To force a replay, callers first set currentAnimation to string.Empty. On a real
    /// change it resets animator speed to 1, disables the attack hitbox and plays the clip.
    /// </summary>
    public void SetPlayerAnimation(string aniName, float aniPos = 0, float aniChildPos = 0)
    {
        if (currentAnimation != aniName)
        {
            currentAnimation = aniName;
            animator.speed = 1.0f;
            // A new clip starts with the attack hitbox off until something enables it again.
            hbAttack.enabled = false;
            // A nonzero aniPos starts at that normalized time; 0.5 opens Jumping at its midpoint.
            // So a clip can never be started at exactly 0 through this path, and callers pass 0 to
            // mean the default Play.
            if (aniPos == 0) animator.Play(aniName);
            else animator.Play(aniName, -1, aniPos);
            // The child is shown and plays the same clip only if its layer 0 has a state with this
            // name. Otherwise the child object is hidden for this clip.
            if (childAnimator != null)
            {
                childAnimator.gameObject.SetActive(true);
                if (childAnimator.HasState(0, Animator.StringToHash(aniName)))
                {
                    childAnimator.speed = 1.0f;
                    if (aniChildPos == 0) childAnimator.Play(aniName);
                    else childAnimator.Play(aniName, -1, aniChildPos);
                }
                else childAnimator.gameObject.SetActive(false);
            }
        }
    }

    public void SetChildAnimatorSpeed(float newSpeed)
    {
        if (childAnimator != null)
        {
            childAnimator.speed = newSpeed;
        }
    }

    /// <summary>
    /// One frame of ground physics on groundVel. It covers the input lock slide, acceleration or
    /// skidding from held directions, slope gravity with a ±24 cap, friction when idle, and
    /// dropping off the surface when too slow on a steep or upside-down angle.
    /// </summary>
    private void ApplyGroundForces()
    {
        // During the lock, input is ignored and only slope gravity applies: sin(angle) * 0.1875.
        // On a 90-degree wall that is 0.1875 lost per frame.
        if (inputLock > 0)
        {
            inputLock -= FPStage.deltaTime;
            groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.1875f * FPStage.deltaTime;
        }
        else
        {
            //Apply horizontal controls.
            if (input.left)
            {
                // Holding left only accelerates while below leftward top speed. Faster speeds from
                // slopes or boosts are kept as they are.
                if (groundVel > -topSpeed)
                {
                    if (groundVel > 0)
                    {
                        //Mega Drive skid check.
                        if (quadrant == 0 && groundVel > skidThreshold)
                        {
                            // The skid sound plays only when a new skid begins (timer under 1).
                            // Every braking frame on flat ground above the threshold then resets
                            // the timer to 16.
                            if (skidTimer < 1)
                            {
                                Action_PlaySoundUninterruptable(sfxSkid);
                            }
                            skidTimer = 16;
                        }

                        // Turnaround: once speed drops below skidDeceleration it snaps to
                        // -skidDeceleration and the skid ends. Example with 0.5: speed 0.3 becomes
                        // -0.5 in one step.
                        if (groundVel < skidDeceleration)
                        {
                            groundVel = -skidDeceleration;
                            skidTimer = 0;
                        }
                        else
                        {
                            groundVel -= skidDeceleration * FPStage.deltaTime;
                        }
                    }
                    else
                    {
                        groundVel -= acceleration * FPStage.deltaTime;

                        skidTimer = 0;

                        // On flat ground below speed 3, another 8 * acceleration is subtracted.
                        // With acceleration 0.110625 each frame adds 0.995625 of leftward speed
                        // until it passes 3.
                        if (quadrant == 0 && groundVel > -3)
                        {
                            groundVel -= (acceleration * 8) * FPStage.deltaTime;
                        }
                    }
                }

                //Face left.
                if (skidTimer == 0 && !directionLock)
                {
                    direction = FPDirection.FACING_LEFT;
                }
            }
            if (input.right)
            {
                if (groundVel < topSpeed)
                {
                    if (groundVel < 0)
                    {
                        if (quadrant == 0 && groundVel < -skidThreshold)
                        {
                            if (skidTimer < 1)
                            {
                                Action_PlaySoundUninterruptable(sfxSkid);
                            }
                            skidTimer = 16;
                        }

                        if (groundVel > -skidDeceleration)
                        {
                            groundVel = skidDeceleration;
                            skidTimer = 0;
                        }
                        else
                        {
                            groundVel += skidDeceleration * FPStage.deltaTime;
                        }
                    }
                    else
                    {
                        groundVel += acceleration * FPStage.deltaTime;

                        skidTimer = 0;

                        if (quadrant == 0 && groundVel < 3)
                        {
                            groundVel += (acceleration * 8) * FPStage.deltaTime;
                        }
                    }
                }

                //Face right.
                if (skidTimer == 0 && !directionLock)
                {
                    direction = FPDirection.FACING_RIGHT;
                }
            }

            //Apply friction and gravity when necessary.
            if (groundVel > 0)
            {
                // Slope gravity is stronger at or above top speed: sine times 0.234375 instead of
                // 0.115722. Moving right up a 45-degree slope below top speed costs about 0.0818
                // per frame.
                if (groundVel >= topSpeed) groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f * FPStage.deltaTime;
                else groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f * FPStage.deltaTime;

                // Hard cap of 24 each way, whatever topSpeed is.
                if (groundVel > 24)
                {
                    groundVel = 24f;
                }
            }
            else
            {
                if (groundVel <= -topSpeed) groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f * FPStage.deltaTime;
                else groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f * FPStage.deltaTime;

                if (groundVel < -24)
                {
                    groundVel = -24f;
                }
            }

            // Friction and the slope lock apply only when no direction is held, and never during
            // Carol's roll, which keeps its momentum.
            if (!input.left && !input.right && state != new FPObjectState(State_Carol_Roll))
            {
                //Set input lock.
                if (groundAngle > 270 && groundAngle < 315)
                {
                    // On steep slopes between 45 and 90 or 270 and 315 degrees, speed under 3
                    // starts a 30-frame input lock, and the player slides.
                    if (groundVel > -3 && groundVel < 3)
                    {
                        inputLock = 30;
                    }
                }
                else if (groundAngle > 45 && groundAngle < 90)
                {
                    if (groundVel > -3 && groundVel < 3)
                    {
                        inputLock = 30;
                    }
                }

                //Flat angle deceleration that differs in quadrants.
                if (quadrant == 0)
                {
                    // Flat-ground friction is four times deceleration, six times below speed 3,
                    // and clamped to stop at 0 without reversing. With 0.110625, speed 2.5 becomes
                    // 1.83625 in one frame.
                    if (groundVel > 0)
                    {
                        groundVel -= (deceleration * 4) * FPStage.deltaTime;
                        if (groundVel <= 3) groundVel -= deceleration * 2 * FPStage.deltaTime;
                        if (groundVel < 0) groundVel = 0;
                    }
                    else
                    {
                        groundVel += (deceleration * 4) * FPStage.deltaTime;
                        if (groundVel >= -3) groundVel += deceleration * 2 * FPStage.deltaTime;
                        if (groundVel > 0) groundVel = 0;
                    }
                }
                else
                {
                    // On slopes friction is a single deceleration, so the player keeps more speed
                    // through curves and walls.
                    if (groundVel > 0)
                    {
                        groundVel -= deceleration * FPStage.deltaTime;
                        if (groundVel < 0) groundVel = 0;
                    }
                    else
                    {
                        groundVel += deceleration * FPStage.deltaTime;
                        if (groundVel > 0) groundVel = 0;
                    }
                }
            }

            // Drop-off: with speed under 0.75 on an angle from 90 to 270, or 120 to 240 during the
            // cyclone, ground speed becomes a velocity along the surface and the player leaves it.
            if (state == new FPObjectState(State_Lilac_Cyclone))
            {
                if (groundAngle <= 240 && groundAngle >= 120 && Mathf.Abs(groundVel) < 0.75f)
                {
                    velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
                    velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
                    groundAngle = 0;
                    onGround = false;
                }
            }
            else
            {
                if (groundAngle <= 270 && groundAngle >= 90 && Mathf.Abs(groundVel) < 0.75f)
                {
                    velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
                    velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
                    groundAngle = 0;
                    onGround = false;
                }
            }
        }
    }

    private void ApplyAirForces()
    {
        //Deceleration in super pole climb and other physics.
        if (velocity.y < 6 && velocity.y > 0 && Mathf.Abs(velocity.x) > 3)
        {
            // Mild drag only while rising slowly (0 < vy < 6) with |vx| above 3. vx loses 1/32 of
            // itself per frame, so 8 becomes 7.75.
            velocity.x -= (velocity.x - velocity.x * 0.96875f) * FPStage.deltaTime;
        }

        //Horizontal control.
        if (velocity.x > -topSpeed)
        {
            // Air control only pushes up to top speed in the held direction. Faster speeds are
            // kept, and the facing still turns.
            if (input.left)
            {
                velocity.x -= airAceleration * FPStage.deltaTime;

                // Below 3 in the held direction twice more is added, so turning around in mid-air
                // is three times as fast.
                if (velocity.x > -3) velocity.x -= airAceleration * 2 * FPStage.deltaTime;

                if (!directionLock)
                {
                    direction = FPDirection.FACING_LEFT;
                }
            }
        }
        else if (input.left && !directionLock)
        {
            direction = FPDirection.FACING_LEFT;
        }

        if (velocity.x < topSpeed)
        {
            if (input.right)
            {
                velocity.x += airAceleration * FPStage.deltaTime;

                if (velocity.x < 3) velocity.x += airAceleration * 2 * FPStage.deltaTime;

                if (!directionLock)
                {
                    direction = FPDirection.FACING_RIGHT;
                }
            }
        }
        else if (input.right && !directionLock)
        {
            direction = FPDirection.FACING_RIGHT;
        }
    }

    /// <summary>
    /// Gravity pauses during hitstun, and falls are capped at 24. quadrant is forced to 0 and the
    /// sprite eases upright, so every airborne state that calls this also straightens the player.
    /// </summary>
    private void ApplyGravityForce()
    {
        if (hitStun <= 0)
        {
            velocity.y += gravityStrength * FPStage.deltaTime;
        }

        if (velocity.y < -24) velocity.y = -24;

        quadrant = 0;
        RotatePlayerUpright();
    }

    private void ApplyWaterForces()
    {
        // Cleared every frame, so each air ability's own !inWater or swimming check is what keeps
        // it from starting in water.
        jumpAbilityFlag = false;

        // Down sinks at 0.5 per frame to at most 4. Up or a held jump rises at 0.5 to 4, and
        // faster upward speed decays by 0.3 back down to 4.
        if (input.down)
        {
            velocity.y -= 0.5f * FPStage.deltaTime;
            if (velocity.y < -4)
            {
                velocity.y = -4;
            }
        }
        else if (input.up || input.jumpHold)
        {
            if (velocity.y <= 4)
            {
                velocity.y += 0.5f * FPStage.deltaTime;
                if (velocity.y > 4)
                {
                    velocity.y = 4;
                }
            }
            else
            {
                velocity.y -= 0.3f * FPStage.deltaTime;
                if (velocity.y < 4)
                {
                    velocity.y = 4;
                }
            }
        }
        else
        {
            // With no input, rising speed decays at 0.3 per frame but sinking builds at only 0.05,
            // so the player slows quickly and then drifts down to a cap of 3.
            if (velocity.y > 0)
                velocity.y -= 0.3f * FPStage.deltaTime;
            else
                velocity.y -= 0.05f * FPStage.deltaTime;
            if (velocity.y < -3)
            {
                velocity.y = -3;
            }
        }
    }

    /// <summary>
    /// Eases angle 6 degrees per frame to whichever upright value is nearer: below 180 down to 0,
    /// otherwise up to 360. From 350 it takes two frames, and from 90 it takes 15.
    /// </summary>
    private void RotatePlayerUpright()
    {
        if (angle < 180)
        {
            if (angle > 0) angle -= 6 * FPStage.deltaTime;
            if (angle < 0) angle = 0;
        }
        else
        {
            if (angle < 360)
            {
                angle += 6 * FPStage.deltaTime;
            }
            if (angle > 360)
            {
                angle = 360;
            }
        }
    }

    private void SpeedGateBonus()
    {
        // Drains at a fifth of deltaTime, so a value of 60 lasts 300 frames at a deltaTime of 1.
        bonusBarTimer -= FPStage.deltaTime * 0.2f;

        float distance = Mathf.Sqrt(Mathf.Pow(bonusPosition.x - position.x, 2) + Mathf.Pow(bonusPosition.y - position.y, 2));
        // A tag drops each time the straight-line distance from the last drop point exceeds 100.
        // The drop point then moves to the player, so tags trace the route at 100-unit spacing.
        if (Mathf.Abs(distance) > 100)
        {
            //Drop a tag every time we cover enough distance.
            SpeedGateTag tagObject = (SpeedGateTag)FPStage.CreateStageObject(SpeedGateTag.classID, position.x, position.y);
            tagObject.parentObject = this;
            tagObject.spriteRenderer = tagObject.GetComponent<SpriteRenderer>();
            // The delay grows with each tag: 0, 2, 4 and so on.
            tagObject.returnDelay = bonusTags * 2f;
            bonusTags++;
            bonusPosition.x = position.x;
            bonusPosition.y = position.y;
        }
    }

    /// <summary>
    /// Linear scan of the equipped list. An empty array returns false, and duplicates change
    /// nothing.
    /// </summary>
    public bool IsPowerupActive(FPPowerup p)
    {
        if (powerups.Length > 0)
        {
            for (int i = 0; i < powerups.Length; i++)
            {
                if (powerups[i] == p) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Launches off the surface. Velocity is jumpStrength along the surface normal plus groundVel
    /// along the surface, then the platform velocity is added once. On flat ground with groundVel 5
    /// and jumpStrength 10.5 this gives (5, 10.5).
    /// </summary>
    public void Action_Jump()
    {
        // In the air the angle is taken as flat, so the jump goes straight up plus groundVel
        // sideways.
        if (!onGround) groundAngle = 0;
        
        // On a 90-degree wall the formula gives (-jumpStrength, groundVel): pushed off the wall,
        // with ground speed turned into vertical speed.
        float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
        float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);

        velocity.x = sin * -jumpStrength + cos * groundVel;
        velocity.y = cos * jumpStrength + sin * groundVel;
        velocity.x += currentPlatformVelocity.x;
        velocity.y += currentPlatformVelocity.y;
        currentPlatformVelocity.x = 0;
        currentPlatformVelocity.y = 0;

        onGround = false;
        groundAngle = 0;

        // Jumping in water enters swimming instead of the air state.
        if (inWater)
        {
            state = new FPObjectState(State_Swimming);

            SetPlayerAnimation("Swimming");
        }
        else
        {
            state = new FPObjectState(State_InAir);

            // Clearing currentAnimation forces SetPlayerAnimation to restart Jumping even if it
            // was already playing.
            currentAnimation = string.Empty;
            SetPlayerAnimation("Jumping");
        }

        skidTimer = 0;
        pushTimer = 0;
        genericTimer = 0;
        // Arms the early-release cut for this jump.
        jumpReleaseFlag = true;

        Action_PlaySoundUninterruptable(sfxJump);
    }

    /// <summary>
    /// Jump used from attack, guard and shield states. It does not change state, so the current
    /// move keeps playing in the air. It first applies any pending release cut, then sets velocity:
    /// straight jumpStrength up in water, the surface jump on the ground, or the same formula using
    /// velocity.x as the tangent speed in the air.
    /// </summary>
    public void Action_SoftJump()
    {
        //Apply jump release.
        if (jumpReleaseFlag)
        {
            jumpReleaseFlag = false;

            if (velocity.y > jumpRelease)
            {
                velocity.y = jumpRelease;
            }
        }

        float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
        float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);

        if (inWater && !onGround)
        {
            velocity.y = jumpStrength;
        }
        else if (onGround)
        {
            velocity.x = sin * -jumpStrength + cos * groundVel;
            velocity.y = cos * jumpStrength + sin * groundVel;
        }
        else
        {
            // With groundAngle 0 this keeps velocity.x and sets velocity.y to jumpStrength.
            velocity.x = sin * -jumpStrength + cos * velocity.x;
            velocity.y = cos * jumpStrength + sin * velocity.x;
        }

        // During the uppercut the jump keeps at least 3 of forward speed and plays no jump sound.
        if (currentAnimation == "Uppercut")
        {
            if (direction == FPDirection.FACING_RIGHT)
            {
                velocity.x = Mathf.Max(velocity.x, 3);
            }
            else
            {
                velocity.x = Mathf.Min(velocity.x, -3);
            }
        }
        else
        {
            Action_PlaySoundUninterruptable(sfxJump);
        }
        velocity.x += currentPlatformVelocity.x;
        velocity.y += currentPlatformVelocity.y;
        currentPlatformVelocity.x = 0;
        currentPlatformVelocity.y = 0;

        onGround = false;
        groundAngle = 0;

        skidTimer = 0;
        pushTimer = 0;
        genericTimer = 0;

        jumpReleaseFlag = true;
    }

    /// <summary>
    /// Cyclone ground jump. It uses the same formula as Action_Jump but only 70 percent of
    /// jumpStrength along the normal, and it changes neither state nor animation, so the spin
    /// continues. With jumpStrength 10.5 on flat ground that is 7.35 up.
    /// </summary>
    public void Action_CycloneJump()
    {
        //Apply jump release.
        if (jumpReleaseFlag)
        {
            jumpReleaseFlag = false;

            if (velocity.y > jumpRelease)
            {
                velocity.y = jumpRelease;
            }
        }

        float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
        float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);

        velocity.x = sin * -jumpStrength + cos * groundVel;
        velocity.y = cos * jumpStrength * 0.7f + sin * groundVel;

        velocity.x += currentPlatformVelocity.x;
        velocity.y += currentPlatformVelocity.y;
        currentPlatformVelocity.x = 0;
        currentPlatformVelocity.y = 0;

        onGround = false;
        groundAngle = 0;

        Action_PlaySoundUninterruptable(sfxJump);
    }

    #region Actions
    /// <summary>
    /// Enters State_Guard. Unless NO_GUARDING is equipped it also opens a 15-frame flash, a
    /// 30-frame cooldown and at least 15 frames of invincibility. With NO_GUARDING the state change
    /// still happens but gives no protection or cooldown. Callers pick the guard animation
    /// themselves.
    /// </summary>
    public void Action_Guard()
    {
        genericTimer = 0;
        state = new FPObjectState(State_Guard);

        if (!IsPowerupActive(FPPowerup.NO_GUARDING))
        {
            flashTime = 15;
            guardTime = 30;
            invincibilityTime = Mathf.Max(invincibilityTime, 15);
        }
    }

    public void Action_BoostBreakerShockwave()
    {
        // Two projectiles from the player's position, one straight up and one straight down at
        // speed 15, using FPResources.animator[2], with no explosion and this player's faction.
        screenShake = Mathf.Max(screenShake, 30);
        Action_PlaySoundUninterruptable(sfxBigBoostLaunch);

        //Create projectile objects with opposing angles.
        ProjectileBasic attack1 = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
        attack1.velocity.x = 0;
        attack1.velocity.y = 15;
        attack1.animatorController = FPResources.animator[2];
        attack1.animator = attack1.GetComponent<Animator>();
        attack1.animator.runtimeAnimatorController = attack1.animatorController;
        attack1.direction = direction;
        attack1.angle = 90;
        attack1.explodeType = FPExplodeType.NONE;
        attack1.sfxExplode = null;
        attack1.parentObject = this;
        attack1.faction = faction;

        ProjectileBasic attack2 = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
        attack2.velocity.x = 0;
        attack2.velocity.y = -15;
        attack2.animatorController = FPResources.animator[2];
        attack2.animator = attack2.GetComponent<Animator>();
        attack2.animator.runtimeAnimatorController = attack2.animatorController;
        attack2.direction = direction;
        attack2.angle = -90;
        attack2.explodeType = FPExplodeType.NONE;
        attack2.sfxExplode = null;
        attack2.parentObject = this;
        attack2.faction = faction;
    }

    public void Action_MillaCubeSpawn()
    {
        // Every call refills the cube energy to 100. Only the first call creates the cube, because
        // cubeSpawned stays true.
        millaCubeEnergy = 100;

        if (!cubeSpawned)
        {
            MillaMasterCube stageObject = (MillaMasterCube)FPStage.CreateStageObject(MillaMasterCube.classID,
                                                position.x,
                                                position.y);
            stageObject.parentObject = this;
            cubeSpawned = true;
        }

        Action_PlaySoundUninterruptable(sfxMillaCubeSpawn);
    }

    public void Action_MillaShieldSpawn()
    {
        genericTimer = 0;

        //Spawn the shield.
        MillaShield stageObject = (MillaShield)FPStage.CreateStageObject(MillaShield.classID,
                                           -100,
                                           -100);
        // Created off-screen at (-100, -100), then its setPos call places it before it is first
        // drawn.
        stageObject.parentObject = this;
        stageObject.superShield = false;
        stageObject.attackPower = 2;
        stageObject.animator.Play("Spawn", -1, 0);
        stageObject.setPos();

        Action_PlaySoundUninterruptable(sfxMillaShieldFire);
    }

    /// <summary>
    /// Spawns a shot 32 units ahead along the player's angle and 8 units along the normal (-8 in
    /// the crouch loop), moving at 20 along the angle. Facing left mirrors the forward terms. At
    /// angle 0 facing right the spawn is (x+32, y+8) and the velocity (20, 0).
    /// </summary>
    public void Action_NeeraProjectile(RuntimeAnimatorController projectileAnimator)
    {
        ProjectileBasic stageObject;

        float offset = 8;
        if (currentAnimation == "CrouchAttack_Loop") offset = -8;

        if (direction == FPDirection.FACING_LEFT)
        {
            stageObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
                position.x - Mathf.Cos(Mathf.Deg2Rad * angle) * 32 + Mathf.Sin(Mathf.Deg2Rad * angle) * offset,
                position.y + Mathf.Cos(Mathf.Deg2Rad * angle) * offset - Mathf.Sin(Mathf.Deg2Rad * angle) * 32);
            stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * -20;
            stageObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * -20;
        }
        else
        {
            stageObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
                position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * 32 + Mathf.Sin(Mathf.Deg2Rad * angle) * offset,
                position.y + Mathf.Cos(Mathf.Deg2Rad * angle) * offset + Mathf.Sin(Mathf.Deg2Rad * angle) * 32);
            stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 20;
            stageObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 20;
        }
        stageObject.animatorController = projectileAnimator;
        stageObject.animator = stageObject.GetComponent<Animator>();
        stageObject.animator.runtimeAnimatorController = stageObject.animatorController;
        stageObject.direction = direction;
        stageObject.angle = angle;
        stageObject.explodeType = FPExplodeType.WHITEBURST;
        stageObject.sfxExplode = null;
        stageObject.parentObject = this;
        stageObject.faction = faction;
    }

    public void Action_NeeraFreezeRay(RuntimeAnimatorController projectileAnimator)
    {
        // Fired along the surface normal, straight up at angle 0 with velocity (0, 16), whichever
        // way the player faces.
        ProjectileBasic stageObject = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
                position.x, position.y);

        stageObject.velocity.x = Mathf.Sin(Mathf.Deg2Rad * angle) * -16;
        stageObject.velocity.y = Mathf.Cos(Mathf.Deg2Rad * angle) * 16;
        stageObject.animatorController = projectileAnimator;
        stageObject.animator = stageObject.GetComponent<Animator>();
        stageObject.animator.runtimeAnimatorController = stageObject.animatorController;
        stageObject.direction = direction;
        stageObject.angle = angle;
        stageObject.explodeType = FPExplodeType.WHITEBURST;
        stageObject.sfxExplode = null;
        stageObject.parentObject = this;
        stageObject.faction = faction;
        // Drawn above default sorting so it shows over the player.
        stageObject.GetComponent<SpriteRenderer>().sortingOrder = 1;

        Action_ScreenShake(4);

        FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-60f, 60f), position.y + Random.Range(-60f, 60f));

        // The two sparks use offsets of opposite sign along the player's angle and tilt their
        // velocity by a quarter of the offset, so they fan out evenly. An offset of -40 tilts the
        // first by +10 degrees and the second (40) by -10.
        float sparkOffset = Random.Range(-60f, -30f);
        float sparkVelocity = Random.Range(10f, 30f);
        float xVelocity = Mathf.Sin(Mathf.Deg2Rad * (angle - sparkOffset * 0.25f)) * -sparkVelocity;
        float yVelocity = Mathf.Cos(Mathf.Deg2Rad * (angle - sparkOffset * 0.25f)) * sparkVelocity;
        Spark sparkObject = (Spark)FPStage.CreateStageObject(Spark.classID,
                position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * sparkOffset + xVelocity,
                position.y + Mathf.Sin(Mathf.Deg2Rad * angle) * sparkOffset + yVelocity);
        sparkObject.velocity.x = xVelocity;
        sparkObject.velocity.y = yVelocity;
        sparkObject.scale.x = 0.5f;
        sparkObject.scale.y = 0.5f;

        sparkOffset *= -1;
        xVelocity = Mathf.Sin(Mathf.Deg2Rad * (angle - sparkOffset * 0.25f)) * -sparkVelocity;
        yVelocity = Mathf.Cos(Mathf.Deg2Rad * (angle - sparkOffset * 0.25f)) * sparkVelocity;
        Spark sparkObject2 = (Spark)FPStage.CreateStageObject(Spark.classID,
                position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * sparkOffset + xVelocity,
                position.y + Mathf.Sin(Mathf.Deg2Rad * angle) * sparkOffset + yVelocity);
        sparkObject2.velocity.x = xVelocity;
        sparkObject2.velocity.y = yVelocity;
        sparkObject2.scale.x = 0.5f;
        sparkObject2.scale.y = 0.5f;

        // Each shot costs 6 energy. If the player is not already in hitstun it gets attackHitstun
        // frames of hitstun.
        energy -= 6;
        if (hitStun <= 0) hitStun = attackHitstun;
    }

    /// <summary>
    /// Creates a NeeraFreeze 32 units ahead moving at 8 along the angle. Half the player's
    /// horizontal speed is added only when it points the same way, because Min and Max drop it
    /// otherwise. No gravity, explodeTimer 120, and all energy is spent.
    /// </summary>
    public void Action_NeeraFreeze(AudioClip sound)
    {
        NeeraFreeze stageObject;

        if (direction == FPDirection.FACING_LEFT)
        {
            stageObject = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID,
                position.x - Mathf.Cos(Mathf.Deg2Rad * angle) * 32 + Mathf.Sin(Mathf.Deg2Rad * angle) * 8,
                position.y + Mathf.Cos(Mathf.Deg2Rad * angle) * 8 - Mathf.Sin(Mathf.Deg2Rad * angle) * 32);
            stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * -8;
            stageObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * -8;
            stageObject.velocity.x += Mathf.Min(0, velocity.x * 0.5f);
        }
        else
        {
            stageObject = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID,
                position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * 32 + Mathf.Sin(Mathf.Deg2Rad * angle) * 8,
                position.y + Mathf.Cos(Mathf.Deg2Rad * angle) * 8 + Mathf.Sin(Mathf.Deg2Rad * angle) * 32);
            stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8;
            stageObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8;
            stageObject.velocity.x += Mathf.Max(0, velocity.x * 0.5f);
        }
        stageObject.direction = direction;
        stageObject.angle = angle;
        stageObject.gravityStrength = 0;
        stageObject.explodeTimer = 120;
        stageObject.parentObject = this;
        stageObject.faction = faction;

        energy = 0;
        Action_PlaySoundUninterruptable(sound);
    }

    /// <summary>
    /// A dashSpeed of 0 halves both ground and air speed. Otherwise dashSpeed is added in the
    /// facing direction to groundVel on the ground or to velocity.x in the air.
    /// </summary>
    public void Action_ForwardDash(float dashSpeed)
    {
        if (dashSpeed == 0)
        {
            groundVel *= 0.5f;
            velocity.x *= 0.5f;
        }
        else if (direction == FPDirection.FACING_RIGHT)
        {
            if (onGround) groundVel += dashSpeed;
            else velocity.x += dashSpeed;
        }
        else
        {
            if (onGround) groundVel -= dashSpeed;
            else velocity.x -= dashSpeed;
        }
    }

    /// <summary>
    /// Keeps the stronger of the current and requested shake.
    /// </summary>
    public void Action_ScreenShake(float intensity)
    {
        screenShake = Mathf.Max(screenShake, intensity);
    }

    /// <summary>
    /// Writes fixed water or land physics values, not the character's own inspector values. Leaving
    /// the water while swimming pops the player out at 9 upward and marks the mid-air ability as
    /// used.
    /// </summary>
    public void Action_SetWaterFlag(bool underwater)
    {
        if (underwater)
        {
            acceleration = 0.0853125f;
            airAceleration = acceleration * 2.0f;
            topSpeed = 6;
            jumpStrength = 9;
            jumpRelease = 3;
            // Entering water halves vertical speed once.
            velocity.y *= 0.5f;
        }
        else
        {
            acceleration = 0.110625f;
            airAceleration = acceleration * 2.0f;
            topSpeed = 7.5f;
            jumpStrength = 10.5f;
            jumpRelease = 4.5f;

            // Only the swimming state is converted. Other states keep running with the land
            // physics.
            if (state == new FPObjectState(State_Swimming))
            {
                state = new FPObjectState(State_InAir);
                velocity.y = 9;
                SetPlayerAnimation("Jumping");

                jumpAbilityFlag = false;
            }
        }

        inWater = underwater;
    }

    /// <summary>
    /// Plays on the attack channel, which Action_StopSound can cut. The check on this stops calls
    /// after the object is destroyed, where Unity's overloaded == reports null.
    /// </summary>
    public void Action_PlaySound(AudioClip sfxClip)
    {
        if (sfxClip == null) return;
        if (this == null) return;
        audioChannel[CHANNEL_ATTACKSFX].PlayOneShot(sfxClip);
    }

    /// <summary>
    /// Plays on the channel nothing here stops, so jump, hurt and boost sounds always finish.
    /// </summary>
    public void Action_PlaySoundUninterruptable(AudioClip sfxClip)
    {
        if (sfxClip == null) return;
        if (this == null) return;
        audioChannel[CHANNEL_SFX].PlayOneShot(sfxClip);
    }

    public void Action_PlaySoundCarolAttack()
    {
        AudioClip[] sfxClip = new AudioClip[3];
        sfxClip[0] = sfxCarolAttack1;
        sfxClip[1] = sfxCarolAttack2;
        sfxClip[2] = sfxCarolAttack3;
        // Random.Range with int bounds excludes the maximum, so the index is 0 to 2.
        int x = Random.Range(0, sfxClip.Length);

        if (sfxClip[x] == null) return;
        if (this == null) return;
        audioChannel[CHANNEL_ATTACKSFX].PlayOneShot(sfxClip[x]);
    }

    public void Action_StopSound()
    {
        audioChannel[CHANNEL_ATTACKSFX].Stop();
    }

    /// <summary>
    /// Stopping first means only one voice line plays at a time, and a new line cuts the current
    /// one.
    /// </summary>
    public void Action_PlayVoice(AudioClip voiceClip)
    {
        if (isTalking || voiceClip == null) return;
        if (this == null) return;

        audioChannel[CHANNEL_VOICE].Stop();
        audioChannel[CHANNEL_VOICE].PlayOneShot(voiceClip);
    }

    /// <summary>
    /// Looks up a voice pool by name and plays a random entry. An unknown name only stops the
    /// current voice. Every pool that is used must hold at least one clip, since Random.Range(0, 0)
    /// returns 0.
    /// </summary>
    public void Action_PlayVoiceArray(string voiceArray)
    {
        if (isTalking || voiceArray == null) return;
        if (this == null) return;

        audioChannel[CHANNEL_VOICE].Stop();

        switch (voiceArray)
        {
            case "Attack":
                int random = Random.Range(0, vaAttack.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaAttack[random]);
                break;
            case "HardAttack":
                random = Random.Range(0, vaHardAttack.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaHardAttack[random]);
                break;
            case "SpecialA":
                random = Random.Range(0, vaSpecialA.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialA[random]);
                break;
            case "SpecialB":
                random = Random.Range(0, vaSpecialB.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[random]);
                break;
            case "Clear":
                random = Random.Range(0, vaClear.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaClear[random]);
                break;
            case "ItemGet":
                random = Random.Range(0, vaItemGet.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaItemGet[random]);
                break;
        }
    }

    public void Action_StopVoice()
    {
        audioChannel[CHANNEL_VOICE].Stop();
    }
    #endregion

    //Attack stats.
    void AttackStats_Idle()
    {
        // Base stats with no knockback, used by default and during Lilac's boost windup.
        attackPower = 2;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = 0;
        attackKnockback.y = 0;
        attackSfx = 5;
    }
    /// <summary>
    /// Knockback x is 1.5 times current horizontal speed with a floor of 4.5, signed by facing, and
    /// y is half the vertical speed. Running at 6 facing left gives (-9, vy/2), and standing still
    /// gives (±4.5, 0). Lilac's uppercut uses these stats too.
    /// </summary>
    void AttackStats_HairWhip()
    {
        attackPower = 3;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x*1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y*0.5f;
        attackSfx = 5;
    }
    /// <summary>
    /// Knockback x is left unsigned here with a floor of 1.5. On the ground there is no vertical
    /// knockback.
    /// </summary>
    void AttackStats_Cyclone()
    {
        attackPower = 2;
        attackHitstun = 3;
        attackEnemyInvTime = 6;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 1.5f);
        if(onGround) attackKnockback.y = 0;
        else attackKnockback.y = velocity.y*0.5f;
        attackSfx = 4;
    }
    /// <summary>
    /// Lilac's heaviest hit at power 5, with the same knockback formula as the hair whip.
    /// </summary>
    void AttackStats_Dragonboost()
    {
        attackPower = 5;
        attackHitstun = 4;
        attackEnemyInvTime = 6;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 6;
    }
    /// <summary>
    /// Knockback follows the motion directly: half the horizontal speed and all the vertical speed,
    /// so a falling kick pushes the target down.
    /// </summary>
    void AttackStats_Divekick()
    {
        attackPower = 2;
        attackHitstun = 4;
        attackEnemyInvTime = 6;
        attackKnockback.x = velocity.x * 0.5f;
        attackKnockback.y = velocity.y;
        attackSfx = 5;
    }
    /// <summary>
    /// Same values as the hair whip, used for every step of Carol's punch combo.
    /// </summary>
    void AttackStats_CarolPunch()
    {
        attackPower = 3;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 5;
    }
    /// <summary>
    /// Enemy invincibility of 15, the longest here, with only half the horizontal speed as
    /// knockback.
    /// </summary>
    void AttackStats_CarolShadowJump()
    {
        attackPower = 5;
        attackHitstun = 4;
        attackEnemyInvTime = 15;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 0.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 5;
    }
    /// <summary>
    /// Used by both the roll and the disc warp. The knockback floor is 6.
    /// </summary>
    void AttackStats_CarolRoll()
    {
        attackPower = 2;
        attackHitstun = 3;
        attackEnemyInvTime = 6;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 6f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 7;
    }
    /// <summary>
    /// Milla's grounded combo stats, the same as the hair whip's.
    /// </summary>
    void AttackStats_MillaGroundAttack()
    {
        attackPower = 3;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 5;
    }
    /// <summary>
    /// Hitstun and enemy invincibility are both 2, so repeated hits can land quickly.
    /// </summary>
    void AttackStats_MillaAirAttack()
    {
        attackPower = 2;
        attackHitstun = 2;
        attackEnemyInvTime = 2;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 4;
    }
    /// <summary>
    /// Power 4 with the standard knockback, used for the neutral attack, its loops and the freeze.
    /// </summary>
    void AttackStats_NeeraNeutral()
    {
        attackPower = 4;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 5;
    }
    /// <summary>
    /// Power 6 with a knockback floor of 7, used for the forward attack and the special-up clips.
    /// </summary>
    void AttackStats_NeeraForward()
    {
        attackPower = 6;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 7f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 5;
    }
    /// <summary>
    /// Knockback x uses full speed rather than 1.5 times it. 7 is added upward, launching the
    /// target.
    /// </summary>
    void AttackStats_NeeraUp()
    {
        attackPower = 3;
        attackHitstun = 3;
        attackEnemyInvTime = 4;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f + 7f;
        attackSfx = 4;
    }
    /// <summary>
    /// Power 10, with knockback pushed 10 downward.
    /// </summary>
    void AttackStats_NeeraDown()
    {
        attackPower = 10;
        attackHitstun = 5;
        attackEnemyInvTime = 10;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f - 10f;
        attackSfx = 6;
    }

    #region FSM States
    /// <summary>
    /// Spawn state. For the object named Player 1 it pins position to the checkpoint each frame,
    /// then hands over to State_InAir after more than 8 units of genericTimer. Each pinned frame
    /// also raises the stored checkpoint by 1, so the player climbs a unit per frame while waiting.
    /// </summary>
    public void State_Init()
    {
        //All characters begin where the checkpoint is.
        if(name == "Player 1")
        {
            position = FPStage.checkpointPos;
            FPStage.checkpointPos.y++;
        }

        genericTimer += FPStage.deltaTime;

        if (genericTimer > 8)
        {
            genericTimer = 0;
            state = new FPObjectState(State_InAir);
        }
    }

    /// <summary>
    /// Main grounded state. It updates push detection, runs ground physics, then picks jump, look
    /// up, crouch or a movement animation, and finally lets the character's ground move set
    /// override that choice. Leaving the ground switches to State_InAir and applies gravity in the
    /// same frame.
    /// </summary>
    public void State_Ground()
    {
        if (input.left || input.right)
        {
            // Pushing means holding a direction while speed stays under 0.25. Any other frame
            // resets the count.
            if (Mathf.Abs(groundVel) < 0.25f)
            {
                pushTimer += FPStage.deltaTime;
            }
            else pushTimer = 0;
        }
        else pushTimer = 0;

        //Apply ground forces.
        ApplyGroundForces();

        if (onGround)
        {
            // Angles within 5 degrees of flat snap to 0, so the sprite does not jitter on nearly
            // level ground.
            if (groundAngle > 5 && groundAngle < 355)
            {
                angle = groundAngle;
            }
            else
            {
                angle = 0;
            }

            // Standing on the ground clears both the release cut and the used air ability.
            jumpReleaseFlag = false;
            jumpAbilityFlag = false;

            // Operator precedence makes this jumpPress || (jumpBuffer > 0 && jumpHold). A press up
            // to 3 frames before landing still jumps if the button is still held.
            bool playerJump = input.jumpPress || jumpBuffer > 0 && input.jumpHold;

            // Jumping
            if (playerJump)
            {
                SetPlayerAnimation("Jumping");
                Action_Jump();
            }
            // Looking up
            else if (input.up && groundVel == 0 && currentAnimation != "Sit" && currentAnimation != "Sit_Loop")
            {
                // Looking up needs groundVel of exactly 0. Crouching allows up to speed 3 with no
                // direction held. Neither can start while sitting.
                SetPlayerAnimation("LookUp");
                genericTimer = 0;
                state = new FPObjectState(State_LookUp);

                idleTimer = 0;
            }
            else if (input.down && !input.left && !input.right && Mathf.Abs(groundVel) <= 3 && currentAnimation != "Sit" && currentAnimation != "Sit_Loop")
            {
                SetPlayerAnimation("Crouching");
                genericTimer = 0;
                state = new FPObjectState(State_Crouching);

                idleTimer = 0;
            }
            else
            {
                // Priority among ground animations: pushing, then skidding, then idle handling at
                // groundVel 0, then walk or run by speed.
                if (pushTimer >= 2)
                {
                    SetPlayerAnimation("Pushing");

                    idleTimer = 0;
                }
                else if (skidTimer > 0)
                {
                    skidTimer -= FPStage.deltaTime;
                    SetPlayerAnimation("Skidding");

                    // Dust spawns while skidTimer mod 2.5 is above 1, which is 60 percent of each
                    // 2.5-frame cycle.
                    if (Mathf.Repeat(skidTimer, 2.5f) > 1)
                    {
                        Dust dustObject = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y);
                        dustObject.parentObject = this;
                        dustObject.xOffset = 0;
                        dustObject.yOffset = -32;
                        dustObject.velocity = new Vector2(0, 0);
                        dustObject.scale = new Vector3(1, 1, 1);
                    }
                }
                else if (groundVel == 0)
                {
                    //Idle routine.
                    runThreshold = topSpeed;

                    // While an IdlePose clip plays nothing else happens until it finishes, then
                    // Idle resumes. Lilac's child restarts its loop at 0 so the two line up.
                    if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose1") ||
                        animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose2") ||
                        animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose3") ||
                        animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose4"))
                    {
                        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            SetPlayerAnimation("Idle");

                            if (childAnimator != null && characterID == FPCharacterID.LILAC)
                            {
                                childAnimator.Play("Idle_Loop", -1, 0);
                            }
                        }
                    }
                    else
                    {
                        if ((!animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose1") &&
                        !animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose2") &&
                        !animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose3") &&
                        !animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose4")) && currentAnimation != "Sit" && currentAnimation != "Sit_Loop")
                        {
                            // Negative idleTimer is the fight stance after an attack. Milla enters
                            // through FightStance_In, the others go straight to FightStance.
                            if (idleTimer < 0)
                            {
                                if (currentAnimation != "FightStance" && currentAnimation != "FightStance_In")
                                {
                                    if (characterID == FPCharacterID.MILLA) SetPlayerAnimation("FightStance_In");
                                    else SetPlayerAnimation("FightStance");
                                }
                                else if (currentAnimation == "FightStance_In")
                                {
                                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                                    {
                                        SetPlayerAnimation("FightStance");
                                    }
                                }
                            }
                            else
                            {
                                // After the stance time runs out the stance clip finishes first.
                                // Milla then leaves through FightStance_Out, the others return to
                                // Idle.
                                if (idleTimer >= 0 && currentAnimation == "FightStance")
                                {
                                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                                    {
                                        if (characterID != FPCharacterID.MILLA) SetPlayerAnimation("Idle");
                                        else SetPlayerAnimation("FightStance_Out");
                                    }
                                }
                                else if (currentAnimation == "FightStance_Out")
                                {
                                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                                    {
                                        SetPlayerAnimation("Idle");
                                    }
                                }
                                else if (currentAnimation != "FightStance" && currentAnimation != "FightStance_Out")
                                {
                                    //Play idle animation.
                                    SetPlayerAnimation("Idle");
                                    // Idle time only builds up while the plain Idle clip is
                                    // current.
                                    idleTimer += FPStage.deltaTime;

                                    //Play loop for child.
                                    if (childAnimator != null)
                                    {
                                        if (childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Loop"))
                                        {
                                            if (!childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                                            {
                                                // Keeps the child's Idle_Loop in step with the body
                                                // by seeking it to the body's normalized time plus
                                                // 0.025.
                                                childAnimator.Play("Idle_Loop", -1, animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.025f);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //Play special idle animations if we've been idle.
                    if (idleTimer > (60 * 10))
                    {
                        // After idleTimer passes 600 the next pose plays and the timer restarts.
                        // With idlePoses 4 the order is 1, 2, 3, 4, then 1, 3, 1, 3 by parity.
                        idleTimer = 0;
                        nextIdlePose++;
                        int nextPose = nextIdlePose;
                        if (nextPose > idlePoses)
                        {
                            if (nextPose % 2 == 1) nextPose = 1;
                            else nextPose = 3;
                        }
                        SetPlayerAnimation("IdlePose" + nextPose);
                        if (childAnimator != null)
                        {
                            childAnimator.Play("IdlePose" + nextPose);
                        }
                    }

                    //Reset sprite angle if it's a bit tilted.
                    if (!mustRotate)
                    {
                        // Tilt within 3 degrees of flat is cleared unless mustRotate is forcing
                        // rotation.
                        if (angle < 3 || angle > 357)
                        {
                            angle = 0;
                        }
                    }
                }
                else
                {
                    //Cap the idle timer for when we move again.
                    idleTimer = Mathf.Min(idleTimer, 0);

                    //Determine which animation to play depending if we're going left or right.
                    if (groundVel > 0)
                    {
                        //Moonwalk animation
                        if (direction == FPDirection.FACING_LEFT && input.right && !input.left)
                        {
                            // Moving right while facing left and holding only right: Lilac plays
                            // Moonwalk, and the others simply turn to face right.
                            if (characterID == FPCharacterID.LILAC)
                            {
                                SetPlayerAnimation("Moonwalk");
                                // Moonwalk clip speed changes by 1/8 per unit of speed above or
                                // below topSpeed.
                                animator.speed = 1.0f + (groundVel - topSpeed) * 0.125f;
                                runThreshold = topSpeed - 1;
                            }
                            else
                            {
                                direction = FPDirection.FACING_RIGHT;
                            }
                        }
                        else if (characterID == FPCharacterID.BIKECAROL && input.down)
                        {
                            SetPlayerAnimation("Crouching");
                        }
                        else if (groundVel > 14)
                        {
                            // Above 14 the TopSpeed clip plays, whatever this character's topSpeed
                            // is.
                            SetPlayerAnimation("TopSpeed");
                        }
                        else if (groundVel < runThreshold)
                        {
                            SetPlayerAnimation("Walking");
                            // Walking clip speed rises with speed: at 2 the clip runs at 1.5x. The
                            // bike keeps clip speed 1.
                            if (characterID != FPCharacterID.BIKECAROL)
                            {
                                animator.speed = 1.0f + (groundVel) * 0.25f;
                            }
                            runThreshold = topSpeed;
                        }
                        else
                        {
                            // Running clip speed is 1 at topSpeed, plus 1/8 per unit beyond it.
                            // Inside the hysteresis band just below topSpeed it drops below 1, so
                            // at topSpeed 7.5 and speed 7 it is 0.9375.
                            SetPlayerAnimation("Running");
                            if (characterID != FPCharacterID.BIKECAROL)
                            {
                                animator.speed = 1.0f + (groundVel - topSpeed) * 0.125f;
                            }
                            runThreshold = topSpeed - 1;
                        }
                    }
                    else
                    {
                        //Moonwalk animation
                        if (direction == FPDirection.FACING_RIGHT && input.left && !input.right)
                        {
                            if (characterID == FPCharacterID.LILAC)
                            {
                                SetPlayerAnimation("Moonwalk");
                                animator.speed = 1.0f + (-groundVel - topSpeed) * 0.125f;
                                runThreshold = topSpeed - 1;
                            }
                            else
                            {
                                direction = FPDirection.FACING_LEFT;
                            }
                        }
                        else if (characterID == FPCharacterID.BIKECAROL && input.down)
                        {
                            SetPlayerAnimation("Crouching");
                        }
                        else if (groundVel < -14)
                        {
                            SetPlayerAnimation("TopSpeed");
                        }
                        else if (groundVel > -runThreshold)
                        {
                            SetPlayerAnimation("Walking");
                            if (characterID != FPCharacterID.BIKECAROL)
                            {
                                animator.speed = 1.0f + (groundVel) * -0.25f;
                            }
                            runThreshold = topSpeed;
                        }
                        else
                        {
                            SetPlayerAnimation("Running");
                            if (characterID != FPCharacterID.BIKECAROL)
                            {
                                animator.speed = 1.0f + (-groundVel - topSpeed) * 0.125f;
                            }
                            runThreshold = topSpeed - 1;
                        }
                    }
                }

                // Character move sets run last and may replace the state or animation chosen above
                // in the same frame.
                switch (characterID)
                {
                    case FPCharacterID.LILAC: Action_Lilac_GroundMoves(); break;
                    case FPCharacterID.CAROL: Action_Carol_GroundMoves(); break;
                    case FPCharacterID.BIKECAROL: Action_Carol_GroundMoves(); break;
                    case FPCharacterID.MILLA: Action_Milla_GroundMoves(); break;
                    case FPCharacterID.NEERA: Action_Neera_GroundMoves(); break;
                }
            }
        }
        else
        {
            // Left the ground: skid and push are cleared, the next frame runs State_InAir, and
            // gravity is applied in this frame too.
            skidTimer = 0;
            pushTimer = 0;
            state = new FPObjectState(State_InAir);
            
            ApplyGravityForce();
        }

        // The child animator copies whatever speed the body ended the frame with.
        SetChildAnimatorSpeed(animator.speed);
    }

    /// <summary>
    /// Airborne physics and landing. Air control and gravity come first, then animation fix-ups,
    /// the jump release cut and the character's air moves. A grounded frame switches to
    /// State_Ground.
    /// </summary>
    public void State_InAir()
    {
        //Apply air forces.
        ApplyAirForces();

        //Apply gravity.
        ApplyGravityForce();

        //Test if player is on the ground.
        if (!onGround)
        {
            //Insert landing animation.
            if (currentAnimation == "Spring")
            {
                // After a spring, once moving down it switches to the second half of Jumping.
                // While rising the clip speeds up with upward speed, capped at 3x, so vy 8 gives
                // 2.25.
                if (velocity.y < 0)
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
                else
                {
                    animator.speed = 0.25f + velocity.y * 0.25f;
                    if (animator.speed > 3.0f)
                    {
                        animator.speed = 3.0f;
                    }
                }
            }
            else
            {
                // Falling into water faster than 2 switches to swimming and skips the rest of the
                // frame.
                if (inWater && velocity.y < -2)
                {
                    state = new FPObjectState(State_Swimming);
                    return;
                }

                // Ground and hanging clips left over after walking off a ledge are replaced by the
                // falling half of Jumping. Clips not listed keep playing.
                if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed"
                    || currentAnimation == "Moonwalk" || currentAnimation == "Idle" || currentAnimation == "FightStance"
                    || currentAnimation == "Hanging" || currentAnimation == "Shimmy")
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
                else if (currentAnimation == "Skidding" || currentAnimation == "ClimbingTop" || currentAnimation == "FightStance_In" || currentAnimation == "FightStance_Out")
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
                else if (currentAnimation == "AirAttackNeutral_Loop" || currentAnimation == "Crouching")
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
            }

            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                // Cuts upward speed to jumpRelease once per jump when jump is let go. Example: vy
                // 9 with jumpRelease 4.5 becomes 4.5.
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }

            switch (characterID)
            {
                case FPCharacterID.LILAC: Action_Lilac_AirMoves(); break;
                case FPCharacterID.CAROL: Action_Carol_AirMoves(); break;
                case FPCharacterID.BIKECAROL: Action_Carol_AirMoves(); break;
                case FPCharacterID.MILLA: Action_Milla_AirMoves(); break;
                case FPCharacterID.NEERA: Action_Neera_AirMoves(); break;
            }
        }
        else
        {
            skidTimer = 0;
            state = new FPObjectState(State_Ground);
        }
    }

    /// <summary>
    /// Left and right are cleared so ground physics treats the player as idle. After 15 frames of
    /// holding up the camera looks up if this is its player. Jump is allowed, and letting go of up
    /// returns to State_Ground.
    /// </summary>
    public void State_LookUp()
    {
        input.left = false;
        input.right = false;

        //Apply ground forces.
        ApplyGroundForces();

        //test if player is on the ground.
        if (onGround)
        {
            angle = groundAngle;

            //Revert back to normal animation.
            if (!input.up)
            {
                genericTimer = 0;
                state = new FPObjectState(State_Ground);
            }
            else
            {
                if (genericTimer >= 15)
                {
                    // Only the followed player moves the camera.
                    if (FPCamera.stageCamera.targetPlayer == this)
                    {
                        FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
                    }
                }
                else genericTimer += FPStage.deltaTime;

                if (input.jumpPress)
                {
                    Action_Jump();
                }
            }

            // The move set runs only while grounded here. Walking off the edge goes straight to
            // State_InAir.
            switch (characterID)
            {
                case FPCharacterID.LILAC: Action_Lilac_GroundMoves(); break;
                case FPCharacterID.CAROL: Action_Carol_GroundMoves(); break;
                case FPCharacterID.BIKECAROL: Action_Carol_GroundMoves(); break;
                case FPCharacterID.MILLA: Action_Milla_GroundMoves(); break;
                case FPCharacterID.NEERA: Action_Neera_GroundMoves(); break;
            }
        }
        else
        {
            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            state = new FPObjectState(State_InAir);
        }
    }

    /// <summary>
    /// Crouch: after 60 frames the camera looks down, and Milla switches to Crouching_Pose once
    /// genericTimer passes 180. Carol is left out of the plain jump because her ground move set
    /// turns crouch plus jump into a pounce. The move set runs even on the frame the player falls
    /// off.
    /// </summary>
    public void State_Crouching()
    {
        input.left = false;
        input.right = false;

        //Test if player is on the ground.
        ApplyGroundForces();

        if (onGround)
        {
            angle = groundAngle;

            //Revert back to normal animation.
            if (!input.down)
            {
                genericTimer = 0;
                state = new FPObjectState(State_Ground);
            }
            else
            {
                if (genericTimer >= 60)
                {
                    if (FPCamera.stageCamera.targetPlayer == this)
                    {
                        FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookDownSize;
                    }
                    if (characterID == FPCharacterID.MILLA)
                    {
                        if (genericTimer > 180 && currentAnimation != "Crouching_Pose")
                        {
                            SetPlayerAnimation("Crouching_Pose");
                        }
                        else genericTimer += FPStage.deltaTime;
                    }
                }
                else genericTimer += FPStage.deltaTime;

                if (characterID != FPCharacterID.CAROL)
                {
                    if (input.jumpPress)
                    {
                        Action_Jump();
                    }
                }
            }
        }
        else
        {
            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            state = new FPObjectState(State_InAir);
        }

        switch (characterID)
        {
            case FPCharacterID.LILAC: Action_Lilac_GroundMoves(); break;
            case FPCharacterID.CAROL: Action_Carol_GroundMoves(); break;
            case FPCharacterID.BIKECAROL: Action_Carol_GroundMoves(); break;
            case FPCharacterID.MILLA: Action_Milla_GroundMoves(); break;
            case FPCharacterID.NEERA: Action_Neera_GroundMoves(); break;
        }
    }

    /// <summary>
    /// Ladder or pole: horizontal motion and tilt are zeroed, vertical speed is +climbingSpeed,
    /// -climbingSpeed or 0 from up and down, and Milla's energy stays full. Holding down while on
    /// the ground leaves for State_Ground.
    /// </summary>
    public void State_LadderClimb()
    {
        velocity.x = 0;
        angle = 0;

        if (characterID == FPCharacterID.MILLA)
        {
            energy = 100;
        }

        //climb our player.
        if (input.up)
        {
            SetPlayerAnimation("ClimbingUp");
            velocity.y = climbingSpeed;
        }
        else if (input.down)
        {
            if(onGround)
            {
                state = new FPObjectState(State_Ground);
                return;
            }
            SetPlayerAnimation("ClimbingDown");
            velocity.y = -climbingSpeed;
        }
        else
        {
            SetPlayerAnimation("ClimbingIdle");
            velocity.y = 0;
        }

        // onGround is cleared every frame. Only ground contact found by the next movement step
        // lets the down check above end the climb.
        onGround = false;

        //Jump off the pole.
        if (input.jumpPress)
        {
            // Jumping off gives ±2 of ground speed toward the held direction, which Action_Jump
            // turns into horizontal velocity. With down held the player just drops, and
            // State_InAir runs at once.
            if(input.left)
            {
                groundVel = -2.0f;
            }
            else if(input.right)
            {
                groundVel = 2.0f;
            }
            else
            {
                groundVel = 0;
            }

            if (input.down)
            {
                velocity.y = 0;

                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                State_InAir();
            }
            else
            {
                velocity.y = 0;

                Action_Jump();
            }
        }
    }

    /// <summary>
    /// Climb-over at the top of a ladder. genericTimer is increased and then tested against 0, so
    /// with a positive deltaTime the branch runs on the first frame. The player is lifted by
    /// halfHeight, the camera look offset is lowered by the same amount, terrain collision is
    /// restored and ground state resumes.
    /// </summary>
    public void State_LadderTop()
    {
        velocity.x = 0;
        velocity.y = 0;
        groundVel = 0;
        angle = 0;
        onGround = true;

        SetPlayerAnimation("ClimbingTop");

        genericTimer += FPStage.deltaTime;
        if (genericTimer > 0)
        {
            genericTimer = 0;

            position.y += halfHeight;
            FPCamera.stageCamera.lookOffsetY -= halfHeight;
            groundVel = 0;

            terrainCollision = true;
            state = new FPObjectState(State_Ground);            
        }
        else terrainCollision = false; //Our player will pop past the wall when they reach the top otherwise
    }

    /// <summary>
    /// Hanging from a gimmick: position follows targetGimmick plus gimmickOffset, left and right
    /// shimmy at 5 per frame until an edge flag stops them, and jump or guard lets go.
    /// </summary>
    public void State_Hanging()
    {
        velocity.x = 0;
        velocity.y = 0;

        if (characterID == FPCharacterID.MILLA)
        {
            energy = 100;
        }

        if (targetGimmick != null)
        {
            position.x = targetGimmick.position.x + gimmickOffset.x;
            position.y = targetGimmick.position.y + gimmickOffset.y;
        }

        angle = 0;
        groundAngle = 0;
        // The child is straightened only when a child animator exists.
        if (childAnimator != null) childSprite.angle = 0;

        if (input.left) direction = FPDirection.FACING_LEFT;
        else if (input.right) direction = FPDirection.FACING_RIGHT;

        if (input.right && !hangingRightEdge)
        {
            SetPlayerAnimation("Shimmy");
            gimmickOffset.x += 5 * FPStage.deltaTime;

            hangingLeftEdge = false;
        }
        else if (input.left && !hangingLeftEdge)
        {
            SetPlayerAnimation("Shimmy");
            gimmickOffset.x -= 5 * FPStage.deltaTime;

            hangingRightEdge = false;
        }
        else
        {
            SetPlayerAnimation("Hanging");
            if (childAnimator != null)
            {
                if (childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hanging_Loop"))
                {
                    if (!childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hanging"))
                    {
                        // The child's Hanging_Loop is seeked to the body's normalized time plus
                        // 0.365, keeping the two aligned.
                        childAnimator.Play("Hanging_Loop", -1, animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.365f);
                    }
                }
            }
        }

        // Forced airborne each frame so ground detection does not end the hang.
        onGround = false;

        if (input.jumpPress || input.guardPress)
        {
            targetGimmick = null;
            gimmickOffset = new Vector2(0, 0);

            if (input.left)
            {
                groundVel = -2.0f;
            }
            else if (input.right)
            {
                groundVel = 2.0f;
            }
            else
            {
                groundVel = 0;
            }

            // Down or guard drops straight off at -2 and skips the jump. Otherwise it is a normal
            // jump. barTimer is set to 10 either way.
            if (input.down || input.guardPress)
            {
                state = new FPObjectState(State_InAir);
                velocity.y = -2;

                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            }
            else
            {
                Action_Jump();
            }

            barTimer = 10;
        }
    }

    /// <summary>
    /// Water movement: air control sideways, water forces up and down, upright rotation, and clip
    /// speed of 0.75 plus a quarter of vertical speed. The air move sets still run, and touching
    /// ground returns to State_Ground.
    /// </summary>
    public void State_Swimming()
    {
        //Apply air forces.
        ApplyAirForces();

        //Apply water forces.
        ApplyWaterForces();

        //Apply our sprite angles.
        RotatePlayerUpright();

        SetPlayerAnimation("Swimming");
        // Example: vy -3 gives a clip speed of 1.5.
        animator.speed = 0.75f + Mathf.Abs(velocity.y * 0.25f);

        //Test if player is on the ground.
        if (!onGround)
        {
            switch (characterID)
            {
                case FPCharacterID.LILAC: Action_Lilac_AirMoves(); break;
                case FPCharacterID.CAROL: Action_Carol_AirMoves(); break;
                case FPCharacterID.BIKECAROL: Action_Carol_AirMoves(); break;
                case FPCharacterID.MILLA: Action_Milla_AirMoves(); break;
                case FPCharacterID.NEERA: Action_Neera_AirMoves(); break;
            }
        }
        else
        {
            state = new FPObjectState(State_Ground);
        }
    }

    /// <summary>
    /// Guard pose held until its clip ends, then back to ground or air. Meanwhile the player keeps
    /// moving, except that the standing Guard clip locks left and right, and can jump into
    /// GuardAir. The clip never runs slower than normal, so a slowed animator cannot stretch the
    /// guard.
    /// </summary>
    public void State_Guard()
    {
        //Apply jump release.
        if (!input.jumpHold && jumpReleaseFlag)
        {
            jumpReleaseFlag = false;

            if (velocity.y > jumpRelease)
            {
                velocity.y = jumpRelease;
            }
        }

        animator.speed = Mathf.Max(1.0f, animator.speed);
        if (childAnimator != null) childAnimator.speed = Mathf.Max(1.0f, childAnimator.speed);

        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            if (onGround)
            {
                state = new FPObjectState(State_Ground);
                // Milla resumes Running at Running_Loop when fast, or FightStance if stance time
                // remains. For the others State_Ground picks the next animation.
                if (characterID == FPCharacterID.MILLA && groundVel >= runThreshold)
                {
                    SetPlayerAnimation("Running");
                    animator.Play("Running_Loop");
                }
                else if (characterID == FPCharacterID.MILLA && idleTimer < 0)
                {
                    SetPlayerAnimation("FightStance");
                }
            }
            else
            {
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = new FPObjectState(State_InAir);
            }
        }

        if (onGround)
        {
            // A jump keeps the guard state and switches to GuardAir halfway in.
            if (input.jumpPress)
            {
                Action_SoftJump();
                SetPlayerAnimation("GuardAir", 0.5f, 0.5f);
            }
            if (currentAnimation == "Guard")
            {
                input.left = false;
                input.right = false;
            }
            if (characterID == FPCharacterID.MILLA)
            {
                energy = 100;
            }
            ApplyGroundForces();
            angle = groundAngle;
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();

            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                // After gravity, water forces and this extra 0.3, the fall is capped at 4.5.
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }
    }

    /// <summary>
    /// The shield absorbs a hit. It loses a point, or breaks on its last point, the damage and
    /// knockback are thrown away, and at least 30 frames of invincibility follow. With shieldHealth
    /// 3 the third hit breaks it.
    /// </summary>
    public void Action_ShieldHurt()
    {
        if (shieldHealth > 1)
        {
            Action_PlaySoundUninterruptable(sfxShieldHit);
            shieldHealth--;
        }
        else
        {
            //Shield break.
            Action_PlaySoundUninterruptable(sfxShieldBreak);
            shieldHealth = 0;
        }
        hurtKnockbackX = 0;
        hurtKnockbackY = 0;
        healthDamage = 0;
        invincibilityTime = Mathf.Max(invincibilityTime, 30);
        ShieldHit effect = (ShieldHit)FPStage.CreateStageObject(ShieldHit.classID, position.x, position.y);
        effect.parentObject = this;
    }

    /// <summary>
    /// Resolves pending healthDamage. It is ignored while KO or invincible. With EASY_GUARDING and
    /// no cooldown, listed states guard automatically instead. Otherwise knockback and the Hit
    /// animation apply, then either KO or State_Hurt, and health is reduced last.
    /// </summary>
    public void Action_Hurt()
    {
        if (state == new FPObjectState(State_KO))
        {
            return;
        }

        if (invincibilityTime > 0)
        {
            healthDamage = 0;
            return;
        }

        //Optionally easy guarding.
        else if (IsPowerupActive(FPPowerup.EASY_GUARDING) && guardTime <= 0)
        {
            // Easy guarding fakes a guard press and runs the move set now, so the move set's own
            // guard branch can answer the hit. The damage is dropped even if the move set does
            // something else with the frame.
            if (state == new FPObjectState(State_Ground) ||
                state == new FPObjectState(State_InAir) ||
                state == new FPObjectState(State_LookUp) ||
                state == new FPObjectState(State_Crouching) ||
                state == new FPObjectState(State_Swimming) ||
                state == new FPObjectState(State_Lilac_Cyclone) ||
                (state == new FPObjectState(State_Lilac_Uppercut) && !onGround) ||
                state == new FPObjectState(State_Lilac_DivekickPt2) ||
                (state == new FPObjectState(State_Carol_Roll) && onGround) ||
                state == new FPObjectState(State_Milla_ShieldRelease) ||
                state == new FPObjectState(State_Milla_Dig) ||
                state == new FPObjectState(State_Milla_Float))
            {
                input.guardPress = true;
                healthDamage = 0;

                if (!onGround)
                {
                    switch (characterID)
                    {
                        case FPCharacterID.LILAC: Action_Lilac_AirMoves(); break;
                        case FPCharacterID.CAROL: Action_Carol_AirMoves(); break;
                        case FPCharacterID.BIKECAROL: Action_Carol_AirMoves(); break;
                        case FPCharacterID.MILLA: Action_Milla_AirMoves(); break;
                        case FPCharacterID.NEERA: Action_Neera_AirMoves(); break;
                    }
                }
                else
                {
                    switch (characterID)
                    {
                        case FPCharacterID.LILAC: Action_Lilac_GroundMoves(); break;
                        case FPCharacterID.CAROL: Action_Carol_GroundMoves(); break;
                        case FPCharacterID.BIKECAROL: Action_Carol_GroundMoves(); break;
                        case FPCharacterID.MILLA: Action_Milla_GroundMoves(); break;
                        case FPCharacterID.NEERA: Action_Neera_GroundMoves(); break;
                    }
                }
                return;
            }
        }

        // Keeps 75 percent of current velocity and adds the hurt knockback plus 2 upward. Velocity
        // (8, 0) with knockback (-4, 3) becomes (2, 5).
        velocity.x = velocity.x * 0.75f + hurtKnockbackX;
        velocity.y = velocity.y * 0.75f + 2 + hurtKnockbackY;

        if (!superArmor)
        {
            // Hit1 plays when the knockback pushes the way the player faces, meaning a hit from
            // behind. Hit2 plays otherwise.
            if ((direction == FPDirection.FACING_LEFT && hurtKnockbackX < 0) || (direction == FPDirection.FACING_RIGHT && hurtKnockbackX > 0))
            {
                SetPlayerAnimation("Hit1");
            }
            else
            {
                SetPlayerAnimation("Hit2");
            }
        }

        // Minimum horizontal knockback of 2 in the direction of hurtKnockbackX, or leftward when
        // it is 0.
        if (velocity.x < 1 && velocity.x > -1)
        {
            if (hurtKnockbackX > 0)
            {
                velocity.x = 2;
            }
            else
            {
                velocity.x = -2;
            }
        }
        genericTimer = 0;
        onGround = false;
        groundAngle = 0;

        // KO is decided from health before this hit's damage is subtracted below. A hit that takes
        // health to 0 or lower only knocks back, and the next hit KOs.
        if (health <= 0)
        {
            hurtKnockbackX = velocity.x;
            hurtKnockbackY = 0;
            nextAttack = 0;
            // genericTimer -20 starts State_KO's slow-motion fall. hurtKnockbackX keeps the
            // horizontal speed for the bounce later.
            genericTimer = -20;
            invincibilityTime = 200;
            state = new FPObjectState(State_KO);
            velocity.y = 8;
            velocity.x = velocity.x * 2;
            Action_PlaySoundUninterruptable(sfxKO);
            Action_PlayVoice(vaKO);

            if (lives == 0 && FPCamera.stageCamera.targetPlayer == this)
            {
                FPAudio.FadeMusic();
                FPStage.timeEnabled = false;
            }
        }
        else
        {
            hurtKnockbackX = 0;
            hurtKnockbackY = 0;

            // With super armor the current state keeps running, and the attack channel is not
            // stopped.
            if (!superArmor)
            {
                state = new FPObjectState(State_Hurt);

                Action_StopSound();
            }
            
            Action_PlaySoundUninterruptable(sfxHurt);

            // The hurt voice plays only when not already flashing from a recent hit. vaHit must
            // hold at least one clip.
            if (flashTime <= 0)
            {
                Action_StopVoice();
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaHit[Random.Range(0, vaHit.Length)]);
            }

            // At least 60 frames of invincibility and a 60-frame flash follow a normal hit.
            invincibilityTime = Mathf.Max(invincibilityTime, 60);
            flashTime = 60;
        }

        // DOUBLE_DAMAGE subtracts the damage a second time, and the pending damage is then
        // cleared.
        health -= healthDamage;
        if (IsPowerupActive(FPPowerup.DOUBLE_DAMAGE))
        {
            health -= healthDamage;
        }
        healthDamage = 0;
    }

    /// <summary>
    /// Hurt recoil with left and right locked. Physics keep running for 20 units of genericTimer,
    /// then the ground or air state resumes.
    /// </summary>
    public void State_Hurt()
    {
        input.left = false;
        input.right = false;

        //Apply ground forces.
        if (onGround)
        {
            ApplyGroundForces();
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
        }

        genericTimer += FPStage.deltaTime;
        if (genericTimer >= 20)
        {
            //Return to normal ground state.
            if (onGround)
            {
                state = new FPObjectState(State_Ground);
            }
            else
            {
                SetPlayerAnimation("Jumping", 1.0f, 0.5f);
                state = new FPObjectState(State_InAir);
            }
        }
    }

    public void State_Ball()
    {
        // Holds the player still with at least 5 frames of invincibility each frame while setting
        // attack values, with knockback signed by facing.
        invincibilityTime = Mathf.Max(invincibilityTime, 5);

        velocity.x = 0;
        velocity.y = 0;
        attackPower = 3 + Mathf.Abs(velocity.x / 7.5f);
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
    }

    public void State_KO()
    {
        // A bike KO first changes form: physics, sounds and the animator come from swapCharacter,
        // the special item is lost, the engine loops stop, and debris and an explosion spawn.
        if (characterID == FPCharacterID.BIKECAROL)
        {
            characterID = swapCharacter.characterID;

            topSpeed = swapCharacter.topSpeed;
            acceleration = swapCharacter.acceleration;
            deceleration = swapCharacter.deceleration;
            airAceleration = swapCharacter.airAceleration;
            skidDeceleration = swapCharacter.skidDeceleration;
            skidThreshold = swapCharacter.skidThreshold;
            gravityStrength = swapCharacter.gravityStrength;
            jumpStrength = swapCharacter.jumpStrength;
            jumpRelease = swapCharacter.jumpRelease;
            climbingSpeed = swapCharacter.climbingSpeed;

            sfxJump = swapCharacter.sfxJump;
            sfxSkid = swapCharacter.sfxSkid;
            sfxIdle = swapCharacter.sfxIdle;
            sfxMove = swapCharacter.sfxMove;

            swapCharacter = swapCharacter.swapCharacter;
            animator.runtimeAnimatorController = FPResources.animator[0];
            hasSpecialItem = false;
            hasSwitchedAnimators = true;

            if (childSprite != null) childSprite.childSprite.enabled = true;
            audioChannel[CHANNEL_BIKEIDLE].Stop();
            audioChannel[CHANNEL_BIKEMOVE].Stop();

            for (int d = 0; d < debrisSprites.Length; d++)
            {
                Debris stageObject = (Debris)FPStage.CreateStageObject(Debris.classID,
                    position.x,
                    position.y);
                // Debris spreads across an arc. Piece d gets a base of -8 + (d + 0.5) * 16 / n
                // plus a random -8 to 8, so four pieces have bases -6, -2, 2 and 6. Vertical speed
                // is 8 to 20 minus three quarters of the horizontal speed.
                stageObject.velocity.x = Random.Range(-8f, 8f) - 8f + (d + 0.5f) * (16f / debrisSprites.Length);
                stageObject.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(stageObject.velocity.x) * 0.75f;
                stageObject.gravityStrength = -0.7f;
                stageObject.debrisSprite = debrisSprites[d];
                stageObject.playSound = true;
            }
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
        }

        input.left = false;
        input.right = false;

        if (onGround)
        {
            //Apply ground forces.
            ApplyGroundForces();

            angle = groundAngle;
            SetPlayerAnimation("KO_Ground", 1.0f, 0.5f);
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
            // Gravity is applied twice, so a knocked-out player falls at double strength.
            ApplyGravityForce();
        }

        if (genericTimer <= 0)
        {
            // Below -1 the timer climbs and the game runs at quarter speed. It stops at about -1,
            // where normal speed returns and the revive window opens.
            if (genericTimer < -1)
            {
                genericTimer += FPStage.deltaTime;
                FPStage.SetGameSpeed(0.25f);
            }
            else FPStage.SetGameSpeed(1);

            if (!onGround)
            {
                SetPlayerAnimation("KO_Fall", 1.0f, 0.5f);
            }
            else
            {
                // Landing ends slow motion at any point and sets the timer to 1, which starts the
                // wait.
                genericTimer = 1;
                FPStage.SetGameSpeed(1);
                SetPlayerAnimation("KO_Ground", 1.0f, 0.5f);
                for (int k = 0; k < 5; k++)
                {
                    Dust effect = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y);
                    effect.parentObject = this;
                    effect.xOffset = -24 + k * 12;
                    effect.yOffset = -32;
                    effect.velocity = new Vector2(0, 0);
                    effect.scale = new Vector3(1, 1, 1);
                }
            }
        }
        else if (genericTimer > 0 && genericTimer < 10)
        {
            // Waits from 1 to 10.
            genericTimer += FPStage.deltaTime;
        }
        else if (genericTimer >= 10 && genericTimer < 20)
        {
            // One bounce of 6 upward using the stored hurtKnockbackX. Setting 20 makes every phase
            // branch fail from then on.
            genericTimer = 20;
            onGround = false;
            velocity.y = 6;
            velocity.x = hurtKnockbackX;

            SetPlayerAnimation("KO_Bounce", 1.0f, 0.5f);
        }

        //Player's last chance to revive.
        if (genericTimer >= -1)
        {
            if (lives > 0 && !IsPowerupActive(FPPowerup.NO_REVIVALS))
            {
                if (input.jumpPress || input.attackPress || input.specialPress || input.guardPress)
                {
                    // Presses only count above the camera's lower bound. Each counted press adds
                    // at least 80 frames of invincibility, briefly flashes, and adds one to
                    // nextAttack.
                    if (position.y > FPCamera.stageCamera.newYboundaryB - halfHeight)
                    {
                        invincibilityTime = Mathf.Max(invincibilityTime, 80);
                        if (onGround) animator.Play("KO_Ground", -1, 0);
                        flashTime = 2;
                        nextAttack++;
                    }
                }
            }
            // At 8 presses the player revives: one life is used, health becomes 4 with
            // FULL_REVIVALS or stays at its value (at least 0) otherwise, a HUD subtraction and
            // guard flash appear, and at least 300 frames of invincibility and flashing follow.
            if (lives > 0 && nextAttack >= 8)
            {
                if (onGround) SetPlayerAnimation("KO_Recover");
                else SetPlayerAnimation("GuardAir");
                nextAttack = 0;
                lives--;
                if (IsPowerupActive(FPPowerup.FULL_REVIVALS))
                {
                    health = 4;
                }
                else health = Mathf.Max(health, 0);
                healthDamage = 0;
                // The HUD effect is created at the fixed coordinates (292, -64).
                CrystalBonus tempCrystalHud = (CrystalBonus)FPStage.CreateStageObject(CrystalBonus.classID, 292, -64);
                tempCrystalHud.animator.Play("HUD_Subtract");
                tempCrystalHud.duration = 40;
                invincibilityTime = Mathf.Max(invincibilityTime, 300);
                flashTime = Mathf.Max(invincibilityTime, 300);
                GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                guardFlash.parentObject = this;
                state = new FPObjectState(State_KO_Recover);

                // vaRevive must hold at least one clip.
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaRevive[Random.Range(0, vaRevive.Length)]);
            }
        }
    }

    public void State_KO_Recover()
    {
        input.left = false;
        input.right = false;

        // Waits for the recovery clip to end, then enters State_Ground in fight stance. If still
        // airborne, State_Ground switches to the air on its next frame.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetPlayerAnimation("FightStance");
                idleTimer = -fightStanceTime;
                state = new FPObjectState(State_Ground);
            }
    }

    /// <summary>
    /// Stage clear: input is locked, the player stays upright and invincible, faces right on the
    /// ground, plays Victory once with a voice line (not for Milla), and the camera looks up. The
    /// bike form first throws a bike disc straight up and changes form.
    /// </summary>
    public void State_Victory()
    {
        input.left = false;
        input.right = false;

        angle = 0;
        invincibilityTime = Mathf.Max(invincibilityTime, 30);

        if (characterID == FPCharacterID.BIKECAROL)
        {
            //Fire a disc to pick the new character up.
            CarolJumpDisc stageObject = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
            stageObject.animator.Play("Bike");
            stageObject.hangTime = 80;
            stageObject.parentObject = this;
            stageObject.velocity.x = 0;
            stageObject.velocity.y = 6;
            energy = 0;
            Action_PlaySoundUninterruptable(sfxBoostCharge);

            audioChannel[CHANNEL_BIKEIDLE].Stop();
            audioChannel[CHANNEL_BIKEMOVE].Stop();

            // The same form swap as in State_KO, but here hasSpecialItem is set true.
            characterID = swapCharacter.characterID;

            topSpeed = swapCharacter.topSpeed;
            acceleration = swapCharacter.acceleration;
            deceleration = swapCharacter.deceleration;
            airAceleration = swapCharacter.airAceleration;
            skidDeceleration = swapCharacter.skidDeceleration;
            skidThreshold = swapCharacter.skidThreshold;
            gravityStrength = swapCharacter.gravityStrength;
            jumpStrength = swapCharacter.jumpStrength;
            jumpRelease = swapCharacter.jumpRelease;
            climbingSpeed = swapCharacter.climbingSpeed;

            sfxJump = swapCharacter.sfxJump;
            sfxSkid = swapCharacter.sfxSkid;
            sfxIdle = swapCharacter.sfxIdle;
            sfxMove = swapCharacter.sfxMove;

            swapCharacter = swapCharacter.swapCharacter;
            animator.runtimeAnimatorController = FPResources.animator[0];
            hasSpecialItem = true;
            hasSwitchedAnimators = true;

            if (childSprite != null) childSprite.childSprite.enabled = true;
        }

        if (onGround)
        {
            direction = FPDirection.FACING_RIGHT;

            if (currentAnimation != "Victory")
            {
                SetPlayerAnimation("Victory");
                // vaClear needs at least one clip for every character except Milla.
                if (characterID != FPCharacterID.MILLA) Action_PlayVoice(vaClear[Random.Range(0, vaClear.Length)]);
            }
            groundVel = 0;

            //Apply ground forces.
            ApplyGroundForces();

            // Ground speed is zeroed every frame, so only slope-free physics moves the player
            // during the pose.
            if (FPCamera.stageCamera.targetPlayer == this) FPCamera.stageCamera.lookOffsetY = 60.0f;
        }
        else
        {
            SetPlayerAnimation("Jumping");

            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
        }
    }

    /// <summary>
    /// Item pose timed by genericTimer: Idle up to 30, then the ItemGet clip and sound facing
    /// right, a voice line once between 60 and 70, and back to State_Ground after 110.
    /// </summary>
    public void State_ItemGet()
    {
        input.left = false;
        input.right = false;

        // At least 5 frames of invincibility are kept up for the whole pose.
        invincibilityTime = Mathf.Max(invincibilityTime, 5);

        if (FPCamera.stageCamera.targetPlayer == this) FPCamera.stageCamera.lookOffsetY = 60.0f;

        if (onGround)
        {
            if (genericTimer <= 30)
            {
                SetPlayerAnimation("Idle");
            }
            else if (genericTimer > 30 && currentAnimation != "ItemGet")
            {
                SetPlayerAnimation("ItemGet");
                FPAudio.PlaySfx(FPAudio.SFX_ITEMGET);
                direction = FPDirection.FACING_RIGHT;
            }
            groundVel = 0;

            //Apply ground forces.
            ApplyGroundForces();
        }
        else
        {
            SetPlayerAnimation("Jumping");

            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
        }

        genericTimer += FPStage.deltaTime;
        if (genericTimer > 110)
        {
            genericTimer = 0;
            state = new FPObjectState(State_Ground);
        }
        else if (genericTimer > 60 && genericTimer < 70)
        {
            // Jumping the timer ahead by 10 pushes it past 70, so the voice line plays only once.
            genericTimer += 10;
            Action_PlayVoiceArray("ItemGet");
        }
    }
    #endregion


    #region FSM Movesets
    //FSM Movesets.
    public void Action_Lilac_GroundMoves()
    {
        // Lilac's ground move set, run after the ground states' own logic. The checks are not
        // exclusive, so a boost start and an attack can both set state in one frame, and the later
        // one wins. Being on the ground resets the air boost count.
        boostCount = 0;
        // The boost needs energy of exactly 100, which LateUpdate's clamp makes the full value.
        if (input.specialHold && state != new FPObjectState(State_Lilac_DragonBoostPt2) && energy == 100)
        {
            genericTimer = 0;
            specialAttackDirection = 2;
            state = new FPObjectState(State_Lilac_DragonBoostPt1);
            Action_PlaySoundUninterruptable(sfxBoostCharge);
        }

        // Attack without down or jump: with up it is the uppercut. Otherwise it is a three-step
        // combo, HairWhip1 to 3 below speed 4 or the AirAttack clips when moving fast, sped up by
        // speed.
        if (input.attackPress && !input.down && !input.jumpPress)
        {
            genericTimer = 0;
            idleTimer = -fightStanceTime;
            if (input.up)
            {
                SetPlayerAnimation("Uppercut");
                state = new FPObjectState(State_Lilac_Uppercut);

                Action_StopSound();
                Action_PlayVoiceArray("HardAttack");
            }
            else if (state != new FPObjectState(State_Lilac_HairWhip))
            {
                if (Mathf.Abs(groundVel) < 4)
                {
                    // nextAttack is the step to play next: 2 after HairWhip1, 4 after HairWhip3,
                    // and 4 falls back to HairWhip1.
                    if (nextAttack > 1 && nextAttack < 4)
                    {
                        SetPlayerAnimation("HairWhip" + nextAttack);
                        nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("HairWhip1");
                        nextAttack = 2;
                    }
                }
                else
                {
                    if (nextAttack > 1 && nextAttack < 4)
                    {
                        SetPlayerAnimation("AirAttack" + nextAttack);
                        nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("AirAttack");
                        nextAttack = 2;
                    }
                    // Clip speed is 0.7 plus 5 percent of horizontal speed, never below 1. Speed
                    // 10 gives 1.2.
                    animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    // Lilac's paths use childAnimator without a null check, so her prefab needs a
                    // child sprite.
                    childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                }

                state = new FPObjectState(State_Lilac_HairWhip);
                combo = false;

                Action_StopSound();
            }
        }

        if (input.down && input.attackPress)
        {
            // Down plus attack above speed 1 starts the cyclone. While crouched it becomes a
            // crouch attack that sets genericTimer to -20.
            if (Mathf.Abs(groundVel) > 1 && state != new FPObjectState(State_Lilac_Cyclone))
            {
                genericTimer = 0;
                SetPlayerAnimation("Cyclone");
                state = new FPObjectState(State_Lilac_Cyclone);
                attackStats = new FPObjectState(AttackStats_Cyclone);

                Action_PlaySound(sfxCyclone);

                if (voiceTimer <= 0)
                {
                    voiceTimer = 60 * 10;
                    Action_PlayVoiceArray("SpecialA");
                }
            }
            else if (state == new FPObjectState(State_Crouching))
            {
                SetPlayerAnimation("CrouchAttack");
                state = new FPObjectState(State_Lilac_HairWhip);
                combo = false;

                idleTimer = -fightStanceTime;
                genericTimer = -20;

                Action_PlayVoiceArray("Attack");
            }
        }
        else if (guardTime <= 0 && input.guardPress)
        {
            // Below speed 3 it is a standing guard that stops her. Otherwise it is a running guard
            // that keeps her speed.
            if (Mathf.Abs(groundVel) < 3)
            {
                SetPlayerAnimation("Guard");
                idleTimer = Mathf.Min(idleTimer, 0);
                groundVel = 0;
            }
            else
            {
                SetPlayerAnimation("GuardRun");
                animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            }
            Action_Guard();

            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
            guardFlash.parentObject = this;

            Action_StopSound();
            FPAudio.PlaySfx(sfxGuard);
        }
        else if (currentAnimation != "Cyclone")
        {
            // Outside the cyclone the child sprite's tilt and offsets are reset.
            childSprite.angle = 0;
            childSprite.xOffset = 0;
            childSprite.yOffset = 0;
        }
    }

    public void Action_Lilac_AirMoves()
    {
        //Air movements.
        if (input.down && input.attackPress && state != new FPObjectState(State_Lilac_DivekickPt2))
        {
            // In the air a divekick comes first: down plus attack starts the windup unless a
            // divekick is already underway.
            genericTimer = 0;
            state = new FPObjectState(State_Lilac_DivekickPt1);
            Action_PlaySoundUninterruptable(sfxDivekick1);
        }

        else if (input.jumpPress && !jumpAbilityFlag && state != new FPObjectState(State_Lilac_Cyclone) && !inWater)
        {
            // The air cyclone uses the one air ability. Down plus jump stops vertical motion.
            // Otherwise any pending release cut applies, up to jumpStrength - 2 during the
            // uppercut, then at least 5 of upward speed is kept. Rising at 9 with jumpRelease 4.5
            // becomes 4.5, then 5.
            if (input.down)
            {
                velocity.y = 0;
            }
            else if (jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    if (state == new FPObjectState(State_Lilac_Uppercut))
                    {
                        velocity.y = Mathf.Min(velocity.y, jumpStrength - 2);
                    }
                    else
                    {
                        velocity.y = jumpRelease;
                    }
                }
                velocity.y = Mathf.Max(velocity.y, 5);
            }
            else
            {
                velocity.y = Mathf.Max(velocity.y, 5);
            }

            genericTimer = 0;
            SetPlayerAnimation("Cyclone");
            state = new FPObjectState(State_Lilac_Cyclone);

            jumpAbilityFlag = true;
            attackStats = new FPObjectState(AttackStats_Cyclone);

            Action_PlaySound(sfxCyclone);
            if (voiceTimer <= 0)
            {
                voiceTimer = 60 * 10;
                Action_PlayVoiceArray("SpecialA");
            }
        }

        else if (input.specialHold && state != new FPObjectState(State_Lilac_DragonBoostPt2) && energy == 100)
        {
            // The air boost windup halves horizontal speed, quarters vertical speed and counts the
            // boost.
            velocity.x *= 0.5f;
            velocity.y *= 0.25f;
            genericTimer = 0;
            specialAttackDirection = 2;
            boostCount++;
            state = new FPObjectState(State_Lilac_DragonBoostPt1);
            Action_PlaySoundUninterruptable(sfxBoostCharge);
        }

        else if (input.attackPress && state != new FPObjectState(State_Lilac_Uppercut))
        {
            // Up plus attack is the air uppercut if the air ability is unused. Otherwise the air
            // combo works like the ground one.
            if (!jumpAbilityFlag && input.up)
            {
                SetPlayerAnimation("Uppercut");
                state = new FPObjectState(State_Lilac_Uppercut);
                angle = 0;
                jumpAbilityFlag = true;

                Action_StopSound();
                Action_PlayVoiceArray("HardAttack");
            }
            else if (state != new FPObjectState(State_Lilac_HairWhip))
            {
                genericTimer = 0;
                idleTimer = -fightStanceTime;
                if (nextAttack > 1 && nextAttack < 4)
                {
                    SetPlayerAnimation("AirAttack" + nextAttack);
                    nextAttack++;
                }
                else
                {
                    SetPlayerAnimation("AirAttack");
                    nextAttack = 2;
                }
                animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                state = new FPObjectState(State_Lilac_HairWhip);
                combo = false;

                Action_StopSound();
            }
        }

        else if (guardTime <= 0 && input.guardPress)
        {
            SetPlayerAnimation("GuardAir");
            animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            Action_Guard();

            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
            guardFlash.parentObject = this;

            Action_StopSound();
            FPAudio.PlaySfx(sfxGuard);
        }
        else if (currentAnimation != "Cyclone")
        {
            childSprite.angle = 0;
            childSprite.xOffset = 0;
            childSprite.yOffset = 0;
        }
    }

    public void State_Lilac_HairWhip()
    {
        //Apply ground forces when on the ground.
        if (onGround)
        {
            // Handles whips on the ground and in the air. A jump on the ground uses
            // Action_SoftJump, so the whip keeps playing while airborne.
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                ApplyGroundForces();
                angle = groundAngle;
            }

            jumpAbilityFlag = false;
        }
        //Apply air physics when in the air.
        else
        {
            ApplyAirForces();
            ApplyGravityForce();
            RotatePlayerUpright();
            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        if (input.attackPress)
        {
            // A press in the second half of the clip queues the follow-up. Earlier presses are
            // dropped.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
            {
                combo = true;
            }
        }

        if (combo && currentAnimation != "CrouchAttack")
        {
            // The queued follow-up starts at 95 percent of the clip. The crouch attack never
            // chains.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
            {
                combo = false;
                if (onGround && input.up)
                {
                    SetPlayerAnimation("Uppercut");
                    state = new FPObjectState(State_Lilac_Uppercut);

                    Action_PlayVoiceArray("HardAttack");
                }
                else if (Mathf.Abs(groundVel) < 4 && onGround)
                {
                    if (nextAttack > 1 && nextAttack < 4)
                    {
                        SetPlayerAnimation("HairWhip" + nextAttack);
                        nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("HairWhip1");
                        nextAttack = 2;
                    }
                }
                else
                {
                    if (nextAttack > 1 && nextAttack < 4)
                    {
                        SetPlayerAnimation("AirAttack" + nextAttack);
                        nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("AirAttack");
                        nextAttack = 2;
                    }
                    animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                }
            }
        }

        //Check if animation hit last frame.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            //Return to normal animation.
            if (onGround)
            {
                // Holding down at low speed returns to the end of the Crouching clip, with the
                // state set first and currentAnimation cleared so the clip replays.
                if (input.down && Mathf.Abs(groundVel) <= 3)
                {
                    state = new FPObjectState(State_Crouching);
                    currentAnimation = string.Empty;
                    SetPlayerAnimation("Crouching", 1.0f);
                }
                else state = new FPObjectState(State_Ground);
            }
            else
            {
                // Air attack clips go to the end of Jumping, other clips to its midpoint.
                if (currentAnimation == "AirAttack" || currentAnimation == "AirAttack2" || currentAnimation == "AirAttack3")
                {
                    SetPlayerAnimation("Jumping", 1.0f, 0.5f);
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
                state = new FPObjectState(State_InAir);
            }
        }

        // Set every frame this state runs, replacing the stats left by earlier states.
        attackStats = new FPObjectState(AttackStats_HairWhip);
    }

    public void State_Lilac_Uppercut()
    {
        // Plays the uppercut on the ground or in the air until the clip ends. In the air the air
        // move set also runs, so a divekick, cyclone or boost can cancel it.
        if (onGround)
        {
            ApplyGroundForces();
            angle = groundAngle;
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();

            //Apply our sprite angles.
            RotatePlayerUpright();

            //Air control.
            Action_Lilac_AirMoves();
            groundAngle = 0;

            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.1f * FPStage.deltaTime;
                // Uses 0.1 instead of the 0.3 used by the other attack states, capped at 4.5.
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        //Check if animation hit last frame.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            if (onGround)
            {
                state = new FPObjectState(State_Ground);
            }
            else
            {
                SetPlayerAnimation("Jumping", 1.0f, 0.5f);
                state = new FPObjectState(State_InAir);
            }
        }

        attackStats = new FPObjectState(AttackStats_HairWhip);
    }

    public void State_Lilac_DivekickPt1()
    {
        //Apply air forces.
        ApplyAirForces();

        //Apply gravity.
        velocity.y += gravityStrength * FPStage.deltaTime * 0.5f;
        // The windup uses half gravity with the usual -24 cap and no hitstun check.
        if (velocity.y < -24) velocity.y = -24;
        quadrant = 0;

        if (onGround)
        {
            jumpAbilityFlag = false;
        }

        // Lilac rolls until genericTimer reaches 25. The voice line fires once at 10 and the timer
        // skips ahead 10, so the windup lasts about 15 frames.
        if (genericTimer < 25)
        {
            genericTimer += FPStage.deltaTime;

            SetPlayerAnimation("Rolling");

            if (genericTimer >= 10 && genericTimer < 20)
            {
                Action_PlayVoiceArray("HardAttack");
                genericTimer += 10;
            }
        }
        else
        {
            // The kick launches at least 3 forward, adding 2 to current speed, and 5 more
            // downward.
            if (direction == FPDirection.FACING_LEFT)
            {
                velocity.x = Mathf.Min(velocity.x - 2, -3);
            }
            else
            {
                velocity.x = Mathf.Max(velocity.x + 2, 3);
            }
            velocity.y -= 5;

            genericTimer = 0;
            SetPlayerAnimation("Divekick");
            state = new FPObjectState(State_Lilac_DivekickPt2);

            attackStats = new FPObjectState(AttackStats_Divekick);

            Action_PlaySoundUninterruptable(sfxDivekick2);
        }
    }

    public void State_Lilac_DivekickPt2()
    {
        //Apply air forces.
        ApplyAirForces();

        //Apply gravity.
        ApplyGravityForce();

        //Test if player is on the ground.
        if (!onGround)
        {
            // After a connected hit freezes her in hitstun, Divekick2 plays and holds for 2 units
            // of genericTimer before the spinning Divekick resumes.
            if (hitStun > 0)
            {
                //Hit attack animation.
                SetPlayerAnimation("Divekick2");
                genericTimer = 2;
                idleTimer = -fightStanceTime;
            }
            else if (genericTimer > 0)
            {
                genericTimer -= FPStage.deltaTime;
            }
            else if (genericTimer <= 0)
            {
                //Rotating
                SetPlayerAnimation("Divekick");
            }

            if (input.attackPress)
            {
                // An attack press sets nextAttack to 3, so a following whip starts at step 3.
                nextAttack = 3;
            }

            if (inWater)
            {
                ApplyWaterForces();

                // In water the kick ends once it slows to -1 or less downward, and hands over to
                // State_Ground even while airborne.
                if (velocity.y >= -1)
                {
                    state = new FPObjectState(State_Ground);
                }
            }
        }
        else
        {
            state = new FPObjectState(State_Ground);
        }

        //Air control.
        Action_Lilac_AirMoves();
    }

    public void State_Lilac_DragonBoostPt1()
    {
        // Boost windup. Each frame keeps at least 15 frames of invincibility and applies ground
        // physics or a 0.125 air brake on both axes, with facing from input. For 30 units of
        // genericTimer the direction is chosen (0 up, 1 down, 2 forward), then the launch sets
        // velocity and moves to DragonBoostPt2.
        invincibilityTime = Mathf.Max(invincibilityTime, 15);

        if (onGround)
        {
            ApplyGroundForces();
            angle = 0;
        }
        else
        {
            //Air friction.
            if (velocity.x > 0)
            {
                velocity.x -= 0.125f * FPStage.deltaTime;
            }
            else if (velocity.x < 0)
            {
                velocity.x += 0.125f * FPStage.deltaTime;
            }

            if (velocity.y > 0)
            {
                velocity.y -= 0.125f * FPStage.deltaTime;
            }
            else if (velocity.y < 0)
            {
                velocity.y += 0.125f * FPStage.deltaTime;
            }

            if (input.left)
            {
                direction = FPDirection.FACING_LEFT;
            }
            else if (input.right)
            {
                direction = FPDirection.FACING_RIGHT;
            }
        }

        if (genericTimer < 30)
        {
            genericTimer += FPStage.deltaTime;
            if (input.up)
            {
                specialAttackDirection = 0;
            }
            else if (input.down)
            {
                specialAttackDirection = 1;
            }
            else if (input.left)
            {
                specialAttackDirection = 2;
            }
            else if (input.right)
            {
                specialAttackDirection = 2;
            }

            // Pressing special during the windup with the special item plays Wings and restarts
            // the timer. When the Wings clip ends the timer jumps to 90, launching at once, and
            // the boost is marked empowered.
            if (currentAnimation != "Wings")
            {
                SetPlayerAnimation("Rolling");
                useSpecialItem = false;
                if (hasSpecialItem && input.specialPress)
                {
                    SetPlayerAnimation("Wings");
                    genericTimer = 0;
                    Action_PlaySound(sfxPounce);
                    Action_PlayVoice(vaExtra[0]);
                }
            } else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                genericTimer = 30 * 3;
                useSpecialItem = true;
            }

            // A sparkle spawns whenever genericTimer mod 4 is under 1, about one every 4 units.
            if (Mathf.Repeat(genericTimer, 4) < 1)
            {
                FPStage.CreateStageObject(Sparkle.classID,
                    position.x + Random.Range(-24, 24f),
                    position.y + Random.Range(-24, 24f));
            }
        }
        else
        {
            // Up and down launch diagonally at 12 on each axis. Forward sets at least 18 on the
            // ground, or exactly 18 with no vertical speed in the air.
            switch (specialAttackDirection)
            {
                case 0:
                    if (direction == FPDirection.FACING_LEFT) velocity.x = -12;
                    else velocity.x = 12;
                    velocity.y = 12;
                    onGround = false;
                    break;
                case 1:
                    if (direction == FPDirection.FACING_LEFT) velocity.x = -12;
                    else velocity.x = 12;
                    velocity.y = -12;
                    onGround = false;
                    break;
                case 2:
                    if (onGround)
                    {
                        if (direction == FPDirection.FACING_LEFT)
                        {
                            groundVel = Mathf.Min(-18, groundVel);
                        }
                        else
                        {
                            groundVel = Mathf.Max(18, groundVel);
                        }
                    }
                    else if (direction == FPDirection.FACING_LEFT)
                    {
                        velocity.x = -18;
                        velocity.y = 0;
                    }
                    else
                    {
                        velocity.x = 18;
                        velocity.y = 0;
                    }
                    break;
            }
            BoostFlame boostFlame = (BoostFlame)FPStage.CreateStageObject(BoostFlame.classID, -100, -100);
            boostFlame.parentObject = this;
            boostFlame.spriteRenderer.sprite = boostFlame.defaultSprite;

            genericTimer = 0;
            // Empowered boosts launch 1.5 times faster, so forward in the air goes from 18 to 27.
            if (useSpecialItem)
            {
                velocity.x *= 1.5f;
                velocity.y *= 1.5f;
                Action_PlaySoundUninterruptable(sfxBigBoostLaunch);
            } else
            {
                Action_PlaySoundUninterruptable(sfxBoostLaunch);
            }
            state = new FPObjectState(State_Lilac_DragonBoostPt2);
            attackStats = new FPObjectState(AttackStats_Dragonboost);
            screenShake = Mathf.Max(screenShake, 10);
            
            return;
        }

        // Still winding up: base stats apply.
        attackStats = new FPObjectState(AttackStats_Idle);
        if (direction == FPDirection.FACING_LEFT)
        {
            attackKnockback.x = -attackKnockback.x;
        }
    }

    public void State_Lilac_DragonBoostPt2()
    {
        // Boost flight for 34 units of genericTimer. A normal boost drains 3.4 energy per frame at
        // full timer speed. An empowered one drains half and advances half as fast, so it lasts
        // twice as long. Ground speed is held at 15, or 24 empowered, walls and ceilings rebound,
        // and special ends it in a guard burst.
        invincibilityTime = Mathf.Max(invincibilityTime, 15);
        if (useSpecialItem) screenShake = Mathf.Max(screenShake, 10);

        if (genericTimer < 34)
        {
            if (hitStun <= 0)
            {
                if (!useSpecialItem)
                {
                    SetPlayerAnimation("Dragonboost");
                    // A full 34-frame normal boost drains 115.6, more than a full bar. LateUpdate
                    // clamps energy at 0.
                    energy -= 3.4f*FPStage.deltaTime;
                    genericTimer += FPStage.deltaTime;
                }
                else
                {
                    SetPlayerAnimation("Wings_Loop");
                    energy -= 1.7f * FPStage.deltaTime;
                    genericTimer += 0.5f * FPStage.deltaTime;
                }

                // Empowered boosts spawn a pair of fireballs each frame for the first 2.5 timer
                // units, at wave phases 0 and 180 plus 40 per unit, trailing behind the facing.
                if (useSpecialItem && genericTimer < 2.5f)
                {
                    BoostFireball tempObject = (BoostFireball)FPStage.CreateStageObject(BoostFireball.classID, -100, -100);
                    tempObject.parentObject = this;
                    tempObject.waveOffset = 0 + genericTimer * 2 * 20;
                    tempObject.direction = direction;
                    BoostFireball tempObject2 = (BoostFireball)FPStage.CreateStageObject(BoostFireball.classID, -100, -100);
                    tempObject2.parentObject = this;
                    tempObject2.waveOffset = 180 + genericTimer * 2 * 20;
                    tempObject2.direction = direction;
                    if (direction == FPDirection.FACING_LEFT)
                    {
                        tempObject.xOffset = genericTimer * 2 * 15 - 16;
                        tempObject2.xOffset = genericTimer * 2 * 15 - 10;
                    }
                    else
                    {
                        tempObject.xOffset = genericTimer * 2 * -15 + 16;
                        tempObject2.xOffset = genericTimer * 2 * -15 + 10;
                    }
                }
            }

            if (onGround)
            {
                if (direction == FPDirection.FACING_LEFT)
                {
                    if(useSpecialItem && groundVel > -24)
                    {
                        groundVel = -24;
                    }
                    else if (!useSpecialItem && groundVel > -15)
                    {
                        groundVel = -15;
                    }
                }
                else
                {
                    if (useSpecialItem && groundVel < 24)
                    {
                        groundVel = 24;
                    }
                    else if (!useSpecialItem && groundVel < 15)
                    {
                        groundVel = 15;
                    }
                }
                
                // A wall hit on the ground reverses last frame's ground speed and flips facing
                // with XOR against FACING_RIGHT. If vertical speed is 0 it fakes a special press,
                // which the check at the end of this method turns into the guard burst.
                if (colliderWall != null && onGroundLastFrame)
                {
                    groundVel = -prevGroundVel;

                    direction = direction ^ FPDirection.FACING_RIGHT;
                    if(velocity.y == 0) input.specialPress = true;
                    Action_PlaySoundUninterruptable(sfxBoostRebound);
                }
                velocity.y = 0;
                angle = groundAngle;
            }
            else
            {
                // In the air, walls reverse horizontal speed and flip facing, and ceilings reverse
                // vertical speed.
                if (colliderWall != null)
                {
                    velocity.x = -prevVelocity.x;
                    direction = direction ^ FPDirection.FACING_RIGHT;
                    if (velocity.y == 0) input.specialPress = true;
                    Action_PlaySoundUninterruptable(sfxBoostRebound);
                } else if (colliderRoof != null)
                {
                    velocity.x = prevVelocity.x;
                    velocity.y = -prevVelocity.y;
                    Action_PlaySoundUninterruptable(sfxBoostRebound);
                }

                // In the air the sprite angle follows the velocity, offset by 180 when facing left
                // and wrapped into 0 to 360. Velocity (-12, 12) facing left gives 135 + 180 = 315.
                if (velocity.x != 0 && state == new FPObjectState(State_Lilac_DragonBoostPt2))
                {
                    if (direction == FPDirection.FACING_RIGHT)
                        angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
                    else
                        angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg + 180;

                    angle = Mathf.Repeat(angle+360, 360);
                }
            }

            // A flame trail spawns every other timer unit outside hitstun, pushed 9 per frame
            // against the facing along the sprite angle.
            if (hitStun <= 0 && Mathf.Repeat(genericTimer, 2) < 1)
            {
                //Create a flame trail.
                BoostFlameTrail stageObject = (BoostFlameTrail)FPStage.CreateStageObject(BoostFlameTrail.classID,
                    position.x + Random.Range(-24, 24f),
                    position.y + Random.Range(-24, 24f));
                stageObject.parentObject = this;
                stageObject.spriteRenderer.sprite = stageObject.defaultSprite;
                if (direction == FPDirection.FACING_LEFT)
                {
                    stageObject.velocity.x = velocity.x + Mathf.Cos(Mathf.Deg2Rad * angle) * 9;
                    stageObject.velocity.y = velocity.y + Mathf.Sin(Mathf.Deg2Rad * angle) * 9;
                }
                else
                {
                    stageObject.velocity.x = velocity.x - Mathf.Cos(Mathf.Deg2Rad * angle) * 9;
                    stageObject.velocity.y = velocity.y - Mathf.Sin(Mathf.Deg2Rad * angle) * 9;
                }
                stageObject.angle = angle;
            }
        }
        else
        {
            // Empowered boosts end with the shockwave. Either way she drops into the air state a
            // quarter of the way into Jumping.
            if (useSpecialItem)
            {
                Action_BoostBreakerShockwave();
            }

            genericTimer = 0;
            angle = 0;
            SetPlayerAnimation("Jumping", 0.25f, 0.25f);
            state = new FPObjectState(State_InAir);
        }

        // Special during flight cancels into a guard. Energy halves, she bounces up (when falling,
        // to a quarter of the old speed plus 8, or plus 12 empowered; when rising, her speed drops
        // by 4 or 6), and an explosion spawns with half the boost knockback.
        if (input.specialPress)
        {
            genericTimer = 0;
            onGround = false;
            angle = 0;
            // Example: energy 60 becomes 30.
            energy = energy * 0.5f;
            SetPlayerAnimation("GuardAir");
            Action_Guard();
            if (useSpecialItem)
            {
                if (velocity.y <= 0)
                {
                    velocity.y = velocity.y * 0.25f + 12;
                }
                else
                {
                    velocity.y = velocity.y - 6;
                }

                Action_BoostBreakerShockwave();
            }
            else
            {
                velocity.x = velocity.x * 0.5f;
                if (velocity.y <= 0)
                {
                    velocity.y = velocity.y * 0.25f + 8;
                }
                else
                {
                    velocity.y = velocity.y - 4;
                }

                screenShake = Mathf.Max(screenShake, 10);

                // Four sparks fly out at 45, 135, 225 and 315 degrees at speed 20.
                for (int l = 0; l < 4; l++)
                {
                    Spark stageObject = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
                    stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (l * 90 + 45)) * 20;
                    stageObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (l * 90 + 45)) * 20;
                }

                Action_PlaySoundUninterruptable(sfxBoostExplosion);
            }

            BoostExplosion stageObject2 = (BoostExplosion)FPStage.CreateStageObject(BoostExplosion.classID, position.x, position.y);
            stageObject2.attackKnockback.x = attackKnockback.x * 0.5f;
            stageObject2.attackKnockback.y = attackKnockback.y * 0.5f;
            stageObject2.attackEnemyInvTime = attackEnemyInvTime;
            stageObject2.parentObject = this;

            Action_StopVoice();
        }
    }

    public void State_Lilac_Cyclone()
    {
        // Spin lasting 80 units of genericTimer. Gravity is applied here directly: gravityStrength
        // plus 0.225 normally, which weakens the downward pull, or plain gravity while holding
        // down. Holding up in the air caps the fall at 3.
        if (onGround)
        {
            if (input.jumpPress)
            {
                Action_CycloneJump();
            }
            else
            {
                ApplyGroundForces();
                angle = groundAngle;
            }
            // The ground move set runs in the cyclone too, so guard and boost stay available while
            // spinning on the ground.
            Action_Lilac_GroundMoves();

            jumpAbilityFlag = false;
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply our sprite angles.
            RotatePlayerUpright();

            //Allow super cyclone jumps.
            Action_Lilac_AirMoves();
        }
        // A sparkle spawns whenever genericTimer mod 16 is under 1, about one every 16 units.
        if (Mathf.Repeat(genericTimer, 16) < 1)
        {
            FPStage.CreateStageObject(Sparkle.classID,
                position.x + Random.Range(-32, 32f),
                position.y + Random.Range(-24, 24f));
        }

        if (velocity.x < 0) attackKnockback.x = -attackKnockback.x;

        // Unlike ApplyGravityForce, this gravity is not paused by hitstun.
        if (!input.down)
        {
            velocity.y += (gravityStrength + 0.225f) * FPStage.deltaTime;
        }
        else
        {
            velocity.y += gravityStrength * FPStage.deltaTime;
        }
        
        if (velocity.y < -24) velocity.y = -24;
        quadrant = 0;
        if (!onGround && input.up)
        {
            if(velocity.y < -3) velocity.y = -3;
        }

        if (genericTimer < 80)
        {
            genericTimer += FPStage.deltaTime;
            SetPlayerAnimation("Cyclone");
            childSprite.angle = 20 - 0.5f * genericTimer;
            // The body clip slows by 0.01 per frame and the child by 0.005 until the body reaches
            // 0.25.
            if (animator.speed > 0.25f)
            {
                animator.speed -= FPStage.deltaTime * 0.01f;
                childAnimator.speed -= FPStage.deltaTime * 0.005f;
            }
        }
        else
        {
            genericTimer = 0;

            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            state = new FPObjectState(State_InAir);
        }
    }

    public void Action_Carol_GroundMoves()
    {
        // With the special item, holding guard warps to this player's discs within 320 units that
        // have not been warped to yet, and useSpecialItem marks a form swap on arrival. The loop
        // keeps going after a match, so every qualifying disc is put into hang and the last one
        // visited is the end point.
        if(hasSpecialItem && input.guardHold)
        {
            FPBaseObject stageObject = null;

            //Locate our jump disc; we'll activate that upon teleportation.
            while (FPStage.ForEach(CarolJumpDisc.classID, ref stageObject))
            {
                CarolJumpDisc tempJumpDisc = (CarolJumpDisc)stageObject;

                float distance = Mathf.Sqrt((Mathf.Pow(tempJumpDisc.position.x - position.x, 2)) + (Mathf.Pow(tempJumpDisc.position.y - position.y, 2)));

                // Straight-line distance. The 320 limit matches tempMax in
                // State_Carol_JumpDiscWarp.
                if(tempJumpDisc.parentObject == this && Mathf.Abs(distance) < 320 && !tempJumpDisc.parentHasWarped)
                {
                    tempJumpDisc.state = new FPObjectState(tempJumpDisc.State_Hang);
                    tempJumpDisc.genericTimer = tempJumpDisc.hangTime;
                    tempJumpDisc.parentHasWarped = true;

                    SetPlayerAnimation("Rolling");
                    CarolSpin stageObject2 = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
                    stageObject2.parentObject = this;
                    genericTimer = 0;

                    jumpDiscStart = new Vector2(position.x, position.y);
                    jumpDiscEnd = new Vector2(tempJumpDisc.position.x, tempJumpDisc.position.y);
                    state = new FPObjectState(State_Carol_JumpDiscWarp);
                    useSpecialItem = true;

                    audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[Random.Range(0, vaSpecialB.Length)]);
                }
            }
        }
        // Carol's crouch plus jump is a pounce: at least 12 forward and 4 up, using the air
        // ability.
        if (characterID == FPCharacterID.CAROL && state == new FPObjectState(State_Crouching) && input.jumpPress)
        {
            onGround = false;
            SetPlayerAnimation("Pounce");
            if (direction == FPDirection.FACING_RIGHT)
            {
                velocity.x = Mathf.Max(velocity.x, 12);
            }
            else if (direction == FPDirection.FACING_LEFT)
            {
                velocity.x = Mathf.Min(velocity.x, -12);
            }
            velocity.y = Mathf.Max(velocity.y, 4);
            state = new FPObjectState(State_InAir);

            jumpAbilityFlag = true;

            Action_PlaySoundUninterruptable(sfxPounce);
        }
        else if (input.attackPress)
        {
            animator.speed = 1;
            // The bike's down plus attack is WildClaw with nextAttack 1, so a chained punch
            // restarts at Punch1.
            if (characterID == FPCharacterID.BIKECAROL && input.down)
            {
                SetPlayerAnimation("WildClaw");
                nextAttack = 1;

                idleTimer = -fightStanceTime;
                state = new FPObjectState(State_Carol_Punch);
                combo = false;
            }
            else if (state != new FPObjectState(State_Carol_Punch))
            {
                // Crouch attack when crouched, or when standing still while holding down.
                // genericTimer is set to -20.
                if (state == new FPObjectState(State_Crouching) || (onGround && input.down && groundVel == 0))
                {
                    SetPlayerAnimation("CrouchAttack");
                    genericTimer = -20;
                }
                else if (nextAttack > 1 && nextAttack < 4)
                {
                    SetPlayerAnimation("Punch" + nextAttack);
                    nextAttack++;
                }
                else
                {
                    SetPlayerAnimation("Punch1");
                    nextAttack = 2;
                }

                idleTimer = -fightStanceTime;
                state = new FPObjectState(State_Carol_Punch);
                combo = false;
            }
        }
        else if (guardTime <= 0 && input.guardPress)
        {
            // The bike's guard doubles as a dash. Below 12 in the facing direction it plays the
            // boost sound, raises ground speed to 12 and throws three sparks backwards. At 12 or
            // more it only plays the guard sound. Either way it guards and sets the 30-frame
            // cooldown.
            if (characterID == FPCharacterID.BIKECAROL)
            {
                if (direction == FPDirection.FACING_RIGHT)
                {
                    if (groundVel >= 12)
                    {
                        Action_PlaySoundUninterruptable(sfxGuard);
                    } else
                    {
                        Action_PlaySoundUninterruptable(sfxBoostLaunch);
                        groundVel = Mathf.Max(groundVel, 12);
                        for (int s = 0; s < 3; s++)
                        {
                            Spark stageObject0 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
                            // Sparks go out at 150, 180 and 210 degrees behind a right-facing
                            // bike. The left-facing set uses -30, 0 and 30.
                            stageObject0.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (s * 30 + 150)) * 20;
                            stageObject0.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (s * 30 + 150)) * 20;
                        }
                    }
                }
                else
                if(direction == FPDirection.FACING_LEFT)
                {
                    if (groundVel <= -12)
                    {
                        Action_PlaySoundUninterruptable(sfxGuard);
                    }
                    else
                    {
                        Action_PlaySoundUninterruptable(sfxBoostLaunch);
                        groundVel = Mathf.Min(groundVel, -12);
                        for (int s = 0; s < 3; s++)
                        {
                            Spark stageObject0 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
                            stageObject0.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (s * 30 - 30)) * 20;
                            stageObject0.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (s * 30 - 30)) * 20;
                        }
                    }
                }
                Action_Guard();

                GuardFlash stageObject = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                stageObject.parentObject = this;

                WhiteBurst stageObject2 = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, effectSpawnX, effectSpawnY);
                stageObject2.scale.x = 0.3f;
                stageObject2.scale.y = 1.2f;
                guardTime = 30;
            }
            else
            if (state != new FPObjectState(State_Carol_JumpDiscWarp))
            {
                // Carol's guard: standing below speed 3, running otherwise, never during a disc
                // warp.
                animator.speed = 1;
                if (Mathf.Abs(groundVel) < 3)
                {
                    SetPlayerAnimation("Guard");
                    idleTimer = Mathf.Min(idleTimer, 0);
                    groundVel = 0;
                    FPAudio.PlaySfx(sfxGuard);
                }
                else
                {
                    SetPlayerAnimation("GuardRun");
                    animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    if (childAnimator != null) childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    FPAudio.PlaySfx(sfxGuard);
                }

                Action_Guard();

                GuardFlash stageObject = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                stageObject.parentObject = this;
            }
        }
        else if (input.specialHold)
        {
            // Disc throw with a full meter: 90 or -90 straight up or down, 45 or -45 with a
            // horizontal held, else 0, all measured from the facing.
            if (state != new FPObjectState(State_Carol_JumpDiscThrow) && energy >= 100)
            {
                if (input.up && !input.down)
                {
                    if (!input.right && !input.left)
                    {
                        specialAttackDirection = 90;
                    }
                    else
                    {
                        specialAttackDirection = 45;
                    }
                }
                else
                if (input.down && !input.up)
                {
                    if (!input.right && !input.left)
                    {
                        specialAttackDirection = -90;
                    }
                    else
                    {
                        specialAttackDirection = -45;
                    }
                }
                else
                {
                    specialAttackDirection = 0;
                }

                combo = false;
                genericTimer = 0;

                idleTimer = -fightStanceTime;
                SetPlayerAnimation("Throw");

                if (characterID == FPCharacterID.BIKECAROL)
                {
                    Action_PlaySoundUninterruptable(sfxBoostCharge);
                }
                state = new FPObjectState(State_Carol_JumpDiscThrow);
            }
            else
            {
                // Without a full meter, or during a throw, special warps to an existing disc
                // instead. This path leaves useSpecialItem unchanged.
                FPBaseObject stageObject = null;

                //Locate our jump disc; we'll activate that upon teleportation.
                while (FPStage.ForEach(CarolJumpDisc.classID, ref stageObject))
                {
                    CarolJumpDisc tempJumpDisc = (CarolJumpDisc)stageObject;

                    float distance = Mathf.Sqrt((Mathf.Pow(tempJumpDisc.position.x - position.x, 2)) + (Mathf.Pow(tempJumpDisc.position.y - position.y, 2)));

                    if (tempJumpDisc.parentObject == this && Mathf.Abs(distance) < 320 && !tempJumpDisc.parentHasWarped)
                    {
                        tempJumpDisc.state = new FPObjectState(tempJumpDisc.State_Hang);
                        tempJumpDisc.genericTimer = tempJumpDisc.hangTime;
                        tempJumpDisc.parentHasWarped = true;

                        SetPlayerAnimation("Rolling");
                        CarolSpin stageObject2 = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
                        stageObject2.parentObject = this;
                        genericTimer = 0;

                        jumpDiscStart = new Vector2(position.x, position.y);
                        jumpDiscEnd = new Vector2(tempJumpDisc.position.x, tempJumpDisc.position.y);
                        state = new FPObjectState(State_Carol_JumpDiscWarp);

                        Action_PlaySoundUninterruptable(sfxPounce);
                        audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[Random.Range(0, vaSpecialB.Length)]);
                    }
                }
            }
        }
        else if (characterID == FPCharacterID.CAROL && input.down && state != new FPObjectState(State_Crouching) && state != new FPObjectState(State_Carol_Roll) && Mathf.Abs(groundVel) > 3)
        {
            // Carol rolls when holding down above speed 3 on the ground.
            genericTimer = 0;
            state = new FPObjectState(State_Carol_Roll);
            Action_PlaySoundUninterruptable(sfxRolling);
        }
    }

    public void Action_Carol_AirMoves()
    {
        // Air attack: WildClaw after a pounce or roll, or for the bike with down held. Otherwise
        // it is the punch combo.
        if (input.attackPress && state != new FPObjectState(State_Carol_Punch))
        {
            if (characterID == FPCharacterID.BIKECAROL && input.down)
            {
                SetPlayerAnimation("WildClaw");
                nextAttack = 1;
            }
            else if (currentAnimation == "Pounce" || currentAnimation == "Rolling")
            {
                SetPlayerAnimation("WildClaw");
                nextAttack = 1;
            }
            else if (nextAttack > 1 && nextAttack < 4)
            {
                SetPlayerAnimation("Punch" + nextAttack);
                nextAttack++;
            }
            else
            {
                SetPlayerAnimation("Punch1");
                nextAttack = 2;
            }

            idleTimer = -fightStanceTime;
            state = new FPObjectState(State_Carol_Punch);
            combo = false;
        }

        // Wall cling detection: moving up slower than 4, holding a direction, almost no ground
        // speed and touching a wall. After more than 2 such frames Carol clings.
        if (velocity.y < 4 && !onGround && (input.left || input.right))
        {
            if (Mathf.Abs(groundVel) < 0.25f && colliderWall != null)
            {
                pushTimer += FPStage.deltaTime;
            }
            else pushTimer = 0;
        }
        else pushTimer = 0;

        if (pushTimer > 2 && state != new FPObjectState(State_Carol_Punch))
        {
            SetPlayerAnimation("Wall");
            state = new FPObjectState(State_Carol_Wall);
            jumpAbilityFlag = false;

            Action_PlaySoundUninterruptable(sfxWallCling);
        }

        if (hasSpecialItem && input.guardHold)
        {
            FPBaseObject stageObject = null;

            //Locate our jump disc; we'll activate that upon teleportation.
            while (FPStage.ForEach(CarolJumpDisc.classID, ref stageObject))
            {
                CarolJumpDisc tempJumpDisc = (CarolJumpDisc)stageObject;

                float distance = Mathf.Sqrt((Mathf.Pow(tempJumpDisc.position.x - position.x, 2)) + (Mathf.Pow(tempJumpDisc.position.y - position.y, 2)));

                if (tempJumpDisc.parentObject == this && Mathf.Abs(distance) < 320 && !tempJumpDisc.parentHasWarped)
                {
                    tempJumpDisc.state = new FPObjectState(tempJumpDisc.State_Hang);
                    tempJumpDisc.genericTimer = tempJumpDisc.hangTime;
                    tempJumpDisc.parentHasWarped = true;

                    SetPlayerAnimation("Rolling");
                    CarolSpin stageObject2 = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
                    stageObject2.parentObject = this;
                    genericTimer = 0;

                    jumpDiscStart = new Vector2(position.x, position.y);
                    jumpDiscEnd = new Vector2(tempJumpDisc.position.x, tempJumpDisc.position.y);
                    state = new FPObjectState(State_Carol_JumpDiscWarp);
                    useSpecialItem = true;

                    audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[Random.Range(0, vaSpecialB.Length)]);
                }
            }
        }
        // Second jump. Carol pounces forward by up to 6 more, to at most 12, with at least 3 up.
        // The bike does WildClawAir with at least 75 percent of jumpStrength upward.
        if (input.jumpPress && !jumpAbilityFlag && !inWater)
        {
            if (characterID == FPCharacterID.CAROL)
            {
                SetPlayerAnimation("Pounce");

                if (direction == FPDirection.FACING_RIGHT)
                {
                    // Facing right at vx 8: min(14, 12) is 12, so vx becomes 12. At vx 15 the Max
                    // keeps 15.
                    velocity.x = Mathf.Max(velocity.x, Mathf.Min(velocity.x + 6, 12));
                }
                else if (direction == FPDirection.FACING_LEFT)
                {
                    velocity.x = Mathf.Min(velocity.x, Mathf.Max(velocity.x - 6, -12));
                }
                velocity.y = Mathf.Max(velocity.y, 3);
            }
            else if (characterID == FPCharacterID.BIKECAROL)
            {
                SetPlayerAnimation("WildClawAir");
                nextAttack = 1;

                idleTimer = -fightStanceTime;
                state = new FPObjectState(State_Carol_Punch);
                combo = false;
                velocity.y = Mathf.Max(jumpStrength*0.75f, velocity.y);
            }

            state = new FPObjectState(State_InAir);
            jumpAbilityFlag = true;

            Action_PlaySoundUninterruptable(sfxPounce);
        }
        else if (guardTime <= 0 && input.guardPress)
        {
            if (state != new FPObjectState(State_Carol_JumpDiscWarp))
            {
                if (characterID == FPCharacterID.BIKECAROL)
                {
                    // The bike's guard on a wall climbs to at least 12 upward with guard
                    // protection but without Action_Guard, so the wall state continues.
                    if(state == new FPObjectState(State_Carol_Wall))
                    {
                        if(velocity.y < 12)
                        {
                            Action_PlaySoundUninterruptable(sfxBoostLaunch);
                        } else
                        {
                            Action_PlaySoundUninterruptable(sfxGuard);
                        }
                        velocity.y = Mathf.Max(velocity.y, 12);
                        if (!IsPowerupActive(FPPowerup.NO_GUARDING))
                        {
                            flashTime = 15;
                            guardTime = 30;
                            invincibilityTime = Mathf.Max(invincibilityTime, 15);
                        }
                    }
                    else
                    {
                        if (direction == FPDirection.FACING_RIGHT)
                        {
                            if (velocity.x >= 12)
                            {
                                Action_PlaySoundUninterruptable(sfxGuard);
                            }
                            else
                            {
                                Action_PlaySoundUninterruptable(sfxBoostLaunch);
                                velocity.x = Mathf.Max(velocity.x, 12);
                                for (int s = 0; s < 3; s++)
                                {
                                    Spark stageObject0 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
                                    stageObject0.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (s * 30 + 150)) * 20;
                                    stageObject0.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (s * 30 + 150)) * 20;
                                }
                            }
                        }
                        else if (direction == FPDirection.FACING_LEFT)
                        {
                            if (velocity.x <= -12)
                            {
                                Action_PlaySoundUninterruptable(sfxGuard);
                            }
                            else
                            {
                                Action_PlaySoundUninterruptable(sfxBoostLaunch);
                                velocity.x = Mathf.Min(velocity.x, -12);
                                for (int s = 0; s < 3; s++)
                                {
                                    Spark stageObject0 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
                                    stageObject0.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (s * 30 - 30)) * 20;
                                    stageObject0.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (s * 30 - 30)) * 20;
                                }
                            }
                        }
                        Action_Guard();
                    }

                    GuardFlash stageObject = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                    stageObject.parentObject = this;

                    WhiteBurst stageObject2 = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, effectSpawnX, effectSpawnY);
                    stageObject2.scale.x = 0.3f;
                    stageObject2.scale.y = 1.2f;
                    guardTime = 30;
                }
                else
                {
                    // Carol's air guard keeps her momentum and speeds the clip by horizontal
                    // speed.
                    SetPlayerAnimation("GuardAir");
                    animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    if (childAnimator != null) childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    FPAudio.PlaySfx(sfxGuard);
                    Action_Guard();

                    GuardFlash stageObject = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                    stageObject.parentObject = this;
                }
            }
        }
        else if (input.specialHold)
        {
            // Same disc-throw aiming as on the ground.
            if (state != new FPObjectState(State_Carol_JumpDiscThrow) && energy >= 100)
            {
                if (input.up && !input.down)
                {
                    if (!input.right && !input.left)
                    {
                        specialAttackDirection = 90;
                    }
                    else
                    {
                        specialAttackDirection = 45;
                    }
                }
                else
                if (input.down && !input.up)
                {
                    if (!input.right && !input.left)
                    {
                        specialAttackDirection = -90;
                    }
                    else
                    {
                        specialAttackDirection = -45;
                    }
                }
                else
                {
                    specialAttackDirection = 0;
                }

                combo = false;
                genericTimer = 0;

                idleTimer = -fightStanceTime;
                SetPlayerAnimation("Throw");

                if (characterID == FPCharacterID.BIKECAROL)
                {
                    Action_PlaySoundUninterruptable(sfxBoostCharge);
                }
                state = new FPObjectState(State_Carol_JumpDiscThrow);
            }
            else
            {
                FPBaseObject stageObject = null;

                //Locate our jump disc; we'll activate that upon teleportation.
                while (FPStage.ForEach(CarolJumpDisc.classID, ref stageObject))
                {
                    CarolJumpDisc tempJumpDisc = (CarolJumpDisc)stageObject;

                    float distance = Mathf.Sqrt((Mathf.Pow(tempJumpDisc.position.x - position.x, 2)) + (Mathf.Pow(tempJumpDisc.position.y - position.y, 2)));

                    if (tempJumpDisc.parentObject == this && Mathf.Abs(distance) < 320 && !tempJumpDisc.parentHasWarped)
                    {
                        tempJumpDisc.state = new FPObjectState(tempJumpDisc.State_Hang);
                        tempJumpDisc.genericTimer = tempJumpDisc.hangTime;
                        tempJumpDisc.parentHasWarped = true;

                        SetPlayerAnimation("Rolling");
                        CarolSpin stageObject2 = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
                        stageObject2.parentObject = this;
                        genericTimer = 0;

                        jumpDiscStart = new Vector2(position.x, position.y);
                        jumpDiscEnd = new Vector2(tempJumpDisc.position.x, tempJumpDisc.position.y);
                        state = new FPObjectState(State_Carol_JumpDiscWarp);
                        // This path clears useSpecialItem, so arriving at the disc does not swap
                        // forms.
                        useSpecialItem = false;

                        Action_PlaySoundUninterruptable(sfxPounce);
                        audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[Random.Range(0, vaSpecialB.Length)]);
                    }
                }
            }
        }
    }

    public void Action_Carol_AddBike()
    {
        // Starts a form-swapping warp from the current position to one step of velocity ahead plus
        // 4 up. genericTimer starts at 1, so the warp finishes on its first frame.
        state = new FPObjectState(State_Carol_JumpDiscWarp);
        jumpDiscStart = position;
        jumpDiscEnd = position + velocity + new Vector2(0, 4);
        genericTimer = 1;
        useSpecialItem = true;
    }

    public void State_Carol_Punch()
    {
        //Apply ground forces when on the ground.
        if (onGround)
        {
            // Punches on the ground or in the air. A jump on the ground uses Action_SoftJump, so
            // the punch continues airborne.
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                ApplyGroundForces();
                angle = groundAngle;
            }

            jumpAbilityFlag = false;
        }
        //Apply air physics when in the air.
        else
        {
            ApplyAirForces();
            ApplyGravityForce();
            RotatePlayerUpright();
            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        if (input.attackPress)
        {
            // Carol queues a follow-up from 1 percent of the clip and chains at 75 percent,
            // earlier than Lilac's 50 and 95.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.01f)
            {
                combo = true;
            }
        }

        if (combo)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f)
            {
                combo = false;
                // Holding down at low speed turns the follow-up into a crouch attack, with
                // currentAnimation cleared so it restarts.
                if (onGround && input.down && Mathf.Abs(groundVel) <= 3)
                {
                    currentAnimation = string.Empty;
                    SetPlayerAnimation("CrouchAttack");
                }
                else if (nextAttack > 1 && nextAttack < 4)
                {
                    SetPlayerAnimation("Punch" + nextAttack);
                    nextAttack++;
                }
                else
                {
                    SetPlayerAnimation("Punch1");
                    nextAttack = 2;
                }
            }
        }

        //Check if animation hit last frame.
        if (!combo)
        {
            // The state ends at the clip's end only when no follow-up is queued.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                //Return to normal animation.
                if (onGround)
                {
                    if (input.down && Mathf.Abs(groundVel) <= 3)
                    {
                        state = new FPObjectState(State_Crouching);
                        SetPlayerAnimation("Crouching_Loop");
                    }
                    else state = new FPObjectState(State_Ground);
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                    state = new FPObjectState(State_InAir);
                }
            }
        }

        // Punch stats are set every frame this state runs.
        attackStats = new FPObjectState(AttackStats_CarolPunch);
    }

    public void State_Carol_Wall()
    {
        //Apply air forces.
        ApplyAirForces();

        //Apply gravity.
        ApplyGravityForce();

        //Apply our sprite angles.
        RotatePlayerUpright();

        //Test if player is on the wall.
        if (colliderWall != null)
        {
            // On the wall Carol slides down no faster than 4, with dust puffs. The bike instead
            // drives up the wall, gaining 0.7 per frame (1.4 while moving down) up to 12.
            genericTimer += FPStage.deltaTime;
            
            if (characterID == FPCharacterID.BIKECAROL)
            {
                velocity.y = Mathf.Min(velocity.y + 0.7f, 12);
                if (velocity.y < 0)
                {
                    velocity.y = Mathf.Min(velocity.y + 0.7f, 12);
                }
            } else
            {
                velocity.y = Mathf.Max(velocity.y, -4);
                if (Mathf.Repeat(genericTimer, 3) < 1)
                {
                    Dust stageObject = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y - 20);
                    stageObject.parentObject = this;
                    stageObject.velocity = new Vector2(0, 0);
                    stageObject.scale = new Vector3(1, 1, 1);
                    if (direction == FPDirection.FACING_LEFT)
                    {
                        stageObject.xOffset = -16;
                    }
                    else if (direction == FPDirection.FACING_RIGHT)
                    {
                        stageObject.xOffset = 16;
                    }
                    stageObject.yOffset = 0;
                }
            }

            // A wall jump pushes 5 away from the held direction and plays a voice line. Letting go
            // of the wall direction drops her off, and attack or guard runs the air move set.
            if (input.jumpPress)
            {
                Action_Jump();
                if (input.left)
                {
                    velocity.x = 5;
                }
                else if (input.right)
                {
                    velocity.x = -5;
                }

                genericTimer = 0;
                state = new FPObjectState(State_InAir);
                SetPlayerAnimation("Jumping");

                audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialA[Random.Range(0, vaSpecialA.Length)]);
            }
            else if (onGround)
            {
                // Touching the ground ends the cling.
                genericTimer = 0;
                state = new FPObjectState(State_Ground);
            }
            else if ((direction == FPDirection.FACING_LEFT && !input.left) || (direction == FPDirection.FACING_RIGHT && !input.right))
            {
                genericTimer = 0;

                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = new FPObjectState(State_InAir);
            }
            else if (input.attackPress || input.guardPress)
            {
                Action_Carol_AirMoves();
            }
        }
        else
        {
            genericTimer = 0;

            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            state = new FPObjectState(State_InAir);
        }
    }

    public void State_Carol_JumpDiscThrow()
    {
        if (onGround)
        {
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                ApplyGroundForces();
                angle = groundAngle;
            }
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();

            //Apply our sprite angles.
            RotatePlayerUpright();

            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        // At 30 percent of the throw clip the disc spawns once (combo marks it thrown), moving at
        // travelSpeed along specialAttackDirection, mirrored when facing left, and all energy is
        // spent. The bike form skips this and changes form at the clip's end.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.3f && !combo && characterID != FPCharacterID.BIKECAROL)
        {
            combo = true;
            CarolJumpDisc stageObject = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
            stageObject.parentObject = this;

            if (direction == FPDirection.FACING_LEFT)
            {
                stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * stageObject.travelSpeed * -1;
            }
            else
            {
                stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * stageObject.travelSpeed;
            }
            // Direction 45 with a travelSpeed of 10 facing right gives about (7.07, 7.07).
            stageObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * stageObject.travelSpeed;

            energy = 0;

            Action_PlaySoundUninterruptable(sfxBoostRebound);
        }

        //Check if animation hit last frame.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            combo = false;
            //Return to normal animation.
            if (onGround)
            {
                if (input.down && Mathf.Abs(groundVel) <= 3)
                {
                    state = new FPObjectState(State_Crouching);
                    SetPlayerAnimation("Crouching_Loop");
                }
                else state = new FPObjectState(State_Ground);
            }
            else
            {
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = new FPObjectState(State_InAir);
            }

            // At the end of the bike's throw clip it changes to the swapCharacter form and regains
            // the special item, which lets the guard-held warp bring the bike back.
            if (characterID == FPCharacterID.BIKECAROL)
            {
                characterID = swapCharacter.characterID;

                topSpeed = swapCharacter.topSpeed;
                acceleration = swapCharacter.acceleration;
                deceleration = swapCharacter.deceleration;
                airAceleration = swapCharacter.airAceleration;
                skidDeceleration = swapCharacter.skidDeceleration;
                skidThreshold = swapCharacter.skidThreshold;
                gravityStrength = swapCharacter.gravityStrength;
                jumpStrength = swapCharacter.jumpStrength;
                jumpRelease = swapCharacter.jumpRelease;
                climbingSpeed = swapCharacter.climbingSpeed;

                sfxJump = swapCharacter.sfxJump;
                sfxSkid = swapCharacter.sfxSkid;
                sfxIdle = swapCharacter.sfxIdle;
                sfxMove = swapCharacter.sfxMove;

                swapCharacter = swapCharacter.swapCharacter;
                animator.runtimeAnimatorController = FPResources.animator[0];
                hasSpecialItem = true;
                hasSwitchedAnimators = true;
                if (childSprite != null) childSprite.childSprite.enabled = true;
            }
        }
    }

    public void Action_Carol_BikeThrow()
    {
        // Throws the bike as a disc along specialAttackDirection with a hang time of 50, spends
        // all energy and stops the engine loops. The form change itself happens at the end of
        // State_Carol_JumpDiscThrow.
        CarolJumpDisc stageObject = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
        stageObject.animator.Play("Bike");
        stageObject.hangTime = 50;
        stageObject.parentObject = this;

        if (direction == FPDirection.FACING_LEFT)
        {
            stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * stageObject.travelSpeed * -1;
        }
        else
        {
            stageObject.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * stageObject.travelSpeed;
        }
        stageObject.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * stageObject.travelSpeed;

        energy = 0;

        Action_PlaySoundUninterruptable(sfxRolling);

        audioChannel[CHANNEL_BIKEIDLE].Stop();
        audioChannel[CHANNEL_BIKEMOVE].Stop();
    }

    public void State_Carol_JumpDiscWarp()
    {
        FPBaseObject stageObject = null;
        // Roll stats are assigned, but the attack hitbox is disabled during the warp.
        attackStats = new FPObjectState(AttackStats_CarolRoll);
        hbAttack.enabled = false;

        onGround = false;

        CarolJumpDisc tempJumpDisc;

        float tempMax = 320.0f; //Max distance.
        // Straight-line length of the warp, capped at 320.
        float tempDist = Mathf.Min(tempMax, Mathf.Abs(Mathf.Sqrt((Mathf.Pow(jumpDiscEnd.x - jumpDiscStart.x, 2)) + (Mathf.Pow(jumpDiscEnd.y - jumpDiscStart.y, 2)))));

        // Progress per frame is 0.04 plus a bonus for short warps, (320 - d) / 2560. At d = 320
        // that is 0.04, about 25 frames. At d = 0 it is 0.165, about 6 frames. Hitstun pauses it.
        if (hitStun <= 0) genericTimer += (FPStage.deltaTime * (0.04f + ((tempMax - tempDist) / (tempMax * 8))));
        velocity.x = 0;
        velocity.y = 0;

        // Linear interpolation from start to end with genericTimer as the fraction. On the last
        // frame it can pass 1, placing the player slightly beyond the disc.
        position.x = jumpDiscStart.x * (1 - genericTimer) + jumpDiscEnd.x * (genericTimer);
        position.y = jumpDiscStart.y * (1 - genericTimer) + jumpDiscEnd.y * (genericTimer);
        if (genericTimer >= 1)
        {
            FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
            for (int s = 0; s < 3; s++)
            {
                Spark stageObject0 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
                stageObject0.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (s * 90 + 45)) * 20;
                stageObject0.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (s * 90 + 45)) * 20;
            }

            animator.speed = 2;

            // On arrival the player leaves along the warp direction at 12 horizontally and 5 plus
            // up to 2 vertically, so a warp straight to the right gives (12, 5).
            float jumpAngle = Mathf.Atan2(jumpDiscEnd.y - jumpDiscStart.y, jumpDiscEnd.x - jumpDiscStart.x);
            velocity.x = Mathf.Cos(jumpAngle) * 12;
            velocity.y = Mathf.Sin(jumpAngle) * 2 + 5;

            stageObject = null;
            // Every disc on stage that has a target enemy deals 5 damage if the enemy is alive and
            // its invincibility does not exceed the disc's attackEnemyInvTime, bouncing the player
            // to 8 upward.
            while (FPStage.ForEach(CarolJumpDisc.classID, ref stageObject))
            {
                tempJumpDisc = (CarolJumpDisc)stageObject;

                if (tempJumpDisc.targetEnemy != null)
                {
                    if (tempJumpDisc.targetEnemy is FPBaseEnemy)
                    {
                        FPBaseEnemy tempEnemyObject = (FPBaseEnemy)tempJumpDisc.targetEnemy;

                        if (tempEnemyObject.health > 0 && tempEnemyObject.invincibility <= tempJumpDisc.attackEnemyInvTime)
                        {
                            tempEnemyObject.health -= 5;
                            velocity.y = 8;

                            FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
                        }
                    }
                    else if (tempJumpDisc.targetEnemy is FPBase360Enemy)
                    {
                        FPBase360Enemy tempEnemyObject = (FPBase360Enemy)tempJumpDisc.targetEnemy;

                        if (tempEnemyObject.health > 0 && tempEnemyObject.invincibility <= tempJumpDisc.attackEnemyInvTime)
                        {
                            tempEnemyObject.health -= 5;
                            velocity.y = 8;

                            FPAudio.PlaySfx(FPAudio.SFX_HIT_HEAVY);
                        }
                    }
                }

                // Form-swapping warps destroy this player's discs, clearing their parent link
                // first.
                if (tempJumpDisc.parentObject == this && useSpecialItem)
                {
                    tempJumpDisc.parentObject = null;
                    FPStage.DestroyStageObject(tempJumpDisc);
                }
            }

            // Swaps to the swapCharacter form: physics and sounds are copied, the animator becomes
            // FPResources.animator[1], the rider sprite is hidden, and Rolling plays.
            if (useSpecialItem)
            {
                useSpecialItem = false;
                characterID = swapCharacter.characterID;

                topSpeed = swapCharacter.topSpeed;
                acceleration = swapCharacter.acceleration;
                deceleration = swapCharacter.deceleration;
                airAceleration = swapCharacter.airAceleration;
                skidDeceleration = swapCharacter.skidDeceleration;
                skidThreshold = swapCharacter.skidThreshold;
                gravityStrength = swapCharacter.gravityStrength;
                jumpStrength = swapCharacter.jumpStrength;
                jumpRelease = swapCharacter.jumpRelease;
                climbingSpeed = swapCharacter.climbingSpeed;

                sfxJump = swapCharacter.sfxJump;
                sfxSkid = swapCharacter.sfxSkid;
                sfxIdle = swapCharacter.sfxIdle;
                sfxMove = swapCharacter.sfxMove;

                swapCharacter = swapCharacter.swapCharacter;
                animator.runtimeAnimatorController = FPResources.animator[1];
                hasSwitchedAnimators = true;
                if (childSprite != null) childSprite.childSprite.enabled = false;
                SetPlayerAnimation("Rolling");
                animator.Play("Rolling");
            }

            state = new FPObjectState(State_InAir);

            Action_PlaySoundUninterruptable(sfxBoostExplosion);
        }
    }

    public void State_Carol_ShadowJumpPt1()
    {
        // Short windup of 4 units of genericTimer that drains 0.4 energy per frame and freezes her
        // in the air. The direction is picked as in Lilac's boost, then she launches, her sprite
        // is hidden, and the state moves to Pt2.
        invincibilityTime = Mathf.Max(invincibilityTime, 15);

        energy -= 0.4f*FPStage.deltaTime;

        if (onGround)
        {
            ApplyGroundForces();
            angle = 0;
        }
        else
        {
            velocity.x = 0;
            velocity.y = 0;

            if (input.left)
            {
                direction = FPDirection.FACING_LEFT;
            }
            else if (input.right)
            {
                direction = FPDirection.FACING_RIGHT;
            }
        }

        if (genericTimer < 4)
        {
            genericTimer += FPStage.deltaTime;
            if (input.up)
            {
                specialAttackDirection = 0;
            }
            else if (input.down)
            {
                specialAttackDirection = 1;
            }
            else if (input.left)
            {
                specialAttackDirection = 2;
            }
            else if (input.right)
            {
                specialAttackDirection = 2;
            }
            SetPlayerAnimation("Rolling");
            animator.speed = 2;
            if (Mathf.Repeat(genericTimer, 4) < 1)
            {
                FPStage.CreateStageObject(Sparkle.classID,
                    position.x + Random.Range(-24, 24f),
                    position.y + Random.Range(-24, 24f));
            }
        }
        else
        {
            switch (specialAttackDirection)
            {
                case 0:
                    if (direction == FPDirection.FACING_LEFT) velocity.x = -12;
                    else velocity.x = 12;
                    velocity.y = 12;
                    onGround = false;
                    break;
                case 1:
                    if (direction == FPDirection.FACING_LEFT) velocity.x = -12;
                    else velocity.x = 12;
                    velocity.y = -12;
                    onGround = false;
                    break;
                case 2:
                    if (onGround)
                    {
                        if (direction == FPDirection.FACING_LEFT)
                        {
                            groundVel = Mathf.Min(-18, groundVel);
                        }
                        else
                        {
                            groundVel = Mathf.Max(18, groundVel);
                        }
                    }
                    else if (direction == FPDirection.FACING_LEFT)
                    {
                        velocity.x = -18;
                    }
                    else
                    {
                        velocity.x = 18;
                    }
                    break;
            }
            FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);

            genericTimer = 0;
            state = new FPObjectState(State_Carol_ShadowJumpPt2);
            attackStats = new FPObjectState(AttackStats_CarolShadowJump);

            spriteRenderer.enabled = false;
        }
    }

    public void State_Carol_ShadowJumpPt2()
    {
        // Invisible dash under normal air physics for 15 frames. Then she stops dead, reappears in
        // GuardAir, and the timer jumps to 100. Between 100 and 110 a special press with energy
        // above 1 chains another shadow jump for 40 energy. After 110 the air state resumes.
        ApplyAirForces();
        ApplyGravityForce();
        RotatePlayerUpright();

        energy -= 0.4f * FPStage.deltaTime;
        genericTimer += FPStage.deltaTime;
        if (genericTimer > 15 && genericTimer < 100)
        {
            groundVel = 0;
            velocity.x = 0;
            velocity.y = 0;
            SetPlayerAnimation("GuardAir");
            FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);

            spriteRenderer.enabled = true;
            genericTimer = 100;
            combo = false;
        }
        else if (genericTimer >= 100 && genericTimer <= 110)
        {
            if(input.specialPress && energy > 1)
            {
                genericTimer = 0;
                specialAttackDirection = 2;
                boostCount++;
                state = new FPObjectState(State_Carol_ShadowJumpPt1);
                energy -= 40;
            }
        }
        else if (genericTimer > 110)
        {
            genericTimer = 0;
            state = new FPObjectState(State_InAir);
        }
    }

    public void State_Carol_Roll()
    {
        // Rolling runs the ground move set first, so attacks, guards and disc moves can cancel it.
        // Clip speed follows ground speed at 0.15 per unit.
        SetPlayerAnimation("Rolling");
        attackStats = new FPObjectState(AttackStats_CarolRoll);

        genericTimer += FPStage.deltaTime;
        if(onGround)
        {
            Action_Carol_GroundMoves();
            animator.speed = Mathf.Abs(groundVel) * 0.15f;
            if (input.jumpPress)
            {
                Action_SoftJump();
                animator.speed = 2;
            }
            else
            {
                ApplyGroundForces();
                angle = groundAngle;
            }   
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
        }

        // After 15 frames the roll ends when down is let go, when ground speed drops under 2, or
        // when she starts falling in the air.
        if (genericTimer > 15 && (!input.down || (onGround && Mathf.Abs(groundVel) < 2) || (!onGround && velocity.y < 0)))
        {
            if (onGround)
            {
                state = new FPObjectState(State_Ground);
            }
            else 
            {
                state = new FPObjectState(State_InAir);
            }
        } else if(input.attackPress)
        {
            if(characterID == FPCharacterID.BIKECAROL && !onGround)
                SetPlayerAnimation("WildClawAir");
            else
                SetPlayerAnimation("WildClaw");
            nextAttack = 1;

            idleTimer = -fightStanceTime;
            state = new FPObjectState(State_Carol_Punch);
            combo = false;
        }
    }

    public void Action_Milla_GroundMoves()
    {
        // Milla's energy stays full while grounded, so her float refills on landing.
        if (onGround)
        {
            energy = 100;
        }

        // Holding special summons a normal shield of power 2 and enters State_Milla_Shield. The
        // summon sound is skipped when re-summoning straight out of a release.
        if (input.specialHold && state != new FPObjectState(State_Milla_Shield))
        {
            genericTimer = 0;
            MillaShield stageObject = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
            stageObject.parentObject = this;
            stageObject.superShield = false;
            stageObject.attackPower = 2;
            stageObject.animator.Play("Spawn", -1, 0);
            if (state != new FPObjectState(State_Milla_ShieldRelease))
            {
                Action_PlaySoundUninterruptable(sfxMillaShieldSummon);
            }
            state = new FPObjectState(State_Milla_Shield);
        }

        if (input.attackPress && state != new FPObjectState(State_Milla_Dig))
        {
            // Attack branches: crouched starts digging at 0.3. With cube energy a super shield of
            // power 6 fires and uses up the cube. Otherwise it is the ground combo, where up picks
            // Attack3 and down picks Attack2 directly.
            if (state == new FPObjectState(State_Crouching))
            {
                genericTimer = 0.3f;
                state = new FPObjectState(State_Milla_Dig);
            }
            else if (millaCubeEnergy > 0)
            {
                genericTimer = 0;
                skidTimer = 0;
                // With deceleration 0 she slides during the super shield. LateUpdate or the shield
                // states put it back.
                deceleration = 0;
                MillaShield stageObject = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
                stageObject.parentObject = this;
                stageObject.superShield = true;
                stageObject.attackPower = 6;
                stageObject.animator.Play("SuperShield", -1, 0);
                state = new FPObjectState(State_Milla_Shield);
                Action_PlayVoiceArray("Attack");
                millaCubeEnergy = 0;
            }
            else if (state != new FPObjectState(State_Milla_Attack))
            {
                if (Mathf.Abs(groundVel) < 4)
                {
                    if (onGround && input.up)
                    {
                        SetPlayerAnimation("Attack3");
                        nextAttack = 4;
                        Action_PlayVoiceArray("Attack");
                    }
                    else if (onGround && input.down)
                    {
                        SetPlayerAnimation("Attack2");
                        nextAttack = 3;
                    }
                    else if (nextAttack > 1 && nextAttack < 4)
                    {
                        SetPlayerAnimation("Attack" + nextAttack);
                        nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("Attack1");
                        nextAttack = 2;
                    }
                }
                else
                {
                    SetPlayerAnimation("AirAttack");
                }

                state = new FPObjectState(State_Milla_Attack);
                idleTimer = -fightStanceTime;
                combo = false;
                animator.speed = 1;
                Action_StopSound();
            }
        }
        else if (guardTime <= 0 && input.guardPress)
        {
            // Every guard press also spawns the cube or refills its energy.
            Action_MillaCubeSpawn();
            if (Mathf.Abs(groundVel) < 3)
            {
                SetPlayerAnimation("Guard");
                idleTimer = Mathf.Min(idleTimer, 0);
                groundVel = 0;
            }
            else
            {
                SetPlayerAnimation("GuardRun");
                animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            }
            Action_Guard();

            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
            guardFlash.parentObject = this;
        }
    }

    public void Action_Milla_AirMoves()
    {
        // Air move set: special summons the shield, and attack fires a super shield or the air
        // attack. Then, separately, holding jump while falling with energy left starts the float
        // for 5 energy, or else guard refreshes the cube and guards.
        if (input.specialHold)
        {
            if (state != new FPObjectState(State_Milla_Shield))
            {
                genericTimer = 0;
                MillaShield stageObject = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
                stageObject.parentObject = this;
                stageObject.superShield = false;
                stageObject.attackPower = 2;
                stageObject.animator.Play("Spawn", -1, 0);
                if (state != new FPObjectState(State_Milla_ShieldRelease))
                {
                    Action_PlaySoundUninterruptable(sfxMillaShieldSummon);
                }
                state = new FPObjectState(State_Milla_Shield);
            }
        }
        else if (input.attackPress)
        {
            if (millaCubeEnergy > 0)
            {
                genericTimer = 0;
                skidTimer = 0;
                deceleration = 0;
                MillaShield stageObject = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
                stageObject.parentObject = this;
                stageObject.superShield = true;
                stageObject.attackPower = 6;
                stageObject.animator.Play("SuperShield", -1, 0);
                state = new FPObjectState(State_Milla_Shield);
                Action_PlayVoiceArray("Attack");
                millaCubeEnergy = 0;
            }
            else if (state != new FPObjectState(State_Milla_Attack))
            {
                genericTimer = 0;
                idleTimer = -fightStanceTime;
                SetPlayerAnimation("AirAttack");
                state = new FPObjectState(State_Milla_Attack);
                combo = false;
                Action_StopSound();
            }
        }

        // The float starts at the peak or while falling (vy 0 or less), never during guard,
        // shield, swimming or an active float, and not while holding down.
        if (state != new FPObjectState(State_Guard) && state != new FPObjectState(State_Milla_Shield) && state != new FPObjectState(State_Milla_Float) && state != new FPObjectState(State_Swimming) && !input.down && input.jumpHold && velocity.y <= 0 && energy > 0)
        {
            state = new FPObjectState(State_Milla_Float);
            genericTimer = 0;
            energy -= 5;
            Action_PlayVoiceArray("SpecialA");
        }
        else if (guardTime <= 0 && input.guardPress && !input.attackPress)
        {
            Action_MillaCubeSpawn();
            SetPlayerAnimation("GuardAir");
            animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            Action_Guard();

            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
            guardFlash.parentObject = this;
        }
    }

    public void State_Milla_Attack()
    {
        // Clip speed is forced to 1 each frame, overriding any speed set by the move sets.
        animator.speed = 1;
        if (onGround)
        {
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                ApplyGroundForces();
                angle = groundAngle;
            }
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
            RotatePlayerUpright();
            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        if (input.attackPress)
        {
            // A press in the second half of the clip queues the next hit, which starts at 95
            // percent.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
            {
                combo = true;
            }
        }

        if (combo)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
            {
                combo = false;
                if (Mathf.Abs(groundVel) < 4 && onGround)
                {
                    if (onGround && input.up)
                    {
                        SetPlayerAnimation("Attack3");
                        nextAttack = 4;
                        Action_PlayVoiceArray("Attack");
                    }
                    else if (onGround && input.down)
                    {
                        SetPlayerAnimation("Attack2");
                        nextAttack = 3;
                    }
                    else if (nextAttack > 1 && nextAttack < 4)
                    {
                        SetPlayerAnimation("Attack" + nextAttack);
                        nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("Attack1");
                        nextAttack = 2;
                    }
                }
                else
                {
                    SetPlayerAnimation("AirAttack");
                }
            }
        }

        // Ending on the ground plays FightStance directly and turns the child back on, so both
        // sprites stay in step.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            if (onGround)
            {
                state = new FPObjectState(State_Ground);
                currentAnimation = "FightStance";
                animator.Play("FightStance");
                if (childAnimator != null)
                {
                    childAnimator.gameObject.SetActive(true);
                    childAnimator.Play("FightStance");
                }
            }
            else
            {
                if (currentAnimation == "AirAttack")
                {
                    SetPlayerAnimation("Jumping", 1.0f, 0.5f);
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
                state = new FPObjectState(State_InAir);
            }
        }

        // Air and ground stats are chosen only by the clip name.
        if(currentAnimation == "AirAttack") attackStats = new FPObjectState(AttackStats_MillaAirAttack);
        else attackStats = new FPObjectState(AttackStats_MillaGroundAttack);
    }

    public void State_Milla_Shield()
    {
        // While special is held Milla aims the shield. On the ground she stops moving (left and
        // right only turn her) and poses by up and down. In the air the pose also shows aiming
        // against her direction of travel. specialAttackDirection stores the aim in degrees.
        if (onGround)
        {
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                deceleration = 0.110625f;
                if (input.up && !input.down)
                {
                    if (!input.right && !input.left)
                    {
                        // Poses start at normalized time 1.
                        SetPlayerAnimation("Shield_Up90", 1, 1);
                        specialAttackDirection = 90;
                    }
                    else
                    {
                        SetPlayerAnimation("Shield_Up45", 1, 1);
                        specialAttackDirection = 45;
                    }
                }
                else
                if (input.down && !input.up)
                {
                    SetPlayerAnimation("Shield_Down45", 1, 1);
                    specialAttackDirection = -45;
                }
                else
                {
                    SetPlayerAnimation("Shield_Straight", 1, 1);
                    specialAttackDirection = 0;
                }

                if (input.left)
                {
                    direction = FPDirection.FACING_LEFT;
                }
                else if (input.right)
                {
                    direction = FPDirection.FACING_RIGHT;
                }

                input.left = false;
                input.right = false;

                ApplyGroundForces();
                angle = groundAngle;
            }
        }
        else
        {
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();

            if (input.up && !input.down)
            {
                if (!input.right && !input.left)
                {
                    SetPlayerAnimation("AirShield_Up90");
                    specialAttackDirection = 90;
                }
                else if ((velocity.x > 0 && direction == FPDirection.FACING_LEFT) || (velocity.x < 0 && direction == FPDirection.FACING_RIGHT))
                {
                    SetPlayerAnimation("AirShield_UpBack45");
                    specialAttackDirection = 45;
                }
                else
                {
                    SetPlayerAnimation("AirShield_Up45");
                    specialAttackDirection = 45;
                }
            }
            else if (input.down && !input.up)
            {
                if (!input.right && !input.left)
                {
                    SetPlayerAnimation("AirShield_Down90");
                    specialAttackDirection = -90;
                }
                else if ((velocity.x > 0 && direction == FPDirection.FACING_LEFT) || (velocity.x < 0 && direction == FPDirection.FACING_RIGHT))
                {
                    SetPlayerAnimation("AirShield_DownBack45");
                    specialAttackDirection = -45;
                }
                else
                {
                    SetPlayerAnimation("AirShield_Down45");
                    specialAttackDirection = -45;
                }
            }
            else if ((velocity.x > 0 && direction == FPDirection.FACING_LEFT) || (velocity.x < 0 && direction == FPDirection.FACING_RIGHT))
            {
                SetPlayerAnimation("AirShield_Back");
                specialAttackDirection = 0;
            }
            else
            {
                SetPlayerAnimation("AirShield_Straight");
                specialAttackDirection = 0;
            }
        }
        
        // Letting go of special fires. On the ground the current pose restarts from 0. Facing is
        // locked for the release, and the fire sound plays.
        if (!input.specialHold)
        {
            if (onGround)
            {
                string previousAnimation = currentAnimation;
                currentAnimation = string.Empty;
                animator.Play(previousAnimation, -1, 0);
                SetPlayerAnimation(previousAnimation);
            }
            directionLock = true;
            state = new FPObjectState(State_Milla_ShieldRelease);
            idleTimer = -fightStanceTime;
            Action_PlaySoundUninterruptable(sfxMillaShieldFire);
        }
    }

    public void State_Milla_ShieldRelease()
    {
        // Keeps facing locked for 15 units of genericTimer after firing and runs the move sets so
        // another shield can be summoned, then restores deceleration and unlocks.
        directionLock = true;
        if (onGround)
        {
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                Action_Milla_GroundMoves();

                input.left = false;
                input.right = false;

                ApplyGroundForces();
                angle = groundAngle;
            }
        }
        else
        {
            //Apply air forces.
            Action_Milla_AirMoves();
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
        }

        genericTimer += FPStage.deltaTime;
        if (genericTimer > 15)
        {
            directionLock = false;
            deceleration = 0.110625f;
            if (onGround) state = new FPObjectState(State_Ground);
            else
            {
                state = new FPObjectState(State_InAir);
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            }
        }
    }

    public void State_Milla_Float()
    {
        //Apply air forces.
        if(!onGround)
        {
            // Float. After gravity, vertical speed rises by 0.75 per frame, capped at 3.5, and
            // energy drains 0.9 per frame. It ends when energy runs out or jump is let go. From
            // 100 energy, minus 5 on entry, that is about 105 frames.
            Action_Milla_AirMoves();
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
        }
        else
        {
            // Touching the ground during the float is cancelled so the float continues.
            onGround = false;
        }

        velocity.y = Mathf.Min(velocity.y + 0.75f, 3.5f);

        if (currentAnimation != "Floating")
        {
            SetPlayerAnimation("Floating");
        }

        genericTimer += FPStage.deltaTime;
        // Clip speed rises from 0.25 by 0.03 per frame to 1.5, reached after about 42 frames.
        animator.speed = Mathf.Min(genericTimer*0.03f + 0.25f, 1.5f);
        energy -= FPStage.deltaTime * 0.9f;
        if(energy <= 0 || !input.jumpHold)
        {
            if (onGround)
            {
                state = new FPObjectState(State_Ground);
                animator.speed = 1;
            }
            else
            {
                state = new FPObjectState(State_InAir);
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                animator.speed = 1;
            }
        }
    }

    public void State_Milla_Dig()
    {
        // Digging strength lives in genericTimer. Each attack press adds 0.3 up to 1, it decays
        // 0.02 per frame, and clip speed follows it. From 0.3 with no presses she returns to the
        // crouch loop after 15 frames.
        if (onGround)
        {
            input.left = false;
            input.right = false;

            ApplyGroundForces();
            angle = groundAngle;

            SetPlayerAnimation("Digging");
            animator.speed = Mathf.Min(1, genericTimer + 0.1f);
            if(input.jumpPress)
            {
                Action_Jump();
            }
            else if(input.attackPress)
            {
                genericTimer = Mathf.Min(genericTimer+0.3f, 1);
            }
            else if(genericTimer > 0)
            {
                genericTimer -= 0.02f;
            }
            else
            {
                state = new FPObjectState(State_Crouching);
                SetPlayerAnimation("Crouching_Loop");
            }

            Action_Milla_GroundMoves();
        } else
        {
            state = new FPObjectState(State_Crouching);
            SetPlayerAnimation("Crouching_Loop");
        }
    }

    public void Action_Neera_GroundMoves()
    {
        // Guard comes first, then attack, then special. Attacks: a crouch attack from the crouch
        // loop, AttackDown with down, AttackUp with up, otherwise the neutral attack. Down and up
        // both run in State_Neera_AttackForward.
        if (guardTime <= 0 && input.guardPress)
        {
            if (Mathf.Abs(groundVel) < 3)
            {
                SetPlayerAnimation("Guard");
                idleTimer = Mathf.Min(idleTimer, 0);
                groundVel = 0;
            }
            else
            {
                SetPlayerAnimation("GuardRun");
                animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            }
            Action_Guard();

            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
            guardFlash.parentObject = this;
            FPAudio.PlaySfx(sfxGuard);
        }
        else if (input.attackPress)
        {
            if (state == new FPObjectState(State_Crouching))
            {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("Crouching_Loop"))
                {
                    SetPlayerAnimation("CrouchAttack");

                    genericTimer = 0;
                    state = new FPObjectState(State_Neera_AttackNeutral);

                    idleTimer = -fightStanceTime;
                    combo = false;
                    Action_StopSound();
                    return;
                }
            }
            if (input.down && state != new FPObjectState(State_Neera_AttackForward))
            {
                SetPlayerAnimation("AttackDown");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackForward);

                idleTimer = -fightStanceTime;
                combo = false;
                Action_PlayVoiceArray("HardAttack");
                Action_PlaySound(sfxCyclone);
            }
            else if (input.up && state != new FPObjectState(State_Neera_AttackForward))
            {
                SetPlayerAnimation("AttackUp");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackForward);

                idleTimer = -fightStanceTime;
                combo = false;
            }
            else if(state != new FPObjectState(State_Neera_AttackNeutral))
            {
                SetPlayerAnimation("AttackNeutral");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackNeutral);

                idleTimer = -fightStanceTime;
                combo = false;
                Action_StopSound();
            }
        }
        else if (input.specialPress && energy >= 100)
        {
            // Specials need 100 energy. Up plays SpecialUp in the forward-attack state, otherwise
            // the freeze.
            if (input.up && state != new FPObjectState(State_Neera_AttackForward))
            {
                SetPlayerAnimation("SpecialUp");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackForward);

                idleTimer = -fightStanceTime;
                combo = false;
            }
            else if (state != new FPObjectState(State_Neera_Freeze))
            {
                SetPlayerAnimation("Freeze");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_Freeze);

                idleTimer = -fightStanceTime;
                combo = false;

                Action_StopSound();
                if (voiceTimer <= 0)
                {
                    voiceTimer = 800;
                    Action_PlayVoiceArray("SpecialA");
                }
            }
        }
    }

    public void Action_Neera_AirMoves()
    {
        // Double jump once per air time while rising slower than jumpStrength. It resets upward
        // speed to jumpStrength, rearms the release cut and puts a flat white burst below her.
        if (input.jumpPress && velocity.y < jumpStrength && !jumpAbilityFlag && !inWater)
        {
            jumpAbilityFlag = true;
            velocity.y = Mathf.Max(jumpStrength, velocity.y);
            state = new FPObjectState(State_InAir);

            currentAnimation = string.Empty;
            SetPlayerAnimation("DoubleJump");
            genericTimer = 0;

            jumpReleaseFlag = true;
            Action_PlaySoundUninterruptable(sfxJump);

            WhiteBurst stageObject = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y-24);
            stageObject.scale.x = 1.5f;
            stageObject.scale.y = 0.3f;
        }
        else if (guardTime <= 0 && input.guardPress)
        {
            SetPlayerAnimation("GuardAir");
            animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x * 0.05f));
            Action_Guard();

            GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
            guardFlash.parentObject = this;
            FPAudio.PlaySfx(sfxGuard);
        }
        else if (input.attackPress)
        {
            if (input.down && state != new FPObjectState(State_Neera_AttackForward))
            {
                SetPlayerAnimation("AirAttackDown");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackForward);

                idleTimer = -fightStanceTime;
                combo = false;
                Action_PlayVoiceArray("HardAttack");
                Action_PlaySound(sfxCyclone);
            }
            else if (input.up && state != new FPObjectState(State_Neera_AttackForward))
            {
                SetPlayerAnimation("AirAttackUp");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackForward);

                idleTimer = -fightStanceTime;
                combo = false;
            }
            else if (state != new FPObjectState(State_Neera_AttackNeutral))
            {
                SetPlayerAnimation("AirAttackNeutral");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackNeutral);

                idleTimer = -fightStanceTime;
                combo = false;
                Action_StopSound();
            }
        }
        else if (input.specialPress && energy >= 100)
        {
            if (input.up && state != new FPObjectState(State_Neera_AttackForward))
            {
                SetPlayerAnimation("AirSpecialUp");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_AttackForward);

                idleTimer = -fightStanceTime;
                combo = false;
            }
            else if (state != new FPObjectState(State_Neera_Freeze))
            {
                SetPlayerAnimation("AirFreeze");
                genericTimer = 0;
                state = new FPObjectState(State_Neera_Freeze);

                idleTimer = -fightStanceTime;
                combo = false;

                Action_StopSound();
                if (voiceTimer <= 0)
                {
                    voiceTimer = 800;
                    Action_PlayVoiceArray("SpecialA");
                }
            }
        }
    }

    public void State_Neera_AttackNeutral()
    {
        // Clip speed is forced to 1 each frame.
        animator.speed = 1;

        genericTimer += FPStage.deltaTime;
        // For the first 2 units of genericTimer nothing below is checked. After that, holding
        // attack past half the clip queues a continuation.
        if (genericTimer > 2)
        {
            if (!combo && input.attackHold)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
                {
                    combo = true;
                }
            }
            else if (combo)
            {
                // At 60 percent the crouch attack and the standing neutral go into their loop
                // clips. A held direction instead turns it into a forward attack at 90 percent.
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f)
                {
                    if (currentAnimation == "CrouchAttack")
                    {
                        SetPlayerAnimation("CrouchAttack_Loop");

                        state = new FPObjectState(State_Neera_AttackNeutralPt2);
                    }
                    else if (input.right || input.left)
                    {
                        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                        {
                            if (onGround)
                            {
                                SetPlayerAnimation("AttackForward");
                            }
                            else
                            {
                                SetPlayerAnimation("AirAttackForward");
                            }

                            genericTimer = 0;
                            state = new FPObjectState(State_Neera_AttackForward);

                            idleTimer = -fightStanceTime;
                            combo = false;
                        }
                    }
                    else if (Mathf.Abs(groundVel) < 4 && onGround)
                    {
                        SetPlayerAnimation("AttackNeutral_Loop");
                        state = new FPObjectState(State_Neera_AttackNeutralPt2);
                    }
                    else
                    {
                        SetPlayerAnimation("AirAttackNeutral_Loop");
                        genericTimer = 0;
                        state = new FPObjectState(State_Neera_AttackNeutralPt2);
                    }
                }
            }

            if (!combo)
            {
                //Check if animation hit last frame.
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                {
                    //Return to normal animation.
                    if (currentAnimation == "CrouchAttack")
                    {
                        // Ending from the crouch attack sets the state and name directly and plays
                        // the crouch loop, bypassing SetPlayerAnimation.
                        state = new FPObjectState(State_Crouching);
                        currentAnimation = "Crouching";
                        animator.Play("Crouching_Loop");
                    }
                    else if (onGround)
                    {
                        state = new FPObjectState(State_Ground);
                        currentAnimation = "Idle";
                        animator.Play("Idle");
                        if (childAnimator != null)
                        {
                            childAnimator.gameObject.SetActive(true);
                            childAnimator.Play("Idle");
                        }
                    }
                    else
                    {
                        if (currentAnimation == "AirAttackNeutral")
                        {
                            SetPlayerAnimation("Jumping", 1.0f, 0.5f);
                        }
                        else
                        {
                            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                        }
                        state = new FPObjectState(State_InAir);
                    }
                }
            }
        }
        // Neutral stats apply from the first frame, including the first 2 units of the timer.
        attackStats = new FPObjectState(AttackStats_NeeraNeutral);

        if (onGround)
        {
            if (input.jumpPress)
            {
                genericTimer = 0;
                Action_SoftJump();
            }
            else
            {
                ApplyGroundForces();
                // Ground speed also loses 2 percent per frame while attacking.
                groundVel *= 0.98f;
                angle = groundAngle;
            }
            jumpAbilityFlag = false;
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
            RotatePlayerUpright();
            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }
    }

    public void State_Neera_AttackNeutralPt2()
    {
        // Looping attack that lasts while attack is held. Each frame re-asserts the loop clip at
        // its current normalized time, so a ground or air change keeps the phase. It ends at a
        // clip end after attack is let go.
        animator.speed = 1;
        if (onGround)
        {
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                if (currentAnimation == "CrouchAttack_Loop")
                {
                    SetPlayerAnimation("CrouchAttack_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    input.left = false;
                    input.right = false;
                    ApplyGroundForces();
                    angle = groundAngle;
                }
                else
                {
                    SetPlayerAnimation("AttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                    input.left = false;
                    input.right = false;
                    ApplyGroundForces();
                    angle = groundAngle;
                }
            }
            jumpAbilityFlag = false;
        }
        else
        {
            // In the air the air loop clip keeps the normalized time of whatever was playing.
            SetPlayerAnimation("AirAttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);

            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
            RotatePlayerUpright();
            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        if (!input.attackHold)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                if (currentAnimation == "CrouchAttack_Loop")
                {
                    state = new FPObjectState(State_Crouching);
                    currentAnimation = "Crouching";
                    animator.Play("Crouching_Loop");
                }
                else if (onGround)
                {
                    state = new FPObjectState(State_Ground);
                    currentAnimation = "Idle";
                    animator.Play("Idle");
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                    state = new FPObjectState(State_InAir);
                }
            }
        }
    }

    public void State_Neera_AttackForward()
    {
        // Runs forward, up, down and special-up attacks by clip name. The specials pull the camera
        // up. AirAttackForward stops falling after 35 percent of the clip by adding up to 0.4 per
        // frame until vy reaches 0, and switches to the ground version if she lands before 35
        // percent.
        animator.speed = 1;

        if (currentAnimation == "SpecialUp" || currentAnimation == "AirSpecialUp")
        {
            if (FPCamera.stageCamera.targetPlayer == this)
            {
                FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
            }
        }

        if (onGround)
        {
            if (input.jumpPress)
            {
                Action_SoftJump();
            }
            else
            {
                ApplyGroundForces();
                angle = groundAngle;
            }
            jumpAbilityFlag = false;
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
            RotatePlayerUpright();
            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();

                //Fall realllllllyyyyyy slow (this is a quick bug fix since adding 0.3f yeilds an inconsistent falling speed).
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            if (onGround)
            {
                state = new FPObjectState(State_Ground);
                currentAnimation = "Idle";
                animator.Play("Idle");
                if (childAnimator != null)
                {
                    childAnimator.gameObject.SetActive(true);
                    childAnimator.Play("Idle");
                }
            }
            else
            {
                if (currentAnimation == "AirAttackForward")
                {
                    SetPlayerAnimation("Jumping", 1.0f, 0.5f);
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
                state = new FPObjectState(State_InAir);
            }
        }
        else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.35f && currentAnimation == "AirAttackForward" && velocity.y < 0)
        {
            velocity.y = Mathf.Min(velocity.y + 0.4f, 0);
        }
        else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.35f && currentAnimation == "AirAttackForward" && onGround)
        {
            SetPlayerAnimation("AttackForward", animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        }

        // Stats are picked by clip name each frame: up clips launch, down clips spike, and
        // everything else, including the special-up clips, uses the forward stats.
        if (currentAnimation == "AttackUp" || currentAnimation == "AirAttackUp") attackStats = new FPObjectState(AttackStats_NeeraUp);
        else if (currentAnimation == "AttackDown" || currentAnimation == "AirAttackDown") attackStats = new FPObjectState(AttackStats_NeeraDown);
        else attackStats = new FPObjectState(AttackStats_NeeraForward);
    }

    public void State_Neera_Freeze()
    {
        // Freeze pose: after 2 units of genericTimer it waits for the clip to end, then returns to
        // ground or air. On the ground left and right are locked.
        animator.speed = 1;

        genericTimer += FPStage.deltaTime;
        if (genericTimer > 2)
        {
            // The move sets clear combo on entry and nothing in this state sets it, so the end
            // check runs whenever the clip finishes.
            if (!combo)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                {
                    if (onGround)
                    {
                        state = new FPObjectState(State_Ground);
                        currentAnimation = "Idle";
                        animator.Play("Idle");
                        if (childAnimator != null)
                        {
                            childAnimator.gameObject.SetActive(true);
                            childAnimator.Play("Idle");
                        }
                    }
                    else
                    {
                        if (currentAnimation == "AirFreeze")
                        {
                            SetPlayerAnimation("Jumping", 1.0f, 0.5f);
                        }
                        else
                        {
                            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                        }
                        state = new FPObjectState(State_InAir);
                    }
                }
            }
        }
        // Neutral stats are used for the freeze pose.
        attackStats = new FPObjectState(AttackStats_NeeraNeutral);

        if (onGround)
        {
            if (input.jumpPress)
            {
                genericTimer = 0;
                Action_SoftJump();
            }
            else
            {
                input.left = false;
                input.right = false;
                ApplyGroundForces();
                angle = groundAngle;
            }
        }
        else
        {
            //Apply air forces.
            ApplyAirForces();

            //Apply gravity.
            ApplyGravityForce();
            RotatePlayerUpright();
            //Apply jump release.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;

                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            if (inWater)
            {
                ApplyWaterForces();
                // After gravity and water forces this extra 0.3 still leaves the fall capped at
                // 4.5.
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }
    }
    #endregion
}
