/*
 * Runs a vertical main menu as a state machine. Update polls menu input and, once stage objects
 * are registered, calls whichever method is stored in state. State_Main moves the selection and on
 * confirm hands off to State_ModeSelected. That state spawns the chosen submenu or starts the quit
 * transition, then switches to State_Go, which slides the menu away and destroys this object.
 */
using UnityEngine;

public class MenuDemoMain : MonoBehaviour
{
    public FPObjectState state;

    public MenuCursor cursor;
    public GameObject pfPreviewImage;
    private float genericTimer;

    [Header("Labels")]
    public GameObject highlight;
    public GameObject[] labels;
    public MenuText description;
    private int selectedOption;

    [Header("Menus")]
    public GameObject charSelectMenu;
    public GameObject settingsMenu;

    // Use this for initialization
    void Start()
    {
        state = State_Main;
    }

    // Update is called once per frame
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

    private void UpdateMenuPosition()
    {
        // Puts the cursor 136 units left of the selected label at the same height, keeping its own
        // z.
        cursor.transform.position = new Vector3(labels[selectedOption].transform.position.x - 136, labels[selectedOption].transform.position.y, cursor.transform.position.z);
        highlight.transform.position = new Vector3(labels[selectedOption].transform.position.x, labels[selectedOption].transform.position.y, highlight.transform.position.z);
    }

    private void State_Main()
    {
        if (FPStage.menuInput.down)
        {
            // Wraps forward: with 3 labels, (2 + 1) % 3 = 0.
            selectedOption = (selectedOption + 1) % labels.Length;
            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }
        else if (FPStage.menuInput.up)
        {
            // Adding labels.Length keeps the C# remainder non-negative: with 3 labels, (0 + 3 - 1)
            // % 3 = 2 wraps to the last entry.
            selectedOption = (selectedOption + labels.Length - 1) % labels.Length;
            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }

        // Rewrites the stored paragraph in place, so after the first pass the Replace finds
        // nothing.
        description.paragraph[selectedOption] = description.paragraph[selectedOption].Replace("<br>", "\n");
        description.textMesh.text = description.paragraph[selectedOption];

        if (FPStage.menuInput.confirm)
        {
            // Option 2 is the entry that later loads the "Quit" scene, so music starts fading at
            // confirm.
            if (selectedOption == 2)
            {
                FPAudio.FadeMusic(0.03f);
            }
            cursor.optionSelected = true;
            state = State_ModeSelected;
            FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
        }
        
        UpdateMenuPosition();
    }

    private void State_ModeSelected()
    {
        genericTimer += FPStage.deltaTime;

        // While cursor.timer is above 10, red and green pulse between 0 and 1 with
        // sin(genericTimer * 120°), a cycle every 3 time units.
        if (cursor.timer > 10.0f)
        {
            highlight.GetComponent<SpriteRenderer>().color = new Color(0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120.0f) * 0.5f, 0.5f + Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120.0f) * 0.5f, 1.0f, 1.0f);
        }
        else
        {
            // Runs only once, because state changes below.
            switch (selectedOption)
            {
                case 0:
                    Instantiate(charSelectMenu);
                    break;
                case 1:
                    Instantiate(settingsMenu);
                    break;
                case 2:
                    FPStage.deltaTime = 1.0f;
                    FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                    transition.transitionType = FPTransitionTypes.WIPE;
                    transition.transitionSpeed = 48f;
                    transition.sceneToLoad = "Quit";
                    transition.SetTransitionColor(0, 0, 0);
                    transition.BeginTransition();

                    FPAudio.PlayMenuSfx(MenuSfx.PAUSE);

                    break;
            }

            // Resets so State_Go's 30-unit limit counts from this point rather than including the
            // pulse time.
            genericTimer = 0;
            state = State_Go;
        }
    }

    // Transition to the next menu
    private void State_Go()
    {
        genericTimer += FPStage.deltaTime;

        float scale = 10.0f * FPStage.frameScale;

        Vector3 pos;

        pos = description.transform.localPosition;
        // Eases toward y = -400 by 1/scale of the remaining gap per frame: with scale 10 and y 0,
        // y becomes -40, then -76.
        description.transform.localPosition = new Vector3(pos.x, (pos.y * (scale - 1.0f) - 400) / scale, pos.z);

        pos = pfPreviewImage.transform.localPosition;
        // Same easing toward x = 820.
        pfPreviewImage.transform.localPosition = new Vector3((pos.x * (scale - 1.0f) + 320 + 500) / scale, pos.y, pos.z);

        for (int i = 0; i < labels.Length; i++)
        {
            pos = labels[i].transform.localPosition;
            // Each label eases toward x = -180.
            labels[i].transform.localPosition = new Vector3((pos.x * (scale - 1.0f) + 320 - 500) / scale, pos.y, pos.z);
        }

        if (genericTimer > 30.0f)
        {
            Destroy(gameObject);
        }

        UpdateMenuPosition();
    }
}
