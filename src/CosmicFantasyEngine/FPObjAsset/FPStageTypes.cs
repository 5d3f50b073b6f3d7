// Types of FPStage: its state, its object pools and the menu input it fills each frame.

public enum FPStageState
{
	STATE_INIT,
	STATE_RUNNING,
	STATE_PAUSED
}

// One registered object type: the clones made for spawning (the temp buffer) come first in list, then the placed objects.
public struct FPObjectPool
{
	public string name;
	public int poolSize;
	public int tempBufferSize;
	public int tempBufferPos;
	public int totalObjectCount;
	public int activeListSize;
	public FPBaseObject[] list;
	public FPBaseObject[] activeList;
	public int[] stageListPos;
}

// Menu input for this frame. up/down/left/right repeat every 16 frames while held (autoTimer: left, right, up, down).
public struct FPMenuInput
{
	public bool up, down, left, right;
	public bool upHold, downHold, leftHold, rightHold;
	public bool jumpPress, jumpHold, attackPress, attackHold;
	public bool specialPress, specialHold, guardPress, guardHold;
	public bool confirm, cancel;
	public float[] autoTimer;
}

public enum FPTransitionTypes
{
	WIPE,
	WIPE_2,
	FADE_IN,
	FADE_OUT,
	TITLECARD,
	TITLECARD_2
}

// Layer masks of the stage's parallax planes (FPCamera culls each plane's camera with them).
public enum StageLayerIDs
{
	FG_PLANE = 1 << 8
}

// Collision layer masks of the two terrain planes that PlaneSwitcher moves objects between.
public enum PlaneLayerIDs
{
	PLANE_A = 1 << 8,
	PLANE_B = 1 << 9
}
