/*
 * Heart that floats up one unit per Update while swaying around its creation x, and removes itself
 * when heartFinished turns true.
 */
using UnityEngine;

public class Heart : FPBaseObject
{
	[HideInInspector]
	public static int classID;

	//Private
	private Animator animator;

	//Public
	[HideInInspector]
	private float initialX;
	[HideInInspector]
	public bool heartFinished;

	private void Start() {
		//Cache components
		animator = GetComponent<Animator>();
		heartFinished = false;

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 16);
		objectID = classID;
	}			

	public override void ObjectCreated() {
		heartFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// A random start point in the clip keeps hearts created together out of step, because
		// Update takes the sway from the clip's normalized time.
		animator.Play("Heart", -1, Random.Range(0.0f, 0.6f));
		initialX = position.x;
	}

	private void Update() {
		position.y += 1;
		position.x = initialX + (Mathf.Sin(animator.GetCurrentAnimatorStateInfo(0).normalizedTime * 10) * 7.5f);

		if (heartFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
