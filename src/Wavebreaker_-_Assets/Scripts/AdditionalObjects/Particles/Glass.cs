/*
 * Falling glass shard that follows the same gravity, countdown and terrain rules as a debris
 * piece, but it leaves a Dust puff instead of a smoke blast and plays no sound.
 */
using UnityEngine;

public class Glass : FPBaseObject {
	
	[HideInInspector]
	public static int classID;

	//Settings
	public float gravityStrength;
	public FPHitBox hbTouch;
	public Sprite debrisSprite;
	private SpriteRenderer spriteRenderer;

	[Header("Glass Settings")]
	public float explodeTimer = -1;

	private void Start()
	{
		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 64);
		objectID = classID;
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	private void Update()
	{
		//Sprite update
		if (debrisSprite != null)
		{
			spriteRenderer.sprite = debrisSprite;
		}

		//Apply gravity
		velocity.y += gravityStrength * FPStage.deltaTime;

		//Update position
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		//Check for terrain collision
		if (explodeTimer > -1)
		{
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0)
			{
				FPStage.CreateStageObject(Dust.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				return;
			}
		}

		if (velocity.y <= 0 && FPCollision.CheckTerrainCircle(this, 12))
		{
			FPStage.CreateStageObject(Dust.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}
}
