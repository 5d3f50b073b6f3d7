/*
 * Spinning effect pinned to a player while it plays the Rolling animation: every Update it turns
 * according to the player's facing, follows the player's position and slope angle, and scatters
 * Sparkle objects around itself. It removes itself once the player is gone or stops rolling.
 */
using UnityEngine;

public class CarolSpin : FPBaseObject
{
	[HideInInspector]
	public static int classID;

	//Internal
	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;
	
	//Settings
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public float rotationSpeed;

	//Private
	private float genericTimer;

	private void Start()
	{
		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	private void Update() {
		Vector3 position = new Vector3(0, 0, 0);

		if (parentObject != null)
		{
			//Determine direction to spin
			if ((int)parentObject.direction == (int)FPDirection.FACING_LEFT && parentObject.hitStun <= 0)
			{
				scale.x = -1f;
				angle += FPStage.deltaTime * rotationSpeed;
			}
			else if (parentObject.hitStun <= 0)
			{
				scale.x = 1f;
				angle -= FPStage.deltaTime * rotationSpeed;
			}

			//Apply rotation
			if (parentObject.useRotation)
			{
				transform.rotation = Quaternion.Euler(0, 0, parentObject.angle + angle);
			}
			
			//Perform position update
			if (parentObject.useRotation && parentObject.angle != 0.0f)
			{
				//Perform rotated position calculations
				Quaternion rot = Quaternion.Euler(0, 0, parentObject.angle);
				Vector2 rotatedPosition = new Vector2();

				// The local position declared above shadows the inherited field, which is why the
				// result is written back through this.position.
				rotatedPosition.x = relativeX;
				rotatedPosition.y = yOffset;
				rotatedPosition = rot * rotatedPosition;

				position.x = Mathf.Floor(parentObject.position.x + rotatedPosition.x);
				position.y = Mathf.Floor(parentObject.position.y + rotatedPosition.y);
			}
			else
			{
				//Perform unrotated position calculations
				position.x = Mathf.Floor(parentObject.position.x + relativeX);
				position.y = Mathf.Floor(parentObject.position.y + yOffset);
			}
			position.z = parentObject.transform.position.z + zOffset;

			this.position = position;
			gameObject.layer = parentObject.gameObject.layer;
			if (parentObject.currentAnimation != "Rolling")
			{
				FPStage.DestroyStageObject(this);
			}
		}
		else
		{
			//No parent object remaining
			FPStage.DestroyStageObject(this);
		}

		genericTimer += FPStage.deltaTime;
		// Mathf.Repeat wraps the timer into 0 to 3, so a Sparkle spawns on every Update during the
		// first unit of each 3-unit cycle, placed within 24 units of the centre on both axes.
		if (Mathf.Repeat(genericTimer, 3.0f) < 1)
		{
			FPStage.CreateStageObject(Sparkle.classID, this.position.x + Random.Range(-24f, 24f), this.position.y + Random.Range(-24f, 24f));
		}
	}
}
