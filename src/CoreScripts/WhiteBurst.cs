/*
 * WhiteBurst plays a burst animation at a random right-angle rotation and destroys itself once
 * animationFinished is true. While parentObject is set, each Update places it at its creation
 * position plus the offsets, turned by the parent's creation-time angle when the parent rotates.
 */
using UnityEngine;

public class WhiteBurst : FPBaseObject {
	
	public static int classID;
	
	public float xOffset;
	public float yOffset;
	public float zOffset;
	
	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;
	
	[HideInInspector]
	Vector3 origin;
	
	[HideInInspector]
	float originAngle;
	
	Animator animator;
	
	//---------------------------------
	
	void Start () {
		
		animator = GetComponent<Animator>();
		
		animationFinished = false;
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 64);
		
		objectID = classID;
	}
	
	//---------------------------------
	
	public override void ObjectCreated()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		animator.Play("WhiteBurst", -1, 0.0f);
		
		// Integers from 0 to 40 times 90 give one of four orientations; 13 gives 1170, the same as
		// 90.
		transform.rotation = (Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90));
		
		origin = position;
		
		scale = new Vector3(1.0f, 1.0f, 1.0f);
		
		if(parentObject != null)
		{
			originAngle = parentObject.angle;
		}
	}
	
	//---------------------------------
	
	void setPos()
	{
		Vector3 newPos;
		
		if (parentObject.useRotation && parentObject.angle != 0.0f)
		{
			Vector2 temp;
			
			// The angle is captured at creation, so offset (8, 0) at 90 degrees becomes about (0,
			// 8).
			Quaternion quaternion = (Quaternion.Euler(0, 0, originAngle));
			
			temp.x = xOffset;
			temp.y = yOffset;
			
			temp = quaternion * temp;
		
			// Origin (100.5, 50) plus (0, 8) floors to (100, 58).
			newPos.x = Mathf.Floor(origin.x + temp.x);
			newPos.y = Mathf.Floor(origin.y + temp.y);
		}
		else
		{
			newPos.x = Mathf.Floor(origin.x + xOffset);
			newPos.y = Mathf.Floor(origin.y + yOffset);
		}
		
		newPos.z = origin.z + zOffset;
		
		position = newPos;
	}
	
	//---------------------------------

	void Update () {
		
		if(parentObject != null)
		{
			setPos();
		}
		
		if(animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
