/*
 * An enemy ball that idles until a player enters a fixed detection rectangle, then rolls at
 * startVelocity using the base class's 360 movement. While rolling it hits breakables and pauses
 * briefly after each hit. Past endX, if a wire is enabled and not yet used, it swings one full
 * loop around an anchor 160 units above, then returns to rolling. Otherwise it switches
 * collisionLayer. Its behaviour runs through a state delegate called from Update.
 */
using UnityEngine;

public class ProtoPincerBall : FPBase360
{
	public static int classID;
	public FPObjectState state;

	[Header ("Ball Settings")]
	public Transform childSprite;
	public FPHitBox hbTouch;
	/// <summary>
	/// Half-width and half-height of the detection area around detectionOffset. The gizmo draws it
	/// at double these values.
	/// </summary>
	public Vector2 detectionRange;
	public Vector2 detectionOffset;
	public Vector2 startVelocity;
	public float endX;

	public AudioClip sfxRolling;

	[Header("Wire Settings")]
	public bool enableWire;
	public GameObject[] wireSegment;

	private float edgeLeft;
	private float edgeRight;
	private float edgeTop;
	private float edgeBottom;

	/// <summary>
	/// Counts down while movement is paused after hitting a breakable.
	/// </summary>
	[HideInInspector]public float hitStun;
	private float childAngle;

	private Vector2 wireAnchorPoint;
	private float wireAngle;
	private bool wirePassed;

	void OnDrawGizmosSelected ()
	{
		Vector3 lineStart, lineEnd;
		lineStart.z = 0.0f;
		lineEnd.z = 0.0f;

		if(hbTouch.visible)
		{
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);

			//Top line (left to right)
			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(lineStart, lineEnd);

			//Bottom line (left to right)
			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.bottom;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);

