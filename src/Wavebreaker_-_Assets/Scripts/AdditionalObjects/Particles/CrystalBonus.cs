/*
 * Plays the CrystalBonus animation, holds still for duration units, then rises one unit per Update
 * and fades out over 20 more units before removing itself.
 */
using UnityEngine;

public class CrystalBonus : FPBaseObject
{
	[HideInInspector]
	public static int classID;

	//Settings
	public float duration = 20.0f;

	//Private
	private float genericTimer;
	private SpriteRenderer spriteRenderer;

	//Public
	[HideInInspector]
	public Animator animator;
	
	private void Start()
	{
		//Cache components
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		//Start values
		genericTimer = 0.0f;

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 16);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		genericTimer = 0.0f;

		//Set graphics
		spriteRenderer.color = new Color(1, 1, 1, 1);

		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("CrystalBonus", -1, 0.0f);
	}

	private void Update()
	{
		genericTimer += FPStage.deltaTime;

		if (genericTimer > duration + 20)
		{
			FPStage.DestroyStageObject(this);
		}
		else if (genericTimer > duration)
		{
			//Travel upwards
			position.y += 1.0f;

			//Lower opacity
			spriteRenderer.color = new Color(1, 1, 1, 1 - ((genericTimer - duration) * 0.05f));
		}
	}
}
