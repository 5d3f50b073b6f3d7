/*
 * Sparkle plays its animation from the first frame whenever it is created, and removes itself from
 * the stage on the first Update after sparkleFinished becomes true.
 */
using UnityEngine;

public class Sparkle : FPBaseObject {
	
	public static int classID;
	
	[HideInInspector]
	public bool sparkleFinished;
	
	public Animator animator;
	public SpriteRenderer spriteRenderer;
	
	//---------------------------------
	
	void Start () {
		
		animator = GetComponent<Animator>();
		
		sparkleFinished = false;
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 16);
		
		objectID = classID;

        spriteRenderer = GetComponent<SpriteRenderer>();
    }
	
	//---------------------------------
	
	public override void ObjectCreated()
	{
		sparkleFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		animator.Play("Sparkle", -1, 0.0f);
	}
	
	//---------------------------------

	void Update () {
		
		// This class only resets the flag, so the object stays alive until something sets it true.
		if(sparkleFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
