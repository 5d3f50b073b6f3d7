/*
 * Lets players climb a ladder by checking each player's touch hitbox against two boxes placed
 * relative to this object. Start builds a small box sitting on the ladder's top edge from the
 * ladder box and registers the object type with the stage. Each frame, Update puts a player into
 * the climbing state when they press up inside the ladder box from an allowed state, or press down
 * inside the top box while grounded or crouching. It releases a climbing player once their y
 * passes the ladder's top or bottom. When the stage camera follows that player, its look offset
 * and vertical slack are reset.
 */
using UnityEngine;

public class FPLadderTrigger : FPBaseObject {
    public static int classID = 0;

    [Header("Ladder Settings")]
    public FPHitBox ladderDimensions;

    /// <summary>
    /// Built in Start as a 16-wide, 8-tall box on the ladder's top edge; with ladderDimensions.top
    /// = 64 it spans x -8..8 and y 64..72.
    /// </summary>
    FPHitBox ladderTop;

    private void Start() {

        ladderTop.left = -8;
        ladderTop.right = 8;
        ladderTop.top = ladderDimensions.top + 8;
        ladderTop.bottom = ladderDimensions.top;
        ladderTop.enabled = true;

        ladderDimensions.enabled = true;

        base.Start();
        // classID is static, so every ladder instance shares the value returned here and copies it
        // into objectID.
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    void OnDrawGizmos() {
        Gizmos.color = new Color(0f, 0f, 0.75f, 0.5f);
        // Draws only the ladder box, centred on the mean of its edges plus the transform position;
        // the top box is not drawn.
        Gizmos.DrawCube(new Vector3((ladderDimensions.right + ladderDimensions.left) * 0.5f + transform.position.x, (ladderDimensions.top + ladderDimensions.bottom) * 0.5f + transform.position.y, transform.position.z), new Vector3(ladderDimensions.right - ladderDimensions.left, ladderDimensions.top - ladderDimensions.bottom, 1));
    }

    private void Update() {

        FPBaseObject targetObject = null;
        FPPlayer targetPlayer;

        // Starting from null, ForEach steps targetObject through the registered players until it
        // returns false.
        while (FPStage.ForEach(FPPlayer.classID, ref targetObject)) { // Check Player
            
            targetPlayer = (FPPlayer)targetObject;

            // The ladder box is tested first, so the top box is only checked for players not
            // touching the ladder itself.
            if (FPCollision.CheckAABB(this, ladderDimensions, targetObject, targetPlayer.hbTouch)) {

                // Up only grabs the ladder from these states; a player already climbing falls
                // through to the LadderClimb branch.
                if (targetPlayer.state == new FPObjectState(targetPlayer.State_Ground) 
                    || targetPlayer.state == new FPObjectState(targetPlayer.State_LookUp)
                    || targetPlayer.state == new FPObjectState(targetPlayer.State_InAir)
                    || targetPlayer.state == new FPObjectState(targetPlayer.State_Lilac_DragonBoostPt2)
                    || targetPlayer.state == new FPObjectState(targetPlayer.State_Lilac_Cyclone)
                    || targetPlayer.state == new FPObjectState(targetPlayer.State_Lilac_DivekickPt2)
                    || targetPlayer.state == new FPObjectState(targetPlayer.State_Neera_AttackForward)) {

                    if(targetPlayer.input.up == true) {
                        targetPlayer.position.x = position.x;
                        targetPlayer.state = new FPObjectState(targetPlayer.State_LadderClimb);
                        targetPlayer.onGround = false;
                        targetPlayer.Action_StopSound();
                        
                        if(FPCamera.stageCamera.targetPlayer == targetPlayer) {
                            FPCamera.stageCamera.lookOffsetX = 0;
                            FPCamera.stageCamera.ySlack = 48;
                        }
                    }
                } else if (targetPlayer.state == new FPObjectState(targetPlayer.State_LadderClimb)) {

                    // Bounds are local, so the object's y is added; climbing above the top
                    // switches to LadderTop, and dropping below the bottom releases the player
                    // into the air with zero vertical speed.
                    if (targetPlayer.position.y > position.y + ladderDimensions.top) {
                        targetPlayer.state = new FPObjectState(targetPlayer.State_LadderTop);
                        targetPlayer.genericTimer = 0;
                    }
                    else if(targetPlayer.position.y < position.y + ladderDimensions.bottom) {
                        targetPlayer.genericTimer = 0;
                        targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
                        targetPlayer.velocity.y = 0;
                        targetPlayer.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                    }


                }

            } else if (FPCollision.CheckAABB(this, ladderTop, targetObject, targetPlayer.hbTouch)) {

                targetPlayer = (FPPlayer)targetObject;

                if (targetPlayer.state == new FPObjectState(targetPlayer.State_Ground) || targetPlayer.state == new FPObjectState(targetPlayer.State_Crouching)) {

                    if (targetPlayer.input.down == true) {
                        targetPlayer.position.x = position.x;
                        // Placing the player exactly on the top edge keeps the strict greater-than
                        // top check from switching them straight to LadderTop.
                        targetPlayer.position.y = position.y + ladderDimensions.top;
                        targetPlayer.groundVel = 0;
                        targetPlayer.onGround = false;
                        targetPlayer.SetPlayerAnimation("ClimbingDown", 0, 0);
                        targetPlayer.state = new FPObjectState(targetPlayer.State_LadderClimb);

                        if (FPCamera.stageCamera.targetPlayer == targetPlayer) {
                            FPCamera.stageCamera.lookOffsetX = 0;
                            FPCamera.stageCamera.ySlack = 48;
                        }
                    }
                }


            }
        }
    }
}
