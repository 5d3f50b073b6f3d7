/*
 * Runs a stage as a per-frame state machine with INIT, RUNNING and PAUSED states that drives the
 * stage clock, shared animation cycles, pausing, menu input and camera-based object activation.
 * Object types register through RegisterObjectType into type pools. A few frames after the last
 * registration, SetupObjectList packs the scene-placed instances into the front of a 4096-slot
 * stage list and leaves the rest as a ring for CreateStageObject. Each running frame,
 * UpdateObjectActivation rebuilds every type's active list, which ForEach walks. Most state is
 * static and reached through currentStage, the last stage to run Start, and LoadScene clears it
 * before switching scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class FPStage : MonoBehaviour 
{
	/// <summary>
	/// Set in Start to the newest stage; static methods reach the instance fields through it.
	/// </summary>
	public static FPStage currentStage;
	/// <summary>
	/// Stage slots: scene-placed objects packed from index 0, then a spawn ring up to the array
	/// end. A null entry is a free slot, and each occupant's stageListPos holds its own index.
	/// </summary>
	private static FPBaseObject[] stageObjList;
	/// <summary>
	/// Type pools indexed by the ID RegisterObjectType returns; entries below stageObjTypeCount are
	/// in use.
	/// </summary>
	private static FPObjectPool[] stageObjTypeList;
	/// <summary>
	/// Cursor stack for nested ForEach loops; forEachStackPos is the top and is -1 when empty.
	/// </summary>
	private int[] forEachStack;
	private int forEachStackPos;
	private int stageObjTypeCount;
	/// <summary>
	/// Slot CreateStageObject tries next; it cycles from stageObjSpawnStart up to stageObjSpawnEnd.
	/// </summary>
	private int stageObjSpawnPos;
	/// <summary>
	/// First slot after the packed scene objects, where the spawn ring begins.
	/// </summary>
	private int stageObjSpawnStart;
	/// <summary>
	/// Exclusive bound for activation, pausing and spawning scans: the array length after setup and
	/// 0 after LoadScene.
	/// </summary>
	private int stageObjSpawnEnd;
	/// <summary>
	/// Frames left before SetupObjectList runs. 0 means idle, and registrations while it is above 1
	/// push it back to 5.
	/// </summary>
	private static int objRegisterTimer;
	public static bool objectsRegistered;

	[Header ("Stage Info")]
	public string stageName;
	public int stageID;
	public static string stageNameString;

	public bool disablePausing = false;

	[Header ("Players")]
	public FPPlayer[] playerList;
	public static FPPlayer[] player;

	[Header ("Time Variables")]
	public byte milliSeconds = 0;
	public byte seconds = 0;
	public byte minutes = 0;
	public int targetTimeInSeconds;

    /// <summary>
    /// Start clears this, and UpdateTime only advances the clock while it is true.
    /// </summary>
    public static bool timeEnabled = false;
    /// <summary>
    /// Fraction of the current second, accumulated from frameTime and kept below 1.
    /// </summary>
    private float timeCounter;

	/// <summary>
	/// Shared cycles that every object reads from the same static values, advanced only while
	/// running.
	/// </summary>
	public static float petalFrame = 0f;
	public static float platformTimer = 0f;

	public static FPStageState state = FPStageState.STATE_INIT;

	public static GameObject pauseMenuObj;
	public static FPMenuInput menuInput;

	//checkpoint crap
	public static Vector2 checkpointPos;
	public static bool checkpointEnabled = false;
	public static int checkpointCrystals = 0;
	public static int checkpointTotalCrystals = 0;
	public static int checkpointLives = 0;
	public static bool checkpointHasSpecialItem = false;

	/// <summary>
	/// Async load started by PreloadScene, held with scene activation turned off.
	/// </summary>
	[HideInInspector] public AsyncOperation preload;
	[HideInInspector] public bool isPreloading = false;
	string preloadName;

	/// <summary>
	/// Per-frame multipliers relative to 60 Hz, derived in SetGameSpeed from the display refresh
	/// rate.
	/// </summary>
	public static float deltaTime = 1f;
	public static float frameTime = 1f / 60f;
	public static float frame = 1f;
	public static float frameScale = 1f;

	/// <summary>
	/// Display mode captured in Start; its refresh rate feeds every SetGameSpeed calculation.
	/// </summary>
	private static Resolution res;

	public static float lastScreenWidth;
	public static float lastScreenHeight;

	/// <summary>
	/// Marks the stage object in the editor scene view with a black 48 by 48 box.
	/// </summary>
	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0, 0, 0);
		Gizmos.DrawCube (transform.position, new Vector3 (48, 48, 1));
	}

	/// <summary>
	/// Resets the stage's static state and allocates the object lists. It must run before any
	/// object registers a type, because the lists it allocates are what RegisterObjectType fills.
	/// </summary>
	void Start ()
	{
		res = Screen.currentResolution;
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;

		// Without an active checkpoint the clock restarts from zero; with one, the time fields
		// keep their current values.
		if (checkpointEnabled == false)
		{
			timeCounter = 0f;
			milliSeconds = 0;
			seconds = 0;
			minutes = 0;
		}

		timeEnabled = false;

		// The pause menu is found by its object name and stays hidden until SetStageRunning(false)
		// shows it.
		pauseMenuObj = GameObject.Find ("Hud Pause Menu");
		if (pauseMenuObj != null) 
		{
			pauseMenuObj.SetActive (false);
		}

		// One auto-repeat counter each for left, right, up and down, in that order.
		menuInput.autoTimer = new float[4];

		// res has to be captured first, because SetGameSpeed divides by its refresh rate.
		SetGameSpeed (1f);

		currentStage = this;
		stageObjList = new FPBaseObject[4096];
		stageObjTypeList = new FPObjectPool[256];
		forEachStack = new int[256];
		forEachStackPos = -1;
		stageObjTypeCount = 0;
		currentStage.stageObjTypeCount = 0;

		objectsRegistered = false;

		// Starting in INIT makes the first Update schedule the delayed object setup.
		state = FPStageState.STATE_INIT;

		player = playerList;

		stageNameString = stageName;

		// Only a stage with a name stores the current scene, the checkpoint position and an empty
		// boss name in FPSaveManager.
		if (stageName != string.Empty)
		{
			FPSaveManager.previousStage = SceneManager.GetActiveScene ().name;
			FPSaveManager.previousCheckpointPos = checkpointPos;
			FPSaveManager.previousBoss = string.Empty;
		}
	}

	void Update ()
	{
		// Resetting every frame discards ForEach cursors left on the stack by loops that stopped
		// before ForEach returned false.
		currentStage.forEachStackPos = -1;

		switch (state)
		{
			//INIT STAGE AND SET OBJECTS
			case FPStageState.STATE_INIT:
				DelayedSetupObjectList ();
			break;

			//RUNNING STATE
			case FPStageState.STATE_RUNNING:

				AdvanceSynchTimers ();
				UpdateTime ();
				// These run only in RUNNING, so while paused the clock, the shared cycles and
				// every type's active list stay frozen.
				UpdateObjectActivation ();

				//pause check
				if (InputControl.GetButtonDown (Controls.buttons.pause) && disablePausing == false )
				{
					// Passing false pauses; see SetStageRunning.
					SetStageRunning (false);
					FPAudio.PlayMenuSfx (FPAudio.MenuSfx.MENU_CONFIRM_1);
					FPAudio.PauseSfx ();
					FPAudio.PauseMusic ();
					FPAudio.PauseJingle ();
				}
			break;

			//PAUSED STATE
			case FPStageState.STATE_PAUSED:

				// While paused, only menuInput is refreshed.
				UpdateMenuInput ();
			break;
		}

		//set objects
		if (objRegisterTimer > 1)
		{
			//delay object sort by few frames to allow for deconstructors to fire
			objRegisterTimer--;
		}
		else if (objRegisterTimer == 1)
		{
			// Runs once, when the countdown reaches 1; the timer then drops to 0 and stays idle
			// until something restarts it.
			SetupObjectList ();

			objRegisterTimer--;

			objectsRegistered = true;
		}

		// A window whose size differs from the recorded size gets the saved screen size applied
		// again.
		if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
		{
			FPSaveManager.SetResolution (FPSaveManager.screenSize);
		}


	}

	/// <summary>
	/// At 60 Hz and normal speed deltaTime is 1. petalFrame then loops 0 to 8 every 32 frames, and
	/// platformTimer loops 0 to 360 every 360 frames. Subtracting the wrap instead of zeroing keeps
	/// any overshoot.
	/// </summary>
	void AdvanceSynchTimers ()
	{
		petalFrame += 0.25f * deltaTime;
		if (petalFrame >= 8)
			petalFrame -= 8;

		platformTimer += 1f * deltaTime;
		if (platformTimer >= 360)
			platformTimer -= 360;
	}

    /// <summary>
    /// Counts the stage time in minutes, seconds and hundredths. At 120 Hz and normal speed
    /// frameTime is 1/120, so 120 running frames add one second; at 60 Hz, 60 frames do.
    /// </summary>
    void UpdateTime()
	{
        if (timeEnabled)
		{
            timeCounter += frameTime;

			if (timeCounter >= 1)
			{
				timeCounter -= 1f;
			
				seconds += 1;
				if (seconds > 59)
				{
					seconds = 0;
					minutes += 1;

					// minutes is a byte, so the clock stops at 99:59.99 instead of going further.
					if (minutes > 99)
					{
						minutes = 99;
						seconds = 59;
						milliSeconds = 99;
                        timeEnabled = false;
					}
				}
			}

            // For example, a timeCounter of 0.457 becomes 45.
            milliSeconds = (byte)(timeCounter * 100);
        }
        else
		{
            // While stopped, the fraction is rebuilt from milliSeconds so a restored time resumes
            // from its hundredths; 45 becomes 0.45.
            timeCounter = ((float)milliSeconds * 0.01f);
        }
	}

	//updates internal menu input variables
	public static void UpdateMenuInput ()
	{
		//up down left right
		if (InputControl.GetButton (Controls.buttons.left))
		{
			menuInput.leftHold = true;

			if (menuInput.autoTimer [0] == 0)
				menuInput.left = true;
			else
				menuInput.left = false;

			menuInput.autoTimer [0] += frame;

			if (menuInput.autoTimer [0] >= 16)
			{
				menuInput.autoTimer [0] = 0;
			}
		}
		else 
		{
			menuInput.left = false;
			menuInput.leftHold = false;
			menuInput.autoTimer [0] = 0;
		}

		if (InputControl.GetButton (Controls.buttons.right))
		{
			menuInput.rightHold = true;

			if (menuInput.autoTimer [1] == 0)
				menuInput.right = true;
			else
				menuInput.right = false;

			menuInput.autoTimer [1] += frame;

			if (menuInput.autoTimer [1] >= 16)
			{
				menuInput.autoTimer [1] = 0;
			}
		}
		else
		{
			menuInput.right = false;
			menuInput.rightHold = false;
			menuInput.autoTimer [1] = 0;
		}

		if (InputControl.GetButton (Controls.buttons.up))
		{
			menuInput.upHold = true;

			if (menuInput.autoTimer [2] == 0)
				menuInput.up = true;
			else
				menuInput.up = false;

			menuInput.autoTimer [2] += frame;

			if (menuInput.autoTimer [2] >= 16)
			{
				menuInput.autoTimer [2] = 0;
			}
   		}
   		else 
		{
			menuInput.up = false;
			menuInput.upHold = false;
			menuInput.autoTimer [2] = 0;
		}

		if (InputControl.GetButton (Controls.buttons.down))
		{
			menuInput.downHold = true;

			if (menuInput.autoTimer [3] == 0)
				menuInput.down = true;
			else
				menuInput.down = false;

			menuInput.autoTimer [3] += frame;

			if (menuInput.autoTimer [3] >= 16)
			{
				menuInput.autoTimer [3] = 0;
			}
		}
		else
		{
			menuInput.down = false;
			menuInput.downHold = false;
			menuInput.autoTimer [3] = 0;
		}

		//abxy buttons
		menuInput.jumpPress = InputControl.GetButtonDown (Controls.buttons.jump);
		menuInput.jumpHold = InputControl.GetButton (Controls.buttons.jump);
		menuInput.attackPress = InputControl.GetButtonDown (Controls.buttons.attack);
		menuInput.attackHold = InputControl.GetButton (Controls.buttons.attack);
		menuInput.specialPress = InputControl.GetButtonDown (Controls.buttons.special);
		menuInput.specialHold = InputControl.GetButton (Controls.buttons.special);
		menuInput.guardPress = InputControl.GetButtonDown (Controls.buttons.guard);
		menuInput.guardHold = InputControl.GetButton (Controls.buttons.guard);

		//confirm or back using the same buttons
		menuInput.confirm = (menuInput.jumpPress | InputControl.GetButtonDown (Controls.buttons.pause));
		menuInput.cancel = (menuInput.attackPress | Input.GetKey (KeyCode.Escape));
	}

	/// <summary>
	/// false pauses and true resumes. Only registered objects (stageListPos &gt; -1) have their
	/// component enabled or disabled. Their GameObjects stay active, so their updates stop while
	/// they stay in the scene.
	/// </summary>
	public static void SetStageRunning (bool pauseFlag)
	{
		//setup bool etc etc
		for (int i = 0; i < currentStage.stageObjSpawnEnd; i ++)
		{
			if (stageObjList [i] != null && stageObjList [i].stageListPos > -1)
				stageObjList [i].enabled = pauseFlag;
		}

		if (pauseFlag == false)
		{
			state = FPStageState.STATE_PAUSED;

			// With timeScale at 0, scaled time stops for everything else as well.
			Time.timeScale = 0f;

			if (pauseMenuObj != null)
			{
				pauseMenuObj.SetActive (true);
				pauseMenuObj.GetComponent<FPPauseMenu> ().ResetMenuPosition ();
			}

			FPCamera.stageCamera.enabled = false;
		}
		else
		{
			state = FPStageState.STATE_RUNNING;

			// Resuming sets Time.timeScale to 1 only; deltaTime, frameTime, frame and frameScale
			// keep the values from the last SetGameSpeed.
			SetTimeScale (1f);

			if (pauseMenuObj != null)
			{
				pauseMenuObj.SetActive (false);
			}

			FPCamera.stageCamera.enabled = true;
		}
		
	}

	/* speed modifier tool for stage debugging */
	public static void SetTimeScale (float speed)
	{
		Time.timeScale = speed;
	}

	/// <summary>
	/// Example at 120 Hz with speed 1: deltaTime 0.5, frameTime 1/120, frame 0.5, frameScale 2.
	/// Speed scales only deltaTime, frameTime and Time.timeScale.
	/// </summary>
	public static void SetGameSpeed (float speed)
	{
		Time.timeScale = speed;

		deltaTime = ((60f / (float)res.refreshRate) * speed);
		frameTime = 1f / ((float)res.refreshRate / speed);
		frame = (60f / (float)res.refreshRate);
		frameScale = ((float)res.refreshRate / 60f);

		
		Debug.Log ("Current delta time:" + deltaTime);
	}

	#region ActivationManager

	/// <summary>
	/// Works out each object's active state from its activationMode and the camera box, then lists
	/// the active, interacting objects per type for ForEach. Null slots are skipped.
	/// </summary>
	void UpdateObjectActivation ()
	{
		//reset to base each frame
		for (int g = 0; g < currentStage.stageObjTypeCount; g++)
			stageObjTypeList [g].activeListSize = 0;


		//iterate through activation list
		for (int i = 0; i < currentStage.stageObjSpawnEnd; i ++)
		{
			//speed up activation by checking only objects that actually need activating
			if (stageObjList [i] != null)
			{
				// An object in the list with stageListPos -1 is unregistered and is forced
				// inactive.
				if (stageObjList [i].stageListPos > -1)
				{
					switch (stageObjList [i].activationMode)
					{
						case FPActivationMode.NEVER_ACTIVE:
							stageObjList [i].gameObject.SetActive (false);
						break;

						case FPActivationMode.ALWAYS_ACTIVE:
							stageObjList [i].gameObject.SetActive (true);
						break;

						case FPActivationMode.XY_RANGE:

							// The camera box is widened by activationRange. With left 0, right 320
							// and range.x 64, x from -64 to 384 counts as in range. On y, top is
							// the upper bound and bottom the lower.
							if (stageObjList [i].position.x >= FPCamera.stageCamera.left - stageObjList [i].activationRange.x
							&& stageObjList [i].position.x <= FPCamera.stageCamera.right + stageObjList [i].activationRange.x
							&& stageObjList [i].position.y <= FPCamera.stageCamera.top + stageObjList [i].activationRange.y
							&& stageObjList [i].position.y >= FPCamera.stageCamera.bottom - stageObjList [i].activationRange.y)
								stageObjList [i].gameObject.SetActive (true);
							else
								stageObjList [i].gameObject.SetActive (false);

						break;

						case FPActivationMode.X_RANGE:

							if (stageObjList [i].position.x >= FPCamera.stageCamera.left - stageObjList [i].activationRange.x
							&& stageObjList [i].position.x <= FPCamera.stageCamera.right + stageObjList [i].activationRange.x)
								stageObjList [i].gameObject.SetActive (true);
							else
								stageObjList [i].gameObject.SetActive (false);

						break;

						case FPActivationMode.Y_RANGE:

							if (stageObjList [i].position.y <= FPCamera.stageCamera.top + stageObjList [i].activationRange.y
							&& stageObjList [i].position.y >= FPCamera.stageCamera.bottom - stageObjList [i].activationRange.y)
								stageObjList [i].gameObject.SetActive (true);
							else
								stageObjList [i].gameObject.SetActive (false);

						break;

						// Same box as XY_RANGE but inverted, so the object is active only outside
						// it.
						case FPActivationMode.XY_INVERT:
							
							if (stageObjList [i].position.x >= FPCamera.stageCamera.left - stageObjList [i].activationRange.x
							&& stageObjList [i].position.x <= FPCamera.stageCamera.right + stageObjList [i].activationRange.x
							&& stageObjList [i].position.y <= FPCamera.stageCamera.top + stageObjList [i].activationRange.y
							&& stageObjList [i].position.y >= FPCamera.stageCamera.bottom - stageObjList [i].activationRange.y)
								stageObjList [i].gameObject.SetActive (false);
							else
								stageObjList [i].gameObject.SetActive (true);

						break;
					}
				}
				else
					stageObjList [i].gameObject.SetActive (false);


				//sort objects that can interact with objects
				if (stageObjList [i].gameObject.activeSelf && stageObjTypeList [stageObjList [i].objectID].activeListSize < 1024 && stageObjList [i].interactWithObjects == true)
				{
					// Only active objects with interactWithObjects set join their type's
					// activeList, at most 1024 per type per frame.
					stageObjTypeList [stageObjList [i].objectID].activeList [stageObjTypeList [stageObjList [i].objectID].activeListSize] = stageObjList [i];
	
					stageObjTypeList [stageObjList [i].objectID].activeListSize++;
				}
				
			}
		}
	}

	/// <summary>
	/// Starts the five-frame countdown that ends in SetupObjectList and moves the stage to RUNNING
	/// straight away.
	/// </summary>
	void DelayedSetupObjectList ()
	{
		objRegisterTimer = 5;
		
		state = FPStageState.STATE_RUNNING;
	}

	/// <summary>
	/// Rebuilds stageObjList from the type pools. For example, type 0 with tempBufferSize 4 and
	/// poolSize 10 puts its six placed objects in slots 0 to 5. Type 1 with 0 and 3 fills slots 6
	/// to 8, so the spawn ring starts at 9.
	/// </summary>
	public static void SetupObjectList ()
	{
		currentStage.stageObjSpawnStart = 0;

		//set temp object bank to not active
		for (int i = 0; i < currentStage.stageObjTypeCount; i++)
		{
			//set temp bank to inactive
			for (int j = 0; j < stageObjTypeList[i].tempBufferSize; j++)
			{
				// The first tempBufferSize entries are the spawn copies: each is unregistered,
				// hidden and moved 140 units up until CreateStageObject places it.
				stageObjTypeList[i].list[j].stageListPos = -1;
				stageObjTypeList[i].list[j].gameObject.SetActive(false);
				stageObjTypeList[i].list[j].position.y += 140;
			}

			//add objects to list
			for (int j = stageObjTypeList[i].tempBufferSize; j < stageObjTypeList[i].poolSize; j++)
			{
				stageObjList[currentStage.stageObjSpawnStart] = stageObjTypeList[i].list[j];

				//store reference position in stage object list
				stageObjList[currentStage.stageObjSpawnStart].stageListPos = currentStage.stageObjSpawnStart;

				currentStage.stageObjSpawnStart++;
			}

		}

		// Spawning begins at the first slot after the packed objects.
		currentStage.stageObjSpawnPos = currentStage.stageObjSpawnStart;
		currentStage.stageObjSpawnEnd = stageObjList.Length;

		// Clearing the ring leaves every spawn slot free.
		for (int i = currentStage.stageObjSpawnStart; i < currentStage.stageObjSpawnEnd; i++)
			stageObjList[i] = null;

		state = FPStageState.STATE_RUNNING;
	}

	#endregion

	/// <summary>
	/// Empties the lists and counters before loading, so scans that use stageObjSpawnEnd see no
	/// slots until the next stage's Start reallocates them.
	/// </summary>
	public static void LoadScene (string sceneName)
	{
		//wipe stage list
		stageObjList = new FPBaseObject[0];
		stageObjTypeList = new FPObjectPool[0];

		currentStage.stageObjSpawnStart = 0;
		currentStage.stageObjSpawnEnd = 0;
		currentStage.stageObjTypeCount = 0;

		state = FPStageState.STATE_INIT;

		SceneManager.LoadScene (sceneName);
	}

	#region ObjectControl

	/// <summary>
	/// Returns the index for objName and creates the pool on first use. Every call also appends
	/// objectRef's FPBaseObject after the existing entries, while poolSize is below
	/// totalObjectCount. A scene instance that registers itself therefore lands after the temp
	/// buffer, ready for SetupObjectList.
	/// </summary>
	public static int RegisterObjectType (GameObject objectRef, string objName, int tempBufferSize = 0)
	{
		// Registrations during the countdown restart it. At 1 or 0 it is left alone.
		if (objRegisterTimer > 1)
		{
			//restart counter to setup queued objects
			objRegisterTimer = 5;
		}

		int result = -1;

		//check if the stage already has the objects registered
		for (int i = 0; i < currentStage.stageObjTypeCount; i++)
		{
			// A repeated name keeps the last matching index, and that type's existing pool is
			// reused.
			if (stageObjTypeList[i].name == objName)
			{
                result = i;
			}
		}

		//if the object does not exist, initialize it
		if (result == -1)
		{
            // A new type takes the next free index.
            result = currentStage.stageObjTypeCount;

			stageObjTypeList [result].name = objName;
            stageObjTypeList [result].poolSize = tempBufferSize;
			stageObjTypeList [result].list = new FPBaseObject [1024];
			stageObjTypeList [result].activeList = new FPBaseObject [1024];
			
			stageObjTypeList [result].stageListPos = new int [1024];

			stageObjTypeList [result].tempBufferSize = tempBufferSize;
			stageObjTypeList [result].tempBufferPos = 0;


			//generate actual member objects
			for (int i = 0; i < tempBufferSize; i++)
			{
				// Spawn copies are cloned from objectRef and fill the list from index 0.
				GameObject subPool = (Instantiate (objectRef) as GameObject);
				stageObjTypeList [result].list [i] = subPool.GetComponent<FPBaseObject> ();
			}

			// Counts objects in the scene with the same component type at the moment of this first
			// registration.
			stageObjTypeList [result].totalObjectCount = FindObjectsOfType (objectRef.GetComponent<FPBaseObject> ().GetType ()).Length;

			currentStage.stageObjTypeCount ++;
		}

		if (stageObjTypeList [result].poolSize < stageObjTypeList [result].totalObjectCount)
		{
            stageObjTypeList[result].list[stageObjTypeList[result].poolSize] = objectRef.GetComponent<FPBaseObject>();
			stageObjTypeList [result].poolSize++;
		}

		return result;
	}

	/// <summary>
	/// Returns the last pool index whose name matches, or -1. It scans the whole type array rather
	/// than stopping at stageObjTypeCount.
	/// </summary>
	public static int FindObjectType (string objName)
	{
		int result = -1;

		//check if the stage already has the objects registered
		for (int i = 0; i < stageObjTypeList.Length; i++)
		{
			if (stageObjTypeList [i].name == objName)
			{
				result = i;
			}
		}

		return result;
	}

	/// <summary>
	/// Pass objRef as null to start a loop. Each call then hands back the next entry of the type's
	/// activeList and returns true. At the end it pops the cursor and returns false. Each new null
	/// start pushes its own cursor, so loops can nest. An invalid classID falls back to type 0.
	/// </summary>
	public static bool ForEach (int classID, ref FPBaseObject objRef)
	{
		if (classID < 0 || classID >= FPStage.currentStage.stageObjTypeCount)
			classID = 0;

		//initialize foreach
		if (objRef == null)
		{
			currentStage.forEachStackPos++;
			currentStage.forEachStack [currentStage.forEachStackPos] = 0;
		}


		if (currentStage.forEachStack [currentStage.forEachStackPos] < stageObjTypeList [classID].activeListSize)
		{
			objRef = stageObjTypeList [classID].activeList [currentStage.forEachStack [currentStage.forEachStackPos]];
			currentStage.forEachStack [currentStage.forEachStackPos]++;
		}
		else
		{
			currentStage.forEachStackPos--;
			return false;
		}

		return true;
	}

	/// <summary>
	/// Places a spawn copy of the type in the next ring slot. If that slot is occupied, the spawn
	/// position moves one slot and wraps; anything still there is evicted. The copy at
	/// tempBufferPos is used if free. If it is in use, the position moves one and wraps at
	/// tempBufferSize. For example, with 3 copies all free, calls use 0, 1, 2, and the fourth wraps
	/// to 0 and takes it from its old slot.
	/// </summary>
	public static FPBaseObject CreateStageObject (int classID, float xpos, float ypos)
	{
		if (classID < 0 || classID >= FPStage.currentStage.stageObjTypeCount)
			classID = 0;

		if (stageObjList [currentStage.stageObjSpawnPos] != null)
		{
			currentStage.stageObjSpawnPos++;


			//wrap around if object limit exceeded
			if (currentStage.stageObjSpawnPos >= currentStage.stageObjSpawnEnd)
			{
				currentStage.stageObjSpawnPos = currentStage.stageObjSpawnStart;
			}
		}


		//clear any objects that havent been silenced
		if (stageObjList [currentStage.stageObjSpawnPos] != null)
		{
			// Eviction unregisters and hides the old occupant, so nothing updates it any more.
			stageObjList [currentStage.stageObjSpawnPos].stageListPos = -1;
			stageObjList [currentStage.stageObjSpawnPos].activationMode = FPActivationMode.NEVER_ACTIVE;
			stageObjList [currentStage.stageObjSpawnPos].gameObject.SetActive (false);

			//DANGER, DANGER WILL ROBINSON: this may result in leaks! could be referenced somewhere
			stageObjList [currentStage.stageObjSpawnPos] = null;
		}


		//check to see if the buffered object is stil active, and overwrite if necessary
		if (stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos > -1)
		{
			//increment buffer position
			stageObjTypeList[classID].tempBufferPos++;


			//wrap around at pool end
			if (stageObjTypeList[classID].tempBufferPos >= stageObjTypeList[classID].tempBufferSize)
			{
				stageObjTypeList[classID].tempBufferPos = 0;
			}


			//overwrite active object
			if (stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos > -1)
			{
				//remove old active object from stage
				stageObjList[stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos] = null;
				// The reused copy loses its old slot before being placed again below.
				stageObjTypeList[classID].list[stageObjTypeList[classID].tempBufferPos].stageListPos = -1;
			}
		}


		//reference object
		stageObjList [currentStage.stageObjSpawnPos] = stageObjTypeList [classID].list [stageObjTypeList [classID].tempBufferPos];

		//setup settings
		stageObjList[currentStage.stageObjSpawnPos].gameObject.SetActive (true);

		//set x position
        stageObjList[currentStage.stageObjSpawnPos].position.x = xpos;

		//set y position
        stageObjList[currentStage.stageObjSpawnPos].position.y = ypos;

		//instantaneously update the gameobject position
		stageObjList [currentStage.stageObjSpawnPos].transform.position = new Vector3 (xpos, ypos, stageObjList [currentStage.stageObjSpawnPos].transform.position.z);

        // Recording the slot lets DestroyStageObject and eviction null it later.
        stageObjList[currentStage.stageObjSpawnPos].stageListPos = currentStage.stageObjSpawnPos;

        // ObjectCreated runs after position and registration are set, so it sees the final state.
        stageObjList [currentStage.stageObjSpawnPos].ObjectCreated ();

        return stageObjList[currentStage.stageObjSpawnPos];
	}

	/// <summary>
	/// Moves the object to x -999, frees its slot if it has one and hides it. The copy then has
	/// stageListPos -1, so CreateStageObject can take it without evicting anything.
	/// </summary>
	public static void DestroyStageObject (FPBaseObject objRef)
	{
		objRef.position.x = -999f;
		objRef.transform.position = new Vector3 (-999f, 0, 0);

		if (objRef.stageListPos > -1)
		{
			stageObjList [objRef.stageListPos] = null;
			objRef.stageListPos = -1;
		}

		objRef.activationMode = FPActivationMode.NEVER_ACTIVE;
		objRef.gameObject.SetActive (false);
	}

	/// <summary>
	/// Uses the same camera box test as XY_RANGE, for callers that need it outside activation.
	/// </summary>
	public static bool IsStageObjectInRange (FPBaseObject objRef)
	{
		if (objRef.position.x >= FPCamera.stageCamera.left - objRef.activationRange.x
		&& objRef.position.x <= FPCamera.stageCamera.right + objRef.activationRange.x
		&& objRef.position.y <= FPCamera.stageCamera.top + objRef.activationRange.y
		&& objRef.position.y >= FPCamera.stageCamera.bottom - objRef.activationRange.y)
		{
			return true;
		}

		return false;
	}

	#endregion

	//multithreaded loading for level design
	public static void PreloadScene (string s)
	{
		//disable object updates
		currentStage.isPreloading = true;

		// The name is kept on the instance because the coroutine reads it from there.
		currentStage.preloadName = s;

		// The coroutine is started by name, so this string has to match the method name.
		currentStage.StartCoroutine ("load");
	}

	IEnumerator load ()
	{
		//this is async so the loading bar actually gets to run
		Debug.LogWarning ("ASYNC LOAD STARTED");
		preload = SceneManager.LoadSceneAsync (preloadName);
		//prevents the scene from loading until were ready
		preload.allowSceneActivation = false;
		// With activation held off, the operation does not finish. The preload field lets other
		// code complete the switch by setting allowSceneActivation.
		yield return preload;
	}
}
