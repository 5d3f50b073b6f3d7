using UnityEngine;

// DrawbridgeLever: FPBaseObject
public class DrawbridgeLever : FPBaseObject {
	public static int classID;

	[Header("Bar Settings")]
	public FPHitBox barDimensions;        // The HITBOX for this bar.
	private FPHitBox barEdgeLeft;         // The left hand side that cannot be slid off of.
	private FPHitBox barEdgeRight;        // The right hand side that cannot be slid off of.
	public bool allowSliding = false;     // True: Let bar slide; False: Use the hitboxes to ensure player doesn't fall.
	public AudioClip sfxBar;              // When about to fall, this sfx will play.

	[HideInInspector]
	public float startY;                  // Starting y-position for the bar gimmick.
	private float accel;                  // Weighting acceleration for the bar's movement.

	// Use this for initialization
	void Start () {
		// Left Edge Settings
		barEdgeLeft.bottom = -8f;
		barEdgeLeft.top = 8f;
		barEdgeLeft.right = barDimensions.left + 20f;
		barEdgeLeft.left = barDimensions.left;
		barEdgeLeft.enabled = true;

		// Right Edge Settings
		barEdgeRight.bottom = -8f;
		barEdgeRight.top = 8f;
		barEdgeRight.right = barDimensions.right;
		barEdgeRight.left = barDimensions.right - 20f;
		barEdgeRight.enabled = true;

		// Player Bar Settings
		barDimensions.enabled = true;

		// Starting Y position
		startY = this.transform.position.y;

		base.Start ();

		classID = FPStage.RegisterObjectType (this.gameObject, this.GetType ().Name, 0);
		this.objectID = classID;
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0.0f, 0.0f, 0.75f, 0.5f);
		Gizmos.DrawCube (new Vector3 (((barDimensions.right + barDimensions.left) * 0.5f) + this.transform.position.x, ((barDimensions.top + barDimensions.bottom) * 0.5f) + this.transform.position.y, this.transform.position.z), new Vector3 (barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
	}
	
	// Update is called once per frame
	void Update () {
		FPBaseObject currentObject = null;

		while (FPStage.ForEach (FPPlayer.classID, ref currentObject) == true) {
			FPPlayer currentPlayer = (FPPlayer)currentObject;

			// Shortcut to AABB between player and FPHitBox barDimensions.
			if (FPCollision.CheckAABB (this, barDimensions, currentObject, currentPlayer.hbTouch)) {
				if (currentPlayer.state != new FPObjectState (currentPlayer.State_Hurt) && currentPlayer.state != new FPObjectState (currentPlayer.State_KO) && currentPlayer.barTimer <= 0.0f) {
					// If the player is above the platform...
					float currentPlayerYPosition;
					if (currentPlayer.characterID == FPCharacterID.MILLA) {
						// Plasmoid... it's soooo high
						currentPlayerYPosition = currentPlayer.position.y - 12.0f;
					} else if (currentPlayer.hasSwitchedAnimators) {
						// All other bipeds up top...
						currentPlayerYPosition = currentPlayer.position.y - 8.0f;
					} else {
						// All other...
						currentPlayerYPosition = currentPlayer.position.y;
					}
					if (currentPlayer.velocity.y < 0 && (currentPlayerYPosition) <= this.position.y - currentPlayer.hbTouch.top) {
						// Align player.
						currentPlayer.position.y = this.position.y - currentPlayer.hbTouch.top;
						if (allowSliding == false) {
							// If player can't slide, be sure it's not sideways.
							currentPlayer.hangingLeftEdge = true;
							currentPlayer.hangingRightEdge = true;
							currentPlayer.position.x = this.position.x;
						} else {
							currentPlayer.hangingLeftEdge = false;
							currentPlayer.hangingRightEdge = false;
						}
						currentPlayer.gimmickOffset.x = currentPlayer.position.x - position.x;
						currentPlayer.gimmickOffset.y = currentPlayer.position.y - position.y;
						currentPlayer.targetGimmick = this;
						currentPlayer.state = new FPObjectState (currentPlayer.State_Hanging);
						currentPlayer.SetPlayerAnimation ("Hanging", 0.0f, 0.0f);
						currentPlayer.onGround = false;
						currentPlayer.jumpAbilityFlag = false;
						currentPlayer.boostCount = 0;
						FPAudio.PlaySfx (sfxBar);
						currentPlayer.Action_StopSound ();
					} 
					if (currentPlayer.state == new FPObjectState (currentPlayer.State_Hanging)) {
						BarWeight ();
						currentPlayer.position.y = this.position.y + 8f - currentPlayer.hbTouch.top;
					}
				} else if (currentPlayer.state == new FPObjectState (currentPlayer.State_Hanging)) {
					// If player cannot grab the bar right now, but is hanging...
					if (currentPlayer.position.x > this.position.x + barDimensions.right || currentPlayer.position.x < this.position.x + barDimensions.left) {
						currentPlayer.state = new FPObjectState (currentPlayer.State_InAir);
						currentPlayer.genericTimer = 0.0f;
					}
				}
			}	
			// If the player can slide off the bar!
			if (allowSliding == true) {
				if (FPCollision.CheckAABB (this, barEdgeRight, currentObject, currentPlayer.hbTouch)) {
					// Prevents player from sliding off far "RIGHT" side edge of bar
					currentPlayer = (FPPlayer)currentObject;
					if (currentPlayer.state == new FPObjectState (currentPlayer.State_Hanging)) {
						if (currentPlayer.position.x > this.position.x + barEdgeRight.left) {
							currentPlayer.position.x = this.position.x + barEdgeRight.left;
							currentPlayer.velocity.x = 0;
							currentPlayer.hangingRightEdge = true;
						}
					}
				} else if (FPCollision.CheckAABB (this, barEdgeLeft, currentObject, currentPlayer.hbTouch)) {
					// Prevents player from sliding off far "LEFT" side edge of bar
					currentPlayer = (FPPlayer)currentObject;
					if (currentPlayer.state == new FPObjectState (currentPlayer.State_Hanging)) {
						if (currentPlayer.position.x < this.position.x + barEdgeLeft.right) {
							currentPlayer.position.x = this.position.x + barEdgeLeft.right;
							currentPlayer.velocity.x = 0;
							currentPlayer.hangingLeftEdge = true;
						}
					}
				}
			}
		}

		// Return to the original starting position.
		if (position.y < startY) {
			accel += FPStage.deltaTime * 0.2f;
			position.y = Mathf.Min (this.position.y + accel, startY);
		}
	}

	// Lower the bar while a player is on it...
	void BarWeight ()
	{
		accel = 0.0f;
		position.y = Mathf.Max (position.y - 2.0f * FPStage.deltaTime, startY - 40f);
	}
}
