using UnityEngine;

public class BossAlertBar : FPBaseObject
{
	public static int classID;
	[HideInInspector]
	private float genericTimer;
	private Animator animator;

	#region Standard stage object methods

		private void Start()
		{
			animator = GetComponent<Animator>();
			genericTimer = 0;
			// This code is needed for all stage objects.
			// =============

			// Run object's start event
			base.Start();

			// Register the object to the game code.
			classID = FPStage.RegisterObjectType (gameObject, ((System.Reflection.MemberInfo) this.GetType()).Name, 1); // Get classname
			objectID = classID; // assign object class id's to the instance variable so you don't have to reference the class name
			// =============
		}

		public override void ObjectCreated()
		{
			genericTimer = 0;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			animator.Play("BossAlertBar", -1, 0);
		}
		#endregion

	private void Update()
		{
		genericTimer += FPStage.deltaTime;
		if(genericTimer > 113f)
			{
			FPStage.DestroyStageObject(this);
			}
		else if (genericTimer > 100f)
			{
			position.x += 50;
			}
		}
}
