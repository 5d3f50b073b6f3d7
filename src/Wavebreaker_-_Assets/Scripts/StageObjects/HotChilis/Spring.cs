/*
 * Spring that launches players touching it, with its direction taken from the placed angle. Every
 * Update it walks all FPPlayer objects, checks whether a player's ground, wall or roof collider is
 * this spring's own collider, and sets that player's velocity, state and facing. Any launch
 * restarts a short bounce animation that steps through frameIDs and ends on the rest frame.
 */
using UnityEngine;

public class Spring : FPBaseObject
{
	//Object constants
	private const int STATE_IDLE = 0;
	private const int STATE_BOUNCE = 1;

	private const int SPRING_UP = 0;
	private const int SPRING_LEFT = 1;
	private const int SPRING_DOWN = 2;
	private const int SPRING_RIGHT = 3;

	//Internal
	[HideInInspector]
	public static int classID;
	private Collider2D colliderSpring;
	/// <summary>
	/// Maps bounce steps 0 to 5 to springFrames indices, so steps 0 to 4 show frames 1 to 5 and
	/// step 5 shows frame 0 as the resting sprite.
	/// </summary>
	private int[] frameIDs = { 1, 2, 3, 4, 5, 0 };

	//Inspector
	[Header("Sprite Settings")]
	public Sprite[] springFrames = new Sprite[6];

	[Header("Spring Settings")]
	public float springStrength;
	
	[Header("Sfx Settings")]
	public AudioClip sfxLauncher;

	//Private
	private int state;
	private int springType;
	private float bounceTimer;
	private SpriteRenderer springRenderer;

	private void Start()
	{
		//Cache components
		colliderSpring = GetComponent<Collider2D>();
		springRenderer = GetComponent<SpriteRenderer>();

		//Setup
		springType = (int)angle;
		springType = (springType + 360) % 360;
		if (springType <= 45 || springType >= 315)
		{
			springType = SPRING_UP;
		}
		else if (springType >= 135 && springType <= 225)
		{
			springType = SPRING_DOWN;
		}
		else if (springType < 180)
		{
			springType = SPRING_LEFT;
		}
		else
		{
			springType = SPRING_RIGHT;
		}

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

	/// <summary>
	/// Applies the placed angle to the transform when gizmos are drawn, so the editor shows the
	/// sprite rotated.
	/// </summary>
	private void OnDrawGizmos()
	{
		//Sprite setup
		if (useRotation)
		{
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}

	private void Update()
	{
		FPBaseObject collidingPlayer = null;
		FPPlayer player;

		//Perform activation
		switch (springType)
		{
			case SPRING_UP:
				while (FPStage.ForEach(FPPlayer.classID, ref collidingPlayer))
				{
					player = (FPPlayer)collidingPlayer;
					if (player.colliderGround == colliderSpring)
					{
						if (player.state != player.State_KO && player.state != player.State_KO_Recover)
						{
							player.state = player.State_InAir;
						}

						player.SetPlayerAnimation("Spring");
						player.jumpReleaseFlag = false;
						player.jumpAbilityFlag = false;
						player.boostCount = 0;

						// A grounded player's ground speed becomes air velocity before it leaves
						// the ground, so the launch keeps its horizontal momentum.
						if (player.onGround == true)
						{
							player.angle = 0.0f;
							player.velocity.x = player.groundVel;
							player.onGround = false;
						}

						bounceTimer = 0.0f;
						state = STATE_BOUNCE;
						FPAudio.PlaySfx(sfxLauncher);
						// At exactly 0 degrees only the vertical speed is set and horizontal speed
						// is kept; otherwise both come from the angle, so 30 degrees gives x =
						// -0.5 and y ≈ 0.87 times springStrength.
						if (angle == 0)
						{
							player.velocity.y = springStrength;
						}
						else
						{
							player.velocity.x = Mathf.Sin(angle * Mathf.Deg2Rad) * -springStrength;
							player.velocity.y = Mathf.Cos(angle * Mathf.Deg2Rad) * springStrength;
						}
					}
				}
				break;

			case SPRING_LEFT:
				while (FPStage.ForEach(FPPlayer.classID, ref collidingPlayer))
				{
					player = (FPPlayer)collidingPlayer;
					// Only players on the spring's left side whose wall contact is this collider
					// are pushed; a player in State_Lilac_DragonBoostPt2 keeps its motion but
					// still triggers the sound and the animation.
					if (player.position.x < position.x && player.colliderWall == colliderSpring)
					{
						if (player.state != player.State_Lilac_DragonBoostPt2)
						{
							if (player.onGround)
							{
								player.groundVel = -springStrength;
								player.inputLock = 16.0f;
							}
							else
							{
								player.velocity.x = -springStrength;
							}
							player.direction = FPDirection.FACING_LEFT;
						}

						bounceTimer = 0.0f;
						FPAudio.PlaySfx(sfxLauncher);
						state = STATE_BOUNCE;
					}
				}
				break;

			case SPRING_DOWN:
				while (FPStage.ForEach(FPPlayer.classID, ref collidingPlayer))
				{
					player = (FPPlayer)collidingPlayer;
					if (player.colliderRoof == colliderSpring)
					{
						if (player.state != player.State_KO && player.state != player.State_KO_Recover)
						{
							player.state = player.State_InAir;
						}

						player.onGround = false;
						player.angle = 0.0f;
						bounceTimer = 0.0f;
						FPAudio.PlaySfx(sfxLauncher);
						state = STATE_BOUNCE;
						if (angle == 180)
						{
							player.velocity.y = -springStrength;
						}
						else
						{
							player.velocity.x = Mathf.Sin(angle * Mathf.Deg2Rad) * -springStrength;
							player.velocity.y = Mathf.Cos(angle * Mathf.Deg2Rad) * springStrength;
						}
					}
				}
				break;

			case SPRING_RIGHT:
				while (FPStage.ForEach(FPPlayer.classID, ref collidingPlayer))
				{
					player = (FPPlayer)collidingPlayer;
					if (player.position.x > position.x && player.colliderWall == colliderSpring)
					{
						if (player.state != player.State_Lilac_DragonBoostPt2)
						{
							if (player.onGround)
							{
								player.groundVel = springStrength;
								player.inputLock = 16.0f;
							}
							else
							{
								player.velocity.x = springStrength;
							}
							player.direction = FPDirection.FACING_RIGHT;
						}

						bounceTimer = 0.0f;
						FPAudio.PlaySfx(sfxLauncher);
						state = STATE_BOUNCE;
					}
				}
				break;
		}

		//Perform sprite animations
		switch (state)
		{
			case STATE_IDLE:
				break;

			case STATE_BOUNCE:
				// bounceTimer advances 0.35 per unit of deltaTime, so the step reaches 5 after
				// about 14.3 units; it then clamps to the rest frame and goes idle.
				int spriteID = (int)bounceTimer;
				if (spriteID >= 5)
				{
					spriteID = 5;
					state = STATE_IDLE;
				}

				springRenderer.sprite = springFrames[frameIDs[spriteID]];

				bounceTimer += FPStage.deltaTime * 0.35f;
				break;
		}
	}
}
