/*
 * Runs a menu for rebinding nine actions, each with three input slots shown as an icon plus a text
 * label. Start builds a new KeyMapping from each entry of InputControl's key list and lays out the
 * grid. Update then calls whichever method is stored in state: State_Main moves a row and column
 * cursor, State_ChangeKey waits for a new input for the chosen slot, and State_Confirm offers
 * okay, cancel or defaults. Edits land in the keyMapping array and reach InputControl only through
 * Action_SaveControls. genericTimer is shared by all three states as a delay before confirm or
 * cancel is acted on.
 */
using UnityEngine;

public class MenuControls : MonoBehaviour {
	/// <summary>
	/// Called once per Update; while it is null, Update does nothing.
	/// </summary>
	public FPObjectState state;

	[Header("Prefabs")]
	public MenuText pfText;
	public FPHudDigit pfButton;

	/// <summary>
	/// One right-aligned action name per row.
	/// </summary>
	private MenuText[] pfButtonNames;
	public GameObject pfTextbox;

	public GameObject pfOkay;
	public GameObject pfCancel;
	public GameObject pfDefault;
	public MenuText pfDescription;
	public Sprite[] rowSprite;
	public Sprite[] highlightSprite;
	public Sprite[] okaySprite;
	public Sprite[] cancelSprite;
	public Sprite[] defaultSprite;
	public string[] buttonNames;
	public GameObject buttonHighlight;

	/// <summary>
	/// Three slots per row, indexed row * 3 + column, where column 0 is primary, 1 is secondary and
	/// 2 is third; pfButtonIconLabel uses the same indexing.
	/// </summary>
	private FPHudDigit[] pfButtonIcons;
	private MenuText[] pfButtonIconLabel;
	public GameObject[] pfBgRow;

	[Header("Settings Menu")]
	public MenuSettings settingsMenu;

	/// <summary>
	/// Nine entries, which Action_SaveControls writes back under nine fixed action names.
	/// </summary>
	private KeyMapping[] keyMapping;
	private float buttonOffsetX;
	private float buttonOffsetY;
	/// <summary>
	/// While positive, counts down by FPStage.deltaTime, and confirm or cancel are ignored in every
	/// state.
	/// </summary>
	private float genericTimer;
	/// <summary>
	/// Number of entries read from the key list; State_Main uses it as the row count for wrapping.
	/// </summary>
	private int totalButtons;
	private int selectedRow;
	private int selectedColumn;
	private int selectedOption;
	/// <summary>
	/// Counts up to 60, then rolls over and takes one from controlSecondsLeft.
	/// </summary>
	private float controlTimer;
	private int controlSecondsLeft;

	private void Start() {
		pfButtonNames = new MenuText[buttonNames.Length];
		pfButtonIcons = new FPHudDigit[buttonNames.Length * 3];
		pfButtonIconLabel = new MenuText[buttonNames.Length * 3];
		// The layout loop below runs over all nine entries, so the key list must fill every entry
		// and buttonNames must hold at least nine names.
		keyMapping = new KeyMapping[9];

		System.Collections.ObjectModel.ReadOnlyCollection<KeyMapping> keyList = InputControl.getKeysList();

		// Row 0 sits at y -88 and each later row 24 lower, which is the same formula State_Main
		// uses to place the highlight.
		buttonOffsetY = -88.0f;

		foreach (KeyMapping keyboardMapping in keyList) {
			keyMapping[totalButtons] = new KeyMapping(keyboardMapping);

			totalButtons += 1;
		}

		for (int i = 0; i < keyMapping.Length; i++) {
			//Icon
			pfButtonIcons[i * 3] = Instantiate(pfButton);
			pfButtonIcons[i * 3].transform.parent = transform;
			pfButtonIcons[i * 3].transform.position = new Vector3(224, buttonOffsetY);
			//Text
			pfButtonIconLabel[i * 3] = Instantiate(pfText);
			pfButtonIconLabel[i * 3].transform.parent = transform;
			pfButtonIconLabel[i * 3].transform.position = new Vector3(224, buttonOffsetY);

			ButtonGraphic(keyMapping[i].primaryInput.ToString(), i * 3);

			//Icon
			pfButtonIcons[i * 3 + 1] = Instantiate(pfButton);
			pfButtonIcons[i * 3 + 1].transform.parent = transform;
			pfButtonIcons[i * 3 + 1].transform.position = new Vector3(304, buttonOffsetY);
			//Text
			pfButtonIconLabel[i * 3 + 1] = Instantiate(pfText);
			pfButtonIconLabel[i * 3 + 1].transform.parent = transform;
			pfButtonIconLabel[i * 3 + 1].transform.position = new Vector3(304, buttonOffsetY);

			ButtonGraphic(keyMapping[i].secondaryInput.ToString(), i * 3 + 1);

			//Icon
			pfButtonIcons[i * 3 + 2] = Instantiate(pfButton);
			pfButtonIcons[i * 3 + 2].transform.parent = transform;
			pfButtonIcons[i * 3 + 2].transform.position = new Vector3(384, buttonOffsetY);
			//Text
			pfButtonIconLabel[i * 3 + 2] = Instantiate(pfText);
			pfButtonIconLabel[i * 3 + 2].transform.parent = transform;
			pfButtonIconLabel[i * 3 + 2].transform.position = new Vector3(384, buttonOffsetY);

			ButtonGraphic(keyMapping[i].thirdInput.ToString(), i * 3 + 2);

			//Name
			pfButtonNames[i] = Instantiate(pfText);
			pfButtonNames[i].transform.parent = transform;
			pfButtonNames[i].transform.position = new Vector3(164, buttonOffsetY);
			pfButtonNames[i].GetComponent<TextMesh>().text = buttonNames[i];
			pfButtonNames[i].GetComponent<TextMesh>().anchor = TextAnchor.MiddleRight;
			pfButtonNames[i].GetComponent<TextMesh>().alignment = TextAlignment.Right;

			buttonOffsetY -= 24.0f;
		}

		// Assigned only after every slot exists, so no state runs against empty arrays.
		state = State_Main;
	}

