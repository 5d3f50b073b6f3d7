/*
 * Runs the end-of-stage results screen as a step machine driven by animationStep and a shared
 * genericTimer. Start builds the digit objects relative to the panels in objectList, computes the
 * lives and item bonuses once, and adds the player's collected powerups into FPSaveManager. Update
 * slides the header in and writes new time and gem records to the save, slides the other panels in
 * on a timed stagger, tallies totalCrystals up to crystals plus bonuses, handles the button menu,
 * and finally starts a wipe to the main menu. LateUpdate pushes the current values into every
 * digit display each frame.
 */
using UnityEngine;

public class FPResultsMenu : MonoBehaviour {
	/// <summary>
	/// Indices into objectList; the inspector order must match them, and Start reads index 14, so
	/// objectList needs at least 15 entries.
	/// </summary>
	public const int PF_HEADER = 0, PF_TIMETEXT = 1, PF_TIMEPANEL = 2, PF_NEWTIMERECORD = 3, PF_GEMSTEXT = 4, PF_GEMSPANEL = 5, PF_NEWGEMRECORD = 6, PF_LIVESPANEL = 7, PF_LIVESBONUS = 8, PF_ITEMPANELA = 9, PF_ITEMPANELB = 10, PF_ITEMPANELC = 11, PF_ITEMBONUS = 12, PF_TOTALTEXT = 13, PF_TOTALPANEL = 14;
	
	[Header("Results Settings")]
	public FPHudMaster stageHud;
	public GameObject pfHudDigit;
	public GameObject pfHudPowerup;
	/// <summary>
	/// Panels slid onto the screen; startX and isActive are sized from this array and indexed by
	/// the PF_ constants.
	/// </summary>
	public GameObject[] objectList;

	[Header("Menu Prefabs")]
	public MenuCursor cursor;
	public GameObject[] pfButtons;
	public GameObject pfTextBox;
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	/// <summary>
	/// A button's target x is 320 plus this offset; the selected button uses xOffsetSelected
	/// instead.
	/// </summary>
	public float xOffsetRegular;
	public float xOffsetSelected;

	/// <summary>
	/// Index into pfButtons, wrapped into range when it moves past either end.
	/// </summary>
	private int menuSelection;
	private SpriteRenderer[] menuButtons;
	private float[] targetX;
	private int buttonCount;

	/// <summary>
	/// Each array holds one digit object per place value, most significant first.
	/// </summary>
	FPHudDigit[] hudGoldGems = new FPHudDigit[1];
	FPHudDigit[] hudCrystals = new FPHudDigit[3];
	FPHudDigit[] hudLivesBonus = new FPHudDigit[3];
	FPHudDigit[] hudItemIcon = new FPHudDigit[2];
	FPHudDigit[] hudItemBonus = new FPHudDigit[3];
	FPHudDigit[] hudTotalCrystals = new FPHudDigit[6];
	
	/// <summary>
	/// livesBonus and itemBonus are fixed once in SetBonuses; totalCrystals is the animated tally
	/// that climbs during step 2.
	/// </summary>
	private int livesBonus;
	private int itemBonus;
	private int totalCrystals;
	
	/// <summary>
	/// Steps 0 to 4 are handled in Update; after step 4 it becomes 5, which has no case, so only
	/// the timer keeps running.
	/// </summary>
	private int animationStep;
	private float genericTimer;  // Timer used for pretty much everything
	/// <summary>
	/// Sum of crystals added since the last tally sound; a sound plays whenever it passes 5.
	/// </summary>
	private int tallyTimer;

	/// <summary>
	/// Resting x of each panel, read in Start; a panel's target is this minus the camera's xSize,
	/// one camera width to the left.
	/// </summary>
	private float[] startX;
	/// <summary>
	/// Marks which panels step 1 moves; flags are only ever set to true, so a panel keeps sliding
	/// once switched on.
	/// </summary>
	private bool[] isActive;
	
