/*
 * Splash plays the Splash animation from its start on each creation, and destroys itself on the
 * first Update that finds animationFinished true.
 */
using UnityEngine;

public class Splash : FPBaseObject {
	
	public static int classID;
	
	[HideInInspector]
	public bool animationFinished;
	
	Animator animator;
	
	//---------------------------------
	
	void Start () {
		
		animator = GetComponent<Animator>();
		
		animationFinished = false;
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		
		objectID = classID;
	}
	
	//---------------------------------
	
	public override void ObjectCreated()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		// Layer -1 with normalized time 0 restarts the state, so each creation starts the clip
		// from its first frame.
		animator.Play("Splash", -1, 0.0f);
	}
	
	//---------------------------------

	void Update () {
		
		if(animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
