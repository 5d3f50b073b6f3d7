/*
 * An enemy that waits until a player enters a box around it, then travels out along a series of
 * headings and leaves tail sprites behind. At the end of the trip it spins a saw that hurts
 * players, pauses, and retraces the path back to where it started. Update calls the state delegate
 * each frame, moving through State_Default, State_Appear, State_Spin, State_Delay and
 * State_Retreat and then back to State_Default; InteractWithObjects can switch to State_Death or
 * State_Frozen instead. The outbound trip advances genericTimer, angleChangeTimer,
 * tailSpriteTimer, currentTargetAngle and currentTailSprite, and the retreat unwinds them from the
 * values the outbound trip left.
 */
using UnityEngine;

public class LineCutter : FPBaseEnemy
{
	/// <summary>
	/// Set in Start from FPStage.RegisterObjectType; being static, it is shared by every
	/// LineCutter.
	/// </summary>
	public static int classID;

	/// <summary>
	/// ShaderUpdate counts this down by FPStage.deltaTime. The flashing flag records whether the
	/// flash material is on, so materials are swapped only when it turns on or off.
	/// </summary>
	float flashTime;
	bool flashing;

	/// <summary>
	/// Reused by each state: a cooldown counted down in State_Default, scaled path time compared
	/// with duration in Appear and Retreat, and plain elapsed time in Spin and Delay.
	/// </summary>
	float genericTimer;
	/// <summary>
	/// Grows only in State_Appear; a dig particle is spawned each time it passes 5.
	/// </summary>
	float digTimer;

	[HideInInspector]
	public FPHitBox hbAttack;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	[Header("LineCutter Settings")]
	public Vector2 detectionRange;
	public Vector2 detectionOffset;

	public Sprite[] bladeSprites; // 0 = no saw, 1 = saw

	[Header("Path Movement")]
	public float[] targetAngle;//target angle for the center object to face towards in degrees
	/// <summary>
	/// angleChangeTimer grows at 6 times deltaTime on the way out and shrinks at 12 times deltaTime
	/// on the way back, so headings change twice as fast during the retreat.
	/// </summary>
	public float timeBeforeAngleChange;//angle changes after this amount of time
	/// <summary>
	/// genericTimer also grows at 6x outbound and 12x on retreat, while movement per frame uses the
	/// same factors. The return therefore covers the same distance in half the time.
	/// </summary>
	public float duration;//time before sequence ends

	int currentTargetAngle;
	float angleChangeTimer;

	/// <summary>
	/// The angle at Start; State_Retreat restores it when the enemy gets back.
	/// </summary>
	float startRotation;

	[Header("Child Objects")]
	public FPChildSprite faceSprite;
	public FPChildSprite[] tailSprites;
	/// <summary>
	/// origin is the position when the player was detected. Position is always origin plus offset
	/// during the trip.
	/// </summary>
	Vector2 origin;
	Vector2 offset;
	/// <summary>
	/// Recorded world anchor and angle for each tail. Only entries with x above zero are drawn, and
	/// Retreat clears an entry to zero when it collects that tail.
	/// </summary>
	Vector2[] tailSpritePos;
	float[] tailSpriteAngle;
	int currentTailSprite;
	float tailSpriteTimer;

	[Header("Sfx Settings")]
	public AudioClip sfxAppear;
	public AudioClip sfxSpin;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite digSprite;
	/// <summary>
	/// One Debris object is spawned per entry on death, after the array is shuffled.
	/// </summary>
	public Sprite[] debrisSprites = new Sprite[4];

	//To use the debug features, make sure Gizmos is on when testing in the editor
	void OnDrawGizmosSelected()
	{
		Vector3 testPosOrigin;
		Vector3 testPosTarget;
		testPosOrigin.z = 0;
		testPosTarget.z = 0;

		// Outlines the weakpoint rectangle in red, one edge per DrawLine.
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);

			testPosOrigin.x = transform.position.x + hbWeakpoint.left;
			testPosTarget.x = transform.position.x + hbWeakpoint.right;
			testPosOrigin.y = transform.position.y + hbWeakpoint.top;
			testPosTarget.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(testPosOrigin, testPosTarget);

			testPosOrigin.x = transform.position.x + hbWeakpoint.left;
			testPosTarget.x = transform.position.x + hbWeakpoint.right;
			testPosOrigin.y = transform.position.y + hbWeakpoint.bottom;
			testPosTarget.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(testPosOrigin, testPosTarget);

