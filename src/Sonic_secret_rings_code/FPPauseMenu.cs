/*
 * Runs an in-stage pause menu whose buttons slide horizontally toward target positions, with a
 * cursor and a text box following the highlighted row. Update is a three-state machine: browsing
 * the main list, a yes/no question that reuses rows 1 and 2 with swapped sprites and alternate
 * text, and a short wait before a wipe transition loads the chosen scene. Start caches renderers
 * and resting positions, copies the item icons and reads the player's powerups from the stage HUD.
 * Entering and leaving the question both call QuestionIcons, which swaps sprite entries in place,
 * so the two calls must stay paired.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPPauseMenu : MonoBehaviour
{
    public MenuCursor cursor;
    
    /// <summary>
    /// pfButtons and pfText are parallel arrays, so pfText needs at least as many entries as
    /// pfButtons because UpdateMenuPosition and the question methods index both by the same i.
    /// </summary>
    public GameObject[] pfButtons;

   public MenuText[] pfText;

   public GameObject pfTextBox;

   public MenuText pfPlayerInfo;

   public FPHudDigit pfCharacterPortrait;

   /// <summary>
   /// Each itemIcon[i] is placed on pfItemBox[i], so this array needs at least as many entries as
   /// itemIcon.
   /// </summary>
   public GameObject[] pfItemBox;

   /// <summary>
   /// Holds prefabs in the inspector, and Start replaces each entry with its own instantiated copy.
   /// </summary>
   public FPHudDigit[] itemIcon;

   public Sprite lockSprite;

   /// <summary>
   /// Indexed by button number, plus entries 5 and 6, which QuestionIcons swaps into rows 1 and 2,
   /// so both sprite arrays need at least seven entries.
   /// </summary>
   public Sprite[] menuSpritesRegular;

   public Sprite[] menuSpritesSelected;

    /// <summary>
    /// Resting buttons aim for x = 320 + xOffsetRegular, and the highlighted one aims for 320 +
    /// xOffsetSelected.
    /// </summary>
    public float xOffsetRegular;
    
   public float xOffsetSelected;

   [Header("Menus")]
    
    public MenuSettings settingsMenu;
   
   private SpriteRenderer[] menuButtons;

   /// <summary>
   /// Button x positions captured in Start, which ResetMenuPosition snaps back to so the rows slide
   /// in again.
   /// </summary>
   private float[] startX;

   private float[] targetX;

   private string textToDisplay;

   private int currentLetter;

   private float[] letterDisplayTimer;

   private int buttonCount;

   private int menuSelection = 0;

   /// <summary>
   /// 0 means yes and 1 means no, and option n is shown on button row n + 1.
   /// </summary>
   private int confirmSelection = 0;

   private string sceneToLoad;

   /// <summary>
   /// Counts frames in the transition state before the wipe begins.
   /// </summary>
   private float timer;

   private int state;

   /// <summary>
   /// Button indices, used both for pfButtons and for the sprite arrays.
   /// </summary>
   const int MENU_RESUME = 0;

   const int MENU_RETURN_TO_CHECKPOINT = 1;

   const int MENU_RESTART_STAGE = 2;

   const int MENU_SETTINGS = 3;

   const int MENU_QUIT = 4;

   const int STATE_NAVIGATE = 0;

   const int STATE_OPTION_CONFIRM = 1;

   const int STATE_TRANSITION_READY = 2;

    // Use this for initialization
    void Start ()
    {
        buttonCount = pfButtons.Length;
        startX = new float[pfButtons.Length];
      targetX = new float[pfButtons.Length];
      // 320 is also the base of every targetX value, so the buttons ease toward the menu's own x.
      transform.position = new Vector3(320, -180, 0);
      menuButtons = new SpriteRenderer[buttonCount];
      for(int i = 0; i < buttonCount; i++)
      {
         menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
         startX[i] = pfButtons[i].transform.position.x;
         targetX[i] = 320 + xOffsetRegular;
      }
      // Row 0 is the initial selection, so only it starts with the selected offset.
      targetX[0] = 320 + xOffsetSelected;
      menuSelection = 0;

      for(int i = 0; i < buttonCount; i++)
         menuButtons[i].sprite = menuSpritesRegular[i];

      menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
      
      for(int i = 0; i < itemIcon.Length; i++)
      {
         // The copy is parented to the menu so it moves with it, and z - 1 keeps it in front of
         // its box.
         itemIcon[i] = Instantiate(itemIcon[i]);
         itemIcon[i].transform.parent = transform;
         Vector3 depth = new Vector3(0, 0, -1);
         itemIcon[i].transform.position = pfItemBox[i].transform.position + depth;

         GameObject stageHud = GameObject.Find("Stage HUD");
         if(stageHud != null)
         {
            itemIcon[i].SetDigitValue((int)stageHud.GetComponent<FPHudMaster>().targetPlayer.powerups[i]);
         }
         itemIcon[i].GetComponent<SpriteRenderer>().sprite = itemIcon[i].digitFrames[itemIcon[i].digitValue];
      }
      sceneToLoad = SceneManager.GetActiveScene().name;
      state = STATE_NAVIGATE;
   }

   /// <summary>
   /// Keeps y and z and restores only x, and is called whenever the question opens or closes.
   /// </summary>
   public void ResetMenuPosition()
   {
      for(int i = 0; i < buttonCount; i++)
      {
         float x = startX[i];
         float y = pfButtons[i].transform.position.y;
         float z = pfButtons[i].transform.position.z;
         pfButtons[i].transform.position = new Vector3(x, y, z);
      }
   }

   void UpdateMenuPosition()
   {
      // Each frame a button moves 1/div of the way to its target. For example, with frameScale 1,
      // div is 5, and a button at x 300 aiming for 340 goes to (300*4 + 340)/5 = 308.
      float div = 5 * FPStage.frameScale;
      for(int i = 0; i < buttonCount; i++)
      {
         float newX = (pfButtons[i].transform.position.x * (div - 1) + targetX[i])/div;
         float y = pfButtons[i].transform.position.y;
         float z = pfButtons[i].transform.position.z;
         pfButtons[i].transform.position = new Vector3(newX, y, z);
         // Text sits 32 units right of its button, and the cursor 32 units left of the highlighted
         // row, which is confirmSelection + 1 while the question is open.
         pfText[i].transform.position = new Vector3(newX + 32, y, z);
         if(state == STATE_NAVIGATE && i == menuSelection ||
            state != STATE_NAVIGATE && i == confirmSelection + 1)
            cursor.transform.position = new Vector3(newX - 32, y, z);
         // Every target is reset to the resting offset, and then only the highlighted row gets the
         // selected offset, so targets follow the selection each frame.
         targetX[i] = 320 + xOffsetRegular;
         if(state == STATE_NAVIGATE && i == menuSelection)
         {
            // The text box is placed 144 units to the right of the highlighted button.
            pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
            targetX[menuSelection] = 320 + xOffsetSelected;
         }
         else if(state != STATE_NAVIGATE && i == confirmSelection + 1)
         {
            pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
            targetX[confirmSelection + 1] = 320 + xOffsetSelected;
         }
                 
      }
   }

   /// <summary>
   /// Hides the resume, settings and quit rows, leaving rows 1 and 2 as the yes and no options, and
   /// switches every row's text to its second paragraph.
   /// </summary>
   void ShowQuestion()
   {
      pfButtons[MENU_RESUME].SetActive(false);
      pfButtons[MENU_SETTINGS].SetActive(false);
      pfButtons[MENU_QUIT].SetActive(false);
      for(int i = 0; i < buttonCount; i++)
      {
         pfText[i].textMesh.text = pfText[i].paragraph[1];
      }

      QuestionIcons();
   }

   /// <summary>
   /// Restores the rows and first-paragraph text but does not undo the sprite swap, so callers
   /// leaving the question must also call QuestionIcons.
   /// </summary>
   void HideQuestion()
   {
      pfButtons[MENU_RESUME].SetActive(true);
      pfButtons[MENU_SETTINGS].SetActive(true);
      pfButtons[MENU_QUIT].SetActive(true);
      for(int i = 0; i < buttonCount; i++)
      {
         pfText[i].textMesh.text = pfText[i].paragraph[0];
      }
   }

   /// <summary>
   /// Swaps entries 1 and 2 with 5 and 6 in both arrays. The swap is its own inverse, so a second
   /// call restores the original order.
   /// </summary>
   void QuestionIcons()//flip 2 options in the menu
   {
      Sprite[] tempSprite = new Sprite[2];
      tempSprite[0] = menuSpritesRegular[MENU_RETURN_TO_CHECKPOINT];
      tempSprite[1] = menuSpritesRegular[MENU_RESTART_STAGE];
      menuSpritesRegular[MENU_RETURN_TO_CHECKPOINT] = menuSpritesRegular[5];
      menuSpritesRegular[MENU_RESTART_STAGE] = menuSpritesRegular[6];
      menuSpritesRegular[5] = tempSprite[0];
      menuSpritesRegular[6] = tempSprite[1];
      
      tempSprite[0] = menuSpritesSelected[MENU_RETURN_TO_CHECKPOINT];
      tempSprite[1] = menuSpritesSelected[MENU_RESTART_STAGE];
      menuSpritesSelected[MENU_RETURN_TO_CHECKPOINT] = menuSpritesSelected[5];
      menuSpritesSelected[MENU_RESTART_STAGE] = menuSpritesSelected[6];
      menuSpritesSelected[5] = tempSprite[0];
      menuSpritesSelected[6] = tempSprite[1];
   }

    // Update is called once per frame
    void Update ()
    {
        switch(state)
        {
            case STATE_NAVIGATE:
                pfPlayerInfo.textMesh.text = FPSaveManager.gameMode + "\n" + FPStage.stageNameString;
                if(FPCamera.stageCamera.targetPlayer != null)
                    pfCharacterPortrait.SetDigitValue((int)FPCamera.stageCamera.targetPlayer.characterID);
                else
                    pfCharacterPortrait.SetDigitValue((int)FPSaveManager.character);
                if(FPStage.menuInput.up)
                {
                    // Selection wraps around, so with five buttons, pressing up at 0 gives -1,
                    // then 4.
                    menuSelection--;
                    if(menuSelection < 0)
                        menuSelection+=buttonCount;

                    FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                }
                else if(FPStage.menuInput.down)
                {
                    menuSelection++;
                    if(menuSelection >= buttonCount)
                        menuSelection-=buttonCount;
                    
                    FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                }

                // Every sprite is reset first, so the selected sprite and the lock sprite applied
                // later in this case are not overwritten.
                for(int i = 0; i < buttonCount; i++)
                    menuButtons[i].sprite = menuSpritesRegular[i];

                // Unpausing resumes the jingle instead of the music when currentJingle is above 0,
                // and resets menuSelection so the menu next opens on Resume.
                if(FPStage.menuInput.cancel || InputControl.GetButtonDown(Controls.buttons.pause, false))
                {
                    menuSelection = 0;
                    FPStage.SetStageRunning(true);
                    FPAudio.ResumeSfx();
                    if(FPAudio.currentJingle > 0)
                    {
                        FPAudio.ResumeJingle();
                    }
                    else
                        FPAudio.ResumeMusic();
                    HideQuestion();

                    FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                }
                else if(FPStage.menuInput.confirm)
                {
                    timer = 0;
                    switch(menuSelection)
                    {
                        case MENU_RESUME:
                            FPStage.SetStageRunning(true);
                            FPAudio.ResumeSfx();
                            if(FPAudio.currentJingle > 0)
                                FPAudio.ResumeJingle();
                            else
                                FPAudio.ResumeMusic();
                            HideQuestion();
                            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                        break;

                        case MENU_RETURN_TO_CHECKPOINT:
                                if(FPStage.checkpointEnabled && 
                                    FPCamera.stageCamera.targetPlayer != null &&
                                    FPCamera.stageCamera.targetPlayer.state != FPCamera.stageCamera.targetPlayer.State_KO)
                                {
                                    // Both checkpoint return and restart reload the active scene.
                                    sceneToLoad = SceneManager.GetActiveScene().name;
                                    state = STATE_OPTION_CONFIRM;
                                    ResetMenuPosition();
                                    ShowQuestion();
                                    confirmSelection = 0;
                                    
                                    FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                                }
                        break;
                        
                        case MENU_RESTART_STAGE:
                            sceneToLoad = SceneManager.GetActiveScene().name;
                            state = STATE_OPTION_CONFIRM;
                            ResetMenuPosition();
                            ShowQuestion();
                            confirmSelection = 0;
                            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                        break;

                        case MENU_QUIT:
                            sceneToLoad = "MainMenu";
                            FPSaveManager.menuToLoad = 2;
                            state = STATE_OPTION_CONFIRM;
                            ResetMenuPosition();
                            ShowQuestion();
                            confirmSelection = 0;

                            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                        break;

                        case MENU_SETTINGS:
                            // Deactivating this object stops its Update while the settings menu
                            // instance is open.
                            gameObject.SetActive(false);
                            Instantiate(settingsMenu);
                            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                        break;
                    }
                }
                
                // Applied after input handling, so the highlight reflects this frame's movement.
                menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
                
                if(!FPStage.checkpointEnabled ||
                    FPCamera.stageCamera.targetPlayer == null ||
                    FPCamera.stageCamera.targetPlayer.state == FPCamera.stageCamera.targetPlayer.State_KO)
                {
                    menuButtons[MENU_RETURN_TO_CHECKPOINT].sprite = lockSprite;
                }
            break;


            case STATE_OPTION_CONFIRM:
                if(FPStage.menuInput.up)
                {
                    confirmSelection--;
                    // Two options wrap, so up from yes gives -1 + 2 = 1, which is no.
                    if(confirmSelection < 0)
                        confirmSelection+=2;

                    FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                }
                else if(FPStage.menuInput.down)
                {
                    confirmSelection++;
                    if(confirmSelection >= 2)
                        confirmSelection-=2;
                    
                    FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                }

                for(int i = 0; i < buttonCount; i++)
                    menuButtons[i].sprite = menuSpritesRegular[i];

                if(FPStage.menuInput.confirm)
                {
                    switch(confirmSelection)
                    {
                        case 0://yes
                            cursor.optionSelected = true;
                            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                            timer = 0;
                            // From here on, menu input is no longer read.
                            state = STATE_TRANSITION_READY;
                            // Local_Restart runs for every confirmed action, and only restart
                            // (menuSelection 2) also clears checkpointEnabled.
                            FPSaveManager.currentSave.Local_Restart();
                            if(menuSelection == 2)
                            {
                                FPStage.checkpointEnabled = false;//restart stage
                            }
                        break;

                        case 1://no
                            // menuSelection is kept, so the highlight returns to the row that
                            // opened the question.
                            state = STATE_NAVIGATE;
                            ResetMenuPosition();
                            HideQuestion();
                            QuestionIcons();
                            confirmSelection = 0;
                        break;
                    }
                }
                else if(FPStage.menuInput.cancel)
                {
                    state = STATE_NAVIGATE;
                    ResetMenuPosition();
                    HideQuestion();
                    QuestionIcons();
                    confirmSelection = 0;
                }

                // Highlights row 1 for yes or row 2 for no.
                menuButtons[confirmSelection+1].sprite = menuSpritesSelected[confirmSelection + 1];
            break;

            case STATE_TRANSITION_READY:
                // Waits until timer reaches 30, adding FPStage.frame per update, before starting a
                // black wipe at speed 48. An object named Screen Transition must exist, or
                // GetComponent is called on null.
                if(timer < 30)
                    timer+=FPStage.frame;
                else
                {
                    FPStage.deltaTime = 1;
                    FPScreenTransition s = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                    s.transitionType = FPTransitionTypes.WIPE;
                    s.transitionSpeed = 48;
                    s.sceneToLoad = sceneToLoad;
                    s.SetTransitionColor(0, 0, 0);
                    s.BeginTransition();

                    FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);

                    // Disabling the component stops Update, so the transition begins only once.
                    enabled = false;
                }
            break;
        }
        
        // Runs in every state after the input handling, so the cursor and text box track the
        // latest selection.
        UpdateMenuPosition();
    }
}
