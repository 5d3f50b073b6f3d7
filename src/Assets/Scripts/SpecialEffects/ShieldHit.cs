using UnityEngine;

// The spark that occurs when the shield of the player is hit
public class ShieldHit : FPBaseObject
{
	public static int classID;
	[HideInInspector]
	public bool animationFinished;
	Animator animator;
	[HideInInspector]
	public FPBaseObject parentObject;
	
	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();
		animationFinished = false;
		base.Start();
		
		// Register this type of object with the stage
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated ()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Start the animation
		animator.Play ("ShieldHit", -1, 0f);
		
		if(parentObject != null)
		{
			scale = parentObject.scale;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(parentObject != null)
		{
			position.x = parentObject.position.x;
			position.y = parentObject.position.y;
		}
		
		// Destroy the object when the animation is done
		if(animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