			//Left line (top to bottom)
			lineStart.x = transform.position.x + hbTouch.left;
			lineEnd.x = transform.position.x + hbTouch.left;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);

			//Right line (top to bottom)
			lineStart.x = transform.position.x + hbTouch.right;
			lineEnd.x = transform.position.x + hbTouch.right;
			lineStart.y = transform.position.y + hbTouch.top;
			lineEnd.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);
		}

		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		Vector3 cubeCenter, cubeSize;
		cubeCenter.z = 0.0f; 
		cubeSize.z = 1.0f; //we want the wire cube to always render as a square

		cubeSize.y = detectionRange.y * 2;
		cubeSize.x = detectionRange.x * 2;
		cubeCenter.y = transform.position.y + detectionOffset.y;
		cubeCenter.x = transform.position.x + detectionOffset.x;
		Gizmos.DrawWireCube(cubeCenter, cubeSize);
	}

	void Start ()
	{
		//Set edges
		edgeLeft = transform.position.x - detectionRange.x + detectionOffset.x;
		edgeRight = transform.position.x + detectionRange.x + detectionOffset.x;
		edgeBottom = transform.position.y - detectionRange.y + detectionOffset.y;
		edgeTop = transform.position.y + detectionRange.y + detectionOffset.y;

		state = State_Default;
		base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	void Update ()
	{
		if(FPStage.objectsRegistered)
		{
			if(state != null) state();
		}
	}

	//Ball Enemy States

	void State_Default()
	{
		//Check for any players within range. If they are, start rolling
		FPBaseObject foreachObject = null;
		foreachObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref foreachObject))
		{
			FPPlayer targetPlayer;
			targetPlayer = (FPPlayer) foreachObject;

			// The bounds are strict, so a player exactly on an edge does not trigger the ball.
			if (targetPlayer.position.x > edgeLeft
				&& targetPlayer.position.x < edgeRight
				&& targetPlayer.position.y > edgeBottom
				&& targetPlayer.position.y < edgeTop ) 
			{
				state = State_Rolling;

				velocity = startVelocity;
				onGround = false;
				FPAudio.PlaySfx(sfxRolling);
			}

		}
	}

	void State_Rolling()
	{
		if(hitStun <= 0.0f)
		{
			//On Ground or not
			if (onGround)
			{
				// On ground, groundVel is reset to startVelocity.x every frame, which keeps the
				// rolling speed constant.
				groundVel = startVelocity.x;
				velocity.y = 0.0f;
			}
			else
			{
				// Airborne, the ball moves by velocity.y before 0.375 per time unit of gravity is
				// taken off it.
				position.y += velocity.y * FPStage.deltaTime;
				velocity.y -= 0.375f * FPStage.deltaTime;
			}

			//Check collision with breakable objects
			{
				FPBaseObject foreachObject = null;
				foreachObject = null;
				while(FPStage.ForEach(FPBreakable.classID, ref foreachObject))
				{
					FPBreakable checkBreakable;
					checkBreakable = (FPBreakable) foreachObject;

					if(FPCollision.CheckOOBB(this, hbTouch, foreachObject, checkBreakable.hbSolid)) 
					{
						// The spark sits two-thirds of the way toward the breakable, at (2b + p) /
						// 3, plus or minus 10. For example, b 30 and p 0 give 20.
						FPStage.CreateStageObject(HitSpark.classID, ((checkBreakable.position.x * 2 + position.x)/3) + Random.Range(-10.0f, 10.0f), ((checkBreakable.position.y * 2 + position.y)/3) + Random.Range(-10.0f, 10.0f));
						checkBreakable.Hit();
						// hitStun is checked again below, so the movement step is skipped on the
						// same frame as the hit.
						hitStun = 4;
					}
				}
			}

			if(hitStun <= 0.0f)
			{
				//Process Movement
				Process360Movement();

				//Set visuals
				if(onGround)
				{
					// The sprite spins at twice the speed, and the angle is wrapped once when it
					// goes below 0.
					childAngle -= groundVel * 2.0f * FPStage.deltaTime;
				}
				else
				{
					childAngle -= velocity.x * 2.0f * FPStage.deltaTime;
				}

				if(childAngle < 0.0f) childAngle += 360.0f;

				angle = groundAngle;

				//Spin ball
				childSprite.localRotation = Quaternion.Euler(0.0f, 0.0f, childAngle);
			}

			if(position.x > endX)
			{
				if(enableWire && !wirePassed)
				{
					for(int i = 0; i < wireSegment.Length; i++)
					{
						// Each prefab entry is replaced by an instance; these are destroyed when
						// the loop ends.
						wireSegment[i] = Instantiate(wireSegment[i]);
					}

					// At 270 degrees, cosine is 0 and sine is -1. The ball therefore starts
					// directly under the anchor at its current height, with x set to endX.
					wireAnchorPoint = new Vector2(endX, position.y + 160.0f);
					wireAngle = 270.0f;

					state = State_Wire;
				}
				else
				{
					// Reached on every frame past endX whenever the wire is disabled or already
					// used.
					collisionLayer = 512;
				}
			}
		}
		else //Under hitstun
		{
			hitStun -= FPStage.deltaTime;
		}
	}

	void State_Wire()
	{
		position.x = wireAnchorPoint.x + Mathf.Cos (wireAngle * Mathf.Deg2Rad) * 160.0f;
		position.y = wireAnchorPoint.y + Mathf.Sin (wireAngle * Mathf.Deg2Rad) * 160.0f;

		for(int i = 0; i < wireSegment.Length; i++)
		{
			float newX, newY, newZ;
			float wireDivisions;

			wireDivisions = wireSegment.Length;

			// Linear interpolation from the ball toward the anchor. With 4 segments they sit at
			// fractions 0, 0.25, 0.5 and 0.75, so none reaches the anchor itself.
			newX = position.x * (1 - (i / wireDivisions)) + wireAnchorPoint.x * (i / wireDivisions);
			newY = position.y * (1 - (i / wireDivisions)) + wireAnchorPoint.y * (i / wireDivisions);
			newZ = 0;

			wireSegment[i].transform.position = new Vector3(newX, newY, newZ);
		}

		// velocity.x is not updated on the wire, so the spin keeps the speed it had on entry.
		childAngle -= velocity.x * FPStage.deltaTime;
		if(childAngle < 0.0f) childAngle += 360.0f;
		childSprite.localRotation = Quaternion.Euler(0.0f, 0.0f, childAngle);

		// The angle advances 5 - 3 × sin per time unit. That is 8 at the bottom (270 degrees) and
		// 2 at the top (450 degrees), so the ball moves fastest at the bottom of the loop.
		wireAngle += Mathf.Sin (wireAngle * Mathf.Deg2Rad) * -3.0f * FPStage.deltaTime + 5.0f * FPStage.deltaTime;

		// 630 is 270 + 360, one full loop back to the bottom.
		if(wireAngle >= 630.0f)
		{
			for(int i = 0; i < wireSegment.Length; i++)
			{
				Destroy(wireSegment[i].gameObject);
			}

			// wirePassed stops the wire from starting again, and rolling resumes with the velocity
			// unchanged.
			wirePassed = true;
			state = State_Rolling;
		}
	}
}
