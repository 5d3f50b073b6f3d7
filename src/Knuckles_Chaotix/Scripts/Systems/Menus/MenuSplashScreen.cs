/*
 * Plays a skippable animated splash sequence in which a character walks in, presses a button,
 * reveals a logo, gets knocked away by a falling swirl, and the logo shines before the next menu
 * is spawned. Update advances an integer state once per frame through cases 0 to 6, using a shared
 * timer that each step resets on leaving its state. CancelOption is polled in every state but the
 * last and jumps straight to the final shine state with the same setup the normal path reaches.
 * Sparkle bursts run independently of the state whenever sparkleTimer is restarted.
 */
using UnityEngine;

public class MenuSplashScreen : MonoBehaviour
{
	/// <summary>
	/// STATE_DONE works out to 6, the shine-and-exit case, which CancelOption jumps to.
	/// </summary>
	const int STATE_INIT = 0;
	const int STATE_PUSH_BUTTON = STATE_INIT + 1;
	const int STATE_LOGO_APPEAR = STATE_PUSH_BUTTON + 1;
	const int STATE_GO_TO_CENTER = STATE_LOGO_APPEAR + 1;
	const int STATE_LOOK = STATE_GO_TO_CENTER + 1;
	const int STATE_FLY = STATE_LOOK + 1;
	const int STATE_DONE = STATE_FLY + 1;

	public GameObject logoBase;
	public GameObject logoSwirl;
	public GameObject whiteLine;
	public GameObject logoCharacter;

	public GameObject logoShineBase;
	public GameObject logoShineEffect;

	public Animator characterAnimator;
	public Sprite logoFull;

	[Header("Audio")]
	public AudioClip sfxPushButton;
	public AudioClip sfxLogoAppear;
	public AudioClip vaHuh, vaScream;
	public AudioClip sfxKnockAway;
	public AudioClip sfxHeavyBounce;
	public AudioClip sfxShine;

	[Header("Menus")]
	public GameObject nextMenu;

	AudioSource voiceChannel;

	Vector3 characterPosition;
	float timer;

	/// <summary>
	/// Starts at 99 so no sparkles spawn until a state resets it below 30.
	/// </summary>
	float sparkleTimer = 99;

	Vector3 logoVelocity;
	Vector3 characterVelocity;

	/// <summary>
	/// Set when the surprised voice line plays in state 3 and cleared when the scream plays in
	/// state 4, so each clip plays once.
	/// </summary>
	bool flag;

	int state;

	void Awake()
	{
		// Hidden before the first frame so the logo appears only when the white line finishes or
		// the intro is skipped.
		logoBase.GetComponent<SpriteRenderer>().enabled = false;
		logoSwirl.GetComponent<SpriteRenderer>().enabled = false;
		logoShineBase.GetComponent<SpriteRenderer>().enabled = false;

		logoShineEffect.gameObject.SetActive(false);
	}

	void Start()
	{
		characterPosition = logoCharacter.transform.localPosition;

		// Raised 1280 units so the swirl can fall back down onto the logo base in state 4.
		logoSwirl.transform.localPosition += new Vector3(0, 1280, 0);

		GameObject voiceChannelObject = new GameObject("AudioSource");
		voiceChannelObject.transform.parent = gameObject.transform;
		voiceChannel = voiceChannelObject.AddComponent<AudioSource>();
		// Voice clips use this private source at the saved effects volume, while other sounds go
		// through FPAudio.
		voiceChannel.volume = FPSaveManager.volumeSfx;
	}

	void Update()
	{
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput();
		}

		timer += FPStage.deltaTime;

		// The previous frame's position is applied before the switch changes it, so movement shows
		// one frame later.
		logoCharacter.transform.localPosition = characterPosition;