	/// <summary>
	/// Sets slot i's icon frame and label from an input's text, and the first matching test wins.
	/// Directions and joystick axes get an arrow frame with no label. Any other name has its
	/// joystick prefix removed and is shown as text.
	/// </summary>
	private void ButtonGraphic(string name, int i) {
		if (name.Contains("Up")) {
			pfButtonIcons[i].SetDigitValue(1);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else if (name.Contains("Down")) {
			pfButtonIcons[i].SetDigitValue(2);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else if (name.Contains("Left") && !name.Contains("S") && !name.Contains("C")) {
			pfButtonIcons[i].SetDigitValue(3);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else if (name.Contains("Right") && !name.Contains("S") && !name.Contains("C")) {
			pfButtonIcons[i].SetDigitValue(4);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else if (name.Contains("Axis 1 (+)")) {
			pfButtonIcons[i].SetDigitValue(6);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else if (name.Contains("Axis 1 (-)")) {
			pfButtonIcons[i].SetDigitValue(8);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else if (name.Contains("Axis 2 (+)")) {
			pfButtonIcons[i].SetDigitValue(9);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else if (name.Contains("Axis 2 (-)")) {
			pfButtonIcons[i].SetDigitValue(7);
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = string.Empty;
		} else {
			string buttonName = name;

			// Each pattern ends in a space, so "Joystick 1 " cannot match inside "Joystick 10 ".
			// The last line strips the prefix when no number follows.
			buttonName = buttonName.Replace("Joystick 1 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 2 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 3 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 4 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 5 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 6 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 7 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 8 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 9 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 10 ", string.Empty);
			buttonName = buttonName.Replace("Joystick 11 ", string.Empty);
			buttonName = buttonName.Replace("Joystick ", string.Empty);

			// A long name shrinks the label below, so the scale is reset each time or a reused
			// slot would stay small.
			pfButtonIconLabel[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// Frame 0 stays only for names that match no branch, e.g. a one-character name such as
			// "Z", shown at full scale.
			pfButtonIcons[i].SetDigitValue(0);

			// E.g. "Joystick 1 Button 3" becomes "Button 3" after the prefix pass, then "3" here,
			// with frame 13.
			if (buttonName.Contains("Button") && !buttonName.Contains("Mouse")) {
				buttonName = buttonName.Replace("Button ", string.Empty);

				pfButtonIcons[i].SetDigitValue(13);
			} else if (buttonName.Contains("Mouse")) {
				buttonName = buttonName.Replace("Button ", string.Empty);
				// E.g. "Mouse0" becomes " 0".
				buttonName = buttonName.Replace("Mouse", " ");

				pfButtonIcons[i].SetDigitValue(11);
			} else if (buttonName.Contains("None")) {
				pfButtonIcons[i].SetDigitValue(12);
				buttonName = " ";
			} else if (buttonName.Length > 1) {
				pfButtonIcons[i].SetDigitValue(10);
				pfButtonIconLabel[i].transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
			}

			pfButtonIconLabel[i].GetComponent<TextMesh>().text = buttonName;
		}
	}

	private void Update () {
		// Menu input is refreshed only while the stage isn't paused.
		if (FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}

		if (FPStage.objectsRegistered && state != null) {
			state();
		}
	}

	private void State_Main() {
		// Columns 0 to 2 are binding slots. Column 3 is the way into the confirm options, entered
		// by moving right from column 2 or left from column 0.
		int totalColumns = 4;

		//Select and highlight the option
		if (FPStage.menuInput.down) {
			selectedRow = (selectedRow + 1) % totalButtons;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.up) {
			// Adding totalButtons keeps the operand non-negative, e.g. up from row 0 with 9 rows
			// gives (0 + 9 - 1) % 9 = 8.
			selectedRow = (selectedRow + totalButtons - 1) % totalButtons;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.right) {
			selectedColumn = (selectedColumn + 1) % totalColumns;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.left) {
			selectedColumn = (selectedColumn + totalColumns - 1) % totalColumns;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		buttonHighlight.GetComponent<SpriteRenderer>().enabled = true;
		// E.g. row 2, column 1 gives (304, -136), over the icon Start placed for that slot.
		buttonHighlight.transform.position = new Vector3(224 + (selectedColumn * 80), -88 - (selectedRow * 24));

		for (int i = 0; i < pfBgRow.Length; i++) {
			if (i == selectedRow) {
				pfBgRow[i].GetComponent<SpriteRenderer>().sprite = rowSprite[1];
			} else {
				pfBgRow[i].GetComponent<SpriteRenderer>().sprite = rowSprite[0];
			}
		}

		// Checked every frame, so reaching column 3 switches to State_Confirm with Okay
		// preselected.
		if (selectedColumn == 3) {
			selectedOption = 0;
			state = State_Confirm;
			buttonHighlight.GetComponent<SpriteRenderer>().enabled = false;
		}

		if (genericTimer > 0.0f) {
			genericTimer -= FPStage.deltaTime;
		} else if (FPStage.menuInput.confirm) {
			buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[1];

			genericTimer = 10.0f;
			controlSecondsLeft = 9;
			controlTimer = 0.0f;

			state = State_ChangeKey;

			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			// Returns before the description is set, because State_ChangeKey replaces it with the
			// countdown text.
			return;
		} else if (FPStage.menuInput.cancel) {
			genericTimer = 10.0f;
			selectedOption = 1;

			state = State_Confirm;
			buttonHighlight.GetComponent<SpriteRenderer>().enabled = false;
		}

		// Uses paragraph entries 0 to 8 for the rows; State_Confirm uses entries 9 to 11.
		pfDescription.textMesh.text = pfDescription.paragraph[selectedRow];
	}

	private void State_ChangeKey() {
		if (genericTimer > 0.0f) {
			genericTimer -= FPStage.deltaTime;
		} else {
			controlTimer += FPStage.deltaTime;

			if (controlTimer >= 60.0f) {
				controlTimer = 0.0f;
				// controlSecondsLeft starts at 9, so the timeout branch below fires after nine
				// rollovers of 60.
				controlSecondsLeft -= 1;
			}

			pfDescription.textMesh.text = "Wait " + controlSecondsLeft + " seconds to clear.";

			CustomInput input = InputControl.currentInput(true, false);

			if (input != null) {
				// An unmodified Escape empties the slot in columns 1 and 2 only; in column 0
				// Action_SetInput isn't called, so the primary binding stays.
				if (input.modifiers == KeyModifier.NoModifier && input is KeyboardInput && ((KeyboardInput)input).key == KeyCode.Escape) {
					if (selectedColumn > 0) {
						Action_SetInput(new KeyboardInput());
					}

					buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[0];
					genericTimer = 10.0f;

					state = State_Main;

					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				} else {
					// Any other input, modifiers included, becomes the binding for the selected
					// slot.
					Action_SetInput(input);

					buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[0];
					genericTimer = 10.0f;

					state = State_Main;

					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			} else if (controlSecondsLeft <= 0) {
				if (selectedColumn > 0) {
					Action_SetInput(new KeyboardInput());
				}

				buttonHighlight.GetComponent<SpriteRenderer>().sprite = highlightSprite[0];
				genericTimer = 10.0f;

				state = State_Main;

				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
		}
	}

	private void State_Confirm() {
		// Option 0 is Okay, 1 is Cancel and 2 is Default; the description shown is paragraph entry
		// 9 plus the option.
		int totalOptions = 3;

		// All sprites are reset each frame, and the switch below then marks only the selected
		// option.
		pfOkay.GetComponent<SpriteRenderer>().sprite = okaySprite[0];
		pfCancel.GetComponent<SpriteRenderer>().sprite = cancelSprite[0];
		pfDefault.GetComponent<SpriteRenderer>().sprite = defaultSprite[0];

		for (int i = 0; i < pfBgRow.Length; i++) {
			pfBgRow[i].GetComponent<SpriteRenderer>().sprite = rowSprite[0];
		}

		pfDescription.textMesh.text = pfDescription.paragraph[9 + selectedOption];

		//Select and highlight the confirmation
		if (FPStage.menuInput.down) {
			selectedOption = (selectedOption + 1) % totalOptions;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.up) {
			selectedOption = (selectedOption + totalOptions - 1) % totalOptions;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}

		// Leaving sideways matches the column wrap: right goes on to column 0 and left goes back
		// to column 2.
		if (FPStage.menuInput.right) {
			pfTextbox.GetComponent<SpriteRenderer>().enabled = false;
			selectedColumn = 0;

			state = State_Main;

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			return;
		} else if (FPStage.menuInput.left) {
			pfTextbox.GetComponent<SpriteRenderer>().enabled = false;
			selectedColumn = 2;

			state = State_Main;

			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			return;
		}

		switch (selectedOption) {
		case 0:
			pfOkay.GetComponent<SpriteRenderer>().sprite = okaySprite[1];

			pfTextbox.transform.position = new Vector3(pfTextbox.transform.position.x, pfOkay.transform.position.y, pfTextbox.transform.position.z);
			pfTextbox.GetComponent<SpriteRenderer>().enabled = true;
			break;
		case 1:
			pfCancel.GetComponent<SpriteRenderer>().sprite = cancelSprite[1];

			pfTextbox.transform.position = new Vector3(pfTextbox.transform.position.x, pfCancel.transform.position.y, pfTextbox.transform.position.z);
			pfTextbox.GetComponent<SpriteRenderer>().enabled = true;
			break;
		case 2:
			pfDefault.GetComponent<SpriteRenderer>().sprite = defaultSprite[1];

			pfTextbox.transform.position = new Vector3(pfTextbox.transform.position.x, pfDefault.transform.position.y, pfTextbox.transform.position.z);
			pfTextbox.GetComponent<SpriteRenderer>().enabled = true;
			break;
		}

		if (genericTimer > 0.0f) {
			genericTimer -= FPStage.deltaTime;
		} else if (FPStage.menuInput.confirm || (selectedOption == 1 && FPStage.menuInput.cancel)) {
			switch (selectedOption) {
				case 0:
					// The edited bindings reach InputControl only here. Then this menu is replaced
					// by a new settings menu.
					Action_SaveControls();

					Instantiate(settingsMenu);
					Destroy(gameObject);
					break;
				case 1:
					// Leaves without calling Action_SaveControls, so edits in keyMapping are
					// dropped along with this object.
					Instantiate(settingsMenu);
					Destroy(gameObject);
					break;
				case 2:
					// Stays on this screen; the defaults are kept only if Okay is chosen
					// afterwards.
					Action_DefaultControls();
					break;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}
	}

	/// <summary>
	/// Stores input in the selected row and column, then redraws that slot with the same row * 3 +
	/// column index Start used.
	/// </summary>
	private void Action_SetInput(CustomInput input) {
		switch (selectedColumn) {
			case 0:
				if (input != null) {
					keyMapping[selectedRow].primaryInput = input;
				}

				ButtonGraphic(input.ToString(), selectedRow * 3);
				break;
			case 1:
				keyMapping[selectedRow].secondaryInput = input;
				ButtonGraphic(input.ToString(), selectedRow * 3 + 1);
				break;
			case 2:
				keyMapping[selectedRow].thirdInput = input;
				ButtonGraphic(input.ToString(), selectedRow * 3 + 2);
				break;
		}
	}

	private void Action_SaveControls() {
		// Row i is saved under a fixed name, from row 0 as Up to row 8 as Pause, so the key list's
		// order has to follow the same sequence.
		InputControl.setKey("Up", keyMapping[0].primaryInput, keyMapping[0].secondaryInput, keyMapping[0].thirdInput);
		InputControl.setKey("Down", keyMapping[1].primaryInput, keyMapping[1].secondaryInput, keyMapping[1].thirdInput);
		InputControl.setKey("Left", keyMapping[2].primaryInput, keyMapping[2].secondaryInput, keyMapping[2].thirdInput);
		InputControl.setKey("Right", keyMapping[3].primaryInput, keyMapping[3].secondaryInput, keyMapping[3].thirdInput);
		InputControl.setKey("Jump", keyMapping[4].primaryInput, keyMapping[4].secondaryInput, keyMapping[4].thirdInput);
		InputControl.setKey("Attack", keyMapping[5].primaryInput, keyMapping[5].secondaryInput, keyMapping[5].thirdInput);
		InputControl.setKey("Special", keyMapping[6].primaryInput, keyMapping[6].secondaryInput, keyMapping[6].thirdInput);
		InputControl.setKey("Guard", keyMapping[7].primaryInput, keyMapping[7].secondaryInput, keyMapping[7].thirdInput);
		InputControl.setKey("Pause", keyMapping[8].primaryInput, keyMapping[8].secondaryInput, keyMapping[8].thirdInput);

		Controls.save();
	}

	/// <summary>
	/// Rewrites all three columns of all nine rows in keyMapping only; nothing reaches InputControl
	/// until Okay saves.
	/// </summary>
	private void Action_DefaultControls() {
		keyMapping[0].primaryInput = new KeyboardInput(KeyCode.UpArrow);
		keyMapping[1].primaryInput = new KeyboardInput(KeyCode.DownArrow);
		keyMapping[2].primaryInput = new KeyboardInput(KeyCode.LeftArrow);
		keyMapping[3].primaryInput = new KeyboardInput(KeyCode.RightArrow);
		keyMapping[4].primaryInput = new KeyboardInput(KeyCode.Z);
		keyMapping[5].primaryInput = new KeyboardInput(KeyCode.X);
		keyMapping[6].primaryInput = new KeyboardInput(KeyCode.C);
		keyMapping[7].primaryInput = new KeyboardInput(KeyCode.Space);
		keyMapping[8].primaryInput = new KeyboardInput(KeyCode.Return);

		keyMapping[0].secondaryInput = new JoystickInput(JoystickAxis.Axis2Negative);
		keyMapping[1].secondaryInput = new JoystickInput(JoystickAxis.Axis2Positive);
		keyMapping[2].secondaryInput = new JoystickInput(JoystickAxis.Axis1Negative);
		keyMapping[3].secondaryInput = new JoystickInput(JoystickAxis.Axis1Positive);
		keyMapping[4].secondaryInput = new JoystickInput(JoystickButton.Button2);
		keyMapping[5].secondaryInput = new JoystickInput(JoystickButton.Button1);
		keyMapping[6].secondaryInput = new JoystickInput(JoystickButton.Button3);
		keyMapping[7].secondaryInput = new JoystickInput(JoystickButton.Button4);
		keyMapping[8].secondaryInput = new JoystickInput(JoystickButton.Button10);

		keyMapping[0].thirdInput = new KeyboardInput(KeyCode.W);
		keyMapping[1].thirdInput = new KeyboardInput(KeyCode.S);
		keyMapping[2].thirdInput = new KeyboardInput(KeyCode.A);
		keyMapping[3].thirdInput = new KeyboardInput(KeyCode.D);
		keyMapping[4].thirdInput = new KeyboardInput(KeyCode.Mouse1);
		keyMapping[5].thirdInput = new KeyboardInput(KeyCode.Mouse0);
		keyMapping[6].thirdInput = new KeyboardInput(KeyCode.Mouse2);
		// Guard and Pause get an empty KeyboardInput in the third column.
		keyMapping[7].thirdInput = new KeyboardInput();
		keyMapping[8].thirdInput = new KeyboardInput();

		// Redraws every slot and name so the grid shows the new values at once.
		for (int i = 0; i < keyMapping.Length; i++) {
			ButtonGraphic(keyMapping[i].primaryInput.ToString(), i * 3);
			ButtonGraphic(keyMapping[i].secondaryInput.ToString(), i * 3 + 1);
			ButtonGraphic(keyMapping[i].thirdInput.ToString(), i * 3 + 2);

			pfButtonNames[i].GetComponent<TextMesh>().text = buttonNames[i];
		}
	}
}
