/*
 * Builds a sagging bridge from a row of child sprite segments spread evenly across twice width,
 * centred on the object. Each frame Update finds the last grounded player touching the bridge. It
 * turns that player's offset into a dip index and a sag depth, then fills height with two quarter
 * sine curves that meet at the dip. It eases each segment's yOffset toward its height and, when
 * animateOnStep is set, steps each segment's frame toward one chosen by its distance from the dip.
 * Start must run first, since it clones the segments and sizes the arrays Update uses.
 */
using UnityEngine;

public partial class BridgeSpawner : FPBaseObject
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
    [Header("Bridge Settings")]
    public FPChildSprite[] segments;
    public float width;
    public float maxTension;
    
    [Header("Bridge Animation")]
    public bool animateOnStep;
    public Sprite[] frames;
    
    private FPHitBox hbTouch;
    private float[] height;
    private int[] animFrame;
    private float frameTimer;
    private bool frameTimerReset;
    
    // ===============================================
    // -----------------------------------------------
    // Functions
    // -----------------------------------------------
    // ***********************************************
    // Initialization
    // ***********************************************
    
    void OnDrawGizmos()
    {
        Vector3 v1 = new Vector3(0, 0, 0);
        Vector3 v2 = new Vector3(0, 0, 0);
        
        Gizmos.color = new Color(1, 1, 1, 1);
        // Outline is width*2 wide and 32 high, the span the segments are laid across.
        Vector3 range; range.z = 1; range.y = 32; range.x = width * 2;
        Vector3 pos; pos.z = 0; pos.y = transform.position.y; pos.x = transform.position.x;
        
        Gizmos.DrawWireCube(pos, range);
        
        if (segments.Length > 0) {
            for (int i = 0; i < segments.Length; i++) {
                if (segments[i] != null && segments[i].GetComponent<BoxCollider2D>() != null) {
                    float sphereSize = segments[i].GetComponent<BoxCollider2D>().size.x * 0.5f;
                    // Same spacing as the xOffset set in Start: with 5 segments and width 64 the
                    // centres sit at -64, -32, 0, 32 and 64.
                    Gizmos.DrawWireSphere(new Vector3(transform.position.x - width + ((float)i / (segments.Length - 1)) * (width * 2), transform.position.y, transform.position.z), sphereSize);
                }
            }
        }
    }
    
    void Start()
    {
        // Touch box spans the whole bridge and 100 units above and below, so a player standing on
        // any segment overlaps it.
        hbTouch.left = -width;
        hbTouch.top = 100;
        hbTouch.right = width;
        hbTouch.bottom = -100;
        hbTouch.enabled = true;
        
        height = new float[segments.Length];
        animFrame = new int[segments.Length];
        for (int i = 0; i < segments.Length; i++) {
            // The inspector entry is replaced by a clone parented to this object, so every later
            // access works on the clones.
            segments[i] = (FPChildSprite)Instantiate(segments[i]);
            segments[i].parentObject = this;
            segments[i].xOffset = -width + ((float)i / (segments.Length - 1)) * (width * 2);
        }

        base.Start();
        
        //Register the object to FPStage
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
    
    void Update()
    {
        for (int i = 0; i < segments.Length; i++) {
            height[i] = 0;
        }
        
        // Dip index is counted in this one width, so all segments are treated as being as wide as
        // the first one's collider.
        float segmentWidth = segments[0].GetComponent<BoxCollider2D>().size.x;
        
        // With no touching player this far-off value makes sagness clamp to 0, so the bridge eases
        // back flat.
        float playerXPos = -9999;
        
        FPBaseObject obj = null;
		while(FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer player = (FPPlayer)obj;
            if (FPCollision.CheckOOBB(this, hbTouch, obj, player.hbTouch) && player.onGround) {
                playerXPos = player.position.x;
            }
        }
        
        // Distance from the right end in segment widths: width 64, segment width 16 and a player
        // at the centre give |0-64|/16 = 4.
        int segmentSimIndex = (int)Mathf.Max(Mathf.Min(Mathf.Abs(playerXPos - position.x - width) / segmentWidth, width * 2), 0);
        // Depth is full maxTension at the centre and falls linearly to 0 at either end; a player
        // 32 right of centre on a width-64 bridge gets half of maxTension.
        float sagness = (maxTension) * Mathf.Max((1 - Mathf.Abs(Mathf.Floor(playerXPos - position.x) / width)), 0);
        
        float simDegrees1 = 0;
        float simDegrees2 = 180;
        float increment1 = 90.0f / segmentSimIndex;
        float increment2 = 90.0f / (segments.Length - segmentSimIndex);
        // Left part runs from sin 180 = 0 at the left end down toward -sagness near the dip; the
        // next loop mirrors this from the right end inward.
        for (int i = 0; i < segments.Length - segmentSimIndex; i++) {
            height[i] = Mathf.Sin(simDegrees2 * Mathf.Deg2Rad) * -sagness;
            simDegrees2 -= increment2;
        }
        
        for (int i = 0; i < segmentSimIndex; i++) {
            height[Mathf.Max(segments.Length - i - 1, 0)] = Mathf.Sin((180 - simDegrees1) * Mathf.Deg2Rad) * -sagness;
            simDegrees1 += increment1;
        }
        
        // The timer holds at 5 until a frame step has set frameTimerReset, then restarts from 0 on
        // the following update, so frames step once per cycle of just over 5 time units.
        if (frameTimer < 5) {
            frameTimer += FPStage.deltaTime;
        }
        else {
            if (frameTimerReset) {
                frameTimer = 0;
            }
        }
        
        for (int i = 0; i < segments.Length; i++) {
            // Moves 20% of the remaining gap each update: a target of -10 from 0 gives -2, then
            // -3.6.
            segments[i].yOffset += (height[i] - segments[i].yOffset) * 0.2f;

            if (animateOnStep) {
                // The segment at index Length-idx-1 gets the last frame, and each segment further
                // away drops one frame, clamped to the frames array.
                int frameIndex = (int)Mathf.Max(Mathf.Min(frames.Length - 1 - Mathf.Abs(segments.Length - i - segmentSimIndex - 1), frames.Length - 1), 0);
                if (frameTimer >= 5) {
                    frameTimerReset = true;
                    if (animFrame[i] > frameIndex) {
                        animFrame[i]--;
                    }
                    else if (animFrame[i] < frameIndex) {
                        animFrame[i]++;
                    }
                }
                segments[i].childSprite.sprite = frames[animFrame[i]];
            }
        }
    }
}
