/*
 * Explosion animation surrounded by a ring of child particle sprites that spread outward while it
 * plays; the object removes itself when animationFinished turns true.
 */
using UnityEngine;

public class Explosion : FPBaseObject
{
	
	[HideInInspector]
	public static int classID;
	
	//Public
	[HideInInspector]
	public bool animationFinished;
	public FPChildSprite[] childParticles;
	public FPHitBox hbTouch;
	
	//Private
	private Animator animator;
	
	private float particleAngleOffset;

	private void Start() {
		//Cache components
		animator = GetComponent<Animator>();
		animationFinished = false;

		//Create particle objects
		for (int i = 0; i < childParticles.Length; i++)
		{
			childParticles[i] = Object.Instantiate(childParticles[i]);
			childParticles[i].parentObject = this;
		}

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 32);
		objectID = classID;
	}			
			
	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Explosion", -1, 0f);
		particleAngleOffset = Random.Range(0f, 90f);

		for (int i = 0; i < childParticles.Length; i++)
		{
			childParticles[i].xOffset = 0;
			childParticles[i].yOffset = 0;
			childParticles[i].GetComponent<Animator>().Play("ExplosionSmall", -1, 0f);
		}
	}
	
	private void Update() {
		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
		else
		{
			//Update particle objects
			for (int i = 0; i < childParticles.Length; i++)
			{
				// Child i heads at i * 360 / n degrees plus the random offset, moving 8 units per
				// unit of deltaTime; four children with offset 10 head at 10, 100, 190 and 280
				// degrees.
				childParticles[i].xOffset += Mathf.Cos((i * (360f/childParticles.Length) + particleAngleOffset) * Mathf.Deg2Rad) * 8 * FPStage.deltaTime;
				childParticles[i].yOffset += Mathf.Sin((i * (360f/childParticles.Length) + particleAngleOffset) * Mathf.Deg2Rad) * 8 * FPStage.deltaTime;
			}
		}
	}
}