		switch (state)
		{
			case 0:
				characterAnimator.Play("Walking");
				characterPosition.x += 4 * FPStage.deltaTime;

				if (characterPosition.x >= 88)
				{
					characterAnimator.Play("PushButton");

					timer = 0;
					state++;
				}

				CancelOption();
				break;

			case 1:
				if (timer > 135)
				{
					FPAudio.PlaySfx(sfxPushButton);

					timer = 0;
					state++;
				}

				CancelOption();
				break;

			case 2:
				if (whiteLine.transform.localPosition.x < 320)
				{
					whiteLine.transform.localPosition += new Vector3(16, 0, 0);

					if (whiteLine.transform.localPosition.x >= 320)
					{
						FPAudio.PlaySfx(sfxLogoAppear);
					}

					// While the line slides 16 units per frame, each frame spawns a small sparkle
					// 320 units to the right of it.
					Sparkle star = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, whiteLine.transform.localPosition.x + 320 + Random.Range(-8f, 8f), whiteLine.transform.localPosition.y + Random.Range(-8f, 8f));
					star.spriteRenderer.sprite = null;

					star.animator.Play("SparkleSmall");
				}
				else
				{
					whiteLine.transform.localScale += new Vector3(0, 0.2f * FPStage.deltaTime, 0);

					if (whiteLine.transform.localScale.y < 10)
					{
						whiteLine.transform.localScale += new Vector3(0, 0.8f * FPStage.deltaTime, 0);
						// Holding the timer at zero while the line grows means the 35-tick fade
						// only counts once its scale reaches 10; alpha then drops to 0 at a timer
						// of about 33.
						timer = 0;
					}
					else
					{
						logoBase.GetComponent<SpriteRenderer>().enabled = true;
						logoSwirl.GetComponent<SpriteRenderer>().enabled = true;

						whiteLine.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - (timer * 0.03f));

						// Kept at zero throughout the fade so sparkles keep spawning until state 3
						// begins.
						sparkleTimer = 0;
					}