	// Use this for initialization
	void Start () {
		// Set initial positions
		startX = new float[objectList.Length];
		isActive = new bool[objectList.Length];
		for (int i = 0; i < objectList.Length; i++) 
			startX[i] = objectList[i].transform.position.x;
		
		// Set up Gems Hud
		GameObject newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x+16, objectList[PF_GEMSPANEL].transform.position.y, 0), new Quaternion());
		// Parenting to this object keeps the digits with the results screen; step 1 later
		// re-places each digit every frame relative to its panel as it slides.
		newHudDigit.transform.parent = transform;
		hudGoldGems[0] = newHudDigit.GetComponent<FPHudDigit>();
		
		// Set up Crystals Hud
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x+80, objectList[PF_GEMSPANEL].transform.position.y, 0), new Quaternion());
		// Crystal digits sit 14 units apart at +80, +94 and +108 from the gems panel.
		newHudDigit.transform.parent = transform;
		hudCrystals[0] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x+94, objectList[PF_GEMSPANEL].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudCrystals[1] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_GEMSPANEL].transform.position.x+108, objectList[PF_GEMSPANEL].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudCrystals[2] = newHudDigit.GetComponent<FPHudDigit>();
		
		// Set up Lives Bonus Hud
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_LIVESBONUS].transform.position.x+8, objectList[PF_LIVESBONUS].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudLivesBonus[0] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_LIVESBONUS].transform.position.x+22, objectList[PF_LIVESBONUS].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudLivesBonus[1] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_LIVESBONUS].transform.position.x+36, objectList[PF_LIVESBONUS].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudLivesBonus[2] = newHudDigit.GetComponent<FPHudDigit>();
		
		// Set up Item Bonus Hud
		GameObject newHudPowerup = (GameObject)Instantiate(pfHudPowerup, new Vector3(objectList[PF_ITEMPANELA].transform.position.x, objectList[PF_ITEMPANELB].transform.position.y, 0), new Quaternion());
		// This first placement is replaced in step 1, which keeps each icon at its own panel's
		// position.
		newHudPowerup.transform.parent = transform;
		hudItemIcon[0] = newHudPowerup.GetComponent<FPHudDigit>();
		newHudPowerup = (GameObject)Instantiate(pfHudPowerup, new Vector3(objectList[PF_ITEMPANELB].transform.position.x, objectList[PF_ITEMPANELC].transform.position.y, 0), new Quaternion());
		newHudPowerup.transform.parent = transform;
		hudItemIcon[1] = newHudPowerup.GetComponent<FPHudDigit>();
		
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_ITEMBONUS].transform.position.x+8, objectList[PF_ITEMBONUS].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudItemBonus[0] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_ITEMBONUS].transform.position.x+22, objectList[PF_ITEMBONUS].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudItemBonus[1] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_ITEMBONUS].transform.position.x+36, objectList[PF_ITEMBONUS].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudItemBonus[2] = newHudDigit.GetComponent<FPHudDigit>();
		
		// Set up Total Gems Hud
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x+66, objectList[PF_TOTALPANEL].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTotalCrystals[0] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x+80, objectList[PF_TOTALPANEL].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTotalCrystals[1] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x+94, objectList[PF_TOTALPANEL].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTotalCrystals[2] = newHudDigit.GetComponent<FPHudDigit>();
		newHudDigit = (GameObject)Instantiate(pfHudDigit, new Vector3(objectList[PF_TOTALPANEL].transform.position.x+108, objectList[PF_TOTALPANEL].transform.position.y, 0), new Quaternion());
		newHudDigit.transform.parent = transform;
		hudTotalCrystals[3] = newHudDigit.GetComponent<FPHudDigit>();

		// Must come after the item digits exist, because SetBonuses may disable their renderers.
		SetBonuses();
		
		// Add the collected powerups to the powerup slot set
		if (stageHud != null) {
			// Adds each slot of the player's collectedPowerups into the saved totals; Start runs
			// once, so each stage result is added once.
			for (int i = 0; i < FPSaveManager.collectedPowerups.Length; i++) {
				FPSaveManager.collectedPowerups[i] += stageHud.targetPlayer.collectedPowerups[i];
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// Every step advances the timer here; steps 2 and 4 also add deltaTime inside their case,
		// so below their caps the timer grows twice per frame.
		genericTimer += FPStage.deltaTime;
		
		// Slide board in
		switch (animationStep) {
		case 0:
			// Set on every frame of step 0, so pausing stays off while the results play.
			FPStage.currentStage.disablePausing = true;
			if (genericTimer > 30) {	// Slide in header
				float targetPos = startX[0] - FPCamera.stageCamera.xSize;
				Vector3 movePos = objectList[0].transform.position;
				// Eases the header 20% of the remaining distance each frame: x 100 toward 0 goes
				// 80, 64, 51.2 and so on. It is not scaled by deltaTime.
				movePos.x = (movePos.x*4 + targetPos) * 0.2f;
				objectList[0].transform.position = movePos;
			}
			if (genericTimer > 80) {	// Process time panel
				// Time in hundredths of a second: minutes 1, seconds 23, milliSeconds 45 gives 45
				// + 2300 + 6000 = 8345.
				int stageTime = FPStage.currentStage.milliSeconds + FPStage.currentStage.seconds*100 + FPStage.currentStage.minutes*60*100;
				
				// Set up time record panel
				int recordTime = FPSaveManager.timeRecord[FPStage.currentStage.stageID];
				string str;
				// "0" serves as the leading-zero prefix for any part below 10.
				string recordMinutes = "0";	string recordSeconds = "0";	string recordMilliSeconds = "0";
				// A stored record of 0 means no record yet, so every part shows dashes.
				if (recordTime == 0) {
					recordMinutes = "--";	recordSeconds = "--";	recordMilliSeconds = "--";
				} else {
					// Integer division splits the record: 8345 gives minutes 1 as "01", seconds 83
					// % 60 = 23 as "23", and hundredths 45 as "45", shown as 01:23:45. Minutes of
					// 10 or more are not padded.
					if (Mathf.Floor(recordTime/6000) < 10)
						recordMinutes = recordMinutes + Mathf.Floor(recordTime/6000);
					else
						recordMinutes = Mathf.Floor(recordTime/6000).ToString();
					if (Mathf.Floor(recordTime/100)%60 < 10)
						recordSeconds = recordSeconds + (Mathf.Floor(recordTime/100)%60);
					else
						recordSeconds = (Mathf.Floor(recordTime/100)%60).ToString();
					if (recordTime%100 < 10)
						recordMilliSeconds = recordMilliSeconds + (recordTime%100);
					else
						recordMilliSeconds = (recordTime%100).ToString();
				}
				str = "TIME\n\nRecord:     " + recordMinutes + ":" + recordSeconds + ":" + recordMilliSeconds;
				// The text shows the record from before this run. Next, the marker at index 3 is
				// hidden when stageTime is 100 or less, or is no lower than an existing nonzero
				// record; otherwise stageTime becomes the record, so with no record any time above
				// 100 counts as new.
				objectList[1].GetComponent<TextMesh>().text = str;
				
				// Show marker if time is a new record
				if (stageTime <= 100 || (stageTime >= recordTime && recordTime > 0))
					objectList[3].GetComponent<SpriteRenderer>().enabled = false;
				else	// Set record time to new time
					FPSaveManager.timeRecord[FPStage.currentStage.stageID] = stageTime;
				
				// Set up gems panel
				
				// Get player's total crystals
				int recordCrystalCount = FPSaveManager.crystalRecord[FPStage.currentStage.stageID];
				int stageCrystalCount;
				// With no HUD or player, the run counts as zero crystals and can never beat a
				// record.
				if (stageHud != null && stageHud.targetPlayer != null)
					stageCrystalCount = stageHud.targetPlayer.totalCrystals;
				else
					stageCrystalCount = 0;
				
				// Make the record text
				string crystalText;
				// Pads to three digits after a space: 7 gives " 007", 45 gives " 045", and 1000 or
				// more prints with no space. Next, the marker at index 6 stays only when the count
				// strictly exceeds the old record, and a tie hides it.
				if (recordCrystalCount == 0)
					crystalText = " ---";
				else if (recordCrystalCount < 10)
					crystalText = " 00" + recordCrystalCount;
				else if (recordCrystalCount < 100)
					crystalText = " 0" + recordCrystalCount;
				else if (recordCrystalCount < 1000)
					crystalText = " " + recordCrystalCount;
				else
					crystalText = recordCrystalCount.ToString();
				
				// Set up Gems Text
				str = "GEMS\n\nRecord:         " + crystalText;
				objectList[4].GetComponent<TextMesh>().text = str;
				
				// Show marker if crystal count is new record
				if (stageCrystalCount <= recordCrystalCount)
					objectList[6].GetComponent<SpriteRenderer>().enabled = false;
				else	// Set record to new crystal count
					FPSaveManager.crystalRecord[FPStage.currentStage.stageID] = stageCrystalCount;
				// The block runs once, so both records are written in a single save.
				FPSaveManager.SaveToFile(0);	// Keep the records across runs
				
				// genericTimer is not reset, so step 1 starts above 80 and shows the time panel on
				// its first frame.
				animationStep++;
			}
			break;
		// Slide in all the other panels
		case 1:
			// Active panels move left at a fixed 50 units per deltaTime and clamp at their target,
			// unlike the eased header.
			for (int i = 0; i < isActive.Length; i++) {
				if (isActive[i]) {
					float targetPos = startX[i] - FPCamera.stageCamera.xSize;
					Vector3 movePos = objectList[i].transform.position;
					movePos.x = Mathf.Max(movePos.x - 50*FPStage.deltaTime, targetPos);
					objectList[i].transform.position = movePos;
				}
			}
			// Thresholds of 80, 90, 100, 110 and 120 stagger the panels 10 ticks apart. Once past,
			// each block runs every frame, so the attached digits follow their panel as it slides.
			if (genericTimer > 80) {	// Show time panel
				isActive[PF_TIMETEXT] = true;
				isActive[PF_TIMEPANEL] = true;
				isActive[PF_NEWTIMERECORD] = true;	// Display time record result here
				
				// Move stage time up
				if (stageHud != null) {
					// Moves the stage HUD's six time digits onto the panel in pairs at +15/+29,
					// +55/+69 and +95/+109; z - 1 draws them in front of the panel.
					stageHud.hudTime[0].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x+15, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1);
					stageHud.hudTime[1].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x+29, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1);
					stageHud.hudTime[2].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x+55, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1);
					stageHud.hudTime[3].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x+69, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1);
					stageHud.hudTime[4].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x+95, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1);
					stageHud.hudTime[5].transform.position = new Vector3(objectList[PF_TIMEPANEL].transform.position.x+109, objectList[PF_TIMEPANEL].transform.position.y, objectList[PF_TIMEPANEL].transform.position.z-1);
				}
			}
			if (genericTimer > 90) {	// Show gems panel
				isActive[PF_GEMSTEXT] = true;
				isActive[PF_GEMSPANEL] = true;
				isActive[PF_NEWGEMRECORD] = true;
				
				// Same z - 1 placement at the offsets used in Start, now following the sliding
				// gems panel.
				hudGoldGems[0].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x+16, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1);
				hudCrystals[0].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x+80, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1);
				hudCrystals[1].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x+94, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1);
				hudCrystals[2].transform.position = new Vector3(objectList[PF_GEMSPANEL].transform.position.x+108, objectList[PF_GEMSPANEL].transform.position.y, objectList[PF_GEMSPANEL].transform.position.z-1);
			}
			if (genericTimer > 100) {	// Show lives panel
				isActive[PF_LIVESPANEL] = true;
				isActive[PF_LIVESBONUS] = true;
				
				// Move stage lives up
				if (stageHud != null) {
					// The stage HUD's lives counter and life icon are moved onto the lives panel,
					// the icon 10 units left and 1 unit lower.
					stageHud.hudLives[0].transform.position = new Vector3(objectList[PF_LIVESPANEL].transform.position.x+14, objectList[PF_LIVESPANEL].transform.position.y, objectList[PF_LIVESPANEL].transform.position.z-1);
					stageHud.hudLifeIcon[0].transform.position = new Vector3(objectList[PF_LIVESPANEL].transform.position.x-10, objectList[PF_LIVESPANEL].transform.position.y-1, objectList[PF_LIVESPANEL].transform.position.z-1);
				}
				
				hudLivesBonus[0].transform.position = new Vector3(objectList[PF_LIVESBONUS].transform.position.x+8, objectList[PF_LIVESBONUS].transform.position.y, objectList[PF_LIVESBONUS].transform.position.z-1);
				hudLivesBonus[1].transform.position = new Vector3(objectList[PF_LIVESBONUS].transform.position.x+22, objectList[PF_LIVESBONUS].transform.position.y, objectList[PF_LIVESBONUS].transform.position.z-1);
				hudLivesBonus[2].transform.position = new Vector3(objectList[PF_LIVESBONUS].transform.position.x+36, objectList[PF_LIVESBONUS].transform.position.y, objectList[PF_LIVESBONUS].transform.position.z-1);
			}
			if (genericTimer > 110) {	// Show item bonus panel
				isActive[PF_ITEMPANELA] = true;
				isActive[PF_ITEMPANELB] = true;
				isActive[PF_ITEMPANELC] = true;
				isActive[PF_ITEMBONUS] = true;
				
				hudItemIcon[0].transform.position = new Vector3(objectList[PF_ITEMPANELA].transform.position.x, objectList[PF_ITEMPANELA].transform.position.y, objectList[PF_ITEMPANELA].transform.position.z-1);
				hudItemIcon[1].transform.position = new Vector3(objectList[PF_ITEMPANELB].transform.position.x, objectList[PF_ITEMPANELB].transform.position.y, objectList[PF_ITEMPANELB].transform.position.z-1);
				hudItemBonus[0].transform.position = new Vector3(objectList[PF_ITEMBONUS].transform.position.x+8, objectList[PF_ITEMBONUS].transform.position.y, objectList[PF_ITEMBONUS].transform.position.z-1);
				hudItemBonus[1].transform.position = new Vector3(objectList[PF_ITEMBONUS].transform.position.x+22, objectList[PF_ITEMBONUS].transform.position.y, objectList[PF_ITEMBONUS].transform.position.z-1);
				hudItemBonus[2].transform.position = new Vector3(objectList[PF_ITEMBONUS].transform.position.x+36, objectList[PF_ITEMBONUS].transform.position.y, objectList[PF_ITEMBONUS].transform.position.z-1);
			}
			if (genericTimer > 120) {	// Show total gems panel
				isActive[PF_TOTALTEXT] = true;
				isActive[PF_TOTALPANEL] = true;
				
				hudTotalCrystals[0].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x+66, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1);
				hudTotalCrystals[1].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x+80, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1);
				hudTotalCrystals[2].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x+94, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1);
				hudTotalCrystals[3].transform.position = new Vector3(objectList[PF_TOTALPANEL].transform.position.x+108, objectList[PF_TOTALPANEL].transform.position.y, objectList[PF_TOTALPANEL].transform.position.z-1);
			}

			// Proceed to tally crystal count
			if (genericTimer > 270) {
				// Clearing the timer before step 2 lets its first tally tick run on the next
				// frame, once deltaTime has been added.
				genericTimer = 0;
				animationStep++;
			}
			break;
		case 2:
			// Tally crystals until it reaches the full value
			int targetCrystals = 0;
			// Same sum as SetBonuses' total plus itemBonus. With no HUD the target stays 0 and
			// nothing is tallied.
			if (stageHud != null)
				targetCrystals = stageHud.targetPlayer.totalCrystals + livesBonus + itemBonus;
			if (totalCrystals < targetCrystals && genericTimer > 0) {
				genericTimer = 0;
				// Adds a twentieth of what remains, at least 1: from 0 toward 300 it adds 15, then
				// 14, and so on, and adds 1 per tick once under 40 remain. Min stops it past the
				// target.
				int plus = (targetCrystals - totalCrystals) / 20;
				if (plus < 1)
					plus = 1;
				totalCrystals = Mathf.Min(totalCrystals + plus, targetCrystals);
				tallyTimer += plus;
				// A large step plays the sound at once, while steps of 1 play it every sixth tick.
				if (tallyTimer > 5) {
					tallyTimer = 0;
					FPAudio.PlaySfx(FPAudio.SFX_TALLY);
				}
			}
			// While tallying, the timer is reset each tick and stays near one deltaTime; it climbs
			// only after the tally reaches its target.
			if (genericTimer < 130)
				genericTimer += FPStage.deltaTime;
			if (genericTimer >= 130 && genericTimer < 160) {
				// Jumping to 160 leaves the 130 to 160 window, so music resumes once; the timer
				// then climbs at the normal rate to 180.
				genericTimer = 160;
				FPAudio.ResumeMusic();
			}
			
			// Set up menu buttons
			if (genericTimer > 180) {
				// Reuses startX for button positions after panel sliding has ended; objectList
				// must be at least as long as pfButtons, and both sprite arrays need one entry per
				// button.
				buttonCount = pfButtons.Length;
				targetX = new float[pfButtons.Length];
				
				menuButtons = new SpriteRenderer[buttonCount];
				for (int i = 0; i < buttonCount; i++) {
					menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
					startX[i] = pfButtons[i].transform.position.x;
					targetX[i] = 320 + xOffsetRegular;
				}
				// Button 0 starts selected, so it alone aims for the selected offset.
				targetX[0] = 320 + xOffsetSelected;
				
				menuSelection = 0;
				for (int i = 0; i < buttonCount; i++) {
					menuButtons[i].sprite = menuSpritesRegular[i];
				}
				menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
				
				genericTimer = 0;
				animationStep++;
			}
			break;
		// Listen to menu buttons
		case 3:
			// Positions use the selection from the previous frame, since input is read afterwards.
			UpdateMenuPosition();
			
			FPStage.UpdateMenuInput();
			// Up and down wrap: with 3 buttons, up from 0 gives -1 + 3 = 2. A single button
			// ignores both.
			if (buttonCount > 1 && FPStage.menuInput.up) {
				menuSelection--;
				if (menuSelection < 0)
					menuSelection += buttonCount;
				
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			} else if (buttonCount > 1 && FPStage.menuInput.down) {
				menuSelection++;
				if (menuSelection >= buttonCount)
					menuSelection -= buttonCount;
				
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			} else if (FPStage.menuInput.confirm) {
				// Confirm ends input handling; step 4 no longer reads the menu.
				cursor.optionSelected = true;
				genericTimer = 0;
				animationStep++;
				
				FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			}
			
			// Sprites are reassigned each frame so the highlight follows menuSelection.
			for (int i = 0; i < buttonCount; i++) {
				menuButtons[i].sprite = menuSpritesRegular[i];
			}
			menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
			break;
		// Fade to black and load next stage
		case 4:
			// Waits until the timer reaches 50, then runs the setup below once and moves to step
			// 5.
			if (genericTimer < 50)
				genericTimer += FPStage.deltaTime;
			else {
				FPStage.deltaTime = 1;
				// Needs an active object named "Screen Transition" in the scene; Find returns only
				// active objects.
				FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
				transition.transitionType = FPTransitionTypes.WIPE;
				transition.transitionSpeed = 48;
				transition.sceneToLoad = "MainMenu";
				// Value stored for the main menu scene to read after loading.
				FPSaveManager.menuToLoad = 2;
				transition.SetTransitionColor(0, 0, 0);
				transition.BeginTransition();
				
				FPStage.checkpointEnabled = false;
				FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
				
				animationStep++;
			}
			break;
		}
	}
	
	/// <summary>
	/// Eases each button 20% toward targetX per call: x 400 toward 330 gives (1600 + 330) × 0.2 =
	/// 386. The cursor sits 32 left of the selected button and the text box 96 right.
	/// </summary>
	void UpdateMenuPosition () {
		for (int i = 0; i < buttonCount; i++) {
			float xPos = (pfButtons[i].transform.position.x*4 + targetX[i]) * 0.2f;
			float yPos = pfButtons[i].transform.position.y;
			float zPos = pfButtons[i].transform.position.z;
			if (i == menuSelection)
				cursor.transform.position = new Vector3(xPos - 32, yPos, zPos);
			pfButtons[i].transform.position = new Vector3(xPos, yPos, zPos);
			// Targets are rebuilt every call, so a new selection shifts the old button back and
			// the new one forward on the next call.
			targetX[i] = 320 + xOffsetRegular;
			if (i == menuSelection) {
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 96, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[menuSelection] = 320 + xOffsetSelected;
			}
		}
	}
	
	/// <summary>
	/// Runs after Update every frame in every step, so the digits show current values even before
	/// their panels arrive.
	/// </summary>
	void LateUpdate() {
		int crystalCount = 0;
		int goldCount = 0;
		if (stageHud != null) {
			crystalCount = stageHud.targetPlayer.totalCrystals;
			goldCount = stageHud.targetPlayer.goldGems;
		}
		// Splits a count into place values: 257 gives 2, 5, 7.
		hudCrystals[0].SetDigitValue(crystalCount / 100);
		hudCrystals[1].SetDigitValue(crystalCount / 10 % 10);
		hudCrystals[2].SetDigitValue(crystalCount % 10);
		
		// Only the ones digit of the gold gem count is shown.
		hudGoldGems[0].SetDigitValue(goldCount % 10);
		
		hudLivesBonus[0].SetDigitValue(livesBonus / 100);
		hudLivesBonus[1].SetDigitValue(livesBonus / 10 % 10);
		hudLivesBonus[2].SetDigitValue(livesBonus % 10);
		
		if (stageHud != null) {
			// The powerup values in slots 0 and 1 are passed as ints to the icon objects.
			hudItemIcon[0].SetDigitValue((int)stageHud.targetPlayer.powerups[0]);
			hudItemIcon[1].SetDigitValue((int)stageHud.targetPlayer.powerups[1]);
		}
		
		hudItemBonus[0].SetDigitValue(itemBonus / 100);
		hudItemBonus[1].SetDigitValue(itemBonus / 10 % 10);
		hudItemBonus[2].SetDigitValue(itemBonus % 10);
		
		// Reads the animated tally, so these digits count up during step 2.
		hudTotalCrystals[0].SetDigitValue(totalCrystals / 1000);
		hudTotalCrystals[1].SetDigitValue(totalCrystals / 100 % 10);
		hudTotalCrystals[2].SetDigitValue(totalCrystals / 10 % 10);
		hudTotalCrystals[3].SetDigitValue(totalCrystals % 10);
	}
	
	/// <summary>
	/// Without a HUD both bonuses stay 0 and the item panel stays visible.
	/// </summary>
	void SetBonuses () {
		// Lives bonus is 50 per life with an offset chosen by powerup, STOCK_DRAIN checked first:
		// 3 lives give 200 with STOCK_DRAIN, 150 with MINUS_STOCK, else 100. Max keeps it at least
		// 0, so 0 lives normally gives 0, not -50.
		if (stageHud != null) {
			// Set up lives bonus panel
			if (stageHud.targetPlayer.IsPowerupActive(FPPowerup.STOCK_DRAIN))
				livesBonus = Mathf.Max((stageHud.targetPlayer.lives+1) * 50, 0);
			else if (stageHud.targetPlayer.IsPowerupActive(FPPowerup.MINUS_STOCK))
				livesBonus = Mathf.Max(stageHud.targetPlayer.lives * 50, 0);
			else
				livesBonus = Mathf.Max((stageHud.targetPlayer.lives-1) * 50, 0);
			
			// Set up item bonus panel
			int total = stageHud.targetPlayer.totalCrystals + livesBonus;
			// Each slot adds total × GetItemBonus(slot), cut to int per slot, where total is
			// crystals plus the lives bonus; 120 crystals with a 100 lives bonus gives a base of
			// 220.
			itemBonus = 0;
			for (int i = 0; i < stageHud.targetPlayer.powerups.Length; i++) {
				itemBonus += (int)((total) * FPSaveManager.GetItemBonus(stageHud.targetPlayer.powerups[i]));
			}
			
			// Hide item bonus if there are no powerups in the slots
			if (stageHud.targetPlayer.powerups.Length >= 2 && stageHud.targetPlayer.powerups[0] == 0 && stageHud.targetPlayer.powerups[1] == 0) {
				// Runs when slots 0 and 1 are both 0. The bonus is still computed and added to the
				// tally; only the panels and digits are hidden.
				objectList[PF_ITEMPANELA].GetComponent<SpriteRenderer>().enabled = false;
				objectList[PF_ITEMPANELB].GetComponent<SpriteRenderer>().enabled = false;
				objectList[PF_ITEMPANELC].GetComponent<SpriteRenderer>().enabled = false;
				objectList[PF_ITEMBONUS].GetComponent<SpriteRenderer>().enabled = false;
				hudItemIcon[0].GetComponent<SpriteRenderer>().enabled = false;
				hudItemIcon[1].GetComponent<SpriteRenderer>().enabled = false;
				hudItemBonus[0].GetComponent<SpriteRenderer>().enabled = false;
				hudItemBonus[1].GetComponent<SpriteRenderer>().enabled = false;
				hudItemBonus[2].GetComponent<SpriteRenderer>().enabled = false;
			}
		}
	}
}
