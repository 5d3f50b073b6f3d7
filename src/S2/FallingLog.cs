/*
 * Tips a log over once and then leaves it lying. In the default state it waits for a trigger, then
 * switches to State_Fall, rotates with growing speed until it reaches endAngle, and rests in
 * State_Ground. The trigger is either a grounded player touching hbTouch or, with
 * scriptedFallOnly, a ProtoPincerBall touching it, which also notifies parentTree. Separately,
 * every Update sets mustRotate on each player whose ground collider is this object's collider.
 */
using UnityEngine;

// Used in the Seesaw and WireTree objects in scenario 04-2. Best to keep this script in ideal working conditions.
// For the Seesaw, this is used as the balance point, the log it uses to fall. Either this, or the Swing Log.
// For the WireTree, this is the tree itself.
public class FallingLog : FPBaseObject
{
    public static int classID;
    public FPObjectState state;

    [Header("Log Settings")]
    public bool scriptedFallOnly; // Can be configured to only fall when a ProtoPincerBall crashes into it. (for WireTree script)
    public WireTree parentTree; // Required for informing if it is hit when scriptedFallOnly is true.
    public FPHitBox hbTouch;
    public float fallSpeed = 0.0375f;
    public float endAngle;
    public AudioClip sfxFall;
    public AudioClip sfxSlam;
    private float rotationSpeed;

    /// <summary>
    /// Compared against each player's colliderGround in Update.
    /// </summary>
    private Collider2D colliderSeesaw;

    void OnDrawGizmosSelected()
	{
		Vector3 a, b;
		a.z = 0;
		b.z = 0;
		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0, 1, 0, 1);
			a.x = transform.position.x + hbTouch.left;
			b.x = transform.position.x + hbTouch.right;
			a.y = transform.position.y + hbTouch.top;
			b.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbTouch.left;
			b.x = transform.position.x + hbTouch.right;
			a.y = transform.position.y + hbTouch.bottom;
			b.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbTouch.left;
			b.x = transform.position.x + hbTouch.left;
			a.y = transform.position.y + hbTouch.top;
			b.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(a, b);
			a.x = transform.position.x + hbTouch.right;
			b.x = transform.position.x + hbTouch.right;
			a.y = transform.position.y + hbTouch.top;
			b.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(a, b);
		}
	}
	

	void Start()
	{
        colliderSeesaw = GetComponent<Collider2D>();

		state = State_Default;
        
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		base.objectID = classID;
	}
	

	void Update()
	{
		// States run only after FPStage reports that objects are registered.
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}

        FPBaseObject otherObj = null;

        while (FPStage.ForEach(FPPlayer.classID, ref otherObj))
        {
            FPPlayer player = (FPPlayer)otherObj;
            // Runs in every state, not only while falling.
            if (player.colliderGround == colliderSeesaw)
            {
                player.mustRotate = true;
            }
        }
    }
	

	void State_Default()
	{
		FPBaseObject otherObj = null;

        if (!scriptedFallOnly)
        {
            while (FPStage.ForEach(FPPlayer.classID, ref otherObj))
            {
                FPPlayer player = (FPPlayer)otherObj;
                if (FPCollision.CheckOOBB(this, hbTouch, otherObj, player.hbTouch))
                {
                    if (player.onGround)
                    {
                        // Once falling, the log becomes a platform and its box collider is moved
                        // to offset y 40 with height 16; ALWAYS_ACTIVE keeps the fall running
                        // off-screen.
                        tag = "Terrain Platform";
                        BoxCollider2D collider = GetComponent<BoxCollider2D>();
                        collider.offset = new Vector2(collider.offset.x, 40);
                        collider.size = new Vector2(collider.size.x, 16);
                        state = State_Fall;
                        activationMode = FPActivationMode.ALWAYS_ACTIVE;
                        FPAudio.PlaySfx(sfxFall);
                    }
                }
            }
        }

        otherObj = null;

        // On the ball path, the ball gets a hitStun of 5, the collider is reshaped only if one
        // exists, and the tree is told through Action_KnockOff.
        if (scriptedFallOnly)
        {
            while (FPStage.ForEach(ProtoPincerBall.classID, ref otherObj))
            {
                ProtoPincerBall player = (ProtoPincerBall)otherObj;
                if (FPCollision.CheckOOBB(this, hbTouch, otherObj, player.hbTouch))
                {
                    player.hitStun = 5;
                    tag = "Terrain Platform";
                    BoxCollider2D collider = GetComponent<BoxCollider2D>();
                    if (collider != null)
                    {
                        collider.offset = new Vector2(collider.offset.x, 40);
                        collider.size = new Vector2(collider.size.x, 16);
					}
                    state = State_Fall;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    FPAudio.PlaySfx(sfxFall);
                    if (parentTree != null)
                    {
                        parentTree.Action_KnockOff();
                    }
                }
            }
        }
    }
	
	void State_Fall()
	{
		// The spin direction follows direction: FACING_RIGHT turns toward lower angles. If
		// endAngle lies on the other side, the end test is met on the first frame and the log
		// snaps to endAngle.
		if (direction == FPDirection.FACING_RIGHT) // Writing it this way causes it to fall in the reverse direction.
		{
			// Speed grows by fallSpeed per unit time up to 3; with the default 0.0375, the cap is
			// reached after 80 units.
			rotationSpeed -= fallSpeed * FPStage.deltaTime;
			if (rotationSpeed < -3)
			{
				rotationSpeed = -3;
			}
			// This is checked before this frame's turn, so the angle can pass endAngle by one step
			// and is snapped back on the next frame; XY_RANGE restores range-based activation.
			if (angle <= endAngle)
			{
				angle = endAngle;
				state = State_Ground;
                activationMode = FPActivationMode.XY_RANGE;
                FPAudio.PlaySfx(sfxSlam);
            }
		}
		else
		{
			rotationSpeed += fallSpeed * FPStage.deltaTime;
			if (rotationSpeed > 3)
			{
				rotationSpeed = 3;
			}
			if (angle >= endAngle)
			{
				angle = endAngle;
				state = State_Ground;
                activationMode = FPActivationMode.XY_RANGE;
                FPAudio.PlaySfx(sfxSlam);
            }
		}
		angle += rotationSpeed * FPStage.deltaTime;
	}
	
	/// <summary>
	/// Does nothing; the log stays at endAngle while Update keeps flagging players on its collider.
	/// </summary>
	void State_Ground()
	{
	}
}
