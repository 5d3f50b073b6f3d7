/*
 * Bobs up and down on a sine path and pushes any player or MeteorRoller overlapping its touch box
 * upward each update, spraying TinySplash particles that follow whatever is pushed. Start records
 * the rest height and clones the back sprite. Update then sets the position from hoverAngleOffset,
 * advances that angle and runs the two overlap loops.
 */
using System;
using UnityEngine;

public partial class WaterFountain : FPBaseObject
{    //This is the object's unique ID for FPStage to find.
    public static int classID = 0;
    [Header("Fountain Settings")]
    public FPChildSprite backSprite;
    public float hoverSpeed;
    public float hoverHeight;
    public float hoverAngleOffset;
    public float fountainStrength;
    public float fountainMaxVelocity;
    public FPHitBox hbTouch;
    [Header("Sfx Settings")]
    public AudioClip sfxSplash;
    [HideInInspector] public bool spawnParticles;
    /// <summary>
    /// Rest height captured in Start; the hover offset is added to this value, not to the current
    /// position.
    /// </summary>
    float startY;
    
    // ***********************************************
    // Initialization
    // ***********************************************
    void Start()
    {
        startY = transform.position.y;
        if(backSprite != null) {
            // Replaced by a clone parented to this object, so the inspector entry itself is left
            // untouched.
            backSprite = (FPChildSprite)Instantiate(backSprite);
            backSprite.parentObject = this;
        }
        
        base.Start();
        
        //Register the object to FPStage
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
    
    void OnDrawGizmosSelected()
    {
        Vector3 v1;
        Vector3 v2;
        v1.z = 0;
        v2.z = 0;
        
        //This OnDrawGizmos draws the hitbox only when the object is selected
        if (hbTouch.visible) {
            //Top
            Gizmos.color = new Color(0, 0, 0.75f, 1);
            v1.x = transform.position.x + hbTouch.left;
            v2.x = transform.position.x + hbTouch.right;
            v1.y = transform.position.y + hbTouch.top;
            v2.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(v1, v2);

            //Bottom
            v1.x = transform.position.x + hbTouch.left;
            v2.x = transform.position.x + hbTouch.right;
            v1.y = transform.position.y + hbTouch.bottom;
            v2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(v1, v2);

            //Left
            v1.x = transform.position.x + hbTouch.left;
            v2.x = transform.position.x + hbTouch.left;
            v1.y = transform.position.y + hbTouch.top;
            v2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(v1, v2);

            //Right
            v1.x = transform.position.x + hbTouch.right;
            v2.x = transform.position.x + hbTouch.right;
            v1.y = transform.position.y + hbTouch.top;
            v2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(v1, v2);
        }
    }
    
    void Update()
    {
        FPBaseObject obj = null;
        
        // Height uses the angle from before this update's step: a hoverHeight of 16 at 90 degrees
        // puts the fountain 16 above startY.
        position.y = startY + Mathf.Sin(hoverAngleOffset * Mathf.Deg2Rad) * hoverHeight;
        hoverAngleOffset += hoverSpeed * FPStage.deltaTime;
        // One full turn is removed once the angle reaches 360, keeping it small as it grows.
        if (hoverAngleOffset >= 360) { hoverAngleOffset -= 360; }
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer player = (FPPlayer)obj;
            if (FPCollision.CheckAABB(this, hbTouch, obj, player.hbTouch)) {
                // Jump-type animations switch to Spring, and a part-two divekick is cancelled into
                // the in-air state.
                if (player.currentAnimation == "Jumping" || player.currentAnimation == "DoubleJump" || player.currentAnimation == "Pounce" || player.currentAnimation == "Floating") {
					player.SetPlayerAnimation("Spring", 0, 0);
                }
                if(player.state == player.State_Lilac_DivekickPt2) {
                    player.state = player.State_InAir;
                    player.SetPlayerAnimation("Spring", 0, 0);
                }
                // Jump flags and boost count are cleared on every update the player is in contact.
                player.jumpReleaseFlag = false;
                player.jumpAbilityFlag = false;
                player.boostCount = 0;
				// A grounded player is lifted off with angle 0 and their ground speed carried into
				// velocity.x.
				if (player.onGround) {
                    player.angle = 0;
                    player.velocity.x = player.groundVel;
					player.onGround = false;
				}
                // The push applies only while below the cap, so it can overshoot by up to one
                // step: cap 10, strength 3 and vy 9 give 12.
                if (player.velocity.y < fountainMaxVelocity) {
                    player.velocity.y += fountainStrength;
                }
                // The splash appears within -15..15 horizontally and -20..30 vertically of the
                // player; xOffset and yOffset keep that offset from parentObject, and it drifts at
                // half the x offset and a fifth of the y offset plus 1.
                float xVel = (UnityEngine.Random.Range(-15f, 15f));
                float yVel = (UnityEngine.Random.Range(-20f, 30f));
                TinySplash tinyObj = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, player.position.x + xVel, player.position.y + yVel);
                tinyObj.parentObject = player;
                tinyObj.velocity.x = xVel * 0.5f;
                tinyObj.velocity.y = (yVel * 0.2f) + 1;
                tinyObj.xOffset = xVel;
                tinyObj.yOffset = yVel;
			}
        }
        
        obj = null;
        
        while (FPStage.ForEach(MeteorRoller.classID, ref obj))
        {
            MeteorRoller sphere = (MeteorRoller)obj;
            // Overlap is tested against the sphere's weak-point box rather than a touch box.
            if (FPCollision.CheckAABB(this, hbTouch, obj, sphere.hbWeakpoint)) {				
                if (sphere.onGround) {
                    sphere.angle = 0;
                    sphere.velocity.x = sphere.groundVel;
					sphere.onGround = false;
				}
                // Spheres are clamped to half the cap: strength 3 and cap 10 turn vy 4 into 5, and
                // an already faster vy 20 is cut to 5.
                sphere.velocity.y = Mathf.Min(sphere.velocity.y + fountainStrength, fountainMaxVelocity * 0.5f);
                
                float xVel = UnityEngine.Random.Range(-15f, 15f);
                float yVel = UnityEngine.Random.Range(-20f, 30f);
                TinySplash tinyObj = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, sphere.position.x + xVel, sphere.position.y + yVel);
                tinyObj.parentObject = sphere;
                tinyObj.velocity.x = xVel * 0.5f;
                tinyObj.velocity.y = (yVel * 0.2f) + 1;
                tinyObj.xOffset = xVel;
                tinyObj.yOffset = yVel;
			}
        }
    }
    
}
