/*
 * Records the stage checkpoint as this object's position when any player stands inside a box
 * around it. The box is centred at position plus offset and extends range in each direction. On
 * entry it also stores the player's crystals, lives and special item.
 */
using UnityEngine;

public class FPCheckpoint : MonoBehaviour {
	[Header("Checkpoint Settings")]
	public Vector2 range;
	public Vector2 offset;

	void OnDrawGizmos() {
        Gizmos.color = new Color (0, 0.7f, 0, 0.4f);
        Gizmos.DrawCube(transform.position + new Vector3(offset.x, offset.y, transform.position.z), new Vector3(range.x, range.y, 1.2f));

        Gizmos.color = new Color (0, 0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(32, 64, 1));

	}

	void Start () {
	}
	
	void Update () {
		// Once this checkpoint is the stored one, the player scan is skipped until another
		// checkpoint takes over.
		if (FPStage.checkpointPos.x != transform.position.x ||
			FPStage.checkpointPos.y != transform.position.y) {
			FPBaseObject target = null;

			// ForEach walks every player through target. If several players are inside the box,
			// the last one visited supplies the stored counts.
			while (FPStage.ForEach (FPPlayer.classID, ref target)) {
				FPPlayer player = (FPPlayer)target;

				if (player.position.x > transform.position.x + offset.x - range.x) {
					if (player.position.x < transform.position.x + offset.x + range.x) {
						if (player.position.y > transform.position.y + offset.y - range.y) {
							if (player.position.y < transform.position.y + offset.y + range.y) {
								FPStage.checkpointPos.x = transform.position.x;
								FPStage.checkpointPos.y = transform.position.y;

								FPStage.checkpointCrystals = player.crystals;
								FPStage.checkpointTotalCrystals = player.totalCrystals;
								FPStage.checkpointLives = player.lives;
								FPStage.checkpointEnabled = true;
								FPStage.checkpointHasSpecialItem = player.hasSpecialItem;
							}
						}
					}
				}
			}
		}
	}
}
