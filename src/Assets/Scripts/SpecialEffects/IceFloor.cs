/*
 * Shows a streak parentSpeed × 0.07 wide whose height shrinks to nothing before it removes itself
 * once its timer passes 30. With parentSpeed left at 0 the width is 0.
 */
using UnityEngine;

public class IceFloor : FPBaseObject
{
	public static int classID;
	[HideInInspector]
	public float genericTimer;
	[HideInInspector]
	public float parentSpeed;
	
	// Use this for initialization
	void Start ()
	{
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 64);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		genericTimer = 0.0f;
		scale = new Vector3(parentSpeed*0.07f, 1f, 1f);
		transform.localScale = new Vector3(0f, 0f, 1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		genericTimer += FPStage.deltaTime;
		// Height stays 1 until the timer reaches 20, then falls linearly: at 25 it is 1 − 0.5 =
		// 0.5, and at 30 it is 0.
		scale = new Vector3(parentSpeed*0.07f, 
		                    (1f-Mathf.Max(0.0f, Mathf.Min(-2.0f+genericTimer*0.1f, 1.0f))),
		                    1f);
		if(genericTimer > 30.0f)
		{
			angle = 0f;
			transform.rotation = Quaternion.Euler( 0f, 0f, 0f);
			scale = new Vector3(0f, 0f, 0f);
			FPStage.DestroyStageObject(this);
		}
	}
}
