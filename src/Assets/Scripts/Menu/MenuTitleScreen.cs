/*
 * Runs the title screen. Start places one icon and one label beside the start text and shows the
 * pause key's primary binding on them. Each frame spawns background sparkles, polls menu input
 * and, once stage objects are registered, runs the current state delegate. Confirm or cancel moves
 * State_Main to State_Go, which pulses the highlight and after 60 units instantiates nextMenu,
 * switches music and destroys this object.
 */
using UnityEngine;

public class MenuTitleScreen : MonoBehaviour {

	//Current Object State;
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuText pfText;
	public GameObject pfStartText;
	public FPHudDigit pfButton;

	/// <summary>
	/// Horizontal offset from the start text, shared by the icon and its label.
	/// </summary>
	public float buttonXOffset;

	public GameObject highlight;

	[Header("Audio")]
	public AudioClip sfxStart;
	public AudioClip bgmMenu;

	[Header("Next Menu")]
	public GameObject nextMenu;

	//Menu-specific variables
	private FPHudDigit[] pfButtonIcons;
	private MenuText[] pfButtonIconLabel;
	private KeyMapping[] keyMapping;
	private float genericTimer;
	private float sparkleTimerA;
	private float sparkleTimerB;
	private int totalButtons;
	private void Start () {
		//List of controls
		pfButtonIcons = new FPHudDigit[1];
    	pfButtonIconLabel = new MenuText[1];

    	// Icon and label get the same spot, 2 units above the start text, so the label sits on the
    	// icon.
    	pfButtonIcons[0] = Instantiate(pfButton);
    	pfButtonIcons[0].transform.parent = transform;
    	pfButtonIcons[0].transform.position = new Vector3(pfStartText.transform.position.x + buttonXOffset, pfStartText.transform.position.y + 2f, 0f);

		pfButtonIconLabel[0] = Instantiate(pfText);
	    pfButtonIconLabel[0].transform.parent = transform;
	    pfButtonIconLabel[0].transform.position = new Vector3(pfStartText.transform.position.x + buttonXOffset, pfStartText.transform.position.y + 2f, 0f);

		ButtonGraphic(Controls.buttons.pause.primaryInput.ToString(), 0);

		state = State_Main;
	}

	/// <summary>
	/// Branches are tried in order and the first match wins; Left and Right are skipped when the
	/// name also contains S or C, so a name like LeftShift falls through to the text branch.
	/// </summary>
	private void ButtonGraphic(string name, int i) {
		if(name.Contains("Up")) {
			pfButtonIcons[i].SetDigitValue(1);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else if(name.Contains("Down")) {
			pfButtonIcons[i].SetDigitValue(2);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else if(name.Contains("Left") && !name.Contains("S") && !name.Contains("C")) {
			pfButtonIcons[i].SetDigitValue(3);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else if(name.Contains("Right") && !name.Contains("S") && !name.Contains("C")) {
			pfButtonIcons[i].SetDigitValue(4);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else if(name.Contains("Axis 1 (+)")) {
			pfButtonIcons[i].SetDigitValue(6);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else if(name.Contains("Axis 1 (-)")) {
			pfButtonIcons[i].SetDigitValue(8);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else if(name.Contains("Axis 2 (+)")) {
			pfButtonIcons[i].SetDigitValue(9);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else if(name.Contains("Axis 2 (-)")) {
			pfButtonIcons[i].SetDigitValue(7);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = "";
		}
		else {
			// Strips a joystick prefix, e.g. "Joystick 1 Button 3" becomes "Button 3"; numbered
			// prefixes go before the bare "Joystick " so no number is left behind.
			string str = name;
			str = str.Replace("Joystick 1 ", "");
			str = str.Replace("Joystick 2 ", "");
			str = str.Replace("Joystick 3 ", "");
			str = str.Replace("Joystick 4 ", "");
			str = str.Replace("Joystick 5 ", "");
			str = str.Replace("Joystick 6 ", "");
			str = str.Replace("Joystick 7 ", "");
			str = str.Replace("Joystick 8 ", "");
			str = str.Replace("Joystick 9 ", "");
			str = str.Replace("Joystick 10 ", "");
			str = str.Replace("Joystick 11 ", "");
			str = str.Replace("Joystick ", "");

			// Defaults to icon 0 at full scale; only the long-name branch below changes the scale.
			pfButtonIconLabel[i].transform.localScale = new Vector3(1f, 1f, 1f);
			pfButtonIcons[i].SetDigitValue(0);
			// A joystick button keeps just its number, so "Button 3" shows "3" on icon 13.
			if(str.Contains("Button") && !str.Contains("Mouse")) {
				str = str.Replace("Button ", "");

				pfButtonIcons[i].SetDigitValue(13);
			}
			else if(str.Contains("Mouse")) {
				str = str.Replace("Button ", "");
				str = str.Replace("Mouse", " ");

				pfButtonIcons[i].SetDigitValue(11);
			}
			else if(str.Contains("None")) {
				pfButtonIcons[i].SetDigitValue(12);
				str = " ";
			}
			else if(str.Length > 1) {
				pfButtonIcons[i].SetDigitValue(10);
				pfButtonIconLabel[i].transform.localScale = new Vector3(0.6f, 0.6f, 1f);
			}

			pfButtonIconLabel[i].GetComponent<TextMesh>().text = str;
		}
	}

	private void Update () {
		sparkleTimerA += FPStage.deltaTime;
		sparkleTimerB += FPStage.deltaTime;

		// Each timer restarts at a random 0 to 10, so A fires every 20 to 30 units and B every 30
		// to 40; B's spread is narrower in x and taller in y.
		if(sparkleTimerA > 30f) {
			sparkleTimerA = Random.Range(0f, 10f);
			Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + 320f + Random.Range(-240f, 240f), transform.position.y + -136f + Random.Range(-30f, 30f));
			sparkle.spriteRenderer.sprite = null;
			sparkle.animator.Play("SparkleSmall");
		}

		if(sparkleTimerB > 40f) {
			sparkleTimerB = Random.Range(0f, 10f);
			Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + 320f + Random.Range(-50f, 50f), transform.position.y + -136f + Random.Range(-80f, 30f));
			sparkle.spriteRenderer.sprite = null;
			sparkle.animator.Play("SparkleSmall");
		}

		//Update player input
		if(FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}

		//While there are no title screen objects in the currnet scene, do nothing else
		if (!FPStage.objectsRegistered) {
			return;
		}

		if(state != null) {
			state();
		}
	}
	private void State_Main() {
		//Button pressed to start title screen
		if(FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
			FPAudio.PlaySfx(sfxStart);
			state = State_Go;
			genericTimer = 0f;
		}
	}

	private void State_Go () {
		genericTimer += FPStage.deltaTime;

		//Create the next screen, full of wonders!
		if(genericTimer > 60f) {
			Instantiate(nextMenu);
			FPAudio.PlayMusic(bgmMenu);
			Destroy(gameObject);
		}
		else {
			// Alpha runs 0 to 1 along a sine at 120 degrees per unit, one full pulse every 3
			// units.
			highlight.GetComponent<SpriteRenderer>().color = new Color(0f, 0.9f, 1f, 0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120f) * 0.5f);
		}
	}
}
