using UnityEngine;

// The trails left when a shade is on screen
public class ShadeTrail : FPBaseObject {
	public static int classID;
	float genericTimer;
	
	Vector2 start;
	float angleOffset;
	Animator animator;
	
	// Use this for initialization
	void Start ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;
		angleOffset = Random.Range(0f, 360f);
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 128);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;
		angleOffset = Random.Range(0f, 360f);
		genericTimer = 0f;
		scale = new Vector3(1f, 1f, 1f);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	// Update is called once per frame
	void Update ()
	{
		genericTimer += FPStage.deltaTime;
		float s = 1f*(1f-Mathf.Max(0.0f, (-0.6f+genericTimer*0.02f)));
		scale = new Vector3(s, s, 1f);
		
		float angle = genericTimer * 4 + angleOffset;
		position = new Vector2(start.x + Mathf.Cos(Mathf.Deg2Rad * angle) * 12.0f, 
		                       start.y + Mathf.Sin(Mathf.Deg2Rad * angle) * 12.0f );
		
		if(genericTimer > 60.0f)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
