/*
 * Builds and updates an in-game heads-up display for the object named "Player 1". Start creates
 * every HUD sprite as a child of this object, sizes the row of health petals and shield icons from
 * the player's maximum health, and parks the HUD above its resting place in the slide-in state.
 * LateUpdate then runs each frame: it slides the HUD and eases a displayed health value toward the
 * real one. It also copies stage time, time limit, crystals, energy, bonus, shield and lives into
 * digit sprites through SetDigitValue. Finally it reacts to the player's KO state by starting a
 * scene transition once and easing in the game-over text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class FPHudMaster : MonoBehaviour {
    /// <summary>
    /// Values for state. NORMAL holds position, MOVE_IN slides the HUD down from y 64 to 0, and
    /// MOVE_OUT slides it up to 80. Both moves switch back to NORMAL when they arrive.
    /// </summary>
    public const int STATE_NORMAL = 0;
    public const int STATE_MOVE_IN = 1;
    public const int STATE_MOVE_OUT = 2;

    [Header("Hud Prefabs")]
    public GameObject pfHudBase;
    public GameObject pfHudDigit;
    public GameObject pfHudEnergyBar;
    public GameObject pfHudEnergyIcon;
    public GameObject pfHudCrystal;
    public GameObject pfHudCrystalBar;
    public GameObject pfHudLifeIcon;
    public GameObject pfHudLifePetal;
    public GameObject pfHudShield;
    public GameObject pfHudBike;
    public GameObject pfHudTimer;
    public GameObject pfHudTimeLimit;
    public GameObject pfHudTimeLimitDigit;
    public GameObject pfBigHand;
    public GameObject pfLittleHand;
    public GameObject pfHudBonusBar;
    public GameObject pfHudBonusIcon;
    
    public GameObject pfHudGameOver;
    private FPHudDigit[] hudEnergy = new FPHudDigit[1];
    [HideInInspector]
    public FPHudDigit[] hudTime = new FPHudDigit[6];
    public FPHudDigit[] hudTimeLimit = new FPHudDigit[6];
    private GameObject hudTimeLimitBar;
    private FPHudDigit[] hudCrystals = new FPHudDigit[3];
    private GameObject hudCrystalBar;
    /// <summary>
    /// One petal per unit of maximum health; its length and that of isHudPetalFlashing are both
    /// maxPetals, set in Start.
    /// </summary>
    private FPHudDigit[] hudLifePetals;
    private int maxPetals;
    private int maxShields;
    /// <summary>
    /// Displayed health, which trails targetPlayer.health by 0.1 per deltaTime unit in the normal
    /// state; the petals draw from this value and shake while it differs from the real health.
    /// </summary>
    private float hudHealth;
    [HideInInspector]
    public FPHudDigit[] hudLives = new FPHudDigit[1];
    [HideInInspector]
    public FPHudDigit[] hudLifeIcon = new FPHudDigit[1];
    private FPHudDigit[] hudShields;
    private int hudShieldID;
    private int hudShieldHealth;
    /// <summary>
    /// Counts up to 6 to play a blink, then restarts at a random negative value so the icon idles
    /// between blinks.
    /// </summary>
    private float lifeIconBlinkTimer;
    [HideInInspector]
    public FPHudDigit[] hudBike = new FPHudDigit[1];
    float bikeIconBlinkTimer;
    private float energyBlinkTimer;
    private bool isEnergyFull;
    private Vector3 hudEnergyBarScale;
    [HideInInspector]
    public int state;
    [HideInInspector]
    public Vector2 hudPosition;
    /// <summary>
    /// Per-petal flag so the material swap happens only when a petal changes between hit and
    /// normal, not every frame.
    /// </summary>
    bool[] isHudPetalFlashing;

    /// <summary>
    /// Remaining time, in hundredths of a second, at or below which the next hurry sound plays;
    /// starts at 2000 and drops by 100 after each sound.
    /// </summary>
    int countdownThreshold;
    private GameObject clockBigHand;
    private GameObject clockLittleHand;
    private GameObject energyBarGraphic;
    private FPHudDigit energyGraphic;
    private GameObject bonusIconGraphic;
    private GameObject bonusBarGraphic;
    private FPHudDigit bonusGraphic;
    private GameObject gameOverText;
    private Vector3 hudBonusBarScale = new Vector3(1, 1, 1);

    public FPPlayer targetPlayer;

    /// <summary>
    /// Marks the HUD anchor in the scene view with a 48 by 48 black square.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }

    /// <summary>
    /// Creates every HUD element as a child of this transform. maxPetals must be known before the
    /// petal and shield arrays and their positions are built.
    /// </summary>
    private void Start() {

        targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

        // The HUD is held at the origin while children are created. Assigning transform.parent
        // keeps each child's world position, so the coordinates passed to Instantiate become local
        // offsets. Only after all are attached is the HUD raised to y 64.
        hudPosition.x = 0;
        hudPosition.y = 0;

        transform.position = hudPosition;
        hudEnergyBarScale.y = 1;
        hudEnergyBarScale.z = 1;
        GameObject go;

        go = Instantiate(pfHudBase) as GameObject;
        go.transform.parent = transform;

        go = Instantiate(pfHudCrystal) as GameObject;
        go.transform.parent = transform;

        hudCrystalBar = Instantiate(pfHudCrystalBar) as GameObject;
        hudCrystalBar.transform.parent = transform;

        go = Instantiate(pfHudLifeIcon) as GameObject;
        go.transform.parent = transform;
        hudLifeIcon[0] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudBike) as GameObject;
        go.transform.parent = transform;
        hudBike[0] = go.GetComponent<FPHudDigit>();
        // The bike icon starts hidden; LateUpdate shows it only for Carol holding the special
        // item.
        hudBike[0].GetComponent<SpriteRenderer>().enabled = false;

        clockLittleHand = Instantiate(pfLittleHand) as GameObject;
        clockLittleHand.transform.parent = transform;

        clockBigHand = Instantiate(pfBigHand) as GameObject;
        clockBigHand.transform.parent = transform;

        go = Instantiate(pfHudTimer) as GameObject;
        go.transform.parent = transform;

        gameOverText = Instantiate(pfHudGameOver) as GameObject;
        gameOverText.transform.parent = transform;

        go = Instantiate(pfHudEnergyIcon, new Vector3(24, -16, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudEnergy[0] = go.GetComponent<FPHudDigit>();

        energyBarGraphic = Instantiate(pfHudEnergyBar) as GameObject;
        energyBarGraphic.transform.parent = transform;

        bonusIconGraphic = Instantiate(pfHudBonusIcon, new Vector3(320, -336, 0), new Quaternion()) as GameObject;
        bonusIconGraphic.transform.parent = transform;

        bonusBarGraphic = Instantiate(pfHudBonusBar) as GameObject;
        bonusBarGraphic.transform.parent = transform;

        // Six stage-clock digits: minutes, seconds and hundredths, two each. Digits within a pair
        // are 14 apart, with a gap of 26 between pairs.
        go = Instantiate(pfHudDigit, new Vector3(507, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudTime[0] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(521, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudTime[1] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(547, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudTime[2] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(561, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudTime[3] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(587, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudTime[4] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(601, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudTime[5] = go.GetComponent<FPHudDigit>();

        // Time-limit widgets exist only when the powerup is active at start. Otherwise
        // hudTimeLimit stays filled with nulls, and LateUpdate touches it only behind the same
        // powerup check.
        if (targetPlayer.IsPowerupActive(FPPowerup.TIME_LIMIT)) {
            go = Instantiate(pfHudTimeLimit) as GameObject;
            go.transform.parent = transform;
            hudTimeLimitBar = go;

            go = Instantiate(pfHudTimeLimitDigit, new Vector3(85, -62, 0), new Quaternion()) as GameObject;
            go.transform.parent = transform;
            hudTimeLimit[0] = go.GetComponent<FPHudDigit>();

            go = Instantiate(pfHudTimeLimitDigit, new Vector3(95, -62, 0), new Quaternion()) as GameObject;
            go.transform.parent = transform;
            hudTimeLimit[1] = go.GetComponent<FPHudDigit>();

            go = Instantiate(pfHudTimeLimitDigit, new Vector3(109, -62, 0), new Quaternion()) as GameObject;
            go.transform.parent = transform;
            hudTimeLimit[2] = go.GetComponent<FPHudDigit>();

            go = Instantiate(pfHudTimeLimitDigit, new Vector3(119, -62, 0), new Quaternion()) as GameObject;
            go.transform.parent = transform;
            hudTimeLimit[3] = go.GetComponent<FPHudDigit>();

            go = Instantiate(pfHudTimeLimitDigit, new Vector3(133, -62, 0), new Quaternion()) as GameObject;
            go.transform.parent = transform;
            hudTimeLimit[4] = go.GetComponent<FPHudDigit>();

            go = Instantiate(pfHudTimeLimitDigit, new Vector3(143, -62, 0), new Quaternion()) as GameObject;
            go.transform.parent = transform;
            hudTimeLimit[5] = go.GetComponent<FPHudDigit>();

            // 2000 hundredths, so hurry sounds begin with 20 seconds left.
            countdownThreshold = 2000;

        }

        // Crystal count as hundreds, tens and units digits.
        go = Instantiate(pfHudDigit, new Vector3(359, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudCrystals[0] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(373, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudCrystals[1] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(387, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudCrystals[2] = go.GetComponent<FPHudDigit>();

        go = Instantiate(pfHudDigit, new Vector3(307, -31, 0), new Quaternion()) as GameObject;
        go.transform.parent = transform;
        hudLives[0] = go.GetComponent<FPHudDigit>();

        if(targetPlayer != null) {
            // MAX_LIFE_UP adds one extra petal beyond healthMax, which is truncated to int.
            if (targetPlayer.IsPowerupActive(FPPowerup.MAX_LIFE_UP)) {
                maxPetals = (int)targetPlayer.healthMax + 1;
            } else {
                maxPetals = (int)targetPlayer.healthMax;
            } 
        }
        
        // The petal row starts further left and packs tighter as maxPetals grows. With 5 petals
        // the start is 63 and the step 26, giving x 63, 89, 115, 141, 167.
        float petalPos = 88 - (maxPetals * 5.0f);
        hudLifePetals = new FPHudDigit[maxPetals];
        isHudPetalFlashing = new bool[maxPetals];

        for (int i = 0; i < hudLifePetals.Length; i++) {
            go = Instantiate(pfHudLifePetal, new Vector3(petalPos, -31, 0), new Quaternion()) as GameObject;
            go.transform.parent = transform;
            hudLifePetals[i] = go.GetComponent<FPHudDigit>();
            petalPos += 36 - (maxPetals * 2);
        }

        // Shields reuse the petal start and step, so each shield icon sits over a petal, one unit
        // nearer on z.
        float shieldPos = 88 - (maxPetals * 5.0f);

        maxShields = maxPetals;
        hudShields = new FPHudDigit[maxShields];

        for (int i = 0; i < hudShields.Length; i++) {
            go = (GameObject)Instantiate(pfHudShield, new Vector3(shieldPos, -31, -1), new Quaternion());
            go.transform.parent = transform;
            hudShields[i] = go.GetComponent<FPHudDigit>();
            shieldPos += 36 - (maxPetals * 2);
        }

        // Starting at y 64 puts the HUD above its resting place; STATE_MOVE_IN then brings it
        // down.
        hudPosition.y = 64;
        transform.position = hudPosition;
        state = STATE_MOVE_IN;

    }

    /// <summary>
    /// Refreshes every HUD element once per frame after all Update calls, so it reads the player's
    /// values after they changed this frame.
    /// </summary>
    private void LateUpdate() {

        if(targetPlayer == null) {
            return;
        }

        switch (state) {
            case STATE_NORMAL:

                // Eases displayed health toward the player's health only in the normal state,
                // clamping when a step would pass it. A sliding HUD therefore keeps its last shown
                // health.
                if (hudHealth < targetPlayer.health) {
                    hudHealth += 0.1f * FPStage.deltaTime;
                    if (hudHealth > targetPlayer.health) {
                        hudHealth = targetPlayer.health;
                    }
                } else if (hudHealth > targetPlayer.health) {
                    hudHealth -= 0.1f * FPStage.deltaTime;
                    if (hudHealth < targetPlayer.health) {
                        hudHealth = targetPlayer.health;
                    }
                }
                break;
            case STATE_MOVE_IN:
                // Moves 1.5 units per deltaTime unit, and an overshoot below 0 is snapped back to
                // 0 as the state becomes NORMAL. From 64 the slide takes about 43 units of
                // deltaTime.
                if (hudPosition.y > 0) {
                    hudPosition.y -= FPStage.deltaTime * 1.5f;
                }
                if (hudPosition.y <= 0) {
                    state = STATE_NORMAL;
                    hudPosition.y = 0;
                }
                transform.position = hudPosition;
                break;
            case STATE_MOVE_OUT:
                // The slide up stops at 80 and also reports NORMAL, so the HUD stays at 80 until
                // hudPosition is changed elsewhere.
                if (hudPosition.y < 80) {
                    hudPosition.y += FPStage.deltaTime * 1.5f;
                }
                if (hudPosition.y >= 80) {
                    state = STATE_NORMAL;
                    hudPosition.y = 80;
                }
                transform.position = hudPosition;
                break;
        }
        // milliSeconds is split into two digits, and the big clock hand turns 3.6 degrees per unit
        // of it, so it is used here as hundredths from 0 to 99.
        hudTime[0].SetDigitValue(FPStage.currentStage.minutes / 10 );
        hudTime[1].SetDigitValue(FPStage.currentStage.minutes % 10);
        hudTime[2].SetDigitValue(FPStage.currentStage.seconds / 10);
        hudTime[3].SetDigitValue(FPStage.currentStage.seconds % 10);
        hudTime[4].SetDigitValue(FPStage.currentStage.milliSeconds / 10);
        hudTime[5].SetDigitValue(FPStage.currentStage.milliSeconds % 10);

        if (targetPlayer.IsPowerupActive(FPPowerup.TIME_LIMIT)) {
            // Both time and timeLimit are in hundredths of a second. For a 90-second target at
            // 0:30.25 elapsed, time is 3025 and timeLimit 5975, shown as 0 0 5 9 7 5, that is
            // 00:59.75. The tens-of-seconds digit uses % 6 because it runs 0 to 5.
            int time = (FPStage.currentStage.minutes * 6000) + (FPStage.currentStage.seconds * 100) + (FPStage.currentStage.milliSeconds);
            int timeLimit = ((FPStage.currentStage.targetTimeInSeconds * 100)) - time;

            hudTimeLimit[0].SetDigitValue((timeLimit / 60000));
            hudTimeLimit[1].SetDigitValue((timeLimit / 6000) % 10);
            hudTimeLimit[2].SetDigitValue((timeLimit / 1000) % 6);
            hudTimeLimit[3].SetDigitValue((timeLimit / 100) % 10);
            hudTimeLimit[4].SetDigitValue((timeLimit / 10) % 10);
            hudTimeLimit[5].SetDigitValue(timeLimit % 10);
            
            if (timeLimit <= 0) {
                // Every TIME_LIMIT entry in the player's powerups is set to NONE, not just the
                // first, and then the bar and all six digits are destroyed.
                if (targetPlayer.powerups.Length > 0) {
                    for (int i = 0; i < targetPlayer.powerups.Length; i++) {
                        if (targetPlayer.powerups[i] == FPPowerup.TIME_LIMIT) {
                            targetPlayer.powerups[i] = FPPowerup.NONE;
                        }
                    }
                }
                Destroy(hudTimeLimitBar.gameObject);
                Destroy(hudTimeLimit[0].gameObject);
                Destroy(hudTimeLimit[1].gameObject);
                Destroy(hudTimeLimit[2].gameObject);
                Destroy(hudTimeLimit[3].gameObject);
                Destroy(hudTimeLimit[4].gameObject);
                Destroy(hudTimeLimit[5].gameObject);
            }
            else if (timeLimit <= 6000) {
                // With under a minute left, the blue channel swings around 0.75 by up to 0.5 as
                // the remaining time changes, pulsing the digits.
                for (int i = 0; i < 6; i++) {
                    hudTimeLimit[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 0.75f + Mathf.Sin(timeLimit / 4f) * 0.5f, 1);
                }
                // Each time the remaining time reaches the threshold, a sound plays and the
                // threshold falls by 100, giving one hurry sound per second for the last 20
                // seconds. At 1950 left, a threshold of 2000 is met and becomes 1900.
                if (countdownThreshold >= timeLimit) {
                    countdownThreshold -= 100;
                    FPAudio.PlaySfx((int) FPSoundID.HURRY);
                }
            }
        }

        hudCrystals[0].SetDigitValue(targetPlayer.totalCrystals / 100);
        hudCrystals[1].SetDigitValue((targetPlayer.totalCrystals / 10) % 10);
        hudCrystals[2].SetDigitValue(targetPlayer.totalCrystals % 10);
        // Bar width is the share of extraLifeCost still to collect, and the float cast keeps the
        // division from truncating. With a cost of 300 and 75 crystals the x scale is 0.75,
        // shrinking as crystals build up.
        hudCrystalBar.transform.localScale = new Vector3((targetPlayer.extraLifeCost - targetPlayer.crystals) / (float)targetPlayer.extraLifeCost, 1, 1);

        //Energy Bar + Bonus Bar
        hudEnergyBarScale.x = Mathf.Min(targetPlayer.energy * 0.01f, 1);
        // Energy of 100 fills the bar; anything higher is capped at full width.
        energyBarGraphic.transform.localScale = hudEnergyBarScale;

        // A bonus timer of zero or less collapses both bonus sprites to zero scale to hide them.
        // Otherwise the bar width is the timer divided by 100, with no cap.
        if (targetPlayer.bonusBarTimer <= 0) {
            bonusIconGraphic.transform.localScale = new Vector3(0, 0, 0);
            bonusBarGraphic.transform.localScale = new Vector3(0, 0, 0);
        }
        else {
            bonusIconGraphic.transform.localScale = new Vector3(1, 1, 1);
            hudBonusBarScale.x = targetPlayer.bonusBarTimer * 0.01f;
            bonusBarGraphic.transform.localScale = hudBonusBarScale;
        }

        //Shield
        hudShieldID = targetPlayer.shieldID;
        hudShieldHealth = targetPlayer.shieldHealth;

        // While paused, the blink timers stop and the HUD is moved to 1000,1000 instead of its
        // slide position; the unpaused branch puts it back every frame.
        if (FPStage.state != FPStageState.STATE_PAUSED) {
            // Full energy: the timer restarts from 0 on the first full frame, then climbs at 0.25
            // per deltaTime unit to a cap of 4. This steps the icon once through frames 2 to 6 and
            // holds the last.
            if (targetPlayer.energy >= 100) {
                if (isEnergyFull == false) {
                    isEnergyFull = true;
                    energyBlinkTimer = 0;
                }
                energyBlinkTimer = Mathf.Min(energyBlinkTimer + 0.25f * FPStage.deltaTime, 4);
                hudEnergy[0].SetDigitValue(2 + (int)energyBlinkTimer);
            }
            else {
                // Not full: frames 0 and 1 alternate as the timer wraps from 0 to 4 at 0.1 per
                // unit. The cast binds before % 2, so the frame is the parity of the truncated
                // timer.
                isEnergyFull = false;
                hudEnergy[0].SetDigitValue(0 + (int)energyBlinkTimer % 2);
                energyBlinkTimer = (energyBlinkTimer + 0.1f * FPStage.deltaTime) % 4;
            }

            // Between blinks the timer is negative, so (int)t % 3 is zero or negative and
            // Mathf.Max clamps the frame to the character's base frame. From 0 to 6 it cycles
            // base, +1, +2 twice, then resets to a random value from -150 to -60.
            lifeIconBlinkTimer += 0.5f * FPStage.deltaTime;
            if (lifeIconBlinkTimer >= 6) {
                lifeIconBlinkTimer = Random.Range(-150f, -60f);
            }

            // Each character owns three consecutive icon frames starting at 0, 3, 6 or 9, and
            // BIKECAROL shares Carol's. Other IDs leave the icon on its last frame.
            switch(targetPlayer.characterID) {
                case FPCharacterID.LILAC: hudLifeIcon[0].SetDigitValue(Mathf.Max(0, (int)lifeIconBlinkTimer % 3)); break;
                case FPCharacterID.CAROL: hudLifeIcon[0].SetDigitValue(Mathf.Max(3, 3 + ((int)lifeIconBlinkTimer % 3))); break;
                case FPCharacterID.BIKECAROL: hudLifeIcon[0].SetDigitValue(Mathf.Max(3, 3 + ((int)lifeIconBlinkTimer % 3))); break;
                case FPCharacterID.MILLA: hudLifeIcon[0].SetDigitValue(Mathf.Max(6, 6 + ((int)lifeIconBlinkTimer % 3))); break;
                case FPCharacterID.NEERA: hudLifeIcon[0].SetDigitValue(Mathf.Max(9, 9 + ((int)lifeIconBlinkTimer % 3))); break;
            }

            //Bike
            if(targetPlayer.characterID == FPCharacterID.CAROL && targetPlayer.hasSpecialItem == true) {
                hudBike[0].GetComponent<SpriteRenderer>().enabled = true;
            }
            else {
                hudBike[0].GetComponent<SpriteRenderer>().enabled = false;
            }

            transform.position = hudPosition;
        }
        else {
            transform.position = new Vector2(1000, 1000);
        }
        // Only the units digit of lives is shown.
        hudLives[0].SetDigitValue(targetPlayer.lives % 10);

        // The big hand makes a full circle per second of hundredths and the little hand a full
        // circle per minute; negative angles turn clockwise.
        clockBigHand.transform.rotation = Quaternion.Euler(0, 0, FPStage.currentStage.milliSeconds * -3.6f);
        clockLittleHand.transform.rotation = Quaternion.Euler(0, 0, FPStage.currentStage.seconds * -6f);

        //Life Petals
        for (int i = 0; i < maxPetals; i++) 
        {
            // Each petal covers one unit of displayed health in tenths, capped at 10 for full.
            // With hudHealth 2.35, petals 0 and 1 get 10, petal 2 gets 3 and petal 3 gets -7.
            int v = (int)(hudHealth * 10) - (i * 10);
            if (v > 10) { v = 10; }

            hudLifePetals[i].SetDigitValue(v);
            hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, hudLifePetals[i].transform.position.y, hudLifePetals[i].transform.position.z);

            // While displayed and real health differ, every petal switches to the hit material
            // once and jitters up to 2 units around its row. The row is offset by hudPosition.y
            // because this sets world position.
            if (hudHealth != targetPlayer.health) 
            {
                if (isHudPetalFlashing[i] == false) 
                {
                    isHudPetalFlashing[i] = true;
                    hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
                }
                hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, -31 + Random.Range(-2f, 2f) + hudPosition.y, hudLifePetals[i].transform.position.z);
            }
            else
            {
                // When the values meet, each flashing petal gets the default material back and
                // snaps to its row.
                if(isHudPetalFlashing[i] == true) {
                    isHudPetalFlashing[i] = false;
                    hudLifePetals[i].GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                    hudLifePetals[i].transform.position = new Vector3(hudLifePetals[i].transform.position.x, -31 + hudPosition.y, hudLifePetals[i].transform.position.z);
                }
            }
        }

        //Shields
        for (int i = 0; i < maxShields; i++) 
        {
            // Slots below shieldHealth show the shield's own frame (shieldID) and the rest show
            // frame 5. With shieldHealth 2 and five slots, slots 0 and 1 show the shield and slots
            // 2 to 4 show frame 5.
            if (i > hudShieldHealth - 1) {
                hudShields[i].SetDigitValue(5);
            }
            else {
                hudShields[i].SetDigitValue(hudShieldID);
            }
        }

        // Runs once per KO: it fires once genericTimer reaches 20 while invincibilityTime is under
        // 60, and setting genericTimer to 110 fails the range test on later frames. Stage time
        // stops and a black wipe starts. The wipe leads to the main menu when no lives remain and
        // otherwise reloads the current scene.
        if (targetPlayer.state == new FPObjectState(targetPlayer.State_KO) && targetPlayer.invincibilityTime < 60 && targetPlayer.genericTimer >= 20 && targetPlayer.genericTimer < 110) {
            targetPlayer.genericTimer = 110;
            FPStage.timeEnabled = false;
            FPScreenTransition targetTransition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
            targetTransition.transitionType = FPTransitionTypes.WIPE;
            targetTransition.transitionSpeed = 48;
            if (targetPlayer.lives <= 0) {
                targetTransition.sceneToLoad = "MainMenu";
                FPSaveManager.menuToLoad = 1;
            }
            else {
                targetTransition.sceneToLoad = SceneManager.GetActiveScene().name;
            }
            targetTransition.SetTransitionColor(0, 0, 0);
            targetTransition.BeginTransition();
            FPAudio.PlayMenuSfx((int)FPMenuSoundID.THUD);
            // Lives fall after the scene is chosen, so with 1 life the stage reloads and lives
            // reach 0.
            targetPlayer.lives--;
            FPSaveManager.currentSave.Local_KO();
        }
        // The game-over text moves 10% of the way to local 320, -180 each frame, since x' = 0.9x +
        // 32 and y' = 0.9y - 18. From x 0 it goes to 32, then 60.8, and so on. The step is per
        // frame, not scaled by deltaTime.
        if (targetPlayer.state == new FPObjectState(targetPlayer.State_KO) && targetPlayer.invincibilityTime > 60 && targetPlayer.genericTimer >= -1 && targetPlayer.lives <= 0) {
            gameOverText.SetActive(true);

            float xValue = (gameOverText.transform.localPosition.x * 9 + 320) * 0.1f;
            float yValue = (gameOverText.transform.localPosition.y * 9 - 180) * 0.1f;
            float zValue = gameOverText.transform.localPosition.z;
            gameOverText.transform.localPosition = new Vector3(xValue, yValue, zValue);
        }

    }
}
