/*
 * Creates a zone that moves every player whose touch box overlaps its own box by a fixed amount
 * each frame. In the editor, a translucent box and its outline show the zone. The push changes the
 * player's position rather than their velocity, so the effect stops as soon as the player leaves.
 */
using UnityEngine;

// Pusher Zone
// This object pushes the player in a certain direction while within its bounds.
public class FPPusher : FPBaseObject {

    // Class identifier
	public static int classID;

    [Header ("Pusher Settings")]
	public FPHitBox hbTouch;
    public Vector2 pushVelocity;
	
	// Use this for initialization
	void Start () {
		base.Start ();
		classID = FPStage.RegisterObjectType (gameObject, this.GetType ().Name);
		objectID = classID;
	}
	
	/// <summary>
	/// The outline edges are placed at the hitbox offsets from the object's position, and the
	/// filled box is the size of the hitbox.
	/// </summary>
	void OnDrawGizmos() {
		Vector3 to;
		Vector3 from;
		to.z = 0;
		from.z = 0;

		// Nothing is drawn unless the hitbox is marked visible.
		if (hbTouch.visible) {
			Gizmos.color = new Color (0.75f, 0.75f, 0.75f, 0.5f);
			Gizmos.DrawCube (transform.position,
				new Vector3 (hbTouch.right - hbTouch.left, hbTouch.top - hbTouch.bottom, 1.0f));

			Gizmos.color = new Color (1, 1, 1, 1);

			from.x = transform.position.x + hbTouch.left;
			to.x = transform.position.x + hbTouch.right;
			from.y = transform.position.y + hbTouch.top;
			to.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine (from, to);

			from.x = transform.position.x + hbTouch.left;
			to.x = transform.position.x + hbTouch.right;
			from.y = transform.position.y + hbTouch.bottom;
			to.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (from, to);

			from.x = transform.position.x + hbTouch.left;
			to.x = transform.position.x + hbTouch.left;
			from.y = transform.position.y + hbTouch.top;
			to.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (from, to);

			from.x = transform.position.x + hbTouch.right;
			to.x = transform.position.x + hbTouch.right;
			from.y = transform.position.y + hbTouch.top;
			to.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (from, to);
		}
	}

	// Update is called once per frame
	void Update () {
		FPBaseObject checker = null;

		// push the player
		while (FPStage.ForEach (FPPlayer.classID, ref checker)) {
			FPPlayer player = (FPPlayer)checker;
			
			// Each overlapping pusher adds its own offset, so overlapping zones add together.
			if (FPCollision.CheckAABB(this, hbTouch, checker, player.hbTouch)) {
				// The player moves by pushVelocity times deltaTime. For example, with (2, 0) and
				// deltaTime 1, the player moves 2 units right per frame.
				player.position.x += pushVelocity.x * FPStage.deltaTime;
                player.position.y += pushVelocity.y * FPStage.deltaTime;
            }
		}
	}
}
