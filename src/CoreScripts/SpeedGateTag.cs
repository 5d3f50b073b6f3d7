/*
 * Runs a tag left behind for a player that later turns into a crystal. While the player's
 * bonusBarTimer is still positive, it records its spot and a wait of two time units per bonus tag.
 * After that it waits, slides to the player and calls AddCrystal, which removes one tag, grants a
 * crystal, spends energy and switches to a spinning crystal-bit state that ends in a sparkle. A
 * tag is converted at once if the player's tag count goes over the limit.
 */
using UnityEngine;

public class SpeedGateTag : FPBaseObject {
	
	public static int classID;
	
	FPObjectState state;
	
	float spinAngle;
	float spinVelocity;
	float spinTimer;
	
	Animator animator;

	public AudioClip sfxTag;
	public AudioClip sfxCrystalGet;

	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

    [HideInInspector]
    public float returnDelay;
    /// <summary>
    /// Set to bonusTags times 2 while waiting; for example 5 tags give a delay of 10 time units
    /// before the slide starts.
    /// </summary>
    float returnThreshold;
    Vector2 start;
    float genericTimer;
    bool isReturning;

    /// <summary>
    /// When the player holds more tags than half of returnDelay plus this limit, the tag converts
    /// immediately; with returnDelay at 0 that means more than 100.
    /// </summary>
    public int tagLimitPerPlayer = 100;

    //---------------------------------

    void Start () {

		state = State_Default;
		animator = GetComponent<Animator>();
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 128);
		
		objectID = classID;

		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	//---------------------------------
	
	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		// The random count is multiplied by 90, so the tag lands in one of four orientations.
		transform.rotation = (Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90));
		
		isReturning = false;
		genericTimer = 0f;
		state = State_Default;
		FPAudio.PlaySfx(sfxTag);
    }
	
	//---------------------------------

	void Update () {
		
		if (state != null) state();
    }
    // --------------------
    // STATES
    // --------------------
    
	void State_Default() {

        // A tag with no owning player is removed at once.
        if (parentObject == null)
        {
		    FPStage.DestroyStageObject(this);
            return;
        }
        
		if(isReturning)
        {
            if (returnDelay < returnThreshold)
            {
                returnDelay += FPStage.deltaTime;
            }
            else
            {
                // At 0.1 per time unit the slide takes about 10 time units, and it aims at the
                // player's current position each frame, so it follows a moving player.
                genericTimer += FPStage.deltaTime * 0.1f;

                position.x = (start.x * (1.0f - genericTimer)) + (parentObject.position.x * genericTimer);
                position.y = (start.y * (1.0f - genericTimer)) + (parentObject.position.y * genericTimer);

                // AddCrystal switches state on the same frame, so this payout happens once per
                // tag.
                if (genericTimer >= 1.0f)
                {
                    parentObject.bonusTags -= 1;
                    AddCrystal();
                    parentObject.energy -= parentObject.energyRecoverRate * 5.0f;
                }
            }
        }
        else
        {
            // Start point and wait time are refreshed every frame until the return begins, so they
            // reflect the tag count at the moment the bonus bar runs out.
            start.x = transform.position.x;
            start.y = transform.position.y;
            returnThreshold = parentObject.bonusTags * 2.0f;
            
            if (parentObject.bonusBarTimer <= 0.0f)
            {
                isReturning = true;
            }

            if (parentObject.bonusTags > (returnDelay * 0.5f) + tagLimitPerPlayer)
            {
                AddCrystal();
                parentObject.energy -= parentObject.energyRecoverRate * 5.0f;
            }
            return;
        }
	}
	
	//---------------------------------
	
	void State_Collected() {
		
		// The velocity direction turns 24 degrees per time unit while its speed decays from 8 by
		// 0.075 per time unit, so the bit spirals; after the 15-unit spinTimer its speed is about
		// 6.9, and it becomes a sparkle.
		velocity.x = Mathf.Sin(spinAngle * FPMath.degToRad) * spinVelocity;
		velocity.y = Mathf.Cos(spinAngle * FPMath.degToRad) * -spinVelocity;
		
		if (spinVelocity > 0.0f)
		{
			spinVelocity -= 0.075f * FPStage.deltaTime;
		}
		
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		spinAngle += 24.0f * FPStage.deltaTime;

        spinTimer -= FPStage.deltaTime;
        if (spinTimer <= 0.0f)
        {
            FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
        }
    }

    void AddCrystal()
    {
        // The bit reappears at a random spot within 16 units of the player before it starts
        // spinning.
        position.x = parentObject.position.x + Random.Range(-16f, 16f);
        position.y = parentObject.position.y + Random.Range(-16f, 16f);

        FPSaveManager.AddCrystal(parentObject);

		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spinTimer = 15.0f;
		spinAngle = UnityEngine.Random.Range(0.0f, 180.0f);
		spinVelocity = 8.0f;
		animator.Play("CrystalBit");
		FPAudio.PlaySfx(sfxCrystalGet);
		state = State_Collected;
	}
}
