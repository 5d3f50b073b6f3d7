/*
 * Plays a one-shot hit animation at a fixed spot, turned to one of four right-angle orientations,
 * and removes itself once animationFinished becomes true. ObjectCreated records the spawn position
 * as origin and, if parentObject is already set, the parent's angle. Each Update with a parent
 * rebuilds the position from that origin plus the offsets. The offsets are rotated by the recorded
 * angle only while the parent uses rotation and its current angle is nonzero.
 */
using UnityEngine;

public class HitBlock : FPBaseObject
{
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
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 64);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Start the animation
		animator.Play ("HitBlock", -1, 0f);
		// Stick to sides
		transform.rotation = Quaternion.Euler( 0f, 0f, Mathf.RoundToInt( Random.Range(0f, 40f) ) *90f);
		origin = position;
		
		if(parentObject != null)
		{
			originAngle = parentObject.angle;
		}
	}
	
	void setPos()
	{
		Vector3 pos;
		
		if(parentObject.useRotation && parentObject.angle != 0f)
		{
			Quaternion r = Quaternion.Euler(0f, 0f, originAngle);
			Vector2 o;
			o.x = xOffset;
			o.y = yOffset;
			o = r * o;
			
			pos.x = Mathf.Floor(origin.x + o.x);
			pos.y = Mathf.Floor(origin.y + o.y);
		}
		else
		{
			pos.x = Mathf.Floor(origin.x + xOffset);
			pos.y = Mathf.Floor(origin.y + yOffset);
		}
		
		pos.z = origin.z + zOffset;
		
		position = pos;
	}
	
	// Update is called once per frame
	void Update ()
	{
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
