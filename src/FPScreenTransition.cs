/*
 * Drives a full-screen sprite through a small state machine that fades, wipes or sweeps a title
 * card across the view, then either loads the next scene or hands control back to the player.
 * Start calls BeginTransition, which picks the first state from transitionType and places and
 * tints the sprite. For WIPE and TITLECARD it also clones the object after switching the type to
 * its echo variant, so the clone runs the second branch. Update advances the state each frame by
 * FPStage.deltaTime: fades change alpha and wipes move wipePos.x. Fade out and wipe end in the
 * load-scene state; fade in and title card end by restoring input and disabling the component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//This stores the type of transition the game will be using for the next loading instance.
//FADE_IN/FADE_OUT/WIPE/WIPE_2/TITLECARD/TITLECARD_2
public class FPScreenTransition : MonoBehaviour {

    //The following handles what the transition instance will do while active.
    //#0. FADE_IN = Fades the screen into transparency.
    //#1. FADE_OUT = Fades the screen into visibility.
    //#2. WIPE = Moves the screen until it is covering the field of view.
    //#3. LOAD_SCENE = Loads the next scene.
    //#4. TITLECARD = Title card for stages.
    const int STATE_FADE_IN = 0;
    const int STATE_FADE_OUT = 1;
    const int STATE_WIPE = 2;
    const int STATE_LOAD_SCENE = 3;
    const int STATE_TITLECARD = 4;
    const int STATE_TITLECARD_2 = 5;

    [Header("Transition Settings")]
    public FPTransitionTypes transitionType; //The style of the transition.
    public string sceneToLoad; //The name of the scene to load. Use "Quit" to end the game.
    /// <summary>
    /// Used as a rate, not a duration: fades add or subtract transitionSpeed * deltaTime from
    /// alpha, so at 0.05 alpha goes from 1 to 0 over 20 units of deltaTime, and wipes add the same
    /// product to wipePos.x.
    /// </summary>
    public float transitionSpeed = 1.0f; //The amount of time before the transition completes.
    private SpriteRenderer transitionRenderer; //The renderer of the screen transition item.
    private Color transitionColor; //The color modification for the transition item.
    private int state; //Container for the instructions the screen transition will do.
    /// <summary>
    /// Counts FPStage.deltaTime up to 8, both as the opaque hold before a fade in starts and as the
    /// hold before a scene loads.
    /// </summary>
    private float waitTimer; //The amount of updates to wait before unloading a scene.

    [Header("Title Card Settings")]
    public Ready titleText;
    public GameObject titleLoadingBar;
    public FPHudMaster stageHud;

    // Use this for initialization
    void Start()
    {
        BeginTransition();
    }

    /// <summary>
    /// Only the stored color changes; BeginTransition later overwrites r, g and b with the
    /// renderer's own color, and the renderer shows this color only when a fade state next writes
    /// transitionColor.
    /// </summary>
    public void SetTransitionColor(float r, float g, float b)
    {
        transitionColor.r = r;
        transitionColor.g = g;
        transitionColor.b = b;
    }
    public void BeginTransition()
    {
        // Layer 5 is Unity's built-in UI layer; fade in and both title card states set it back to
        // 0 when they finish.
        gameObject.layer = 5;
        transitionRenderer = GetComponent<SpriteRenderer>();
        switch (transitionType)
        {
            case FPTransitionTypes.FADE_IN:
                transform.position = new Vector3(320, -180, -8);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 1.0f;
                waitTimer = 0;
                state = STATE_FADE_IN;
                break;
            case FPTransitionTypes.FADE_OUT:
                transform.position = new Vector3(320, -180, -8);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 0.0f;
                state = STATE_FADE_OUT;
                break;
            case FPTransitionTypes.WIPE:
                enabled = true;
                // The type is switched before Instantiate so the copy, which gets this field
                // value, runs the WIPE_2 branch in its own Start instead of cloning again.
                transitionType = FPTransitionTypes.WIPE_2;
                transform.position = new Vector3(-640, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1.0f);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 0.5f;
                wipePos = transform.position;
                state = STATE_WIPE;

                // The half-transparent original leads from -640, while the opaque clone follows
                // from -1280 at 1.25 times the speed; both stop at x = 320.
                Instantiate(gameObject);
                break;
            //Same as wipe without the echo.
            case FPTransitionTypes.WIPE_2:
                transform.position = new Vector3(-1280, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1.0f);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 1.0f;
                // The clone copies the speed before this multiply, so the original keeps the base
                // rate; for example, 800 becomes 1000 here.
                transitionSpeed *= 1.25f;
                wipePos = transform.position;
                state = STATE_WIPE;
                break;
            case FPTransitionTypes.TITLECARD://Creates a clone with no scene to load.
                enabled = true;
                // The opaque original starts at 320, slides to 960 and simply disables itself; the
                // half-transparent clone starts at 0, moves at 0.75 times the speed to 3200 and
                // runs the title text, loading bar and player hand-back.
                transitionType = FPTransitionTypes.TITLECARD_2;
                transform.position = new Vector3(320, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1.0f);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 1.0f;
                wipePos = transform.position;
                state = STATE_TITLECARD;

                Instantiate(gameObject);
                break;
            case FPTransitionTypes.TITLECARD_2: //The Echo titlecard screen transition.
                transform.position = new Vector3(0, -180, -8);
                transform.rotation = Quaternion.Euler(0, 0, -12.5f);
                transform.localScale = new Vector3(96, 96, 1.0f);
                transitionColor.r = transitionRenderer.color.r;
                transitionColor.g = transitionRenderer.color.g;
                transitionColor.b = transitionRenderer.color.b;
                transitionColor.a = 0.5f;
                transitionSpeed *= 0.75f;
                wipePos = transform.position;
                state = STATE_TITLECARD_2;

                // Each reference is replaced by its copy, so the later Go call and Destroy act on
                // the copies, not on the prefabs.
                titleText = Instantiate(titleText);
                titleText.transform.position = new Vector3(-320, -8, 1);
                titleLoadingBar = Instantiate(titleLoadingBar);
                titleLoadingBar.transform.position = new Vector3(-320, -8, 1);
                break;
        }
        // Written once here so the very first frame already shows the starting alpha before Update
        // runs.
        transitionRenderer.color = transitionColor;
        enabled = true;
    }

	// Update is called once per frame
	void Update ()
    {
        switch (state)
        {
            #region Fade In
            //Immediately begins the game while hiding the screen.
            case STATE_FADE_IN:
                // The camera is looked up by name every frame, so the scene needs an object called
                // "Stage Camera" with an FPCamera component.
                FPCamera stageCamera = GameObject.Find("Stage Camera").GetComponent<FPCamera>();
                // During the first 8 units of time the screen stays opaque and the player's input
                // delegate is cleared so the player cannot move.
                if (waitTimer < 8.0f)
                {
                    waitTimer += FPStage.deltaTime;
                    //Disable player input.
                    if (stageCamera.targetPlayer != null)
                    {
                        stageCamera.targetPlayer.inputMethod = null;
                    }
                }
                else
                {
                    transitionColor.a -= transitionSpeed * FPStage.deltaTime;
                    transitionRenderer.color = transitionColor;
                    //Temporary invulnerability.
                    if (stageCamera.targetPlayer != null)
                    {
                        // Invincibility is raised to at least 5 every frame while the fade runs,
                        // so the player cannot be hit before the screen clears.
                        stageCamera.targetPlayer.invincibilityTime = Mathf.Max(stageCamera.targetPlayer.invincibilityTime, 5.0f);

                    }
                    // Alpha is clamped to 0, stage time starts, a fresh Player 1 input delegate is
                    // assigned, and the component disables itself so Update stops.
                    if (transitionColor.a <= 0.0f)
                    {
                        transitionColor.a = 0.0f;
                        gameObject.layer = 0;
                        FPStage.timeEnabled = true;
                        //Restore player input.
                        if (stageCamera.targetPlayer != null)
                        {
                            stageCamera.targetPlayer.inputMethod = new FPObjectState(stageCamera.targetPlayer.GetInputFromPlayer1);
                        }
                        enabled = false;
                    }
                }
                break;
            #endregion
            #region Fade Out
            //Fade into visibility.
            case STATE_FADE_OUT:
                transitionColor.a += transitionSpeed * FPStage.deltaTime;
                transitionRenderer.color = transitionColor;
                // Once fully opaque, the state moves to load-scene with waitTimer reset for its
                // 8-unit hold.
                if (transitionColor.a >= 1.0f)
                {
                    transitionColor.a = 1.0f;
                    waitTimer = 0;
                    state = STATE_LOAD_SCENE;
                }
                break;
            #endregion
            #region Wipe
            //Slide over to fully cover the screen.
            case STATE_WIPE:
                if (wipePos.x < 320)
                {
                    wipePos.x += transitionSpeed * FPStage.deltaTime;
                    // Clamping to exactly 320 makes the sprite end centred over the 640-wide view
                    // instead of overshooting.
                    if (wipePos.x > 320)
                    {
                        wipePos.x = 320;
                    }
                }
                else
                {
                    waitTimer = 0;
                    state = STATE_LOAD_SCENE;
                }
                transform.position = wipePos;
                break;
            #endregion
            #region Title Card
            case STATE_TITLECARD:
                if (wipePos.x < 960)
                {
                    wipePos.x += transitionSpeed * FPStage.deltaTime;
                }
                else
                {
                    gameObject.layer = 0;
                    enabled = false;
                }
                transform.position = wipePos;
                break;
            case STATE_TITLECARD_2:
                FPCamera c = GameObject.Find("Stage Camera").GetComponent<FPCamera>();
                // While the stage is paused the sweep does not advance, but the position is still
                // written back below.
                if (FPStage.state != FPStageState.STATE_PAUSED)
                {
                    if (wipePos.x < 3200)
                    {
                        wipePos.x += transitionSpeed * FPStage.deltaTime;

                        // Below x = 1600 the player is held in place each frame: camera look
                        // offsets are fixed, input is cleared, invincibility is kept and the idle
                        // timer is pushed back.
                        if (wipePos.x < 1600)
                        {
                            //Stop motion.
                            if (c.targetPlayer != null)
                            {
                                c.lookY = 320;
                                c.lookOffsetY = 320;
                                c.targetPlayer.inputMethod = null;
                                c.targetPlayer.invincibilityTime = Mathf.Max(c.targetPlayer.invincibilityTime, 5.0f);
                                c.targetPlayer.idleTimer = -60.0f;
                            }

                            //Force the HUD down.
                            if (stageHud != null)
                            {
                                stageHud.hudPosition.y = 64;
                            }

                            if (titleText != null && wipePos.x > 800)
                            {
                                // The text eases toward x = 320 with new x = (4x + 320) / 5, so
                                // from -320 it goes to -192, then -89.6, and so on; the step is
                                // per frame, not per unit of time.
                                titleText.transform.position = new Vector3((titleText.transform.position.x * 4 + 320) * 0.2f, -FPCamera.stageCamera.ySize + 40, 1.0f);
                                titleLoadingBar.transform.position = new Vector3(titleText.transform.position.x, titleText.transform.position.y, 0.0f);
                                // The bar scales linearly from 0 at x = 800 to 1 at x = 3200; at x
                                // = 2000 it is (2000 - 800) / 2400 = 0.5.
                                titleLoadingBar.transform.localScale = new Vector3((wipePos.x - 800.0f) / 2400.0f, 1.0f, 1);
                            }
                        }
                        else
                        {
                            titleLoadingBar.transform.localScale = new Vector3((wipePos.x - 800.0f) / 2400.0f, 1, 1);
                        }
                    }
                    else
                    {
                        // When the sweep reaches 3200, pausing and stage time return, input is
                        // given back only to a player named "Player 1", the title text starts, the
                        // bar is destroyed and the component stops.
                        FPStage.currentStage.disablePausing = false;
                        FPStage.timeEnabled = true;
                        if (c.targetPlayer != null)
                        {
                            if (c.targetPlayer.name == "Player 1")
                            {
                                c.targetPlayer.inputMethod = new FPObjectState(c.targetPlayer.GetInputFromPlayer1);
                            }
                        }
                        gameObject.layer = 0;
                        titleText.Go();
                        Destroy(titleLoadingBar.gameObject);
                        enabled = false;
                    }
                }
                transform.position = wipePos;
                break;
            #endregion
            #region Load Scene
            //Load the next scene.
            case STATE_LOAD_SCENE:
                // Loading also needs alpha to be exactly 1, which fade out forces by clamping; of
                // the two wipes, only the opaque WIPE_2 clone has that alpha, so it is the one
                // that triggers the load.
                if (waitTimer < 8.0f)
                {
                    waitTimer += FPStage.deltaTime;
                }
                else if (transitionColor.a == 1.0f)
                {
                    FPStage.SetTimeScale(1.0f);
                    if (FPStage.currentStage.isPreloading == true)
                    {
                        // A scene already being preloaded is released through
                        // allowSceneActivation; otherwise sceneToLoad is loaded by name, and the
                        // name "Quit" exits the application.
                        FPStage.currentStage.preload.allowSceneActivation = true;
                    }
                    else if (sceneToLoad != "Quit")
                    {
                        FPStage.LoadScene(sceneToLoad);
                    }
                    else
                    {
                        Application.Quit();
                    }
                }
                break;
                #endregion
        }
    }

    /// <summary>
    /// Holds the sliding position; BeginTransition sets it from transform.position, and the wipe
    /// and title card states write it back to the transform each frame.
    /// </summary>
    private Vector3 wipePos;
}
