// The stage's HUD, pause menu and results screen (placeholder: to be filled with their templates).
using UnityEngine;
using static Build;

static class StageUI
{
	public static void Build()
	{
		Add<FPHudMaster>(Child(null, "Stage HUD"));
		Add<FPPauseMenu>(Child(null, "Hud Pause Menu"));
	}
}
