/*
 * A helper that follows the parentObject player. For about 30 time units after it spawns, it
 * swings out and up from the player, then settles behind the player and bobs up and down. It eases
 * toward its target a fifth of the way each step. When the player guards for more than 25 units,
 * it restarts that return sequence. Its scale follows the player's millaCubeEnergy, and it removes
 * itself when that energy reaches 0. Nothing happens while parentObject is null.
 */
using UnityEngine;

public class MillaMasterCube : FPBaseObject
{
    public static int classID = 0; // The classID will help us refer to our object without the use of strings (see this.Start())

    [HideInInspector] public int shotsLeft = 0;
    [HideInInspector] public FPPlayer parentObject = null;
    private float targetX;
    private float targetY;
    private float floatStep;
    private Vector3 projectileOrigin;
    private bool shotFired = false;
    private float returnTimer = 0;
    private float energy;

    // Use this for initialization
    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32); // We use RegisterObjectType both to identify the object and to set up pooling (via the second parameter).
        objectID = classID;
    }
    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        // Starts the return sequence. Its value also feeds the offset formulas in Update.
        returnTimer = 30;
    }

    // Update is called once per frame
    void Update()
    {
        if (parentObject != null)
        {
            if (returnTimer > 0)
            {
                returnTimer -= FPStage.deltaTime;
                // The angle is returnTimer*10-90 degrees, clamped at 0. At 30 the angle is 210°,
                // giving an x offset of -20. At 18 it is 90°, giving +40. From 9 down to 0 the
                // offset is 0, and each offset is mirrored when the player faces left.
                if (parentObject.direction == FPDirection.FACING_RIGHT)
                    targetX = parentObject.position.x + Mathf.Sin(Mathf.Deg2Rad * (Mathf.Max(returnTimer * 10 - 90, 0))) * 40;
                else
                    targetX = parentObject.position.x - Mathf.Sin(Mathf.Deg2Rad * (Mathf.Max(returnTimer * 10 - 90, 0))) * 40;
                // This eases position a fifth of the way toward the target. The same easing runs
                // again below, so in this phase the cube moves twice per frame. From 0 toward 10
                // that gives 2, then 3.6.
                position.x = (position.x * 4 + targetX) * 0.2f;
                // The height offset is min(60, 80-returnTimer*3). That gives -10 at 30, 20 at 20,
                // and 60 once returnTimer falls to 6 or below.
                targetY = parentObject.position.y + Mathf.Min(60, 80 - (returnTimer * 3));
                position.y = (position.y * 4 + targetY) * 0.2f;
            }
            else
            {
                // After the return phase the cube sits 32 units on the side the player is not
                // facing, or directly on the player while the player's animation is "Rolling".
                if (parentObject.direction == FPDirection.FACING_LEFT)
                {
                    if (parentObject.currentAnimation == "Rolling")
                        targetX = parentObject.position.x;
                    else
                        targetX = parentObject.position.x + 32;

                    // A bob of up to 4 units, driven by floatStep.
                    targetY = parentObject.position.y + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
                }
                else
                {
                    if (parentObject.currentAnimation == "Rolling")
                        targetX = parentObject.position.x;
                    else
                        targetX = parentObject.position.x - 32;
                    targetY = parentObject.position.y + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
                }
            }           
            // floatStep moves 2 degrees per unit of deltaTime and wraps at 360.
            floatStep = (floatStep + FPStage.deltaTime * 2) % 360;

            position.x = (position.x * 4 + targetX) * 0.2f;
            position.y = (position.y * 4 + targetY) * 0.2f;

            // Handle deactivation
            if (returnTimer <= 0 && parentObject.state == parentObject.State_Guard && parentObject.guardTime > 25)
                returnTimer = 30;
            // Energy of 0 or less clears cubeSpawned and destroys the cube. Otherwise the scale is
            // 0.5 for 25 or less, 0.75 for 50 or less, and 1 above that, so 40 gives 0.75.
            if (parentObject.millaCubeEnergy <= 0)
            {
                parentObject.cubeSpawned = false;
                FPStage.DestroyStageObject(this);
            }
            else if (parentObject.millaCubeEnergy <= 25)
                transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            else if (parentObject.millaCubeEnergy <= 50)
                transform.localScale = new Vector3(0.75f, 0.75f, 1f);
            else if (parentObject.millaCubeEnergy > 50)
                transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