			testPosOrigin.x = transform.position.x + hbWeakpoint.left;
			testPosTarget.x = transform.position.x + hbWeakpoint.left;
			testPosOrigin.y = transform.position.y + hbWeakpoint.top;
			testPosTarget.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(testPosOrigin, testPosTarget);

			testPosOrigin.x = transform.position.x + hbWeakpoint.right;
			testPosTarget.x = transform.position.x + hbWeakpoint.right;
			testPosOrigin.y = transform.position.y + hbWeakpoint.top;
			testPosTarget.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(testPosOrigin, testPosTarget);
		}

		// The white wire cube shows the detection box: its centre is offset from the transform and
		// its size is twice detectionRange.
		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		Vector3 testPosA;
		Vector3 testPosB;
		testPosA.z = 0.0f;
		testPosB.z = 1.0f;
		testPosB.y = detectionRange.y * 2;
		testPosB.x = detectionRange.x * 2;

		testPosA.y = transform.position.y + detectionOffset.y;
		testPosA.x = transform.position.x + detectionOffset.x;
		Gizmos.DrawWireCube(testPosA, testPosB);
	}

	// Use this for initialization
	void Start()
	{
		// Spin tests this box against each player's hbTouch.
		hbAttack = hbBlock;

		startRotation = angle;

		tailSpritePos = new Vector2[tailSprites.Length];
		tailSpriteAngle = new float[tailSprites.Length];

		// Each prefab reference is replaced by a fresh instance owned by this enemy.
		faceSprite = Instantiate(faceSprite);
		faceSprite.parentObject = this;

		for (int i = 0; i < tailSprites.Length; i++)
		{
			tailSprites[i] = Instantiate(tailSprites[i]);
			tailSprites[i].parentObject = this;
			// Each tail gets a slightly larger zOffset than the one before it, so the tails stack
			// in index order.
			tailSprites[i].zOffset = i * 0.01f;
		}

		state = new FPObjectState(State_Default);

		spriteRenderer = GetComponent<SpriteRenderer>();

		//Initialize the enemy
		base.Start();

		// objectID takes the registered class id.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Invincibility counts down in every state; the KO branch sets it to 20.
		if (invincibility > 0.0f) invincibility -= FPStage.deltaTime;

		// No state logic runs until the stage has finished registering objects.
		if (FPStage.objectsRegistered && state != null) state();

		if (direction == Direction.LEFT)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
	}

	/// <summary>
	/// Maps DamageCheck's result codes to reactions: 1 flashes, 3 plays the block sound, 2 knocks
	/// the enemy out, and 4 freezes it.
	/// </summary>
	void InteractWithObjects()
	{
		switch (DamageCheck())
		{
			case 1:
			{
				flashTime = 2.0f;
				break;
			}
			case 3:
			{
				FPAudio.PlaySfx(sfxBlock);
				break;
			}
			case 2:
			{
				spriteRenderer.sprite = bladeSprites[0]; //Switch off the saw
				// Tails are released with half the body's velocity plus a random spread of up to 2
				// units. Their slots are set to null, and State_Death never touches them.
				for (int i = 0; i < tailSprites.Length; i++)
				{
					if (tailSprites[i] != null)
					{
						tailSprites[i].detachFromParent = true;
						tailSprites[i].parentObject = null;
						tailSprites[i].velocity.x = (velocity.x * 0.5f) + Random.Range(-2.0f, 2.0f);
						tailSprites[i].velocity.y = (velocity.y * 0.5f) + Random.Range(-2.0f, 2.0f);
						tailSprites[i] = null;
					}
				}
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				state = new FPObjectState(State_Death);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20.0f;
				break;
			}
			case 4:
			{
				// Before entering State_Frozen, health is reset to 1 and both hitboxes are turned
				// off.
				health = 1.0f;
				hbBlock.enabled = false;
				hbAttack.enabled = false;
				state = new FPObjectState(State_Frozen);
				break;
			}
		}
	}

	void ShaderUpdate()
	{
		if (this!=null) //Skip if the object is in the process of being destroyed
		{
			// The flash material goes on both the body and faceSprite for as long as flashTime
			// stays above zero.
			if (flashTime > 0.0f && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing)
				{
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					faceSprite.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing && GetComponentInParent<Renderer>() != null)
			{
				GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				faceSprite.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	void State_Default()
	{
		// Cooldown after a finished trip: State_Retreat sets this to 50, and no detection happens
		// until it counts back to zero.
		if (genericTimer > 0.0f)
		{
			genericTimer -= FPStage.deltaTime;
			ShaderUpdate();
			return;
		}

		FPBaseObject instance = null;

		// Each player is tested against the box only if it is horizontally nearer than every
		// player checked before it. For example, with players 50 and then 80 units away, the
		// second player is not tested.
		float minimumDistance = 10000.0f;

		while (FPStage.ForEach(FPPlayer.classID, ref instance))
		{
			float distance = Mathf.Abs(instance.position.x - position.x);
			if (distance < minimumDistance)
			{
				minimumDistance = distance;
				if (instance.position.x > position.x + detectionOffset.x - detectionRange.x &&
					instance.position.x < position.x + detectionOffset.x + detectionRange.x &&
					instance.position.y > position.y + detectionOffset.y - detectionRange.y &&
					instance.position.y < position.y + detectionOffset.y + detectionRange.y)
				{
					// Sets up the outbound trip: headings start at index 1, and activationMode
					// stays ALWAYS_ACTIVE until Retreat restores XY_RANGE.
					genericTimer = 0.0f;
					origin = position;
					currentTargetAngle = 1;
					currentTailSprite = 0;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
					state = new FPObjectState(State_Appear);
					FPAudio.PlaySfx(sfxAppear);
				}
			}
		}

		ShaderUpdate();
	}

	void State_Appear() //Code executed when the Linecutter is about to turn
	{
		float timeMultiplier = 6.0f;
		float speed = 5.0f;

		// Turns toward the current heading by 5 times deltaTime per frame, clamped so it cannot
		// overshoot. For example, with angle 12, target 10 and a step of 5, the angle becomes 10
		// rather than 7.
		if (angle > targetAngle[currentTargetAngle])
		{
			angle = Mathf.Max(angle - speed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}
		else if (angle < targetAngle[currentTargetAngle])
		{
			angle = Mathf.Min(angle + speed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}

		angleChangeTimer += FPStage.deltaTime * timeMultiplier;

		// Subtracting instead of resetting keeps the leftover time. The index stops at the last
		// heading.
		if (angleChangeTimer >= timeBeforeAngleChange && currentTargetAngle < targetAngle.Length - 1)
		{
			angleChangeTimer -= timeBeforeAngleChange;
			currentTargetAngle++;
		}

		// Position uses the offset from before this frame's step, and the offset then moves
		// timeMultiplier times deltaTime along the current heading.
		position = new Vector2(origin.x + offset.x, origin.y + offset.y);
		offset += new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle) * timeMultiplier * FPStage.deltaTime, Mathf.Sin(Mathf.Deg2Rad * angle) * timeMultiplier * FPStage.deltaTime);

		tailSpriteTimer += FPStage.deltaTime * timeMultiplier;

		// The tail timer grows at the same rate as the distance travelled, so each tail is
		// anchored 26 units of path after the previous one. At most Length - 1 tails get anchored
		// this way.
		if (tailSpriteTimer >= 26.0f && currentTailSprite < tailSprites.Length - 1)
		{
			tailSpriteTimer -= 26.0f;
			tailSpritePos[currentTailSprite] = position;
			tailSpriteAngle[currentTailSprite] = angle;
			currentTailSprite++;
		}

		for (int i = 0; i < tailSprites.Length; i++)
		{
			if (tailSpritePos[i].x > 0.0f)
			{
				// Offsets are relative to the moving body, so each anchored tail stays fixed in
				// world space.
				tailSprites[i].xOffset = tailSpritePos[i].x - position.x;
				tailSprites[i].yOffset = tailSpritePos[i].y - position.y;
				tailSprites[i].transform.rotation = Quaternion.Euler(0, 0, tailSpriteAngle[i]);
			}
		}

		digTimer += FPStage.deltaTime * timeMultiplier;
		// Dig particles appear only while genericTimer is below 40. Each one is aimed within 30
		// degrees of targetAngle[0], starts 16 units out, and moves at 4 to 8 units.
		if (genericTimer < 40.0f && digTimer > 5.0f)
		{
			float randomAngle = targetAngle[0] + Random.Range(-30.0f, 30.0f);
			Glass debris = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * randomAngle) * 16, position.y + Mathf.Sin(Mathf.Deg2Rad * randomAngle) * 16);
			debris.velocity.x = Mathf.Cos(Mathf.Deg2Rad * randomAngle) * Random.Range(4.0f, 8.0f);
			debris.velocity.y = Mathf.Sin(Mathf.Deg2Rad * randomAngle) * Random.Range(4.0f, 8.0f);
			debris.gravityStrength = -0.7f;
			debris.debrisSprite = digSprite;
			digTimer = 0.0f;
		}

		genericTimer += FPStage.deltaTime * timeMultiplier;

		// From here genericTimer restarts at zero and counts unscaled deltaTime in Spin.
		if (genericTimer >= duration)
		{
			genericTimer = 0.0f;
			state = new FPObjectState(State_Spin);
			FPAudio.PlaySfx(sfxSpin);
		}

		transform.rotation = Quaternion.Euler(0, 0, angle);

		InteractWithObjects();

		ShaderUpdate();
	}
	void State_Spin() //Code executed when the Linecutter is spinning
	{
		genericTimer += FPStage.deltaTime;

		// After 60 units the saw stops, both hitboxes are turned off, and the heading index steps
		// back one before Delay.
		if (genericTimer > 60.0f)
		{
			spriteRenderer.sprite = bladeSprites[0]; //Switch off the saw
			transform.rotation = Quaternion.Euler(0, 0, angle);
			spriteRenderer.sprite = bladeSprites[0]; //Switch off the saw
			hbBlock.enabled = false;
			hbAttack.enabled = false;
			state = new FPObjectState(State_Delay);
			genericTimer = 0.0f;
			currentTargetAngle--;
		}
		else if (state == new FPObjectState(State_Spin) && genericTimer > 5.0f)
		{
			spriteRenderer.sprite = bladeSprites[1]; //Switch on the saw
			hbAttack.enabled = true;
			transform.rotation = Quaternion.Euler(0, 0, angle + (genericTimer * -45.0f));
		}

		FPBaseObject instance = null;

		while (FPStage.ForEach(FPPlayer.classID, ref instance))
		{
			FPPlayer player = (FPPlayer)instance;
			if (FPCollision.CheckOOBB(this, hbAttack, instance, player.hbTouch))
			{
				// Vector2.Angle is unsigned, from 0 to 180. A player straight to the right gives X
				// -5 and Y 3; a player straight above gives X about 0 and Y -2. The spark lands
				// three quarters of the way toward the player, plus or minus 20.
				if (player.invincibilityTime <= 0.0f)
				{
					player.hitStun = 4.0f;
					player.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, player.position - position)) * -5.0f;
					player.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, player.position - position)) * -5.0f + 3.0f;
					player.healthDamage += 0.2f;
					FPStage.CreateStageObject(HitSpark.classID, ((player.position.x * 3.0f) + position.x) * 0.25f + Random.Range(-20.0f,20.0f), ((player.position.y * 3.0f) + position.y) * 0.25f + Random.Range(-20.0f, 20.0f));
				}
				else if (player.state == new FPObjectState(player.State_Hurt) && player.invincibilityTime <= 54.0f)
				{
					player.hitStun = 4.0f;
					player.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, player.position - position)) * -5.0f;
					player.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, player.position - position)) * -5.0f + 3.0f;
					player.healthDamage += 0.1f;
					player.invincibilityTime = 0.0f;
					FPStage.CreateStageObject(HitSpark.classID, ((player.position.x * 3.0f) + position.x) * 0.25f + Random.Range(-20.0f, 20.0f), ((player.position.y * 3.0f) + position.y) * 0.25f + Random.Range(-20.0f, 20.0f));
				}
			}
		}

		//Interact with projectiles etc.
		InteractWithObjects();

		ShaderUpdate();
	}

	void State_Delay() //Code executed a few moments before going back
	{
		genericTimer += FPStage.deltaTime;
		// The hitboxes stay off while the enemy waits these 20 units.
		if (genericTimer > 20.0f)
		{
			genericTimer = 0.0f;
			state = new FPObjectState(State_Retreat);
		}

		//Interact with projectiles etc.
		InteractWithObjects();

		ShaderUpdate();
	}
	
	void State_Retreat() //Code executed when the Linecutter is retreating back
	{
		float timeMultiplier = 12.0f;
		float speed = 10.0f;

		// Tails are collected in reverse order. When the timer runs out, the offset snaps to the
		// current tail's world position, that tail is reset onto the body, and the index drops,
		// down to -1 after the first tail.
		if (tailSpriteTimer <= 0.0f && currentTailSprite >= 0)
		{
			offset = new Vector2(tailSprites[currentTailSprite].transform.position.x - origin.x,
				tailSprites[currentTailSprite].transform.position.y - origin.y);
			tailSpriteTimer += 26.0f;
			tailSpritePos[currentTailSprite] = new Vector2(0.0f, 0.0f);
			tailSpriteAngle[currentTailSprite] = 0.0f;
			tailSprites[currentTailSprite].transform.rotation = Quaternion.Euler(0, 0, 0);
			tailSprites[currentTailSprite].xOffset = 0.0f;
			tailSprites[currentTailSprite].yOffset = 0.0f;
			currentTailSprite--;
		}

		tailSpriteTimer -= FPStage.deltaTime * timeMultiplier;

		// The offset is reduced before position is set, the reverse of the order in State_Appear.
		offset -= new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle) * timeMultiplier * FPStage.deltaTime, Mathf.Sin(Mathf.Deg2Rad * angle) * timeMultiplier * FPStage.deltaTime);
		position = new Vector2(origin.x + offset.x, origin.y + offset.y);

		// Headings are unwound in reverse at the same spacing, stopping at index 0.
		if (angleChangeTimer <= 0.0f && currentTargetAngle > 0)
		{
			angleChangeTimer += timeBeforeAngleChange;
			currentTargetAngle--;
		}

		angleChangeTimer -= FPStage.deltaTime * timeMultiplier;

		if (angle > targetAngle[currentTargetAngle])
		{
			angle = Mathf.Max(angle - speed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}
		else if (angle < targetAngle[currentTargetAngle])
		{
			angle = Mathf.Min(angle + speed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}

		for (int i = 0; i < tailSprites.Length; i++)
		{
			if (tailSpritePos[i].x > 0.0f)
			{
				tailSprites[i].xOffset = tailSpritePos[i].x - position.x;
				tailSprites[i].yOffset = tailSpritePos[i].y - position.y;
				tailSprites[i].transform.rotation = Quaternion.Euler(0, 0, tailSpriteAngle[i]);
			}
		}

		transform.rotation = Quaternion.Euler(0, 0, angle);

		genericTimer += FPStage.deltaTime * timeMultiplier;

		// Snaps back to origin and startRotation, clears the trip timers, and sets genericTimer to
		// 50 as the cooldown State_Default counts down.
		if (genericTimer >= duration)
		{
			transform.rotation = Quaternion.Euler(0, 0, startRotation);
			angle = startRotation;
			genericTimer = 50.0f;
			tailSpriteTimer = 0.0f;
			angleChangeTimer = 0.0f;
			position = origin;
			offset = new Vector2(0.0f, 0.0f);
			activationMode = FPActivationMode.XY_RANGE;
			state = new FPObjectState(State_Default);
		}

		//Interact with projectiles etc.
		InteractWithObjects();

		ShaderUpdate();
	}
	void State_Frozen() //Self-initialized freeze mode
	{
		// The frozen flag means the ice block children are created only once per freeze.
		if (!frozen && freezeTimer > 0.0f) //If the enemy is affected by ice
		{
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			// Sorting order -3 puts the back half of the ice behind the body.
			iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -3;

			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;

			frozen = true;
		}

		//Interact with projectiles etc.
		InteractWithObjects();

		ShaderUpdate();
	}
	void State_Death() //Code executed when the Linecutter is exploding
	{
		// The body falls under its own gravity of 0.3 per unit. The spin step deathSpinSpeed is
		// applied each frame without being scaled by deltaTime.
		velocity.y -= 0.3f * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		angle -= deathSpinSpeed;
		transform.rotation = Quaternion.Euler(0, 0, angle);

		// While falling it can still flash on further hits, or switch to State_Frozen, which stops
		// the fall.
		switch (DamageCheck())
		{
			case 2:
			{
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;
			}
			case 4:
			{
				health = 1.0f;
				state = new FPObjectState(State_Frozen);
				break;
			}
		}

		// The enemy breaks apart when a 24-unit circle touches terrain.
		if (FPCollision.CheckTerrainCircle(this, 24.0f))
		{
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite store = debrisSprites[i];
				// The upper bound of the integer Random.Range is exclusive, so this is an unbiased
				// in-place shuffle of the debris sprites.
				int random = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[random];
				debrisSprites[random] = store;
			}

			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Action_Debris(i);
			}

			// The face is destroyed directly because it is a separate instance; the tails were
			// already released at KO.
			Destroy(faceSprite.gameObject);

			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);

			FPAudio.PlaySfx(sfxExplode);
		}

		ShaderUpdate();
	}

	void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Spreads the pieces by index. With 4 sprites the base X speeds are -6, -2, 2 and 6, each
		// plus a random amount from -8 to 8.
		debris.velocity.x = Random.Range(-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
		// Pieces thrown sideways rise less: the upward speed is 8 to 20 minus three quarters of
		// the sideways speed.
		debris.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
