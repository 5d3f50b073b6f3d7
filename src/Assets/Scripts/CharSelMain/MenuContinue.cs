/*
 * Runs a post-stage continue screen: a menu whose selection runs from 0 to 3, a punching bag that
 * swings on a chain, and a crystal counter. Update reads menu input and then calls whichever state
 * delegate is stored in state. State_Main handles navigation and confirm, State_Punch swings the
 * glove button into the bag to award crystals, and State_Transition either wipes to another scene
 * or slides up and spawns the main menu. Start must run first, because it builds the arrays every
 * state indexes.
 */
using UnityEngine;

public class MenuContinue : MonoBehaviour {
	
	public FPObjectState state;
	
	[Header("Prefabs")]
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public MenuText pfTotalCrystals;
	public GameObject pfPriceTag;
	public MenuText[] pfText;
	public GameObject pfTextBox;
	
	public Sprite lockSprite;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	
	public float xOffsetRegular;
	public float xOffsetSelected;
	
	private float swingPosition;
	private float swingIntensity;
	private int punchGloveState;
	private float punchGloveOffset;
	private float crystalTimer;
	private int crystalsCollected;
	
	[Header("Prices")]
	
	public int priceRestart;
	
	[Header("Punching Bag")]
	
	public GameObject pfBagBase;
	public GameObject[] pfBagChain;
	public GameObject pfBag;
	public Sprite[] bagSprites;
	
	public float bagYOffset;
	
	public int crystalsToCollect;
	public AudioClip sfxCrystal;
	
	[Header("Stage Continue")]
	
	public string sceneToLoad;

	public GameObject mainMenu;
	
	private int menuSelection;
	private SpriteRenderer[] menuButtons;
	private float[] startX;
	private float[] targetX;
	
	private int buttonCount;
	
	private float genericTimer;
	private float flashTimer;
	private bool flashing;
	
	private int cr;
	private int tallyTimer;
	
	void Start () {
		
		buttonCount = pfButtons.Length;
		
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];
		
