/*
 * Runs a bar that players hang from and that rides a straight path from its placed position to
 * that position plus endPoint. Each Update first moves the bar by clamping currentPos to 0–1 and
 * interpolating between the two ends, storing the per-frame displacement in relativeSpeed. It then
 * scans every player: those touching the bar with negative vertical velocity are snapped beneath
 * it and switched to hanging, and hanging players keep calling BarWeight, which pushes accel up.
 * Whenever currentPos is above 0, accel is pulled back toward -liftSpeed, and a rider who stops
 * hanging is released with part of the bar's motion.
 */
using UnityEngine;

// A straightforward transferable gimmick that works similarly to Monkey Bars from Sonic 3 & Knuckles.
public class BarLift : FPBaseObject
{
    public static int classID; // Used to identify this object type.

    public FPObjectState state;

    [Header("Lift Settings")]
    public FPChildSprite wheel;
    public Vector2 endPoint; // Represents the offset of where the end of the lift is compared to the start.
    public float liftSpeed; // The ultimate speed of the lift, relative to the player grabbing it.

    [Header("Bar Settings")]
    public FPHitBox barDimensions;
    /// <summary>
    /// Short zones at each end of the bar, set up in Start and only checked when allowSliding is
    /// on.
    /// </summary>
    private FPHitBox barEdgeLeft;
    private FPHitBox barEdgeRight;
    public bool allowSliding; // Toggles if players can slide on the bar while grabbing it. Useful for certain situations.
    public AudioClip sfxBar;

