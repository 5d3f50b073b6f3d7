/*
 * Falling debris that adds gravity to its velocity every Update and turns into a SmokeBlast either
 * when an optional countdown runs out or when it touches terrain while not rising.
 */
using UnityEngine;

public class Debris : FPBaseObject {
	
	[HideInInspector]
	public static int classID;

	//Settings
	public float gravityStrength;
	public FPHitBox hbTouch;
	public Sprite debrisSprite;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	[Header("Debris Settings")]
	public float explodeTimer = -1;
	public bool playSound;

	[Header("Sfx Settings")]
	public AudioClip[] sfxDebris;

	private void Start()
	{
		//Register object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 128);
		objectID = classID;
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spriteRenderer.sprite = null;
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
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				FPAudio.PlaySfx(sfxDebris[Random.Range(1, 3)]);
				return;
			}
		}

		// The 12-unit terrain circle is only tested while the piece is falling or level, so upward
		// movement through terrain does not end it.
		if (velocity.y <= 0 && FPCollision.CheckTerrainCircle(this, 12))
		{
			FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);

			if (playSound)
			{
				FPAudio.PlaySfx(sfxDebris[Random.Range(1, 3)]);
			}
		}
	}
}
