/*
 * Each frame, while the stage camera's target player is past this trigger's x position on the
 * configured side, every parallax layer except the first is eased toward scrollSpeed scaled by
 * that layer's own factors. When the player is on the other side or there is no target, the layers
 * are left alone and keep whatever speed they last had.
 */
using UnityEngine;

public partial class BGScrollTrigger : MonoBehaviour
{
    [Header("Hotspot Settings")]
    public Vector2 scrollSpeed;
    public float transitionSpeed;
    public bool enterFromRight;
    bool activated = false;
    float genericTimer;
    
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0, 0.5f);
        // Draws a translucent 48 by 48 square in the editor to mark where the trigger sits.
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }
    
    void Start()
    {
        
    }
    
    void LateUpdate()
    {
        if (FPCamera.stageCamera.targetPlayer != null) {
            // With enterFromRight set, the trigger is active while the player is left of it;
            // otherwise, while the player is right of it.
            if ((!enterFromRight && FPCamera.stageCamera.targetPlayer.position.x > transform.position.x) || enterFromRight && FPCamera.stageCamera.targetPlayer.position.x < transform.position.x) {
                activated = true;
            }
            else {
                activated = false;
            }
        }
        else {
            activated = false;
        }
        
        if (activated) {
            // The loop starts at 1, so layer 0 is never changed.
            for (int i = 1; i < FPCamera.stageCamera.parallaxLayers.Length; i++) {
                float xSpeed = FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed;
                float ySpeed = FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed;
                float xFactor = FPCamera.stageCamera.parallaxLayers[i].xFactor;
                float yFactor = FPCamera.stageCamera.parallaxLayers[i].yFactor;
                if (xSpeed < scrollSpeed.x * xFactor) {
                    // Adds a step of transitionSpeed times xFactor, clamped so the speed cannot
                    // overshoot the target; e.g. speed 1, scrollSpeed.x 5, xFactor 0.5,
                    // transitionSpeed 1 gives a target of 2.5 and moves 1.5, 2, 2.5, then stops.
                    FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Min(xSpeed + (transitionSpeed * xFactor), scrollSpeed.x * xFactor);
                }
                else if (xSpeed > scrollSpeed.x * xFactor) {
                    FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Max(xSpeed - (transitionSpeed * xFactor), scrollSpeed.x * xFactor);
                }
                if (FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed < scrollSpeed.y * yFactor) {
                    FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Min(ySpeed + (transitionSpeed * yFactor), scrollSpeed.y * yFactor);
                }
                else if (ySpeed > scrollSpeed.y * yFactor) {
                    FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Max(ySpeed - (transitionSpeed * yFactor), scrollSpeed.y * yFactor);
                }
            }
        }
    }
}