    private Vector2 startPoint; // Saves the beginning of the lift so it can be used to figure out where it needs to go next.
    private FPPlayer targetPlayer;
    /// <summary>
    /// Rate of change of currentPos per unit of FPStage.deltaTime, held between -liftSpeed and
    /// liftSpeed; positive values move the bar toward the end point.
    /// </summary>
    private float accel; // Represents the lift's acceleration as it's moving.
    private float currentPos; // Represents the lift's current position along the path between the start and end.
    private Vector2 relativeSpeed;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0.75f, 0.5f);
        Gizmos.DrawCube(new Vector3(((barDimensions.right + barDimensions.left) * 0.5f) + transform.position.x, ((barDimensions.top + barDimensions.bottom) * 0.5f) + transform.position.y, transform.position.z), new Vector3(barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
    }

    void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0f, 1f, 1f, 1f);
		Gizmos.DrawWireSphere(new Vector3(transform.position.x + endPoint.x, transform.position.y + endPoint.y, transform.position.z), 3);
	}
	

	void Start()
	{
        // Each edge zone is 20 units wide and 16 tall, inside the bar's own ends; with
        // barDimensions.left = -32 the left zone spans -32 to -12.
        barEdgeLeft.bottom = -8;
        barEdgeLeft.top = 8;
        barEdgeLeft.right = barDimensions.left + 20;
        barEdgeLeft.left = barDimensions.left;
        barEdgeLeft.enabled = true;

        barEdgeRight.bottom = -8;
        barEdgeRight.top = 8;
        barEdgeRight.right = barDimensions.right;
        barEdgeRight.left = barDimensions.right - 20;
        barEdgeRight.enabled = true;

        barDimensions.enabled = true;

        wheel.parentObject = this;
        // Captured before any movement, so every later interpolation is measured from the placed
        // position.
        startPoint.x = transform.position.x;
        startPoint.y = transform.position.y;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
        base.objectID = classID;
    }
	

	void Update()
	{
        // Integrate and clamp; with currentPos 0.9, accel 0.5 and deltaTime 0.4 the sum 1.1 is
        // held at 1.
        currentPos = Mathf.Min(Mathf.Max(currentPos + (accel * FPStage.deltaTime), 0), 1);
        relativeSpeed = position;

        // Linear blend; startPoint.x 100, endPoint.x 40, currentPos 0.25 gives 75 + 35 = 110.
        position.x = (startPoint.x * (1 - currentPos)) + ((startPoint.x + endPoint.x) * (currentPos));
        position.y = (startPoint.y * (1 - currentPos)) + ((startPoint.y + endPoint.y) * (currentPos));

        // New position minus old, i.e. how far the bar moved this frame.
        relativeSpeed = -(relativeSpeed - position);

        // (x*2) % 360 is subtracted from 360, so x = 100 gives 360 - 200 = 160 degrees.
        wheel.angle = 360 - position.x * 2 % 360;

        FPBaseObject otherObj = null;

        // Check hitboxes.
        while (FPStage.ForEach(FPPlayer.classID, ref otherObj))
        {
            FPPlayer player = (FPPlayer)otherObj;

            if (FPCollision.CheckAABB(this, barDimensions, otherObj, player.hbTouch))
            {
                // Hurt or KO players and those whose barTimer is still running cannot grab or be
                // held.
                if (player.state != player.State_Hurt &&
                    player.state != player.State_KO &&
                    player.barTimer <= 0)
                {
                    float playerPosition;

                    // The vertical point compared against the bar depends on character and
                    // animator, lowered by 12 or 8 in the special cases.
                    if (player.characterID == FPCharacterID.MILLA)
                    {
                        playerPosition = player.position.y - 12;
                    }
                    else
                    {
                        if (player.hasSwitchedAnimators)
                        {
                            playerPosition = player.position.y - 8;
                        }
                        else
                        {
                            playerPosition = player.position.y;
                        }
                    }

                    // Grab only when moving downward with the adjusted point at or below the bar
                    // top less the touch box top.
                    if (player.velocity.y < 0 && playerPosition <= position.y + barDimensions.top - player.hbTouch.top)
                    {
                        player.position.y = position.y + barDimensions.top - 8 - player.hbTouch.top;
                        // Without sliding the player is centred and both hanging-edge flags are
                        // set; with sliding both flags are cleared so they can move along it.
                        if (!allowSliding)
                        {
                            player.hangingLeftEdge = true;
                            player.hangingRightEdge = true;
                            player.position.x = position.x;
                        }
                        else
                        {
                            player.hangingLeftEdge = false;
                            player.hangingRightEdge = false;
                        }
                        player.gimmickOffset.x = player.position.x - position.x;
                        player.gimmickOffset.y = player.position.y - position.y;
                        player.targetGimmick = this;
                        player.state = player.State_Hanging;
                        player.SetPlayerAnimation("Hanging");
                        player.onGround = false;
                        player.jumpAbilityFlag = false;
                        player.boostCount = 0;
                        FPAudio.PlaySfx(sfxBar);
                        player.Action_StopSound();
                    }
                    // On second thought, perhaps this would be a better place to check for height.
                    if (player.state == player.State_Hanging)
                    {
                        // Runs every frame a player hangs; the net rise in accel is 0.2 - 0.1 =
                        // 0.1 × liftSpeed × deltaTime once currentPos is above 0.
                        BarWeight();
                        // Re-pinning the player to the bar's centre each frame keeps them moving
                        // with it.
                        player.position.x = position.x;
                        player.position.y = position.y + barDimensions.top - 8 - player.hbTouch.top;
                        targetPlayer = player;
                    }
                }
                else if (player.state == player.State_Hanging)
                {
                    // A player still hanging but no longer allowed to grab is dropped into the air
                    // once outside the bar's horizontal span.
                    if (player.position.x > position.x + barDimensions.right || player.position.x < position.x + barDimensions.left)
                    {
                        player.state = player.State_InAir;
                        player.genericTimer = 0;
                    }
                }
            }

            // Intended to make the bar action work properly when you can slide down it.
            if (allowSliding)
            {
                // The right zone is tested first, so a player overlapping both zones is only
                // clamped on the right.
                if (FPCollision.CheckAABB(this, barEdgeRight, otherObj, player.hbTouch))
                {
                    player = (FPPlayer)otherObj;
                    if (player.state == player.State_Hanging && player.position.x > position.x + barEdgeRight.left)
                    {
                        // Holds a sliding player at the inner side of the end zone and stops their
                        // horizontal motion.
                        player.position.x = position.x + barEdgeRight.left;
                        player.velocity.x = 0;
                        player.hangingRightEdge = true;
                    }
                }
                else if (FPCollision.CheckAABB(this, barEdgeLeft, otherObj, player.hbTouch))
                {
                    player = (FPPlayer)otherObj;
                    if (player.state == player.State_Hanging && player.position.x < position.x + barEdgeLeft.right)
                    {
                        player.position.x = position.x + barEdgeLeft.right;
                        player.velocity.x = 0;
                        player.hangingLeftEdge = true;
                    }
                }
            }
        }

        // Drift back toward the start happens only while the bar is away from it, decelerating at
        // half the rate BarWeight adds.
        if (currentPos > 0)
        {
            accel = Mathf.Max(accel - (liftSpeed * 0.1f * FPStage.deltaTime), -liftSpeed);
            
            // Release is only noticed here while currentPos is above 0.
            if (targetPlayer != null && targetPlayer.state != targetPlayer.State_Hanging)
            {
                // 0.625 of this frame's displacement is added to the player's velocity.
                targetPlayer.velocity += relativeSpeed * 0.625f; // Causes the players to release the grab with some horizontal momentum.
                targetPlayer = null;
            }
        }
    }

    void BarWeight()
    {
        // Accel rises by liftSpeed × 0.2 × deltaTime per call, capped at liftSpeed.
        accel = Mathf.Min(accel + (liftSpeed * 0.2f * FPStage.deltaTime), liftSpeed);
    }
}
