/*
 * Carries a player through a curved pipe between two hitbox mouths, using a state machine run from
 * Update. State_Default waits for a player to touch either mouth, snaps them onto that mouth's
 * centre line and hands over to State_TravelStraight, which rolls them toward the pipe centre.
 * State_TravelCurve then swings them around a circle of curveRadius until curveLength degrees are
 * swept. State_ExitStraight pushes them out of the opposite mouth and launches them. targetPlayer
 * and reverseTravel carry the rider and direction across states, and after release smoke trails
 * the launch path while particleTimer runs.
 */
using System;
using UnityEngine;

public partial class PipeTunnel : FPBaseObject
{
    //This is the object's unique ID for FPStage to find.
    public static int classID = 0;
    public FPObjectState state;
    
    // ===============================================
    // -----------------------------------------------
    // Variables
    // -----------------------------------------------
    // ===============================================
    //General Settings
    [Header("PipeTunnel Settings")]
    public FPHitBox hbPipeEntry;
    public FPHitBox hbPipeExit;
    /// <summary>
    /// Direction of travel, in degrees, of a player going in through hbPipeEntry; only exactly 0,
    /// 90, 180 or 270 start a ride, and a player leaving through this mouth moves at this angle
    /// plus 180.
    /// </summary>
    public float entryAngle;
    public float exitAngle;
    /// <summary>
    /// Compared against curveDistanceTravelled, which adds up degrees swept around the curve, so
    /// this is an angle rather than a length.
    /// </summary>
    public float curveLength;
    public float curveRadius;

    [Header("Sfx Settings")]
    public AudioClip sfxEntry;
    public AudioClip sfxExit;
    /// <summary>
    /// Rider of the current trip; State_ExitStraight clears it on release, and the next update uses
    /// that null to end the ride.
    /// </summary>
    private FPPlayer targetPlayer;
    /// <summary>
    /// True when the ride began at hbPipeExit, which makes hbPipeEntry the mouth the player leaves
    /// by.
    /// </summary>
    private bool reverseTravel = false;
    public float currentMovementAngle;
    /// <summary>
    /// Signed angular speed on the curve; its sign decides whether the angle rises or falls.
    /// </summary>
    private float movementVelocity;
    private float curveDistanceTravelled;
    /// <summary>
    /// Starts above the limit of 10 checked in State_Default, so no smoke appears until a ride ends
    /// and resets it to 0.
    /// </summary>
    private float particleTimer = 99f;
    /// <summary>
    /// Launch point and velocity of the released player, used to place smoke along their path.
    /// </summary>
    private Vector2 particleSpawn;
    private Vector2 particleVelocity;
    
    // ===============================================
    // -----------------------------------------------
    // Functions
    // -----------------------------------------------
    // ===============================================
    
