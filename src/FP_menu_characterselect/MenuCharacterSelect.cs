/*
 * Runs a character select menu as a small state machine. Update calls whichever method the state
 * delegate holds: first choosing among four characters, then a yes/no confirmation with an info
 * panel, then a hand-off that spawns the next menu and destroys this one. Cancel from selection
 * spawns the source menu instead. Start must run first, because it records the origins the states
 * ease toward and builds the info panel's button icons. Most movement uses
 * (current*(size-1)+target)/size, which covers 1/size of the remaining gap each frame; with size
 * 5, a value at 0 heading for 100 goes to 20, then 36.
 */
using UnityEngine;
using System;

public class MenuCharacterSelect : MonoBehaviour {
	// State, use state machines to execute code!
	public FPObjectState state;
	// Style
	public int character;
	public MenuCharacterWheel[] characterSprites;
	// Nameplate
	[Header("Character Name Label")]
	public GameObject nameLabel;
	public Sprite[] nameLabelSprites;
	/// <summary>
	/// Start-time positions that the select state eases back to.
	/// </summary>
	Vector3 nameLabelOrigin;
	Renderer nameLabelRenderer;
	[Header("Ring")]
	public GameObject[] ring;
	/// <summary>
	/// Found with GetComponentInParent, so a renderer on the ring itself or on a parent is used;
	/// State_Flash swaps their materials.
	/// </summary>
	Renderer[] ringRenderer;
	Vector3[] ringOrigin;
	// Arrows
	[Header("Arrows")]
	public GameObject rightArrow;
	Vector3 rightArrowOrigin;
	public GameObject leftArrow;
	Vector3 leftArrowOrigin;
	// Timer
	float genericTimer;
	// Info Panel
	[Header("Info Panel")]
	public GameObject infoPanel;
	public FPHudDigit characterIcon;
	float lifeIconBlinkTimer;
	public MenuText[] infoText;
	// Info Panel - Buttons
	[Header("Info Panel Buttons")]
	public MenuText pfText;
	public FPHudDigit pfButton;
	public GameObject[] buttonPlaceholders;
	/// <summary>
	/// Built in Start, one icon and one text label per placeholder. Both are parented to the info
	/// panel so they move with it.
	/// </summary>
	FPHudDigit[] pfButtonIcons;
	MenuText[] pfButtonIconLabel;
	string[] pfButtonType;
	// Confirmation Box
	[Header("Confirmation Box")]
	public MenuCursor cursor;
	public GameObject highlight;
	public GameObject[] confirmationLabels;
	
