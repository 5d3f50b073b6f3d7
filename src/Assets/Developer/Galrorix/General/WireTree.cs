/*
 * Grabs an airborne player who moves through its hitbox and away from its centre, then swings that
 * player around its x position. The swing advances by swingSpeed, and wire sprites are laid out
 * between the tree and the player. State_Default runs the grab test behind a cooldown. State_Swing
 * moves the player and the wires and releases the player on a jump, hurt, KO, stall or landing.
 * Action_Dismount clears targetPlayer, which switches State_Swing to its release branch. That
 * branch keeps turning until the swing reaches the back side, then resets with a 30-unit cooldown.
 * Action_KnockOff frees any held player, bursts leaves from each wire and destroys the tree.
 */
using UnityEngine;

public class WireTree : FPBaseObject 
{
	public static int classID;

	/// <summary>
	/// Delegate run on each Update; Start sets it to State_Default.
	/// </summary>
	public FPObjectState state;

	[Header("Wire Tree Settings")]
	public GameObject[] wireSprites;
	public Sprite leafSprite;
	public FPHitBox hbTouch;
	private float touchTimer;

	//Player Management
	FPPlayer targetPlayer;
	/// <summary>
	/// Height the wires hang from. It follows the held player and is kept unchanged after release.
	/// </summary>
	float playerY;

