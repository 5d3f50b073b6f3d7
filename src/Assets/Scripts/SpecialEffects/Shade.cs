/*
 * Launched upward at 5 units, it slows by 0.2 per unit of time until its vertical speed reaches
 * zero, about 25 units of time and roughly 62 units of height. It then flies sideways at 6 in its
 * facing direction while gaining upward speed by 0.1. It drops a ShadeTrail whenever its timer
 * passes 4 and removes itself once it leaves the camera bounds widened by activationRange.
 */
using UnityEngine;

public class Shade : FPBaseObject
{
	public static int classID;
	bool isFlying;
	float particleTimer;
	
	// Use this for initialization
	void Start ()
	{
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		velocity.x = 0f;
		velocity.y = 5f;
		isFlying = false;
		particleTimer = 0;
		
		// Always active
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Position moves by the previous frame's velocity before that velocity is updated below.
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		if(!isFlying)
		{
			velocity.y -= 0.2f * FPStage.deltaTime;
			
			if(velocity.y <= 0)
			{
				isFlying = true;
			}
		}
		else
		{
			velocity.y += 0.1f * FPStage.deltaTime;
			if(direction == FPDirection.FACING_RIGHT)
			{
				velocity.x = 6f;
			}
			else
			{
				velocity.x = -6f;
			}
		}
		
		particleTimer += FPStage.deltaTime;
		if(particleTimer > 4)
		{
			particleTimer = 0;
            FPBaseObject obj = FPStage.CreateStageObject(ShadeTrail.classID, position.x, position.y);
		}
		
		// Destroy outside of boundaries
		float left = FPCamera.stageCamera.left;
		float right = FPCamera.stageCamera.right;
		float top = FPCamera.stageCamera.top;
		float bottom = FPCamera.stageCamera.bottom;
		if(position.x < left-activationRange.x || position.x > right+activationRange.x)
		{
			FPStage.DestroyStageObject(this);
		}
		else if(position.y > top+activationRange.y || position.y < bottom-activationRange.y)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