	/// <summary>
	/// 0 targets the first confirmation label (accept), 1 the second (back to selection).
	/// </summary>
	int selectedOption = 0;
	// Menus
	[Header("Menus")]
	public GameObject nextMenu;
	public GameObject sourceMenu;
	// MonoBehaviour
	// Start is called before the first frame update
	void Start ( ) {
		// Player 1 Style - Info Panel
		pfButtonIcons = new FPHudDigit[buttonPlaceholders.Length];
		pfButtonIconLabel = new MenuText[buttonPlaceholders.Length];
		pfButtonType = new string[buttonPlaceholders.Length];
		// Only the first three slots get a name (jump, attack, special), so the loop below expects
		// exactly three placeholders.
		pfButtonType[0] = Controls.buttons.jump.primaryInput.ToString();
		pfButtonType[1] = Controls.buttons.attack.primaryInput.ToString();
		pfButtonType[2] = Controls.buttons.special.primaryInput.ToString();
		for (int i = 0; i < buttonPlaceholders.Length; i ++ ) {
			pfButtonIcons[i] = Instantiate(pfButton) as FPHudDigit;
			pfButtonIcons[i].transform.parent = infoPanel.transform;
			// X and Y copy the placeholder and Z is forced to 0; the placeholder is then hidden.
			pfButtonIcons[i].transform.position = new Vector3(buttonPlaceholders[i].transform.position.x, buttonPlaceholders[i].transform.position.y, 0);
			pfButtonIconLabel[i] = Instantiate(pfText) as MenuText;
			pfButtonIconLabel[i].transform.parent = infoPanel.transform;
			pfButtonIconLabel[i].transform.position = new Vector3(buttonPlaceholders[i].transform.position.x, buttonPlaceholders[i].transform.position.y, 0);
			ButtonGraphic(pfButtonType[i], i);
			buttonPlaceholders[i].SetActive(false);
		}
		nameLabelOrigin = nameLabel.transform.position;
		rightArrowOrigin = rightArrow.transform.position;
		leftArrowOrigin = leftArrow.transform.position;
		ringOrigin = new Vector3[ring.Length];
		ringRenderer = new Renderer[ring.Length];
		for (int i = 0; i < ring.Length; i ++ ) {
			ringOrigin[i] = ring[i].transform.position;
			// Rings start 200 units below their origin so the select state slides them up into
			// place.
			ring[i].transform.position += new Vector3(0, -200, 0);
			ringRenderer[i] = ring[i].GetComponentInParent<Renderer>();
		}
		nameLabelRenderer = nameLabel.GetComponentInParent<Renderer>();
		state = State_SelectCharacter;
	}
	/// <summary>
	/// Chooses an icon frame for a control name and, for names that are neither a direction nor an
	/// axis, writes a shortened text label. Checks run in order, so the first match wins.
	/// </summary>
	void ButtonGraphic (string name, int i) {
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
			// Numbered joystick prefixes are stripped whole before the bare "Joystick " is
			// removed. "Joystick 1 " cannot match inside "Joystick 10 " because a space must
			// follow the digit. For example, "Joystick 2 Button 5" becomes "Button 5", then "5"
			// with frame 13.
			string buttonName = name;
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
			// A single-character name keeps frame 0 and this label scale; a longer unmatched name
			// gets frame 10 and a narrower label.
			pfButtonIconLabel[i].transform.localScale = new Vector3(1, 0.25f, 1);
			pfButtonIcons[i].SetDigitValue(0);
			if (buttonName.Contains("Button") && !buttonName.Contains("Mouse")) {
				buttonName = buttonName.Replace("Button ", string.Empty);
				pfButtonIcons[i].SetDigitValue(13);
			} else if (buttonName.Contains("Mouse")) {
				buttonName = buttonName.Replace("Button ", string.Empty);
				buttonName = buttonName.Replace("Mouse", " ");
				pfButtonIcons[i].SetDigitValue(11);
			} else if (buttonName.Contains("None")) {
				pfButtonIcons[i].SetDigitValue(12);
				buttonName = " ";
			} else if (buttonName.Length > 1) {
				pfButtonIcons[i].SetDigitValue(10);
				pfButtonIconLabel[i].transform.localScale = new Vector3(0.6f, 0.15f, 1);
			}
			pfButtonIconLabel[i].GetComponent<TextMesh>().text = buttonName;
		}
	}
	void Update ( ) {
		// Menu input is refreshed only while the stage is not paused. States run only once stage
		// objects are registered, and a null state leaves the menu idle.
		if (FPStage.state != FPStageState.STATE_PAUSED)
			FPStage.UpdateMenuInput();
		if (FPStage.objectsRegistered == true) {
			if (state != null)
				state();
		}
	}
	// Select Character
	void State_SelectCharacter ( ) {
		genericTimer += FPStage.deltaTime;
		// A larger frameScale gives a larger divisor and so a smaller step per frame.
		float size = 5.0f * FPStage.frameScale;
		for (int i = 0; i < characterSprites.Length; i ++ ) {
			// Wheel start positions drift toward (320, -160). Rings, name label and info panel (x
			// 704) ease toward their own targets with the same step.
			characterSprites[i].startPosition.y = (characterSprites[i].startPosition.y * (size - 1.0f) - 160) / size;
			characterSprites[i].startPosition.x = (characterSprites[i].startPosition.x * (size - 1.0f) + 320) / size;
		}
		for (int i = 0; i < ring.Length; i ++ ) {
			ring[i].transform.position = new Vector3(ring[i].transform.position.x, (ring[i].transform.position.y * (size - 1.0f) + ringOrigin[i].y) / size, ring[i].transform.position.z);
		}
		Vector3 namePosition = nameLabel.transform.position;
		Vector3 namePositionOrigin = nameLabelOrigin;
		nameLabel.transform.position = new Vector3((namePosition.x * (size - 1.0f) + namePositionOrigin.x) / size,
		                                           (namePosition.y * (size - 1.0f) + namePositionOrigin.y) / size,
		                                           namePosition.z);
		Vector3 infoPanelPosition = infoPanel.transform.position;
		Vector3 infoPanelPositionOrigin = new Vector3(704, 0, 0);
		infoPanel.transform.position = new Vector3((infoPanelPosition.x * (size - 1.0f) + infoPanelPositionOrigin.x) / size,
		                                            infoPanelPosition.y,
		                                            infoPanelPosition.z);
		// A pressed arrow is pushed 32 units outward below and glides back at 2 units per time
		// step. Max and Min stop it exactly at its origin.
		if (rightArrow.transform.position.x > rightArrowOrigin.x) {
			float x = Mathf.Max(rightArrow.transform.position.x - 2.0f * FPStage.deltaTime, rightArrowOrigin.x);
			float y = rightArrowOrigin.y;
			float z = rightArrowOrigin.z;
			rightArrow.transform.position = new Vector3(x, y, z);
		}
		if (leftArrow.transform.position.x < leftArrowOrigin.x) {
			float x = Mathf.Min(leftArrow.transform.position.x + 2.0f * FPStage.deltaTime, leftArrowOrigin.x);
			float y = leftArrowOrigin.y;
			float z = leftArrowOrigin.z;
			leftArrow.transform.position = new Vector3(x, y, z);
		}
		if (FPStage.menuInput.right == true) {
			rightArrow.transform.position = new Vector3(rightArrowOrigin.x + 32.0f, rightArrowOrigin.y, rightArrowOrigin.z);
			// Wraps 3 to 0, and 0 to 3 below. On a wrap, every wheel sprite's rotation shifts by a
			// full 360 degrees in the matching direction.
			character += 1;
			if (character > 3) {
				character = 0;
				for (int i = 0; i < characterSprites.Length; i ++ ) {
					characterSprites[i].rotation -= 360;
				}
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.left == true) {
			leftArrow.transform.position = new Vector3(leftArrowOrigin.x - 32.0f, leftArrowOrigin.y, leftArrowOrigin.z);
			character -= 1;
			if (character < 0) {
				character = 3;
				for (int i = 0; i < characterSprites.Length; i ++ ) {
					characterSprites[i].rotation += 360;
				}
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		// Set every frame, so the label always matches character.
		nameLabel.GetComponent<SpriteRenderer>().sprite = nameLabelSprites[character];
		// Confirm snaps the arrows back to their origins and starts with the accept option
		// selected.
		if (genericTimer > 15.0f && FPStage.menuInput.confirm == true) {
			genericTimer = 0;
			rightArrow.transform.position = rightArrowOrigin;
			leftArrow.transform.position = leftArrowOrigin;
			selectedOption = 0;
			state = State_CharacterConfirm;
			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
		}
		if (genericTimer > 15.0f && FPStage.menuInput.cancel == true) {
			// Return to the previous menu!
			Instantiate(sourceMenu);
			// Destroy takes effect at the end of the frame, so the source menu already exists when
			// this one goes.
			Destroy(gameObject);
		}
	}
	// Confirm
	void State_CharacterConfirm ( ) {
		genericTimer += FPStage.deltaTime;
		// Arrows are hidden while confirming and re-enabled on either path back to selection.
		rightArrow.GetComponent<SpriteRenderer>().enabled = false;
		leftArrow.GetComponent<SpriteRenderer>().enabled = false;
		Action_ShowInfoPanel();
		for (int i = 0; i < infoText.Length; i ++ ) {
			infoText[i].textMesh.text = infoText[i].paragraph[character];
		}
		// Blink timer climbs by 0.5 per time step. At 6 it jumps to a random value between -150
		// and -60, which gives a pause before the next blink.
		lifeIconBlinkTimer += 0.5f * FPStage.deltaTime;
		if (lifeIconBlinkTimer >= 6.0f) {
			lifeIconBlinkTimer = UnityEngine.Random.Range(-150f, -60f);
		}
		switch (character) {
			case 0:
				// Each character owns three icon frames starting at 0, 3, 6 or 9, and (int)timer %
				// 3 cycles through them. During the pause a negative remainder is clamped to the
				// base frame. For character 1, timer 4.5 gives 4 % 3 = 1, so frame 4; timer -2.5
				// gives -2, and Max(3, 1) holds frame 3.
				characterIcon.SetDigitValue(Mathf.Max(0, ((int)lifeIconBlinkTimer % 3)));
				
				break;
			case 1:
				characterIcon.SetDigitValue(Mathf.Max(3, 3 + ((int)lifeIconBlinkTimer % 3)));
				
				break;
			case 2:
				characterIcon.SetDigitValue(Mathf.Max(6, 6 + ((int)lifeIconBlinkTimer % 3)));
				
				break;
			case 3:
				characterIcon.SetDigitValue(Mathf.Max(9, 9 + ((int)lifeIconBlinkTimer % 3)));
				
				break;
		}
		if (FPStage.menuInput.up == true || FPStage.menuInput.down == true) {
			// Up and down both toggle between the two options, so confirmationLabels needs two
			// entries.
			selectedOption = (selectedOption + 1) % 2;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		// Cursor and highlight keep their X and Z and take the selected label's Y.
		cursor.transform.position = new Vector3(cursor.transform.position.x, confirmationLabels[selectedOption].transform.position.y, cursor.transform.position.z);
		highlight.transform.position = new Vector3(highlight.transform.position.x, confirmationLabels[selectedOption].transform.position.y, highlight.transform.position.z);
		if (genericTimer > 15.0f && FPStage.menuInput.confirm == true) {
			switch (selectedOption) {
				case 0:
					genericTimer = 0;
					cursor.optionSelected = true;
					// Maps 0 to 3 onto FPCharacterID; this order must match the name sprites and
					// info paragraphs.
					switch (character) {
						case 0:
							FPSaveManager.character = FPCharacterID.LILAC;
							break;
						case 1:
							FPSaveManager.character = FPCharacterID.CAROL;
							break;
						case 2:
							FPSaveManager.character = FPCharacterID.MILLA;
							break;
						case 3:
							FPSaveManager.character = FPCharacterID.NEERA;
							break;
					}
					state = State_Go;
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					
					break;
				case 1:
					genericTimer = 0;
					rightArrow.GetComponent<SpriteRenderer>().enabled = true;
					leftArrow.GetComponent<SpriteRenderer>().enabled = true;
					state = State_SelectCharacter;
					
					break;
			}
		}
		// Cancel returns to selection just like the second option, keeping the current character.
		if (genericTimer > 15.0f && FPStage.menuInput.cancel == true) {
			genericTimer = 0;
			rightArrow.GetComponent<SpriteRenderer>().enabled = true;
			leftArrow.GetComponent<SpriteRenderer>().enabled = true;
			state = State_SelectCharacter;
		}
	}
	// Move Forward
	void State_Go ( ) {
		genericTimer += FPStage.deltaTime;
		// Size 10 halves the step used in selection, so the exit motion is slower.
		float size = 10.0f * FPStage.frameScale;
		// While the cursor's timer is above zero, the confirm layout holds and the highlight
		// pulses. Once it reaches zero, the highlight turns white and the chosen sprite, name
		// label (toward 920, -56) and panel (toward x 800) slide off.
		if (cursor.timer <= 0.0f) {
			highlight.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
			for (int i = 0; i < characterSprites.Length; i ++ ) {
				// Only the chosen wheel sprite moves, toward x -300.
				if (i == character)
					characterSprites[i].startPosition.x = (characterSprites[i].startPosition.x * (size - 1.0f) - 300) / size;
			}
			Vector3 namePosition = nameLabel.transform.position;
			Vector3 namePositionOrigin = new Vector3(920, -56, 0);
			nameLabel.transform.position = new Vector3((namePosition.x * (size - 1.0f) + namePositionOrigin.x) / size,
			                                           (namePosition.y * (size - 1.0f) + namePositionOrigin.y) / size,
			                                           namePosition.z);
			Vector3 infoPanelPosition = infoPanel.transform.position;
			Vector3 infoPanelPositionOrigin = new Vector3(800, 0, 0);
			infoPanel.transform.position = new Vector3((infoPanelPosition.x * (size - 1.0f) + infoPanelPositionOrigin.x) / size,
													   infoPanelPosition.y,
													   infoPanelPosition.z);
		} else {
			Action_ShowInfoPanel();
			// The sine of genericTimer*120 degrees has a period of 3 time units. It sweeps red and
			// green from 0 to 1 over a fixed blue, so the highlight pulses between blue and white.
			highlight.GetComponent<SpriteRenderer>().color = new Color(0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120.0f) * 0.5f,
			                                                           0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120.0f) * 0.5f,
			                                                           1, 1);
		}
		// The 40-to-50 window lets the next menu spawn only once, because the timer is then set to
		// 50, outside the window. The object is destroyed after 70.
		if (genericTimer > 40.0f && genericTimer < 50.0f) {
			Instantiate(nextMenu);
			genericTimer = 50.0f;
		}
		if (genericTimer > 70.0f) {
			Destroy(gameObject);
		}
	}
	/// <summary>
	/// For the first 30 time units, each 4-unit cycle uses the flash material during its first unit
	/// and the default from 2 onward. From 1 to 2 the current material is kept. After 30, only the
	/// default branch can apply.
	/// </summary>
	void State_Flash ( ) {
		genericTimer += FPStage.deltaTime;
		if (genericTimer < 30.0f && Mathf.Repeat(genericTimer, 4.0f) < 1.0f) {
			nameLabelRenderer.material = FPResources.material[FPResources.MATERIAL_FLASH];
			for (int i = 0; i < ring.Length; i ++ ) {
				ringRenderer[i].material = FPResources.material[FPResources.MATERIAL_FLASH];
			}
		} else if (Mathf.Repeat(genericTimer, 4.0f) >= 2.0f) {
			nameLabelRenderer.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			for (int i = 0; i < ring.Length; i ++ ) {
				ringRenderer[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			}
		}
	}
	// Actions
	void Action_ShowInfoPanel ( ) {
		// size0 drives the selected sprite, rings, name and panel. The slower size1 drives the
		// other sprites, which sink toward y -584.
		float size0 = 5.0f * FPStage.frameScale;
		float size1 = 10.0f * FPStage.frameScale;
		for (int i = 0; i < characterSprites.Length; i ++ ) {
			if (i != character)
				characterSprites[i].startPosition.y = (characterSprites[i].startPosition.y * (size1 - 1.0f) - 584) / size1;
			else
				characterSprites[i].startPosition.x = (characterSprites[i].startPosition.x * (size0 - 1.0f) + 160) / size0;
		}
		for (int i = 0; i < ring.Length; i ++ ) {
			// The chosen sprite slides toward x 160. Rings return toward 200 below their origins,
			// the name label toward (496, -56) and the panel toward x 320.
			ring[i].transform.position = new Vector3(ring[i].transform.position.x, (ring[i].transform.position.y * (size0 - 1.0f) + ringOrigin[i].y - 200) / size0, ring[i].transform.position.z);
		}
		Vector3 namePosition = nameLabel.transform.position;
		Vector3 namePositionOrigin = new Vector3(496, -56, 0);
		nameLabel.transform.position = new Vector3((namePosition.x * (size0 - 1.0f) + namePositionOrigin.x) / size0,
		                                           (namePosition.y * (size0 - 1.0f) + namePositionOrigin.y) / size0,
		                                           namePosition.z);
		Vector3 infoPanelPosition = infoPanel.transform.position;
		Vector3 infoPanelPositionOrigin = new Vector3(320, 0, 0);
		infoPanel.transform.position = new Vector3((infoPanelPosition.x * (size0 - 1.0f) + infoPanelPositionOrigin.x) / size0,
		                                            infoPanelPosition.y,
		                                            infoPanelPosition.z);
	}
}