					if (timer > 35)
					{
						whiteLine.gameObject.SetActive(false);
						timer = 0;
						state++;
					}
				}

				CancelOption();
				break;

			case 3:
				if (timer > 80)
				{
					characterAnimator.Play("Walking");
					characterPosition.x += 5 * FPStage.deltaTime;

					if (characterPosition.x >= 304)
					{
						characterPosition.x = 304;
						characterAnimator.Play("Idle");

						timer = 0;
						state++;
					}
				}
				else if (timer > 20)
				{
					characterAnimator.Play("Surprised");

					// The flag ensures the surprised clip plays once, although this branch runs
					// every frame from 20 to 80 ticks.
					if (!flag)
					{
						flag = true;
						voiceChannel.PlayOneShot(vaHuh);
					}
				}

				CancelOption();
				break;

			case 4:
				if (timer > 60)
				{
					if (flag)
					{
						flag = false;
						voiceChannel.PlayOneShot(vaScream);
					}

					characterAnimator.Play("Scream");
					logoSwirl.transform.localPosition += new Vector3(0, -16, 0);
					logoSwirl.transform.localRotation = Quaternion.Euler(0, 0, timer * -15);

					// Once the dropping swirl reaches the base's height it is snapped there, and
					// both objects are launched: logo up at 12, character back and up.
					if (logoSwirl.transform.localPosition.y <= logoBase.transform.localPosition.y)
					{
						logoSwirl.transform.localPosition = new Vector3(logoSwirl.transform.localPosition.x, logoBase.transform.localPosition.y, logoSwirl.transform.localPosition.z);

						logoVelocity = new Vector3(0, 12, 0);
						characterVelocity = new Vector3(-8, 6, 0);

						characterAnimator.Play("Hit1");

						timer = 0;
						state++;

						FPAudio.PlaySfx(sfxKnockAway);
					}
				}
				else if (timer > 50)
				{
					// The character faces the other way from 20 to 50 ticks, then turns back until
					// the swirl drops at 60.
					logoCharacter.transform.localScale = new Vector3(1, 1, 1);
				}
				else if (timer > 20)
				{
					logoCharacter.transform.localScale = new Vector3(-1, 1, 1);
				}

				CancelOption();
				break;

			case 5:
				logoSwirl.transform.localRotation = Quaternion.Euler(0, 0, timer * -15);
				logoSwirl.transform.localPosition += logoVelocity;
				characterPosition += characterVelocity;

				// Positions change by the full velocity each frame, while gravity is scaled by
				// deltaTime; the logo falls twice as fast as the character.
				logoVelocity.y -= 0.7f * FPStage.deltaTime;
				characterVelocity.y -= 0.35f * FPStage.deltaTime;

				if (logoVelocity.y < 0)
				{
					if (logoSwirl.transform.localPosition.y <= logoBase.transform.localPosition.y)
					{
						// Landings before 60 ticks bounce with half the speed reversed, for
						// example a fall at -10 rebounds at 5; the first landing after 60 settles
						// the logo.
						if (timer > 60)
						{
							logoBase.GetComponent<SpriteRenderer>().sprite = logoFull;
							logoSwirl.gameObject.SetActive(false);

							logoVelocity = new Vector3(0, 0, 0);
							characterVelocity = new Vector3(0, 0, 0);

							logoCharacter.gameObject.SetActive(false);

							logoShineBase.GetComponent<SpriteRenderer>().enabled = true;
							logoShineEffect.gameObject.SetActive(true);

							timer = 0;

							sparkleTimer = 0;
							state++;

							FPAudio.PlaySfx(sfxShine);
						}
						else
						{
							logoVelocity.y *= -0.5f;

							FPAudio.PlaySfx(sfxHeavyBounce);
						}
					}
				}

				CancelOption();
				break;

			case 6:
				// The timer keeps running during the 24-per-frame shine sweep, so the later checks
				// measure from entering the state, not from the sweep's end.
				if (logoShineEffect.transform.localPosition.x < 1112)
				{
					logoShineEffect.transform.localPosition += new Vector3(24, 0, 0);
				}

				else if (timer > 140)
				{

					FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
					transition.transitionType = FPTransitionTypes.FADE_IN;
					transition.transitionSpeed = 0.05f;
					transition.SetTransitionColor(0, 0, 0);
					transition.BeginTransition();

					// The splash object destroys itself once the next menu exists, ending this
					// sequence.
					GameObject m = Instantiate(nextMenu);
					Destroy(gameObject);
				}
				else if (timer > 80)
				{
					logoBase.transform.localPosition += new Vector3(24, 0, 0);
				}
				break;
		}

		if (sparkleTimer < 30)
		{
			sparkleTimer += FPStage.deltaTime;

			// Spawns during the first quarter of every 4-unit span of sparkleTimer, for 30 units
			// after each reset.
			if (Mathf.Repeat(sparkleTimer, 4) < 1)
			{
				FPStage.CreateStageObject(Sparkle.classID, transform.position.x + 320 + Random.Range(-256f, 256f), transform.position.y - 180 + Random.Range(-50f, 50f));
			}
		}
	}

	void CancelOption()
	{
		// Confirm skips to the same end setup as a normal landing in state 5 and stops playing
		// effects.
		if (FPStage.menuInput.confirm)
		{
			whiteLine.gameObject.SetActive(false);

			logoBase.GetComponent<SpriteRenderer>().enabled = true;
			logoBase.GetComponent<SpriteRenderer>().sprite = logoFull;
			logoSwirl.gameObject.SetActive(false);

			logoVelocity = new Vector3(0, 0, 0);
			characterVelocity = new Vector3(0, 0, 0);

			logoCharacter.SetActive(false);
			logoCharacter.gameObject.SetActive(false);

			logoShineBase.GetComponent<SpriteRenderer>().enabled = true;
			logoShineEffect.gameObject.SetActive(true);

			timer = 0;

			sparkleTimer = 0;
			state = STATE_DONE;

			FPAudio.StopSfx();
		}
	}
}
