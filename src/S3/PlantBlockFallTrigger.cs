/*
 * Watches a fixed rectangle and sets active once a player or ProtoPincerBall is strictly inside
 * it, playing a sound and starting a 60-unit camera shake. A PlantBlock that holds this trigger in
 * fallTrigger starts falling once active is set.
 */
using UnityEngine;

// Apply to the objects meant to trigger the fall so you don't accidentally add on to some other script's work.
public class PlantBlockFallTrigger : FPBaseObject
{
    public static int classID; // Used to identify this object type.

    [Header("Trigger Settings")]
    public Vector2 range;
    [HideInInspector]
    public bool active;
    public AudioClip sfxTrigger;


    private float shakeTimer;

    /// <summary>
    /// Computed once in Start from the position and range, so moving the object later leaves the
    /// box where it was.
    /// </summary>
    private float edgeLeft;
    private float edgeRight;
    private float edgeTop;
    private float edgeBottom;

    void OnDrawGizmos()
    {
        // Object.
        Gizmos.color = new Color(0, 0, 0, 0.5f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));

        // Trigger range.
        Gizmos.color = new Color(0, 1, 0, 0.5f);
        Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
    }

    void Start()
    {
        edgeLeft = transform.position.x - range.x;
        edgeRight = transform.position.x + range.x;
        edgeBottom = transform.position.y - range.y;
        edgeTop = transform.position.y + range.y;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
        base.objectID = classID;
    }

    void Update()
    {
        // Detect if the player or a ball has entered the trigger range, and trigger a screenshake.
        if (active == false)
        {
            // Nothing here sets active back to false, so detection happens in one frame only;
            // several objects inside during that frame each replay the sound.
            FPBaseObject otherObj = null;

            otherObj = null;
            while (FPStage.ForEach(FPPlayer.classID, ref otherObj))
            {
                FPPlayer player1 = (FPPlayer)otherObj;
                if (player1.position.x > edgeLeft && player1.position.x < edgeRight && player1.position.y > edgeBottom && player1.position.y < edgeTop)
                {
                    active = true;
                    shakeTimer = 60;
                    FPAudio.PlaySfx(sfxTrigger);
                }
            }

            otherObj = null;
            while (FPStage.ForEach(ProtoPincerBall.classID, ref otherObj))
            {
                ProtoPincerBall player1 = (ProtoPincerBall)otherObj;
                if (player1.position.x > edgeLeft && player1.position.x < edgeRight && player1.position.y > edgeBottom && player1.position.y < edgeTop)
                {
                    active = true;
                    shakeTimer = 60;
                    FPAudio.PlaySfx(sfxTrigger);
                }
            }
        }
        else if (shakeTimer > 0)
        {
            shakeTimer -= FPStage.deltaTime;
            // Uses the larger value, so a stronger ongoing shake is kept, and the shake is held at
            // 10 or more each frame until the timer runs out.
            FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
        }
    }
}
