/*
 * Runs a two-option stage-select menu: option 0 starts the stage and option 1 returns to
 * sourceMenu. Start caches the buttons, spawns HUD digits for the best time, crystals and two item
 * icons, and then sets the state delegate. Update calls that delegate each frame once
 * FPStage.objectsRegistered is true. State_Main refreshes the HUD from FPSaveManager, handles
 * input and slides the buttons. Confirming option 0 switches to State_Transition, which waits and
 * then starts a wipe to sceneToLoad.
 */
using UnityEngine;

public class MenuStageSelect : MonoBehaviour
{
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public GameObject pfTextBox;
	public GameObject pfHudDigit;
	public GameObject pfTimePanel;
	public GameObject pfBlankTimeRecord;
	public GameObject pfGemsPanel;
	public FPHudDigit pfCharacterPortrait;

	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;

	public float xOffsetRegular;
	public float xOffsetSelected;

	[Header("Items")]
	public GameObject pfHudPowerup;
	public GameObject[] itemSlot;
	public MenuText[] pfText;

	[Header("Stage Loading")]
	public int stageID;
	public string sceneToLoad;

	[Header("Menus")]
	public GameObject sourceMenu;

	/// <summary>
	/// Index into menuButtons and both sprite arrays; State_Main wraps it within 0..1.
	/// </summary>
	private int menuSelection;
	private SpriteRenderer[] menuButtons;
	/// <summary>
	/// startX holds each button's x from Start for ResetMenuPosition; targetX is the x each button
	/// eases toward and is rewritten every frame.
	/// </summary>
	private float[] startX;
	private float[] targetX;
	private int buttonCount;

	/// <summary>
	/// Digit order is minutes tens, minutes ones, seconds tens, seconds ones, centiseconds tens,
	/// centiseconds ones.
	/// </summary>
	FPHudDigit[] hudTime = new FPHudDigit[6];
	FPHudDigit[] hudGoldGems = new FPHudDigit[1];
	FPHudDigit[] hudCrystals = new FPHudDigit[3];
	FPHudDigit[] hudItemIcon = new FPHudDigit[2];

	/// <summary>
	/// Counts down in State_Main to hold off confirm and exit, then counts up in State_Transition
	/// to delay the scene change.
	/// </summary>
	private float genericTimer;

	// Use this for initialization
	void Start()
	{
		// menuSpritesRegular and menuSpritesSelected must have at least buttonCount entries,
		// because they are indexed by button.
		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];

		menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < buttonCount; i++)
		{
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			startX[i] = pfButtons[i].transform.position.x;
			targetX[i] = 320 + xOffsetRegular;
		}

		// Button 0 starts selected, so it eases toward the selected offset rather than the regular
		// one.
		targetX[0] = 320 + xOffsetSelected;

		menuSelection = 0;
		// Confirm and exit input is ignored until this has counted down by FPStage.deltaTime to
		// zero.
		genericTimer = 30;

		for (int i = 0; i < buttonCount; i++)
		{
			if (menuButtons[i] != null)
			{
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}

		// This line has no null check, so button 0 must carry a SpriteRenderer.
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

		GameObject newHudDigit;

		// The time digits sit in pairs 14 units apart, with 26 units between pairs, and one unit
		// lower in z than the panel.
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 15, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTime[0] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 29, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTime[1] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 55, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTime[2] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 69, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTime[3] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 95, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTime[4] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfTimePanel.transform.position.x + 109, pfTimePanel.transform.position.y, pfTimePanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTime[5] = newHudDigit.GetComponent<FPHudDigit>();


		// One gold gem digit sits at +16 and three crystal digits sit at +80, +94 and +108 from
		// the gems panel.
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfGemsPanel.transform.position.x + 16, pfGemsPanel.transform.position.y, pfGemsPanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudGoldGems[0] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfGemsPanel.transform.position.x + 80, pfGemsPanel.transform.position.y, pfGemsPanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudCrystals[0] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfGemsPanel.transform.position.x + 94, pfGemsPanel.transform.position.y, pfGemsPanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudCrystals[1] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(pfGemsPanel.transform.position.x + 108, pfGemsPanel.transform.position.y, pfGemsPanel.transform.position.z - 1), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudCrystals[2] = newHudDigit.GetComponent<FPHudDigit>();


		// The powerup prefab is read back as FPHudDigit, so it must carry that component; z is
		// fixed at 0.
		newHudDigit = (GameObject)Instantiate(pfHudPowerup, new Vector3(itemSlot[0].transform.position.x, itemSlot[0].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudItemIcon[0] = newHudDigit.GetComponent<FPHudDigit>();

		newHudDigit = (GameObject)Instantiate(pfHudPowerup, new Vector3(itemSlot[1].transform.position.x, itemSlot[1].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudItemIcon[1] = newHudDigit.GetComponent<FPHudDigit>();

		// Until the state is set here, Update's state call does nothing.
		this.state = State_Main;
	}
	/// <summary>
	/// Snaps each button back to its x from Start, keeping y and z, so that UpdateMenuPosition
	/// eases the buttons back in.
	/// </summary>
	public void ResetMenuPosition()
	{
		for (int i = 0; i < buttonCount; i++)
		{
			float posX = startX[i];
			float posY = pfButtons[i].transform.position.y;
			float posZ = pfButtons[i].transform.position.z;

			pfButtons[i].transform.position = new Vector3(posX, posY, posZ);
		}
	}

	void UpdateMenuPosition()
	{
		float speed = 5 * FPStage.frameScale;

		for (int i = 0; i < buttonCount; i++)
		{
			// Each call moves the button 1/speed of the remaining distance. For example, with
			// speed 5, x 400 and target 320, the result is (400*4+320)/5 = 384.
			float posX = (pfButtons[i].transform.position.x * (speed - 1) + targetX[i]) / speed;
			float posY = pfButtons[i].transform.position.y;
			float posZ = pfButtons[i].transform.position.z;

			if (i == menuSelection)
			{
				// The cursor stays 32 units left of the selected button's new x.
				cursor.transform.position = new Vector3(posX - 32, posY, posZ);
			}

			pfButtons[i].transform.position = new Vector3(posX, posY, posZ);
			// Every target is reset to the regular offset first, so a button that lost selection
			// slides back; the selected one is then overridden below.
			targetX[i] = 320 + xOffsetRegular;

			if (i == menuSelection)
			{
				// The text box follows the selected button 144 units to its right and keeps its
				// own z.
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[menuSelection] = 320 + xOffsetSelected;
			}
		}

		// The menu's own y eases toward 0 by the same factor; for example, y 100 becomes 80 at
		// speed 5.
		transform.position = new Vector3(transform.position.x, (transform.position.y * (speed - 1)) / speed, transform.position.z);
	}

	// Update is called once per frame
	void Update()
	{
		// Menu input is not refreshed while paused, but the state still runs.
		if (FPStage.state != FPStageState.STATE_PAUSED)
		{
			FPStage.UpdateMenuInput();
		}

		if (FPStage.objectsRegistered)
		{
			if (state != null)
				state();
		}
	}

	private void State_Main()
	{
		int selectionMinimum = 0;
		int selectionMaximum = 1;

		// This gives 2, used to wrap the selection at either end.
		int selectionCount = 1 + (selectionMaximum - selectionMinimum);

		// The HUD is re-read from save data every frame, so it reflects changes made elsewhere.
		pfCharacterPortrait.SetDigitValue((int)FPSaveManager.character);

		FPPowerup item1 = FPSaveManager.powerups[0];
		FPPowerup item2 = FPSaveManager.powerups[1];

		hudItemIcon[0].SetDigitValue((int)item1);
		hudItemIcon[1].SetDigitValue((int)item2);

		pfText[0].textMesh.text = FPSaveManager.GetItemName(item1);
		pfText[1].textMesh.text = FPSaveManager.GetItemName(item2);

		// An empty item name is shown as a placeholder.
		if(pfText[0].textMesh.text == string.Empty)
		pfText[0].textMesh.text = " -No Item- ";

		if (pfText[1].textMesh.text == string.Empty)
		pfText[1].textMesh.text = " -No Item- ";


		// The record is in hundredths of a second. For example, 12345 gives 2 minutes, 345/100 = 3
		// seconds and 45 centiseconds, shown as digits 0,2,0,3,4,5.
		int minutes = FPSaveManager.timeRecord[stageID] / 6000;
		int seconds = (FPSaveManager.timeRecord[stageID] % 6000) / 100;
		int centis = FPSaveManager.timeRecord[stageID] % 100;
		hudTime[0].SetDigitValue(minutes / 10);
		hudTime[1].SetDigitValue(minutes % 10);
		hudTime[2].SetDigitValue(seconds / 10);
		hudTime[3].SetDigitValue(seconds % 10);
		hudTime[4].SetDigitValue(centis / 10);
		hudTime[5].SetDigitValue(centis % 10);

		// A record of zero or less hides all six digits and shows the blank-record object instead.
		if (FPSaveManager.timeRecord[stageID] <= 0)
		{
            for (int i = 0; i < 6; i++)
            {
				hudTime[i].GetComponent<SpriteRenderer>().enabled = false;
            }
			pfBlankTimeRecord.SetActive(true);
		}
		else
		{
			for (int i = 0; i < 6; i++)
			{
				hudTime[i].GetComponent<SpriteRenderer>().enabled = true;
			}
			pfBlankTimeRecord.SetActive(false);
		}

        // The crystal count is split into three digits; for example, 157 gives 1, 5 and 7.
        int crystals = FPSaveManager.crystalRecord[stageID];

        hudCrystals[0].SetDigitValue(crystals / 100);
		hudCrystals[1].SetDigitValue((crystals / 10) % 10);
		hudCrystals[2].SetDigitValue(crystals % 10);

		// Moving up from 0 gives -1, and adding selectionCount wraps it to 1; moving down from 1
		// wraps to 0 the same way.
		if (FPStage.menuInput.up)
		{
			menuSelection--;
			if (menuSelection < selectionMinimum)
			{
				menuSelection += selectionCount;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE); //Cursor Move
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			if (menuSelection > selectionMaximum)
			{
				menuSelection -= selectionCount;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE); //Cursor Move
		}
		else if (FPStage.menuInput.cancel)
		{
			// Cancel first jumps to the return option and sets a 10-tick wait, so a held cancel
			// does not exit at once. Once on option 1, cancel is handled by the exit check below.
			if (menuSelection < selectionMaximum)
			{
				menuSelection = selectionMaximum;

				genericTimer = 10;

				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE); //Cursor Move
			}
		}

		for (int i = 0; i < buttonCount; i++)
		{
			if (menuButtons[i] != null)
			{
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}
		// menuSelection can reach 1, so at least two buttons are needed here.
		if (menuButtons[menuSelection] != null)
		{
			menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		}

		if (genericTimer > 0)
		{
			genericTimer -= FPStage.deltaTime;
		}
		else
		{
			// Confirm only counts on option 0 after the timer has run out.
			if (FPStage.menuInput.confirm && menuSelection == 0)
			{
				FPStage.checkpointEnabled = false;
				// The timer is reset so that State_Transition can count up from zero.
				genericTimer = 0;
				this.state = State_Transition;

				cursor.optionSelected = true;

				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

				FPAudio.FadeMusic(0.03f);
			}
			else if (menuSelection == 1)
			{
				if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
				{
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);

					// Returning spawns a fresh source menu and removes this one.
					GameObject m = Instantiate(sourceMenu);
					Destroy(gameObject);
				}
			}
		}
		// Positions update after input, so a selection change moves the cursor in the same frame.
		UpdateMenuPosition();
	}

	private void State_Transition()
	{
		// The scene change waits until 30 ticks have accumulated.
		if (genericTimer < 30)
		{
			genericTimer += FPStage.deltaTime;
		}
		else
		{
			FPStage.deltaTime = 1;

			// The scene must contain an object named "Screen Transition" that has an
			// FPScreenTransition component.
			FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			transition.transitionType = FPTransitionTypes.WIPE;
			// This evaluates to a speed of 48.
			transition.transitionSpeed = 0.048f * 1000;
			transition.sceneToLoad = sceneToLoad;
			transition.SetTransitionColor(0, 0, 0);
			transition.BeginTransition();

			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);

			// Disabling this component stops Update, so the transition begins only once.
			enabled = false;
		}
	}
}
