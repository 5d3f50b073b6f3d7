using UnityEngine;

public class MenuVersionNotes : MonoBehaviour {
	public FPObjectState state;

	//Menu-specific variables
	private int menuSelection;

	[Header("Prefabs")]
	public MenuCursor cursor;

	[Header("Menus")]
	public GameObject nextMenu;

	private SpriteRenderer[] menuButtons;
	private float[] startX;
	private float[] targetX;
	private int buttonCount;

	private float genericTimer;

	private void Start () {
		state = State_Main;
	}
	
	// Update is called once per frame
	private void Update () {
		//Update player input
		if(FPStage.state != FPStageState.STATE_PAUSED) {
			FPStage.UpdateMenuInput();
		}

		//While there are no title screen objects in the currnet scene, do nothing else
		if (!FPStage.objectsRegistered) {
			return;
		}

		if(state != null) {
			state();
		}
	}

	private void State_Main () {

		//When player presses forward or action, proceed to delay go-forward
		if(FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
			cursor.optionSelected = true;
			state = State_ModeSelected;
			FPAudio.PlayMenuSfx(FPSfx.SELECT);
		}
	}

	private void State_ModeSelected() {

		genericTimer += FPStage.deltaTime;

		//After a short delay, proceed
		if(cursor.timer <= 10f) {
			Instantiate(nextMenu);
			genericTimer = 0f;
			state = State_Go;
		}
	}

	private void State_Go () {
		//Create the next screen, full of wonders!
		Destroy(gameObject);
	}
}