    // ***********************************************
    // Initialization
    // ***********************************************
    void Start()
    {
        //Create state
        state = State_Default;
        
        base.Start();
        
        //Register the object to FPStage
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
    
    void OnDrawGizmos()
    {
        // Black 48x48 square marks the pipe centre, and the loop traces the curve radius as 16
        // chords of 22.5 degrees starting from the left side.
        Gizmos.color = new Color(0, 0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
        Gizmos.color = new Color(1f, 1f, 1f, 0.75f);

        Vector3 v1;
        Vector3 v2;
        float angleIndex = 180;
        v1.z = 0;
        v2.x = 0;
        v2.y = 0;
        v2.z = 0;
        v1.x = transform.position.x;
        v1.y = transform.position.y;

        for (int i = 0; i < 16; i++) {
            v1.x = Mathf.Cos(angleIndex * Mathf.Deg2Rad) * curveRadius + transform.position.x;
            v1.y = Mathf.Sin(angleIndex * Mathf.Deg2Rad) * curveRadius + transform.position.y;
            angleIndex += 22.5f;
            v2.x = Mathf.Cos(angleIndex * Mathf.Deg2Rad) * curveRadius + transform.position.x;
            v2.y = Mathf.Sin(angleIndex * Mathf.Deg2Rad) * curveRadius + transform.position.y;
            Gizmos.DrawLine(v1, v2);
        }
    }
    
    void OnDrawGizmosSelected()
    {
        Vector3 v1;
        Vector3 v2;
        v1.z = 0;
        v2.z = 0;
        
        //This OnDrawGizmos draws the hitbox only when the object is selected
        if (hbPipeEntry.visible) {
            //Top
            Gizmos.color = new Color(0, 0.75f, 0, 1);
            // Edges are offsets from the object position, so the outline follows the object in the
            // scene.
            v1.x = transform.position.x + hbPipeEntry.left;
            v2.x = transform.position.x + hbPipeEntry.right;
            v1.y = transform.position.y + hbPipeEntry.top;
            v2.y = transform.position.y + hbPipeEntry.top;
            Gizmos.DrawLine(v1, v2);

            //Bottom
            v1.x = transform.position.x + hbPipeEntry.left;
            v2.x = transform.position.x + hbPipeEntry.right;
            v1.y = transform.position.y + hbPipeEntry.bottom;
            v2.y = transform.position.y + hbPipeEntry.bottom;
            Gizmos.DrawLine(v1, v2);

            //Left
            v1.x = transform.position.x + hbPipeEntry.left;
            v2.x = transform.position.x + hbPipeEntry.left;
            v1.y = transform.position.y + hbPipeEntry.top;
            v2.y = transform.position.y + hbPipeEntry.bottom;
            Gizmos.DrawLine(v1, v2);

            //Right
            v1.x = transform.position.x + hbPipeEntry.right;
            v2.x = transform.position.x + hbPipeEntry.right;
            v1.y = transform.position.y + hbPipeEntry.top;
            v2.y = transform.position.y + hbPipeEntry.bottom;
            Gizmos.DrawLine(v1, v2);
        }
        
        if (hbPipeExit.visible) {
            //Top
            Gizmos.color = new Color(0, 0.75f, 0, 1);
            v1.x = transform.position.x + hbPipeExit.left;
            v2.x = transform.position.x + hbPipeExit.right;
            v1.y = transform.position.y + hbPipeExit.top;
            v2.y = transform.position.y + hbPipeExit.top;
            Gizmos.DrawLine(v1, v2);

            //Bottom
            v1.x = transform.position.x + hbPipeExit.left;
            v2.x = transform.position.x + hbPipeExit.right;
            v1.y = transform.position.y + hbPipeExit.bottom;
            v2.y = transform.position.y + hbPipeExit.bottom;
            Gizmos.DrawLine(v1, v2);

            //Left
            v1.x = transform.position.x + hbPipeExit.left;
            v2.x = transform.position.x + hbPipeExit.left;
            v1.y = transform.position.y + hbPipeExit.top;
            v2.y = transform.position.y + hbPipeExit.bottom;
            Gizmos.DrawLine(v1, v2);

            //Right
            v1.x = transform.position.x + hbPipeExit.right;
            v2.x = transform.position.x + hbPipeExit.right;
            v1.y = transform.position.y + hbPipeExit.top;
            v2.y = transform.position.y + hbPipeExit.bottom;
            Gizmos.DrawLine(v1, v2);
        }
    }
    
    // ***********************************************
    // State Update
    // ***********************************************
    void Update()
    {
        // A state may swap state for another, and the new one runs from the next update.
        if(FPStage.objectsRegistered && state != null) { state(); }
    }
    
    // ***********************************************
    // Object States
    // ***********************************************
	// Default
    void State_Default()
    {
        // For 10 time units after a ride, smoke spawns during the first unit of every 3 (0-1, 3-4,
        // 6-7, 9-10), placed where the launched player would be after moving along
        // particleVelocity for particleTimer.
        if (particleTimer < 10) {
            if (Mathf.Repeat(particleTimer, 3) < 1) {
                FPStage.CreateStageObject(SmokeBlast.classID, particleSpawn.x + particleVelocity.x * particleTimer * 1f, particleSpawn.y + particleVelocity.y * particleTimer * 1f);
            }
            particleTimer += FPStage.deltaTime;
        }
        else if (activationMode != FPActivationMode.XY_RANGE) {
            activationMode = FPActivationMode.XY_RANGE;
        }
        FPBaseObject obj = null;
		// Each matching player overwrites targetPlayer, so with several players the last one
		// checked rides; the exit-mouth check runs second and wins if both mouths overlap.
		while(FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer player = (FPPlayer)obj;
            if (FPCollision.CheckOOBB(this, hbPipeEntry, obj, player.hbTouch)) {
                reverseTravel = false;
                // Horizontal mouths take any touching player and centre them vertically; vertical
                // mouths need the player moving the same way as the mouth, upward into 90 or
                // downward into 270, and centre them horizontally.
                if (entryAngle == 0 || entryAngle == 180) {
                    player.onGround = false;
                    // The +4 matches the lift used on the curve, so the player stays level when
                    // straight travel turns into the curve.
                    player.position.y = position.y + (hbPipeEntry.top + hbPipeEntry.bottom) * 0.5f + 4;
                    player.Action_StopSound();
                    targetPlayer = player;
                    currentMovementAngle = entryAngle;
                    curveDistanceTravelled = 0;
                    // Stays in this mode for the whole ride and the smoke afterwards;
                    // State_Default restores XY_RANGE once particleTimer passes 10.
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = State_TravelStraight;
                    FPAudio.PlaySfx(sfxEntry);
                }
                else if ((entryAngle == 90 && player.velocity.y >= 0) || (entryAngle == 270 && player.velocity.y <= 0)) {
                    player.onGround = false;
                    player.position.x = position.x + (hbPipeEntry.left + hbPipeEntry.right) * 0.5f;
                    player.Action_StopSound();
                    targetPlayer = player;
                    currentMovementAngle = entryAngle;
                    curveDistanceTravelled = 0;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = State_TravelStraight;
                    FPAudio.PlaySfx(sfxEntry);
                }
            }
            if (FPCollision.CheckOOBB(this, hbPipeExit, obj, player.hbTouch)) {
                // Starting at the exit mouth reverses the trip, so the curve ends at hbPipeEntry
                // and the player leaves there.
                reverseTravel = true;
                if (exitAngle == 0 || exitAngle == 180) {
                    player.onGround = false;
                    player.position.y = position.y + (hbPipeExit.top + hbPipeExit.bottom) * 0.5f + 4;
                    player.Action_StopSound();
                    targetPlayer = player;
                    currentMovementAngle = exitAngle;
                    curveDistanceTravelled = 0;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = State_TravelStraight;
                    FPAudio.PlaySfx(sfxEntry);
                }
                else if ((exitAngle == 90 && player.velocity.y >= 0) || (exitAngle == 270 && player.velocity.y <= 0)) {
                    player.onGround = false;
                    player.position.x = position.x + (hbPipeExit.left + hbPipeExit.right) * 0.5f;
                    player.Action_StopSound();
                    targetPlayer = player;
                    currentMovementAngle = exitAngle;
                    curveDistanceTravelled = 0;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = State_TravelStraight;
                    FPAudio.PlaySfx(sfxEntry);
                }
			}
		}
    }
    
    void State_TravelStraight()
    {
        // Ball state, rolling animation and cleared jump flags are re-applied every update while
        // the player travels straight.
        if (targetPlayer != null) {
            targetPlayer.state = targetPlayer.State_Ball;
            targetPlayer.SetPlayerAnimation("Rolling", 0, 0);
            targetPlayer.jumpReleaseFlag = false;
            targetPlayer.jumpAbilityFlag = false;
            // Moves 18 units per unit of deltaTime along currentMovementAngle, toward the pipe
            // centre.
            targetPlayer.position.x += Mathf.Cos(currentMovementAngle * Mathf.Deg2Rad) * 18 * FPStage.deltaTime;
            targetPlayer.position.y += Mathf.Sin(currentMovementAngle * Mathf.Deg2Rad) * 18 * FPStage.deltaTime;
            // Passing the centre x starts the curve at the bottom (270) or top (90) depending on
            // the player's side, with the speed signed to keep their direction: moving right below
            // centre gives +15, so the angle rises toward 360 along the bottom.
            if ((currentMovementAngle == 0 && targetPlayer.position.x > position.x) || (currentMovementAngle == 180 && targetPlayer.position.x < position.x)) {
                if (targetPlayer.position.y < position.y) {
                    movementVelocity = 15 * Mathf.Cos(currentMovementAngle * Mathf.Deg2Rad);
                    currentMovementAngle = 270;
                }
                else {
                    movementVelocity = -15 * Mathf.Cos(currentMovementAngle * Mathf.Deg2Rad);
                    currentMovementAngle = 90;
                }
                state = State_TravelCurve;
            }
            else if ((currentMovementAngle == 90 && targetPlayer.position.y > position.y) || (currentMovementAngle == 270 && targetPlayer.position.y < position.y)) {
                if (targetPlayer.position.x < position.x) {
                    movementVelocity = -15 * Mathf.Sin(currentMovementAngle * Mathf.Deg2Rad);
                    currentMovementAngle = 180;
                }
                else {
                    movementVelocity = 15 * Mathf.Sin(currentMovementAngle * Mathf.Deg2Rad);
                    currentMovementAngle = 0;
                }
                state = State_TravelCurve;
            }
        }
        else {
            // With no rider held, the ride is dropped and the pipe goes back to waiting.
            state = State_Default;
            activationMode = FPActivationMode.XY_RANGE;
        }
    }
    
    void State_TravelCurve()
    {
        if (targetPlayer != null) {
            // Position is placed directly on the circle of curveRadius around the pipe centre, 4
            // units higher, instead of being moved by velocity.
            targetPlayer.position.x = position.x + Mathf.Cos(currentMovementAngle * Mathf.Deg2Rad) * curveRadius;
            targetPlayer.position.y = position.y + Mathf.Sin(currentMovementAngle * Mathf.Deg2Rad) * curveRadius + 4;
            // Turn rate shrinks as the radius grows: with curveRadius 100 a speed of 15 turns 15
            // degrees per unit of deltaTime, so a curveLength of 180 takes 12 units.
            currentMovementAngle += (movementVelocity / (curveRadius * 0.01f)) * FPStage.deltaTime;
            // Uses a fixed 15, so the swept total grows at the same rate whichever way the curve
            // turns.
            curveDistanceTravelled += (15 / (curveRadius * 0.01f)) * FPStage.deltaTime;
            if (curveDistanceTravelled >= curveLength) {
                FPHitBox exitBox;
                float exitAngleOffset;
                // The player leaves by the mouth opposite the one they entered.
                if (!reverseTravel) {
                    exitBox = hbPipeExit;
                    exitAngleOffset = exitAngle;
                }
                else {
                    exitBox = hbPipeEntry;
                    exitAngleOffset = entryAngle;
                }
                // A mouth's angle is the direction of travel going in, so leaving through it is
                // the reverse: an exit angle of 90 gives 270, moving down out of that mouth.
                currentMovementAngle = exitAngleOffset + 180;
                // The player is snapped to the exit mouth's centre line, on the axis across their
                // direction of travel.
                if (exitAngleOffset == 0 || exitAngleOffset == 180) {
                    targetPlayer.position.y = position.y + (exitBox.top + exitBox.bottom) * 0.5f + 4;
                }
                else {
                    targetPlayer.position.x = position.x + (exitBox.left + exitBox.right) * 0.5f;
                }
                state = State_ExitStraight;
            }
        }
        else {
            state = State_Default;
            activationMode = FPActivationMode.XY_RANGE;
        }
    }
    
    void State_ExitStraight()
    {
        if (targetPlayer != null) {
            // Moves 20 units per unit of deltaTime, a little faster than the 18 used on the way
            // in.
            targetPlayer.position.x += Mathf.Cos(currentMovementAngle * Mathf.Deg2Rad) * 20 * FPStage.deltaTime;
            targetPlayer.position.y += Mathf.Sin(currentMovementAngle * Mathf.Deg2Rad) * 20 * FPStage.deltaTime;
            FPHitBox exitBox;
            float exitAngleOffset;
            if (!reverseTravel) {
                exitBox = hbPipeExit;
                exitAngleOffset = exitAngle;
            }
            else {
                exitBox = hbPipeEntry;
                exitAngleOffset = entryAngle;
            }
            // Only mouth angles of exactly 0, 90, 180 or 270 match a case; each case releases the
            // player once they pass the mouth's far edge.
            switch((int)exitAngleOffset) {
                //Right
                case 0:
                // A mouth angle of 0 sends the player out leftward past the box's left edge at 18,
                // set as groundVel if they are on the ground and as velocity.x otherwise.
                if (targetPlayer.position.x < position.x + exitBox.left) {
                    targetPlayer.state = targetPlayer.State_InAir;
                    
                    if(targetPlayer.onGround)
                        targetPlayer.groundVel = -18;
                    else
                        targetPlayer.velocity.x = -18;
                    
                    targetPlayer.velocity.y = 0;
                    targetPlayer.direction = FPDirection.FACING_LEFT;
                    // Launch point and velocity are stored for the smoke before the rider is let
                    // go; clearing targetPlayer sends the next update into the else branch below.
                    particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                    particleVelocity = targetPlayer.velocity;
                    targetPlayer = null;
                }
                break;
                //Up
                case 90:
                if (targetPlayer.position.y < position.y + exitBox.bottom) {
                    targetPlayer.state = targetPlayer.State_InAir;
                    targetPlayer.velocity.x = 0;
                    targetPlayer.velocity.y = -18;
                    targetPlayer.SetPlayerAnimation("Rolling", 0, 0);
                    particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                    particleVelocity = targetPlayer.velocity;
                    targetPlayer = null;
                }
                break;
                //Left
                case 180:
                if (targetPlayer.position.x > position.x + exitBox.right) {
                    targetPlayer.state = targetPlayer.State_InAir;
                    
                    if(targetPlayer.onGround)
                        targetPlayer.groundVel = 18;
                    else
                        targetPlayer.velocity.x = 18;
                    
                    targetPlayer.velocity.y = 0;
                    targetPlayer.direction = FPDirection.FACING_RIGHT;
                    particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                    particleVelocity = targetPlayer.velocity;
                    targetPlayer = null;
                }
                break;
                //Down
                case 270:
                // Leaving upward from a 270 mouth launches at +18 with the Spring animation, while
                // the 90 case goes downward and keeps the rolling animation.
                if (targetPlayer.position.y > position.y + exitBox.top) {
                    targetPlayer.state = targetPlayer.State_InAir;
                    targetPlayer.velocity.x = 0;
                    targetPlayer.velocity.y = 18;
                    targetPlayer.SetPlayerAnimation("Spring", 0, 0);
                    particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                    particleVelocity = targetPlayer.velocity;
                    targetPlayer = null;
                }
                break;
            }
        }
        else {
            // Runs on the update after release: the pipe returns to waiting, the smoke timer
            // starts from 0 and the exit sound plays once.
            state = State_Default;
            particleTimer = 0;
            FPAudio.PlaySfx(sfxExit);
        }
    }
}