	//Swing Mechanics
	Vector2 swingSpeed;
	/// <summary>
	/// Swing angle in degrees, kept within 0 to 360. Sine gives the horizontal offset and cosine
	/// gives the depth.
	/// </summary>
	float swingAngle;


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
	}

	void Start () 
	{
		state = State_Default;

		// Each entry is replaced by its own instance so the wires move independently. They stay
		// hidden until a grab.
		for(int i = 0; i < wireSprites.Length; i++)
		{
			wireSprites[i] = Instantiate(wireSprites[i]);
			wireSprites[i].GetComponent<SpriteRenderer>().enabled = false;
		}

		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	void Update () 
	{
		// States only run after the stage has finished registering objects.
		if(FPStage.objectsRegistered)
		{
			if(state != null) state();
		}
	}

	void State_Default()
	{
		if(touchTimer <= 0.0f)
		{
			FPBaseObject foreachObject = null;
			while(FPStage.ForEach(FPPlayer.classID, ref foreachObject))
			{
				FPPlayer checkPlayer;
				checkPlayer = (FPPlayer) foreachObject;

				if(FPCollision.CheckOOBB(this, hbTouch, foreachObject, checkPlayer.hbTouch))
				{
					if(!checkPlayer.onGround && checkPlayer.state != checkPlayer.State_KO)
					{
						// The player must move faster than 2 away from the tree's x. For example,
						// vx 5 with the player right of the tree is a grab, while vx 5 with the
						// player left of it is not.
						if((checkPlayer.velocity.x > 2 && checkPlayer.position.x > position.x) || (checkPlayer.velocity.x < -2 && checkPlayer.position.x < position.x))
						{
							//Grab Player
							checkPlayer.onGround = false;
							checkPlayer.jumpAbilityFlag = false;
							checkPlayer.state = checkPlayer.State_Ball;
							checkPlayer.Action_StopSound();

							state = State_Swing;
							// At angle 0 the sine offset is 0, so the player snaps to the tree's
							// x. A positive swingSpeed.x then turns the swing toward 90 degrees,
							// where the offset to the right is largest.
							swingAngle = 0.0f;
							swingSpeed = checkPlayer.velocity;

							targetPlayer = checkPlayer;
							playerY = checkPlayer.position.y;
							// Keeps the tree updating while it carries the player away. The reset
							// path restores XY_RANGE.
							activationMode = FPActivationMode.ALWAYS_ACTIVE;
							for(int i = 0; i < wireSprites.Length; i++)
							{
								wireSprites[i].GetComponent<SpriteRenderer>().enabled = true;
							}
						}
					}
				}


			}
		}
		else
		{
			touchTimer -= FPStage.deltaTime;
		}
	}

	void State_Swing()
	{
		float checkLength;
		checkLength = hbTouch.right - hbTouch.left;

		//Control Player
		if(targetPlayer != null)
		{
			if(targetPlayer.state != targetPlayer.State_Hurt && targetPlayer.state != targetPlayer.State_KO) targetPlayer.state = targetPlayer.State_Ball;
			targetPlayer.SetPlayerAnimation("Rolling", 0.0f, 0.0f);
			targetPlayer.jumpReleaseFlag = false;
			targetPlayer.jumpAbilityFlag = false;
			// Radius is the hitbox width plus wire count times (16 + |swingSpeed.x|). For example,
			// width 32, 3 wires and speed 4 give 32 + 3 × 20 = 92, so at 90 degrees the player is
			// 92 to the right.
			targetPlayer.position.x = position.x + Mathf.Sin(swingAngle * Mathf.Deg2Rad) * (checkLength + wireSprites.Length * (16 + Mathf.Abs(swingSpeed.x)));
			// (int)(cos × 3) - 2 gives 1 at angle 0 and -5 at 180, so the player draws in front on
			// the near half of the swing and behind on the far half.
			targetPlayer.GetComponent<SpriteRenderer>().sortingOrder = (int)(Mathf.Cos(swingAngle * Mathf.Deg2Rad) * 3.0f) - 2;
			if(targetPlayer.childSprite != null) targetPlayer.childSprite.childSprite.sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder;

			//Player Gravity
			if(targetPlayer.hitStun <= 0.0f)
			{
				// Vertical movement uses half the player's gravityStrength. It pauses during the
				// player's hitStun, which also freezes the angle below.
				swingSpeed.y += targetPlayer.gravityStrength * 0.5f * FPStage.deltaTime;
				targetPlayer.position.y += swingSpeed.y * FPStage.deltaTime;
			}

			// Limits upward speed to -24, which is 32 × 0.75.
			if(swingSpeed.y < -32.0f * 0.75f)
			{
				swingSpeed.y = -32.0f * 0.75f;
			}

			if(targetPlayer.onGround)
			{
				swingSpeed.y = 0.0f;
			}
			playerY = targetPlayer.position.y;

			if(targetPlayer.state == targetPlayer.State_Hurt || targetPlayer.state == targetPlayer.State_KO)
			{
				// On release the horizontal speed takes its sign from the side of the swing. It is
				// full |swingSpeed.x| at 90 or 270 degrees and zero at 0 or 180.
				targetPlayer.velocity.x = Mathf.Sin(swingAngle * Mathf.Deg2Rad) * Mathf.Abs(swingSpeed.x);
				Action_Dismount();
			}
			else if(targetPlayer.input.jumpPress || swingSpeed.x == 0)
			{
				targetPlayer.Action_Jump();
				targetPlayer.velocity.x = Mathf.Sin(swingAngle * Mathf.Deg2Rad) * Mathf.Abs(swingSpeed.x);
				Action_Dismount();
			}
			else if(targetPlayer.onGround)
			{
				// Landing only releases the player near 90 or 270 degrees, where the sine is about
				// ±1, so groundVel gets nearly the whole swing speed.
				if( (swingAngle >= 80 && swingAngle <= 100) || (swingAngle >= 260 && swingAngle <= 280))
				{
					targetPlayer.onGround = true;
					targetPlayer.state = targetPlayer.State_Ground;
					targetPlayer.groundVel = Mathf.Sin(swingAngle * Mathf.Deg2Rad) * Mathf.Abs(swingSpeed.x);
					Action_Dismount();
				}
			}
		}
		else
		{
			// With no player held, the swing keeps turning and only resets once it reaches the
			// back side between 160 and 200 degrees.
			if(swingAngle >= 160 && swingAngle <= 200)
			{
				for(int i = 0; i < wireSprites.Length; i++)
				{
					wireSprites[i].GetComponent<SpriteRenderer>().enabled = false;
				}
				state = State_Default;
				touchTimer = 30;
				activationMode = FPActivationMode.XY_RANGE;
			}
		}

		//Angle update
		if(targetPlayer == null || targetPlayer.hitStun <= 0.0f)
		{
			swingAngle += swingSpeed.x * 0.5f * FPStage.deltaTime;
			if(swingAngle >= 360) swingAngle -= 360;
			if(swingAngle < 0) swingAngle += 360;

			//Player Collider
			if(playerY > position.y + hbTouch.top && swingSpeed.y > 0)
			{
				playerY = position.y + hbTouch.top;
				swingSpeed.y = 0.0f;
			}
		}

		//Wire Objects
		for(int i = 0; i < wireSprites.Length; i++)
		{
			float wireX, wireY, wireZ;

			// Wire i sits at radius width + i × (16 + |speed|), so even the last wire stops one
			// step short of the player's radius.
			wireX = position.x + Mathf.Sin(swingAngle * Mathf.Deg2Rad) * (checkLength + i * (16 + Mathf.Abs(swingSpeed.x)));
			// Wire i hangs (count - i) × (24 - |speed|) above playerY. For example, 3 wires at
			// speed 4 sit 60, 40 and 20 above, and the gaps shrink as the swing speeds up.
			wireY = playerY - i * (24 - Mathf.Abs(swingSpeed.x)) + wireSprites.Length * (24 - Mathf.Abs(swingSpeed.x));
			// Depth is -(i + 1) × cos, so wires come forward on the near half and move back on the
			// far half, with outer wires moving most.
			wireZ = Mathf.Cos(swingAngle * Mathf.Deg2Rad) * -(i + 1);

			wireSprites[i].transform.position = new Vector3(wireX, wireY, wireZ);
		}

		//Update swing speed
		if(swingSpeed.x > 0 && swingSpeed.x < -swingSpeed.y)
		{
			swingSpeed.x += FPStage.deltaTime;
		}
		else if(swingSpeed.x < 0 && swingSpeed.x > -swingSpeed.y)
		{
			swingSpeed.x -= FPStage.deltaTime;
		}
	}

	/// <summary>
	/// Public entry point. A held player is released as if they jumped. Each wire then emits 8
	/// leaves at 45-degree steps starting at 22.5 degrees, 12 units out, with outward speed rising
	/// from 2 to 3.75 by index. Finally the wires and the tree are destroyed.
	/// </summary>
	public void Action_KnockOff()
	{
		if(targetPlayer != null)
		{
			targetPlayer.Action_Jump();
			targetPlayer.velocity.x = Mathf.Sin(swingAngle * Mathf.Deg2Rad) * Mathf.Abs(swingSpeed.x);
			Action_Dismount();
		}

		//Leaf Burst
		for(int i = 0; i < wireSprites.Length; i++)
		{
			for(int j = 0; j < 8; j++)
			{
				FallingLeaf newLeaf = (FallingLeaf) FPStage.CreateStageObject(FallingLeaf.classID, wireSprites[i].transform.position.x + Mathf.Cos( (j * 45 + 22.5f) * Mathf.Deg2Rad) * 12, wireSprites[i].transform.position.y + Mathf.Sin( (j * 45 + 22.5f) * Mathf.Deg2Rad) * 12);
				newLeaf.leafSprite = leafSprite;
				newLeaf.floatingSpeed = new Vector2(Mathf.Cos( (j * 45 + 22.5f) * Mathf.Deg2Rad) * (2.0f + j * 0.25f), Mathf.Sin( (j * 45 + 22.5f) * Mathf.Deg2Rad) * (2.0f + j * 0.25f) );
				newLeaf.duration = Random.Range(50f, 100f);
			}

			Destroy(wireSprites[i].gameObject);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Requires targetPlayer to be set. It restores the player's sorting order to 3 and mirrors it
	/// onto the child sprite. Clearing targetPlayer is what moves State_Swing into its release
	/// branch.
	/// </summary>
	void Action_Dismount()
	{
		targetPlayer.GetComponent<SpriteRenderer>().sortingOrder = 3;
		if(targetPlayer.childSprite != null) targetPlayer.childSprite.childSprite.sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder;
		targetPlayer = null;
	}
}
