using UnityEngine;

// MovingTrain: FPBaseObject
public class MovingTrain : FPBaseObject {
	public static int classID;

	[Header("MovingTrain Settings")]
	public float moveSpeed               = 20;     // How fast this platform moves
	public float distanceToTravel        = 4000f;  // How far this platform moves
	public float triggerStartX;                    // Left-most X position of where this train will appear.
	public float triggerEndX;                      // Right-most X position of where this train will appear.
	public float triggerShowX;                     // The X position where this train will begin to move.
	public float triggerHideX;                     // The X position where this train will disappear.
	public float startingXOffset;                  // Offset the starting X position after it has been triggered once. Useful for additional zucca placement.
	public float respawnDelay;                     // How long in seconds before this train will spawn.
	// SFX Settings
	public bool playSounds;

	private Vector2 start;
	private bool active                  = false;
	private Collider2D colliderPlatform;
	private float genericTimer           = 0.0f;   // For respawn timing.
	private Vector2 playerVelocity;
	private bool xOffsetTriggered        = false;  // Track if we've already created the train platform offscreen previously

	void OnDrawGizmos ()
	{
		if (this.GetComponent<Collider2D>() != null) {
			Gizmos.color = new Color (1.0f, 0.5f, 0.0f, 1.0f);
			Vector3 wireFrame;
			wireFrame.z = 0f;
			Vector3 wireCube;
			wireCube.z = 1f;
			Sprite currentSprite = this.GetComponent<SpriteRenderer> ().sprite;
			wireCube.x = currentSprite.bounds.size.x;
			wireCube.y = currentSprite.bounds.size.y;
			wireFrame.y = this.transform.position.y;
			wireFrame.x = this.transform.position.x + distanceToTravel;
			Gizmos.DrawWireCube (wireFrame, wireCube);
		}
	}

	// Use this for initialization
	void Start () {
		// Save the starting position, then move it offscreen so it doesn't interfere the player pre-triggering
		start.x = this.transform.position.x;
		start.y = this.transform.position.y;

		this.transform.position = new Vector3 (-999f, 999f, this.transform.position.z);
		colliderPlatform = this.GetComponent<Collider2D> ();

		base.Start ();

		classID = FPStage.RegisterObjectType (this.gameObject, this.GetType ().Name, 0);
		this.objectID = classID;
	}
	
	// Update is called once per frame
	void Update () {
		if (genericTimer < respawnDelay) {
			genericTimer += FPStage.deltaTime;
		} else if (active == false) {
			genericTimer = 0.0f;

			// Locate any players.
			FPBaseObject currentObject = null;
			currentObject = null;
			while (FPStage.ForEach (FPPlayer.classID, ref currentObject) == true) {
				FPPlayer currentPlayer = (FPPlayer)currentObject;

				// Check to see if player is within triggering area; if so, set position to starting point and off we go!
				if (currentPlayer.position.x > triggerStartX && currentPlayer.position.x < triggerEndX) {
					this.active = true;
					position.x = start.x;
					if (xOffsetTriggered == false) {
						start.x += startingXOffset;
						xOffsetTriggered = true;
					}
				}
			}
		} else {
			position.x += moveSpeed * FPStage.deltaTime;
			if (colliderPlatform != null) { 
				FPBaseObject currentSubObject = null;
				while (FPStage.ForEach (FPPlayer.classID, ref currentSubObject) == true) {
					FPPlayer currentSubPlayer = (FPPlayer)currentSubObject;

					// Player is on the train currently
					if ((currentSubPlayer.colliderWall == null) && (currentSubPlayer.colliderGround == colliderPlatform)) {
						currentSubPlayer.position.x += moveSpeed * FPStage.deltaTime;
						playerVelocity = new Vector2 (moveSpeed, 0);
						currentSubPlayer.currentPlatformVelocity = playerVelocity;
					} else if (currentSubPlayer.currentPlatformVelocity == playerVelocity) {
						currentSubPlayer.currentPlatformVelocity = new Vector2 (0, 0);
						playerVelocity = new Vector2 (0, 0);
					}

				}
				currentSubObject = null;
				while (FPStage.ForEach (MeteorRoller.classID, ref currentSubObject) == true) {
					MeteorRoller currentSubMeteorRoller = (MeteorRoller)currentSubObject;
					if ((currentSubMeteorRoller.colliderWall == null) && (currentSubMeteorRoller.colliderGround == colliderPlatform)) {
						currentSubMeteorRoller.position.x += moveSpeed * FPStage.deltaTime;
					}
				}
			}

			// Visibility logic
			if (moveSpeed > 0 && position.x > triggerShowX  && position.x < triggerHideX || moveSpeed < 0 && position.x < triggerShowX  && position.x > triggerHideX) {
				// Re-show at the starting "Y" position
				position.y = start.y;
			// Hide logic
			} else if (moveSpeed > 0 && position.x > triggerHideX || moveSpeed < 0 && position.x < triggerHideX) {
				position.y = 999;
			}

			// Respawn logic
			if (moveSpeed > 0 && position.x > start.x + distanceToTravel || moveSpeed < 0 && position.x < start.x + distanceToTravel) {
				position.x = -999;
				position.y = 999;
				active = false;
			}
		} 
	}
}