		menuButtons = new SpriteRenderer[buttonCount];
		
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			startX[i] = pfButtons[i].transform.position.x;
			targetX[i] = 320f + (xOffsetRegular);
		}
		targetX[0] = 320f + (xOffsetSelected);
		
		menuSelection = 1;
		
		for (int i = 0; i < buttonCount; i++) {
			if (menuButtons[i] != null) {
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}
		
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
		SetBagGraphic (FPSaveManager.previousBoss);
		
		state = State_Main;
	}
	
	/// <summary>
	/// Only two boss names swap the bag sprite; any other name leaves the sprite pfBag already has.
	/// </summary>
	public void SetBagGraphic (string bossName) {
		
		SpriteRenderer spritePart = pfBag.GetComponent<SpriteRenderer>();
		
		switch (bossName) {
		
			case "ProtoPincer": {
				spritePart.sprite = bagSprites[1];
				break;
			}
			
			case "TriggerJoy": {
				spritePart.sprite = bagSprites[2];
				break;
			}
			
		}
		
	}
	
	/// <summary>
	/// Snaps buttons back to the x positions captured in Start, leaving targetX untouched so easing
	/// resumes from there.
	/// </summary>
	public void ResetMenuPosition () {
		
		for (int i = 0; i < buttonCount; i++) {
			float newX = startX[i];
			float newY = pfButtons[i].transform.position.y;
			float newZ = pfButtons[i].transform.position.z;
			
			pfButtons[i].transform.position = new Vector3 (newX, newY, newZ);
		}
		
	}
	
	void UpdateMenuPosition () {
		
		float moveSmoothness = 5 * FPStage.frameScale;
		
		for (int i = 0; i < buttonCount; i++) {
			// Each step moves a button a fraction of the remaining distance: with moveSmoothness
			// 5, x 0 and target 400, x becomes (0*4+400)/5 = 80.
			float newX = (pfButtons[i].transform.position.x * (moveSmoothness - 1.0f) + targetX[i]) / moveSmoothness;
			float newY = pfButtons[i].transform.position.y;
			float newZ = pfButtons[i].transform.position.z;
			
			if (i == menuSelection) {
				cursor.transform.position = new Vector3 (newX - 32f, newY, newZ);
			}
			
			pfButtons[i].transform.position = new Vector3 (newX, newY, newZ);
			// Every target is reset to the regular offset each frame and only the current
			// selection is overridden, so a button left behind eases back on its own.
			targetX[i] = 320f + (xOffsetRegular);
			
			if (i == menuSelection) {
				pfTextBox.transform.position = new Vector3 (pfButtons[i].transform.position.x + 144f, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[menuSelection] = 320f + (xOffsetSelected);
			}
		}
		
	}
	
	void UpdatePunchingBag () {
		
		for (int i = 0; i < pfBagChain.Length; i++) {
			// Links sit 8 units apart along a line rotated by swingPosition degrees; at 0 degrees
			// link 2 is at (0, bagYOffset-16), at 90 degrees at (-16, about bagYOffset).
			float newX = Mathf.Sin (Mathf.Deg2Rad * swingPosition) * (i * -8);
			float newY = Mathf.Cos (Mathf.Deg2Rad * swingPosition) * (i * -8) + bagYOffset;
			float newZ = pfBagChain[i].transform.localPosition.z;
			
			pfBagChain[i].transform.localPosition = new Vector3 (newX, newY, newZ);
		}
		
		// The bag hangs at the same spot as the last chain link and is rotated to match the swing
		// angle.
		int lastIndex = pfBagChain.Length - 1;
		
		float newX2 = Mathf.Sin (Mathf.Deg2Rad * swingPosition) * (lastIndex * -8);
		float newY2 = Mathf.Cos (Mathf.Deg2Rad * swingPosition) * (lastIndex * -8) + bagYOffset;
		float newZ2 = pfBag.transform.localPosition.z;
		
		pfBag.transform.localPosition = new Vector3 (newX2, newY2, newZ2);
		
		pfBag.transform.rotation = Quaternion.Euler (0,0,-swingPosition);
		
		swingPosition += swingIntensity * FPStage.deltaTime;
		
		// A negative angle pushes intensity up and a positive one pushes it down, each damped by
		// 0.95; inside ±0.5 degrees intensity halves and the angle snaps to 0 once intensity
		// reaches exactly zero.
		if (swingPosition < -0.5f) {
			
			swingIntensity += 1.0f * FPStage.deltaTime;
			swingIntensity *= 0.95f;
			
		} else if (swingPosition > 0.5f) {
			
			swingIntensity -= 1.0f * FPStage.deltaTime;
			swingIntensity *= 0.95f;
			
		} else {
			
			swingIntensity *= 0.5f;
			
			if (swingIntensity == 0)
			swingPosition = 0;
			
		}
		
		if (swingPosition >= 180)
		swingPosition -= 360;
		
		// While the bag is swung to the negative side, crystalTimer grows with the angle: at -20
		// degrees and deltaTime 1 it gains 10.
		if (swingPosition < 0) {
			crystalTimer -= (swingPosition * 0.5f * FPStage.deltaTime);
		}
		
	}
	
	void Update () {
		
		if (FPStage.state != FPStageState.STATE_PAUSED)
		FPStage.UpdateMenuInput ();
		
		if (FPStage.objectsRegistered && state != null) {
			state ();
		}
		
		
		if (pfTotalCrystals != null) {
			// The shown count jumps up at once but tallies down by a twentieth of the gap, at
			// least 1; from 200 toward 100 it drops 5, then 4, and the tally sound plays once the
			// drops sum past 5.
			if (cr < FPSaveManager.totalCrystals) {
				cr = FPSaveManager.totalCrystals;
			} else if (cr > FPSaveManager.totalCrystals) {
				int amount = Mathf.Max((cr - FPSaveManager.totalCrystals) / 20, 1);
				cr = Mathf.Max(cr - amount, FPSaveManager.totalCrystals);
				tallyTimer += amount;
				if (tallyTimer > 5) {
					tallyTimer = 0;
					FPAudio.PlaySfx(FPAudio.SFX_TALLY);
				}
			}
			pfTotalCrystals.textMesh.text = cr.ToString();
		}
		if (pfPriceTag != null) {
			if (flashTimer > 0) flashTimer -= FPStage.deltaTime;
			// After a failed purchase the price tag shows the hit material during the first unit
			// of every 3-unit cycle; flashing keeps the material from being reassigned every
			// frame.
			if (flashTimer > 0 && Mathf.Repeat (flashTimer, 3.0f) < 1.0f && pfPriceTag.GetComponentInParent<Renderer>() != null) {
				if (!flashing) {
					pfPriceTag.GetComponent<Renderer> ().material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
					flashing = true;
				}
			} else if (flashing && pfPriceTag.GetComponentInParent<Renderer>() != null) {
				pfPriceTag.GetComponent<Renderer> ().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
		
	}
	
	void State_Main () {
		
		int menuMin = 0;
		int menuMax = 3;
		int menuLength = menuMax - menuMin + 1;
		
		if (FPStage.menuInput.up) {
			menuSelection--;
			// Selection wraps: up from 0 gives -1+4 = 3.
			if (menuSelection < menuMin) menuSelection += menuLength;
			FPAudio.PlayMenuSfx (1);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection > menuMax) menuSelection -= menuLength;
			FPAudio.PlayMenuSfx (1);
		}
		
		for (int i = 0; i < buttonCount; i++) {
			if (menuButtons[i] != null) {
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
		}
		
		if (menuButtons[menuSelection] != null) {
			menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		}
		
		// Button 1 is the paid option and shows the lock sprite while crystals are below
		// priceRestart.
		if (FPSaveManager.totalCrystals < priceRestart) {
			// lock button
			menuButtons[1].sprite = lockSprite;
		}
		// Without a usable checkpoint, button 1 is hidden and skipped in the direction of travel:
		// up from 2 lands on 0, anything else from 1 moves to 2.
		if (!FPStage.checkpointEnabled || FPStage.checkpointPos.x <= 0) {
			menuButtons[1].gameObject.SetActive(false);
			if (menuSelection == 1) {
				if (FPStage.menuInput.up) {
					menuSelection--;
				} else {
					menuSelection++;
				}
			}
		}

		// The text box is hidden while the glove button is selected.
		if (menuSelection == 0) {

			pfTextBox.SetActive(false);
            
		}
		else {
			
			if (!pfTextBox.activeSelf) pfTextBox.SetActive(true);

		}
		
		// A positive genericTimer blocks every confirm until it counts down.
		if (genericTimer > 0) {
			genericTimer -= FPStage.deltaTime;
		} else if (FPStage.menuInput.confirm && menuSelection == 0) {
			
			punchGloveOffset = 0;
			punchGloveState = 0;
			
			state = State_Punch;
			
			cursor.Refresh (30);
			
		} else if (FPStage.menuInput.confirm && menuSelection == 1) {
			// The price is deducted right away; the counter then tallies down and State_Transition
			// waits for it before leaving.
			if (FPSaveManager.totalCrystals >= priceRestart) {
				FPSaveManager.totalCrystals -= priceRestart;
				genericTimer = 0;
				sceneToLoad = FPSaveManager.previousStage;
				state = State_Transition;
				cursor.optionSelected = true;
				FPAudio.PlayMenuSfx (2);
			} else {
				flashTimer = 20;
			}
		} else if (FPStage.menuInput.confirm && menuSelection == 2 && FPSaveManager.previousStage != string.Empty) {
			FPStage.checkpointEnabled = false;
			genericTimer = 0;
			sceneToLoad = FPSaveManager.previousStage;
			state = State_Transition;
			cursor.optionSelected = true;
			FPAudio.PlayMenuSfx (2);
			FPAudio.FadeMusic (0.03f);
		} else if (FPStage.menuInput.confirm && menuSelection == 3) {
			FPStage.checkpointEnabled = false;
			genericTimer = 0;
			sceneToLoad = "MainMenu";
			FPSaveManager.menuToLoad = 2;
			state = State_Transition;
			cursor.optionSelected = true;
			FPAudio.PlayMenuSfx (2);
		}
		
		UpdateMenuPosition ();
		UpdatePunchingBag ();
		
	}
	
	void State_Punch () {
		
		// The glove button is drawn at its eased target plus the punch offset.
		float newX = targetX[0] + punchGloveOffset;
		float newY = pfButtons[0].transform.position.y;
		float newZ = pfButtons[0].transform.position.z;
		
		pfButtons[0].transform.position = new Vector3 (newX, newY, newZ);
		
		if (punchGloveState == 0) {
			// the punch
			if (punchGloveOffset < 120f) {
				// At 25 per step the glove needs about five steps to pass 120, where the hit is
				// resolved once.
				punchGloveOffset += 25 * FPStage.deltaTime;
			} else {
				punchGloveState = 1;
				// collision
				if (swingPosition > -30) {
					
					// The kick is 10*(cos+sin) of the angle: 10 at 0 degrees, about 3.66 at -30;
					// swings past -30 are missed.
					swingIntensity -= ((Mathf.Cos (Mathf.Deg2Rad * swingPosition) * 10) + (Mathf.Sin (Mathf.Deg2Rad * swingPosition) * 10));
					
					FPStage.CreateStageObject (HitSpark.classID, pfButtons[0].transform.position.x + Random.Range(-10f, 10f), pfButtons[0].transform.position.y + Random.Range(-10f, 10f));
					
					crystalTimer += 50 ;
					
					// Each hit adds 50, and each crystal already earned raises the bar by 50, so
					// the first crystal needs more than 50 and the second more than 100, up to
					// crystalsToCollect.
					if (crystalTimer > 50 + (crystalsCollected * 50) && crystalsCollected < crystalsToCollect) {
						crystalTimer = 0;
						crystalsCollected++;
						FPSaveManager.totalCrystals++;
						// The crystal is already added to the save total, so the spawned item is
						// collected at once.
						ItemCrystal crystalItem = (ItemCrystal) FPStage.CreateStageObject (ItemCrystal.classID, pfButtons[0].transform.position.x + Random.Range(-10f, 10f), pfButtons[0].transform.position.y + Random.Range(-10f, 10f));
						crystalItem.Action_Get ();
					}
					
					FPAudio.PlaySfx (7);
					
				}
			}
			
		} else if (punchGloveState == 1) {
			
			// Retracting at 15 per step; pressing confirm again punches from the current offset
			// without waiting for full retraction.
			punchGloveOffset = Mathf.Max (0f, punchGloveOffset - (15 * FPStage.deltaTime));
			
			if (FPStage.menuInput.confirm) {
				punchGloveState = 0;
				
				cursor.Refresh (30);
			} else if (punchGloveOffset <= 0f) {
				state = State_Main;
			}
			
		}
		
		UpdatePunchingBag ();
		
	}

	void State_Transition () {
		
		if (genericTimer < 30) {
			
			// The 30-unit wait only advances once the counter matches the saved total, so a
			// purchase tally finishes first.
			if (cr == FPSaveManager.totalCrystals) {
				
				genericTimer += FPStage.deltaTime;
				
			}
			
		} else {
			
			if (sceneToLoad != "MainMenu") {
				// A black wipe loads the chosen scene and this component is disabled so its states
				// stop running.
				FPStage.deltaTime = 1;
				FPScreenTransition transition = GameObject.Find ("Screen Transition").GetComponent<FPScreenTransition> ();
				transition.transitionType = FPTransitionTypes.WIPE;
				transition.transitionSpeed = 48;
				transition.sceneToLoad = sceneToLoad;
				transition.SetTransitionColor (0,0,0);
				
				transition.BeginTransition ();
				FPAudio.PlayMenuSfx (3);
				
				enabled = false;
				
			} else {
				genericTimer += FPStage.deltaTime;
				
				float moveSmoothness = 5 * FPStage.frameScale;
				
				// The whole menu eases upward toward y 360, and after 60 units the main menu
				// prefab replaces this object.
				transform.position = new Vector3 (transform.position.x, (transform.position.y * (moveSmoothness - 1.0f) + 360) / moveSmoothness, transform.position.z);
				
				if (genericTimer > 60) {
					Instantiate (mainMenu);
					Destroy (gameObject);
				}
			}
		}
		
	}
	
}
