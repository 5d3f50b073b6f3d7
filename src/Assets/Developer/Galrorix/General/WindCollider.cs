/*
 * Defines a wind area that drops a decorative leaf every 3 time units somewhere across its width.
 * Each frame it also lifts airborne players inside its hitbox, unless they are hanging, in ball
 * form or knocked out. Upward speed from the wind is capped at pushSpeed.y. When the object is
 * selected, the editor draws the hitbox.
 */
using UnityEngine;

public class WindCollider : FPBaseObject 
{
	public static int classID;

	public FPHitBox hbTouch;
	/// <summary>
	/// The x part only scales leaf drift. The y part scales leaf drift and is also the cap on a
	/// player's vertical speed inside the wind.
	/// </summary>
	public Vector2 pushSpeed;
	private float debrisTimer;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[1];

	/// <summary>
	/// Draws the hitbox outline in dark red as four lines, but only while hbTouch.visible is set.
	/// </summary>
	void OnDrawGizmosSelected ()
	{
		Vector3 lineStart, lineEnd;
		lineStart.z = 0.0f;
		lineEnd.z = 0.0f;

		if(hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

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
		//Register
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	void Update () 
	{
		//Generate falling leaves randomly
		debrisTimer += FPStage.deltaTime;
		if(debrisTimer > 3.0f)
		{
			debrisTimer = 0.0f;

			// X is random across the hitbox width. Y is the higher of the object's own y and 30
			// below the camera's bottom edge, so a wind area below the view spawns its leaves just
			// under the screen.
			FallingLeaf newDebris = (FallingLeaf) FPStage.CreateStageObject(FallingLeaf.classID, position.x + Random.Range(hbTouch.left, hbTouch.right), Mathf.Max(position.y, FPCamera.stageCamera.bottom - 30.0f));
			newDebris.leafSprite = debrisSprites[ Random.Range(0, debrisSprites.Length) ];
			// Each axis is scaled by its own random factor between 0.8 and 2.2.
			newDebris.floatingSpeed = new Vector2(pushSpeed.x * Random.Range(0.8f, 2.2f), pushSpeed.y * Random.Range(0.8f, 2.2f));
			newDebris.duration = Random.Range(80f, 110f);
		}

		//Push airborne players inside the wind upward
		FPBaseObject foreach_Object = null;
		while(FPStage.ForEach(FPPlayer.classID, ref foreach_Object))
		{
			FPPlayer foreach_Player = (FPPlayer) foreach_Object;

			//Check if player is airborne and they are not otherwise in a locked state, like hanging, swinging or knocked out
			if(FPCollision.CheckAABB(this, hbTouch, foreach_Object, foreach_Player.hbTouch))
			{
				if(foreach_Player.onGround == false
					&& foreach_Player.state != foreach_Player.State_Hanging
					&& foreach_Player.state != foreach_Player.State_Ball
					&& foreach_Player.state != foreach_Player.State_KO
					&& foreach_Player.state != foreach_Player.State_KO_Recover) 
				{
					// A player still flagged as in the Ground state is moved to InAir because
					// onGround is already false here.
					if(foreach_Player.state == foreach_Player.State_Ground) 
						foreach_Player.state = foreach_Player.State_InAir;

					// A rising Jumping animation is swapped for Spring.
					if(foreach_Player.currentAnimation == "Jumping" && foreach_Player.velocity.y > 0) 
						foreach_Player.SetPlayerAnimation("Spring", 0.0f, 0.0f);

					//Airborne Player Stuff
					foreach_Player.jumpReleaseFlag = false;
					foreach_Player.jumpAbilityFlag = false;
					foreach_Player.boostCount = 0;

					if(foreach_Player.onGround) 
					{
						foreach_Player.angle = 0.0f;
						foreach_Player.velocity.x = foreach_Player.groundVel;
						foreach_Player.onGround = false;
					}

					// Gravity is applied, 1 per time unit is added back, and the result is capped
					// at pushSpeed.y. For example, with vy 3, gravityStrength 0.5, deltaTime 1 and
					// pushSpeed.y 4, the new speed is 3 - 0.5 + 1 = 3.5. A player rising faster
					// than pushSpeed.y is slowed down to it.
					foreach_Player.velocity.y = Mathf.Min(foreach_Player.velocity.y - foreach_Player.gravityStrength * FPStage.deltaTime + FPStage.deltaTime, pushSpeed.y);
				}

			}
		}
	}


}
