/*
 * Spark moves itself by its velocity every frame and turns to face its direction of travel. It
 * destroys itself once its timer reaches duration, which ObjectCreated sets back to 10.
 */
using UnityEngine;

public class Spark : FPBaseObject {

	public static int classID;

    [Header("Spark Settings")]
    public float duration = 10.0f;
	
	private float genericTimer;
	
	//---------------------------------
	
	void Start()
	{
		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		
		objectID = classID;
	}
	
	//---------------------------------
	
	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		genericTimer = 0.0f;
		
		// The sprite faces the direction of travel plus 45 degrees, so velocity (0, 5) gives 90 +
		// 45 = 135.
		angle = Mathf.Atan2(velocity.y, velocity.x) * FPMath.radToDeg + 45.0f;

        duration = 10.0f;
		
		scale.x = 1.0f;
		scale.y = 1.0f;
	}

	//---------------------------------
	
	void Update () {
		
		angle = Mathf.Atan2(velocity.y, velocity.x) * FPMath.radToDeg + 45.0f;
		
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= duration)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
