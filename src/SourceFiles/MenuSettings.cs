/*
 * Runs a settings menu as a per-frame state machine with one state, State_Main. Up and down move a
 * wrapping selection over pfButtons, left and right adjust the FPSaveManager value tied to buttons
 * 1–5, and the sliders and labels are redrawn from FPSaveManager every frame. Button 0 opens the
 * controls menu. The last button saves preferences and returns either to sourceMenu or, when that
 * is unset, to the stage's pause menu. UpdateMenuPosition eases the buttons and places the cursor
 * and text box beside the selection.
 */
using UnityEngine;

public class MenuSettings : MonoBehaviour
{
    /// <summary>
    /// Start sets this to State_Main, and Update invokes it each frame.
    /// </summary>
    public FPObjectState state;

    [Header("Prefabs")]
    public MenuCursor cursor;
    /// <summary>
    /// Button order is fixed by State_Main: 0 controls, 1 sfx volume, 2 music volume, 3 voice
    /// volume, 4 screen size, 5 auto zoom, and last the back button. Each button needs a
    /// SpriteRenderer, because the sprite loops do no null check.
    /// </summary>
    public GameObject[] pfButtons;
    public MenuText[] pfText;
    public GameObject pfTextBox;
    /// <summary>
    /// Slider handles and value labels for buttons 1–5, in the same order.
    /// </summary>
    public GameObject[] pfSliderBar;
    public MenuText[] pfSliderText;
    public Sprite[] menuSpritesRegular;
    public Sprite[] menuSpritesSelected;
    public float xOffsetRegular;
    public float xOffsetSelected;

    [Header("Menus")]
    public MenuControls controlsMenu;
    public GameObject sourceMenu;

    private int menuSelection;

    private SpriteRenderer[] menuButtons;
    private float[] startX;
    private float[] targetX;
    private int buttonCount;
    /// <summary>
    /// Set to 10 by cancel and counted down; while it is positive, confirm and back are ignored.
    /// </summary>
    private float genericTimer;

    private void Start()
    {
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

        targetX[0] = 320 + xOffsetSelected;
        // Starts on button 0, whose target received the selected offset above.
        menuSelection = 0;


        for (int i = 0; i < buttonCount; i++)
        {
            menuButtons[i].sprite = menuSpritesRegular[i];
        }

        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        state = State_Main;
    }

    /// <summary>
    /// Returns each button to its Start x, keeping y and z, so the easing slides it in again.
    /// </summary>
    public void ResetMenuPosition()
    {
        for (int i = 0; i < buttonCount; i++)
        {
            float x = startX[i];
            float y = pfButtons[i].transform.position.y;
            float z = pfButtons[i].transform.position.z;
            pfButtons[i].transform.position = new Vector3(x, y, z);
        }
    }

    private void UpdateMenuPosition()
    {
        // Each call moves a button 1/(5*frameScale) of its remaining distance; at frameScale 1, x
        // 0 aiming at 400 becomes 80.
        float scale = 5.0f * FPStage.frameScale;

        for (int i = 0; i < buttonCount; i++)
        {
            float x = ((pfButtons[i].transform.position.x * (scale - 1.0f)) + targetX[i]) / scale;
            float y = pfButtons[i].transform.position.y;
            float z = pfButtons[i].transform.position.z;

            if (i == menuSelection)
            {
                cursor.transform.position = new Vector3(x - 32, y, z);
            }

            pfButtons[i].transform.position = new Vector3(x, y, z);

            targetX[i] = 320 + xOffsetRegular;


            if (i == menuSelection)
            {
                // The text box sits 144 units right of the selected button.
                pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
                targetX[menuSelection] = 320 + xOffsetSelected;
            }
        }
    }

    void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
            FPStage.UpdateMenuInput();

