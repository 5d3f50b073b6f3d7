// Other names the scripts use for FPAudio's sfx ids (indexes into FPAudio.sfxList).

public static class MenuSfx
{
	public const int PAUSE = FPAudio.SFX_PAUSE;
	public const int SLIDE = FPAudio.SFX_MOVE;
	public const int CONFIRM = FPAudio.SFX_SELECT;
	public const int MOVESELECT = FPAudio.SFX_SLIDER;
}

public static class FPSfx
{
	public const int SELECT = FPAudio.SFX_SELECT;
}

public enum FPSoundID
{
	HURRY = FPAudio.SFX_TIMELIMIT
}

public enum FPMenuSoundID
{
	THUD = FPAudio.SFX_HIT_DEEP
}
