/*
 * Ship that waits until the camera's target player is between activationX and activationX + 200,
 * then is placed from the camera's left edge and flies right at flightSpeed per Update until it
 * passes the camera's right edge.
 */
using UnityEngine;

public class BackgroundShip : FPBaseObject
{
	//Internal
	[HideInInspector]
	public static int classID;

	//Object definitions
	public FPCamera targetCamera;
	public float flightSpeed;
	public float activationX;
	public float originYPosition;
	public float scrollFactor;

	//Private
	private bool isFlying;

	private void Start()
	{
		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	private void Update()
	{
		if (targetCamera != null && !isFlying)
		{
			if (targetCamera.targetPlayer != null && targetCamera.targetPlayer.position.x > activationX && targetCamera.targetPlayer.position.x < activationX + 200)
			{
				isFlying = true;

				//Set flight position
				position.x = (targetCamera.left - 100) * scrollFactor;
				position.y = originYPosition;
			}
		}
		else
		{
			//Apply horizontal movement
			position.x += flightSpeed;

			if (position.x > targetCamera.right)
			{
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
