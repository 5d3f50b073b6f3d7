/*
 * The stage-goal card. In idle it sparkles and tests each player's touch box against its own
 * hitbox. The first player touching it who is not in State_KO stops the stage timer, sets the HUD
 * to state 2, spawns the results menu, enters victory, starts the clear audio and sends the card
 * to State_Collected. In State_Collected the card floats above that player while its spin slows
 * back to normal. State_Released drops the card under gravity until it touches terrain, then
 * returns it to idle. Update applies spinSpeed to the animator every frame.
 */
using UnityEngine;

public class ItemStarCard : FPBaseObject {
	public static int classID = -1;
	public FPObjectState state;

	private float genericTimer;
	private float sparkleTimer;

	[HeaderAttribute("Stage Completion")]
	public FPHudMaster stageHud;
	public FPResultsMenu resultsMenu;

	private float spinSpeed = 1;

	private Animator animator;
	private FPBaseObject parentObject;

	private FPHitBox hbItem;

	[HeaderAttribute("Sfx Settings")]
	public AudioClip sfxCardGet;

	void Start () {
		state = State_Idle;

		// The item box is 32 wide and 48 tall, centred on the card, and is set in code rather than
		// in the inspector.
		hbItem.left = -16;
		hbItem.top = 24;
		hbItem.right = 16;
		hbItem.bottom = -24;
		hbItem.enabled = true;

		animator = GetComponent<Animator>();

		base.Start ();
		classID = FPStage.RegisterObjectType(gameObject, this.GetType ().Name, 256);
		objectID = classID;
	}


	void Update () {
		if (state != null) {
			state ();
		}

		animator.speed = spinSpeed;
	}

	void State_Idle() {
		//Sparkle visual effect
		sparkleTimer += FPStage.deltaTime;
		// A small sparkle appears every 12 time units at a random offset of ±12 by ±16. Its sprite
		// is cleared before the "SparkleSmall" animation plays.
		if (sparkleTimer > 12) {
			sparkleTimer = 0;
			Sparkle tempSparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-12f, 12f), position.y + Random.Range(-16f, 16f));
			tempSparkle.spriteRenderer.sprite = null;
			tempSparkle.animator.Play("SparkleSmall");
		}

		FPBaseObject player = null;
		while (FPStage.ForEach (FPPlayer.classID, ref player)) {
			FPPlayer tempPlayer = (FPPlayer)player;
			// Once the first player collects the card the state changes, so later players in the
			// same loop cannot trigger the results again.
			if (state == State_Idle) {
				if (FPCollision.CheckOOBB (this, hbItem, player, tempPlayer.hbTouch)) {
					if (tempPlayer.state != tempPlayer.State_KO) {
						//Stop the timer.
						FPStage.timeEnabled = false;
						stageHud.state = 2;
					
						//Show Results Screen
						resultsMenu = Instantiate (resultsMenu);
						resultsMenu.stageHud = stageHud;

						// Upward speed is cut to zero; downward speed is kept.
						tempPlayer.velocity.y = Mathf.Min (tempPlayer.velocity.y, 0);
						tempPlayer.state = tempPlayer.State_Victory;
						parentObject = tempPlayer;

						//This card interacts with the level during this state if under the ALWAYS_ACTIVE mode.
						activationMode = FPActivationMode.ALWAYS_ACTIVE;

						FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
						spinSpeed = 3;

						FPAudio.PlaySfx(sfxCardGet);
						FPAudio.PlayMusic(tempPlayer.bgmResults);
						FPAudio.PlayJingle ((int)FPAudio.AUD_JINGLE.CLEAR);
						FPAudio.currentJingle = (int)FPAudio.AUD_JINGLE.CLEAR;
						state = State_Collected;
					}
				}
			}
		}
	}

	public void State_Released() {
		// Pulls the card down by 0.5 per time unit.
		velocity.y -= 0.5f * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (FPCollision.CheckTerrainCircle (this, 12)) {
			state = State_Idle;
		}
	}

	void State_Collected() {
		//Sparkle visual effect
		sparkleTimer += FPStage.deltaTime;
		if (sparkleTimer > 12) {
			sparkleTimer = 0;
			Sparkle tempSparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-12f, 12f), position.y + Random.Range(-16f, 16f));
			tempSparkle.spriteRenderer.sprite = null;
			tempSparkle.animator.Play("SparkleSmall");
		}

		//Throw it in the air because sick!
		if (genericTimer < 50) {
			genericTimer += FPStage.deltaTime;
		} else if (spinSpeed > 1) {
			spinSpeed = Mathf.Max(spinSpeed - 0.025f, 1);
		}

		if (parentObject != null) {
			// Eases 10% toward the target each frame. The target is 60 above the player plus half
			// of genericTimer, so it rises to 85 above the player.
			position.x = (position.x * 9 + parentObject.position.x) * 0.1f;
			position.y = (position.y * 9 + parentObject.position.y + 60 + (genericTimer * 0.5f)) * 0.1f;
		}
	}
}
