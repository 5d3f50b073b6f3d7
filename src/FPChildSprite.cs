using UnityEngine;

public class FPChildSprite : MonoBehaviour {
	[Header("Child Sprite Settings")]
	public FPBaseObject parentObject;
	public float xOffset = 0;
	public float yOffset = 0;
	public float zOffset = 0;
	public float angle = 0;

	[HideInInspector]
	public SpriteRenderer childSprite;

	[HideInInspector]
	public bool detachFromParent = false;
	[HideInInspector]
	public Vector2 velocity;

	void Start () {
		childSprite = GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Keeps this sprite glued to its parent object. The offset turns with the parent's angle,
	/// position is floored to whole units, and the parent's layer, rotation and scale are copied.
	/// Without a parent, a sprite marked as detached falls under gravity until it drops below the
	/// camera.
	/// </summary>
	protected void LateUpdate () {
		if(parentObject != null) {
			Vector3 targetPos;

			if(parentObject.useRotation) {
				// Rotating the offset by the parent's angle keeps it fixed relative to the parent.
				// An offset of (10, 0) at 90 degrees becomes about (0, 10).
				if (parentObject.angle != 0) {
					Quaternion rot = Quaternion.Euler(0, 0, parentObject.angle);
				    Vector2 result;
				    result.x = xOffset;
				    result.y = yOffset;
				    result = rot * result;
					
					targetPos.x = Mathf.Floor(parentObject.position.x + result.x);
					targetPos.y = Mathf.Floor(parentObject.position.y + result.y);
				}
				else {
					targetPos.x = Mathf.Floor(parentObject.position.x + xOffset);
					targetPos.y = Mathf.Floor(parentObject.position.y + yOffset);
				}
			}
			else {
				targetPos.x = Mathf.Floor(parentObject.position.x + xOffset);
				targetPos.y = Mathf.Floor(parentObject.position.y + yOffset);
			}
			
			// Depth follows the parent's transform, not its position field, and is not floored.
			targetPos.z = parentObject.transform.position.z + zOffset;
			
			this.transform.position = targetPos;
			this.gameObject.layer = parentObject.gameObject.layer;

			if(parentObject.useRotation) {
				transform.rotation = Quaternion.Euler(0, 0, parentObject.angle + angle);
			}

			if(parentObject.useScaling) {
					transform.localScale = parentObject.scale;
			}
		}
		else if (detachFromParent && FPStage.state == FPStageState.STATE_RUNNING) {
			transform.position = new Vector3(transform.position.x + velocity.x * FPStage.deltaTime, transform.position.y + velocity.y * FPStage.deltaTime, transform.position.z);

			// Gravity stops adding once velocity.y drops to -20 or below, so the last step can
			// overshoot slightly below -20.
			if (velocity.y > -20.0f) {
				velocity.y -= 0.375f * FPStage.deltaTime;
			}

			// The sprite is destroyed 200 units below the camera's bottom edge, so it leaves view
			// before being removed.
			if (transform.position.y < FPCamera.stageCamera.bottom - 200) {
				Destroy(gameObject);
			}
		}
	}
}
