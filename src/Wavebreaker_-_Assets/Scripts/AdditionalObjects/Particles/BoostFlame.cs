/*
 * Draws a flame sprite attached to a player, repositioned every Update at an offset that follows
 * the player's facing and slope angle, while its scale stretches in a repeating cycle. It removes
 * itself when the player is gone or leaves the Dragonboost, Wings_Loop or Rolling animations, so
 * the spawner only has to set parentObject.
 */
using UnityEngine;

public class BoostFlame : FPBaseObject {
	
	[HideInInspector]
	public static int classID;

	//Public settings
	public float xOffset = 48f;
	public float yOffset;
	public float zOffset;

	[Header("Sprites")]
	public Sprite defaultSprite;
	public Sprite chargedSprite;

	//Internal
	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	private float spriteScale = 0f;
	[HideInInspector]
	private float rotation = 0f;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	private void Start()
	{
		//Cache components
		spriteRenderer = GetComponent<SpriteRenderer>();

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

	private void Update()
	{
		Vector3 position = new Vector3(0, 0, 0);
		Vector3 lScale = new Vector3(0, 0, 0);

		if (parentObject != null) {
			//Perform sprite rotation
			if (parentObject.useRotation)
			{
				transform.rotation = Quaternion.Euler(0, 0, parentObject.angle + angle);
			}

			//Handle cyclic scale change
			spriteScale += 2 * FPStage.deltaTime;
			spriteScale %= 10;

			// Facing left mirrors the sprite through a negative x scale and negates the offset, so
			// with the default xOffset of 48 the flame sits 48 units left of the player instead of
			// right.
			if ((int)parentObject.direction == (int)FPDirection.FACING_LEFT)
			{
				lScale.x = -0.5f - (spriteScale * 0.1f);
				relativeX = -xOffset;
			}
			else
			{
				lScale.x = 0.5f + (spriteScale * 0.1f);
				relativeX = xOffset;
			}
			lScale.y = 0.6f - (spriteScale * 0.025f);

			transform.localScale = lScale;
			
			//Perform position update
			if (parentObject.useRotation && parentObject.angle != 0.0f)
			{
				//Perform rotated position calculations
				Quaternion rot = Quaternion.Euler(0, 0, parentObject.angle);
				Vector2 rotatedPosition = new Vector2();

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
			// Any one case ends the flame: an animation other than the three listed, Rolling with
			// energy below 100, or the player being in State_Ball.
			if (parentObject.currentAnimation != "Dragonboost" && parentObject.currentAnimation != "Wings_Loop" && parentObject.currentAnimation != "Rolling" || (parentObject.currentAnimation == "Rolling" && parentObject.energy < 100.0f || parentObject.state == parentObject.State_Ball ))
			{
				FPStage.DestroyStageObject(this);
			}
		}
		else
		{
			//No parent object remaining
			FPStage.DestroyStageObject(this);
		}
	}
}
