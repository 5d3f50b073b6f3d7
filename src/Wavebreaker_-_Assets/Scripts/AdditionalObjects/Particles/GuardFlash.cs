/*
 * Plays the GuardFlash animation while pinned to its parent's x and y every Update, and removes
 * itself when animationFinished turns true; without a parent it stays where it was created.
 */
using UnityEngine;

public class GuardFlash : FPBaseObject {
	
	[HideInInspector]
	public static int classID;

	//Public
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPBaseObject parentObject;

	//Private
	private Animator animator;

	private void Start() {
		//Cache components
		animator = GetComponent<Animator>();
		animationFinished = false;

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("GuardFlash", -1, 0f);
	}

	private void Update() {
		if (parentObject != null)
		{
			position.x = parentObject.position.x;
			position.y = parentObject.position.y;
		}

		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
