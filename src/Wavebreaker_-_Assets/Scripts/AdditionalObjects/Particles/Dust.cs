/*
 * Dust puff that plays its animation in one of four right-angle orientations and removes itself
 * when animationFinished turns true. With a player parent it accumulates velocity into its offsets
 * and recomputes its position from where it was created; without one it moves freely by velocity.
 */
using UnityEngine;

public class Dust : FPBaseObject
{
	[HideInInspector]
	public static int classID;

	//Public
	public float xOffset;
	public float yOffset;
	public float zOffset;

	//Internal
	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	private Vector3 origin;
	[HideInInspector]
	private float originAngle;
	[HideInInspector]
	public Animator animator;

	private void Start() {
		//Cache components
		animator = GetComponent<Animator>();

		//Start values
		animationFinished = false;

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 128);
		objectID = classID;
	}

	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Dust", -1, 0f);
		// Random.Range(0, 40) rounded to a whole number and multiplied by 90 is always a multiple
		// of 90 degrees, which gives one of four orientations.
		transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90);
		origin = position;

		if (parentObject != null)
		{
			originAngle = parentObject.angle;
		}
	}

	/// <summary>
	/// Requires a non-null parentObject. The offset is rotated by originAngle, the parent angle
	/// captured at creation, though the rotated branch is chosen by the parent's current angle;
	/// originAngle 90 turns offset (10, 0) into about (0, 10).
	/// </summary>
	private void setPos() {
		//Perform rotation calculations
		Vector3 position = new Vector3(0, 0, 0);

		//Perform position update
		if (parentObject.useRotation && parentObject.angle != 0.0f)
		{
			//Perform rotated position calculations
			Quaternion rot = Quaternion.Euler(0, 0, originAngle);
			Vector2 rotatedPosition = new Vector2();

			rotatedPosition.x = xOffset;
			rotatedPosition.y = yOffset;
			rotatedPosition = rot * rotatedPosition;

			position.x = Mathf.Floor(origin.x + rotatedPosition.x);
			position.y = Mathf.Floor(origin.y + rotatedPosition.y);
		}
		else
		{
			//Perform unrotated position calculations
			position.x = Mathf.Floor(origin.x + xOffset);
			position.y = Mathf.Floor(origin.y + yOffset);
		}
		position.z = origin.z + zOffset;

		this.position = position;
	}

	private void Update() {
		if (parentObject != null)
		{
			xOffset += velocity.x * FPStage.deltaTime;
			yOffset += velocity.y * FPStage.deltaTime;
			setPos();
		}
		else
		{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