        if (FPStage.objectsRegistered)
        {
            if (state != null)
            {
                state();
            }
        }
    }

    private void State_Main()
    {

        // Selection wraps over all buttons. Cancel jumps to the last (back) button with a 10-unit
        // delay, so the same press does not also exit.
        if (FPStage.menuInput.up)
        {
            menuSelection--;

            if (menuSelection < 0)
            {
                menuSelection += buttonCount;
            }

            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }
        else if (FPStage.menuInput.down)
        {
            menuSelection++;
            if (menuSelection >= buttonCount)
            {
                menuSelection -= buttonCount;
            }

            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }
        else if (FPStage.menuInput.cancel)
        {
            if (menuSelection < buttonCount - 1)
            {
                menuSelection = buttonCount - 1;
                genericTimer = 10.0f;
                FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
            }
        }

        for (int i = 0; i < buttonCount; i++)
        {
            menuButtons[i].sprite = menuSpritesRegular[i];
        }

        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        // Right raises the selected value up to its cap: sfx and music by 0.05 up to 0.5, voices
        // by 0.1 up to 1, screen size by 1 up to 4 (applied through SetResolution), and auto zoom
        // by 1 up to 3.
        if (FPStage.menuInput.right)
        {
            switch (menuSelection)
            {
                case 1:
                    FPSaveManager.SetVolumeSfx(Mathf.Min(FPSaveManager.volumeSfx + 0.05f, 0.5f));
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 2:
                    FPSaveManager.SetVolumeMusic(Mathf.Min(FPSaveManager.volumeMusic + 0.05f, 0.5f));
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 3:
                    FPSaveManager.SetVolumeVoices(Mathf.Min(FPSaveManager.volumeVoices + 0.1f, 1f));
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 4:
                    FPSaveManager.screenSize = Mathf.Min(FPSaveManager.screenSize + 1, 4);
                    FPSaveManager.SetResolution(FPSaveManager.screenSize);
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 5:
                    FPSaveManager.autoZoom = Mathf.Min(FPSaveManager.autoZoom + 1, 3);
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
            }
        }
        else if (FPStage.menuInput.left)
        {
            // Left lowers each value by the same step, down to 0, or down to 1 for screen size.
            // Lowering screen size also saves preferences at once.
            switch (menuSelection)
            {
                case 1:
                    FPSaveManager.SetVolumeSfx(Mathf.Max(FPSaveManager.volumeSfx - 0.05f, 0f));
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 2:
                    FPSaveManager.SetVolumeMusic(Mathf.Max(FPSaveManager.volumeMusic - 0.05f, 0f));
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 3:
                    FPSaveManager.SetVolumeVoices(Mathf.Max(FPSaveManager.volumeVoices - 0.1f, 0f));
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 4:
                    FPSaveManager.screenSize = Mathf.Max(FPSaveManager.screenSize - 1, 1);
                    FPSaveManager.SetResolution(FPSaveManager.screenSize);
                    FPSaveManager.SavePrefs();
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
                case 5:
                    FPSaveManager.autoZoom = Mathf.Max(FPSaveManager.autoZoom - 1, 0);
                    FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
                    cursor.Refresh(20);
                    break;
            }
        }

        // Each handle's x maps its range onto 180–400 or 184–400. For example, sfx 0.5 gives 180 +
        // 0.5*2*220 = 400, voices 1 gives 400, and screen size 4 gives 184 + 3/3*216 = 400.
        pfSliderBar[0].transform.localPosition = new Vector3(180f + FPSaveManager.volumeSfx * 2f * 220f, 0, -1);
        pfSliderBar[1].transform.localPosition = new Vector3(180f + FPSaveManager.volumeMusic * 2f * 220f, 0, -1);
        pfSliderBar[2].transform.localPosition = new Vector3(180f + FPSaveManager.volumeVoices * 220f, 0, -1);
        pfSliderBar[3].transform.localPosition = new Vector3(184f + (FPSaveManager.screenSize - 1) * (1f / 3f) * 216f, 0, -1);
        pfSliderBar[4].transform.localPosition = new Vector3(184f + (FPSaveManager.autoZoom * (1f / 3f) * 216f), 0, -1);

        // Labels count steps and append a 0: sfx 0.25 gives RoundToInt(5), shown as "50%", and 0.5
        // shows "100%". Voices count tenths the same way.
        pfSliderText[0].textMesh.text = (Mathf.RoundToInt(FPSaveManager.volumeSfx * 20)).ToString() + '0' + '%';
        pfSliderText[1].textMesh.text = (Mathf.RoundToInt(FPSaveManager.volumeMusic * 20)).ToString() + '0' + '%';
        pfSliderText[2].textMesh.text = (Mathf.RoundToInt(FPSaveManager.volumeVoices * 10)).ToString() + '0' + '%';
        // paragraph holds one label per setting value, indexed from screen size 1 and auto zoom 0,
        // so each needs at least four entries.
        pfSliderText[3].textMesh.text = pfSliderText[3].paragraph[FPSaveManager.screenSize - 1];
        pfSliderText[4].textMesh.text = pfSliderText[4].paragraph[FPSaveManager.autoZoom];


        if (genericTimer > 0)
        {
            genericTimer -= FPStage.deltaTime;
        }
        else if (FPStage.menuInput.confirm && menuSelection == 0)
        {
            // Button 0 replaces this menu with a copy of controlsMenu.
            FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
            Instantiate(controlsMenu);
            Destroy(gameObject);
        }
        else if (menuSelection == buttonCount - 1)
        {
            // Back saves preferences first. With no sourceMenu set, the stage pause menu object,
            // if any, is reactivated and its buttons reset before this menu is destroyed.
            if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
            {
                FPSaveManager.SavePrefs();
                if (sourceMenu != null)
                {
                    FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
                    Instantiate(sourceMenu);
                    Destroy(gameObject);
                }
                else
                {
                    if (FPStage.pauseMenuObj != null)
                    {
                        FPStage.pauseMenuObj.SetActive(true);
                        FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
                    }
                    Destroy(gameObject);
                    FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
                }
            }
        }

        UpdateMenuPosition();
    }
}
