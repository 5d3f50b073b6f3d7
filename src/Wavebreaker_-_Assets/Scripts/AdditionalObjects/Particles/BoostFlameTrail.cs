/*
 * Trail sprite that drifts at its own velocity, fades out over the last 20 units of its lifetime
 * and then removes itself; the drift pauses while its player parent is in hit stun, and without a
 * parent it never pauses.
 */
using UnityEngine;

public class BoostFlameTrail : FPBaseObject {
	
	[HideInInspector]
	public static int classID;

	//Public settings
	public float duration;

	[Header("Sprites")]
	public Sprite defaultSprite;
	public Sprite chargedSprite;

	//Internal
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	private float fadeTimer;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	private void Start()
	{
		//Start values
		fadeTimer = 0;

		//Cache components
		spriteRenderer = GetComponent<SpriteRenderer>();

		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 16);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		fadeTimer = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spriteRenderer.color = new Color (1, 1, 1, 1);
	}

	private void Update() {
		if (parentObject != null && parentObject.hitStun <= 0)
		{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else if (parentObject == null)
		{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		fadeTimer += FPStage.deltaTime;
		// Alpha is (duration - fadeTimer) * 0.05, falling from 1 to 0 across the final 20 units;
		// with duration 60 and fadeTimer 50 it is 0.5.
		if (fadeTimer > duration - 20)
		{
			spriteRenderer.color = new Color (1, 1, 1, (duration - fadeTimer) * 0.05f);
		}
		
		//Check for destruction
		if (fadeTimer > duration)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
