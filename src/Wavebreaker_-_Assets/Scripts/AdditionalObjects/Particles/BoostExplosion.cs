/*
 * Plays a one-shot boost explosion animation and removes itself from the stage once
 * animationFinished turns true. Start caches the Animator and registers the type, ObjectCreated
 * restarts the clip from its first frame on each creation, and Update only polls the flag.
 */
using UnityEngine;

public class BoostExplosion : FPBaseObject
{
	[HideInInspector]
	public static int classID;
	
	//Private
	private Animator animator;

	//Public
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public float attackEnemyInvTime = 5f;
	public FPHitBox hbAttack;
	public float attackPower;
	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public FPBaseObject parentObject;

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

		animator.Play("BoostExplosion", -1, 0f);
	}

	private void Update() {
		if (animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
