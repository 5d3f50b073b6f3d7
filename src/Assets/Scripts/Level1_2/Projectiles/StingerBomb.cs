/*
 * Runs a bomb through three delegate states: it falls and bounces off shields, sticks when it
 * touches terrain while a charge glow builds, and then bursts into pairs of shockwaves that travel
 * outward along its angle. Update calls the current state and then refreshes the sound-range flag.
 * explodeTimer is shared by the states and is reset to zero between the countdown and the burst.
 */
using UnityEngine;

public class StingerBomb : FPBaseObject 
{
	public static int classID = -99;
	public FPObjectState state;
	[Header("Projectile Settings")]
	public float explodeTimer;
	public float gravityStrength = 0.0f;
	public FPHitBox hbTouch;
	public FPChildSprite chargeSprite;
	[Header("Sfx Settings")]
	public float soundRange;
	private bool playSounds;
	public AudioClip sfxHitGround;
	public AudioClip sfxCountdown;
	public AudioClip sfxExplode;

	void Start () 
	{
		// ObjectCreated sets the same starting state for recycled instances.
		state = new FPObjectState (State_Default);
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
	public override void ObjectCreated ()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		transform.localScale = new Vector3(1,1,1);
		explodeTimer = 0;
		state = new FPObjectState(State_Default);
	}

	void Update () 
	{
		if (state != null)
			state();
		
		//Within camera: activate sound
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			playSounds = true;
		}else
		{
			playSounds = false;
		}
	}
	void State_Default ()
	{
		// Setting explodeTimer to 999 from outside skips the flight; the countdown then sees a
		// value of 40 or more and explodes on its first tick without the glow.
		if (explodeTimer == 999)
		{
			state = new FPObjectState(State_Countdown);
			return;
		}

		//gravity
		velocity.y += gravityStrength * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		FPBaseObject otherObj2 = null;
		while(FPStage.ForEach(MillaShield.classID, ref otherObj2))
		{
			MillaShield shield = (MillaShield)otherObj2;
			if (FPCollision.CheckOOBB(this, hbTouch, otherObj2, shield.hbBlock))
			{
				FPAudio.PlaySfx(shield.sfxBlock);
				velocity.x *= -1;
				velocity.y *= -1;
				angle += 180;
			}
		}

		if (FPCollision.CheckTerrainCircle(this, 12.0f))
		{
			// Backs out by up to 8 steps of a tenth of the velocity until the circle clears the
			// terrain, leaving the bomb resting against the surface.
			for (int i = 0; i < 8; i++)
			{
				if (FPCollision.CheckTerrainCircle(this, 12.0f))
				{
					position.x -= velocity.x * 0.1f;
					position.y -= velocity.y * 0.1f;
				}
			}
			velocity.x = 0;
			velocity.y = 0;
			if (playSounds)
				FPAudio.PlaySfx(sfxHitGround);
			// The clone replaces the prefab reference, so later states drive the spawned glow.
			chargeSprite = (FPChildSprite)Instantiate(chargeSprite);
			chargeSprite.parentObject = this;
			chargeSprite.childSprite = chargeSprite.GetComponent<SpriteRenderer>();
			chargeSprite.childSprite.color = new Color(1,1,1,0);
			state = new FPObjectState(State_Countdown);
		}
	}

	void State_Countdown ()
	{
		explodeTimer += FPStage.deltaTime;
		if (explodeTimer < 999)
		{
			// At a timer of 20 the glow has alpha 0.5 and scale 0.5; at 40 it is fully opaque and
			// shrunk to nothing.
			chargeSprite.childSprite.color = new Color(1,1,1,explodeTimer * 0.025f);
			chargeSprite.transform.localScale = new Vector3(1 - explodeTimer * 0.025f,1 - explodeTimer * 0.025f,1);
		}
		if (explodeTimer >= 40)
		{
			explodeTimer = 0;
			chargeSprite.transform.localScale = new Vector3(0,0,1);
			// Scaling the bomb to zero hides it while the burst state keeps running.
			transform.localScale = new Vector3(0,0,1);
			state = new FPObjectState(State_Explode);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			if (playSounds)
				FPAudio.PlaySfx(sfxExplode);
		}
	}
	void State_Explode ()
	{
		explodeTimer += FPStage.deltaTime;
		// Shockwave pairs spawn only while the timer modulo 3 is below 1, that is, in one unit out
		// of every three.
		if (Mathf.Repeat(explodeTimer, 3.0f) < 1.0f)
		{
			// Each pair sits 13 units below the bomb's axis and 5*t along it in opposite
			// directions, so at t=40 the two shockwaves are 200 units out on each side.
			SmallShockwave shock = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * explodeTimer * 5 + Mathf.Sin(Mathf.Deg2Rad * angle) * -13, position.y - Mathf.Cos(Mathf.Deg2Rad * angle) * 13+ Mathf.Sin(Mathf.Deg2Rad * angle) * explodeTimer * 5);
			shock.angle = angle;

			SmallShockwave shock2 = (SmallShockwave)FPStage.CreateStageObject(SmallShockwave.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * explodeTimer * -5 + Mathf.Sin(Mathf.Deg2Rad * angle) * -13, position.y - Mathf.Cos(Mathf.Deg2Rad * angle) * 13+ Mathf.Sin(Mathf.Deg2Rad * angle) * explodeTimer * -5);
			shock2.angle = angle;
		}
		if (explodeTimer > 40)
		{
			FPStage.DestroyStageObject(this);
		}
	}

}
