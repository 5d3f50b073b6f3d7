/*
 * A square block that rests on the ground, is pushed one step at a time by a player leaning into
 * its side, and falls under gravity when unsupported. Each frame, Update resets the block's ground
 * speed, resolves every player against its solid box, sets a push direction, and hands the result
 * to Process360Movement. Players can stand on top and are stopped by its sides and bottom. A
 * shared sfxTimer paces the push sound, and the slam sound plays on the frame the block lands.
 */
using UnityEngine;

// Push Block
// Typical square "push block" that can't roll and must be pushed.
public class FPPushBlock : FPBase360 {

	public static int classID;

	private FPHitBox hbSolid;

	[Header ("Sfx Settings")]
	public AudioClip sfxPush;
	public AudioClip sfxSlam;

	float sfxTimer;

	Collider2D colliderBlock;

	// Use this for initialization
	void Start () {
		// The solid box is 74 units wide and 72 tall, centred on the block.
		hbSolid.left = -37;
		hbSolid.top = 36;
		hbSolid.right = 37;
		hbSolid.bottom = -36;
		hbSolid.enabled = true;

		// Starting both flags true keeps the slam sound from playing on the first frame.
		onGroundLastFrame = true;
		onGround = true;

		colliderBlock = GetComponent<Collider2D> ();

		base.Start ();
		classID = FPStage.RegisterObjectType (gameObject, this.GetType ().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update () {
		FPBaseObject checker = null;

		// Ground speed is cleared every frame, so the block moves only on frames when a player is
		// pushing it.
		groundVel = 0;
		angle = 0;

		FPPlayer player;
		if (onGround) {
			velocity.x = 0;
			velocity.y = 0;

			while (FPStage.ForEach (FPPlayer.classID, ref checker)) {
				player = (FPPlayer)checker;
				switch (FPCollision.SolidAABB (this, hbSolid, player, player.hbTouch)) {
				case FPCollision.PLATFORM_TOP:
					player.onGround = true;
					player.groundAngle = 0;
					player.mustRotate = true;
					// Carrying the player's horizontal speed into groundVel keeps their walking
					// speed as they land on top.
					player.groundVel = player.velocity.x;
					player.velocity.y = 0;
					break;
				case FPCollision.PLATFORM_RIGHT:
					if (player.input.right && player.onGround) {
						groundVel = 1;
						player.pushTimer += 2;
                        // With deltaTime 1, the first push sound plays on the ninth frame and then
                        // every eighth, because the remainder carries over.
                        sfxTimer += FPStage.deltaTime;
                        if (sfxTimer > 8)
                        {
                            sfxTimer -= 8;
                            FPAudio.PlaySfx(sfxPush);
                        }
                        player.position.x += FPStage.deltaTime;
					}
					player.groundVel = 0;
					player.velocity.x = 0;
					player.colliderWall = colliderBlock;
					break;
				case FPCollision.PLATFORM_LEFT:
					if (player.input.left && player.onGround) {
						groundVel = -1;
						player.pushTimer += 2;
                        sfxTimer += FPStage.deltaTime;
                        if (sfxTimer > 8)
                        {
                            sfxTimer -= 8;
                            FPAudio.PlaySfx(sfxPush);
                        }
                        player.position.x -= FPStage.deltaTime;
					}
					player.groundVel = 0;
					player.velocity.x = 0;
					player.colliderWall = colliderBlock;
					break;
				case FPCollision.PLATFORM_BOTTOM:
					if (player.velocity.y > 0) {
						player.velocity.y = 0;
					}
					player.colliderRoof = colliderBlock;
					break;
				}
			}
		} else {
			while (FPStage.ForEach (FPPlayer.classID, ref checker)) {
				player = (FPPlayer)checker;
				switch (FPCollision.SolidAABB (this, hbSolid, player, player.hbTouch)) {
				case FPCollision.PLATFORM_TOP:
					player.onGround = true;
					player.groundAngle = 0;
					player.mustRotate = true;
					player.velocity.y = 0;
					break;
				case FPCollision.PLATFORM_RIGHT:
				case FPCollision.PLATFORM_LEFT:
					player.groundVel = 0;
					player.velocity.x = 0;
					break;
				case FPCollision.PLATFORM_BOTTOM:
					if (player.velocity.y > 0) {
						player.velocity.y = 0;
					}
					break;
				}
			}

			// Horizontal drift almost stops at once while falling.
			velocity.x *= 0.01f;

			// Gravity adds 0.375 of downward speed per unit of deltaTime, and the speed is capped
			// at 24.
			velocity.y += -0.375f * FPStage.deltaTime;
			if (velocity.y < -24) {
				velocity.y = -24;
			}
		}

		Process360Movement();

		if (!onGroundLastFrame && onGround) {
			FPAudio.PlaySfx (sfxSlam);
		}
	}
}
