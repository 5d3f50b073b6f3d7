// Templates of the stage's goal and checkpoint objects: the star card with its results screen, and the checkpoint.
// Each is given the placed object, which has a sprite and an animator. (The HUD's +1 / -1 life popup, CrystalBonus,
// has its template in ItemTemplates.cs.)
using UnityEngine;
using static Build;

static partial class Templates
{
	static FPResultsMenu starCardResults;   // one results screen prefab for every card (prefabs outlive scene loads)

	// The goal: touching it stops the clock, sends the HUD out and opens the results screen.
	public static void ItemStarCard(GameObject g)
	{
		if (!starCardResults) starCardResults = ResultsMenu();
		Add<ItemStarCard>(g, c =>
		{
			c.stageHud = GameObject.Find("Stage HUD")?.GetComponent<FPHudMaster>();
			c.resultsMenu = starCardResults;
			c.sfxCardGet = Clip("sfxCardGet");
		});
	}

	// A checkpoint post: the player within range (half-sizes) of its centre, offset above the post, saves there.
	public static void FPCheckpoint(GameObject g)
	{
		Add<FPCheckpoint>(g, c =>
		{
			c.range = new Vector2(48, 128);
			c.offset = new Vector2(0, 64);
		});
	}

	// The results screen: header, time and gems panels with their record marks, lives and item bonus panels, the total,
	// and one Continue button. The panels wait one screen width (640) to the right of where they slide in to.
	static FPResultsMenu ResultsMenu()
	{
		var menu = Prefab("Results Menu");
		var list = new GameObject[15];
		list[FPResultsMenu.PF_HEADER] = ResultsPanel(menu, "Stage Clear", 320, -48);
		list[FPResultsMenu.PF_TIMETEXT] = ResultsLabel(menu, "Time Text", "TIME", 120, -96);
		list[FPResultsMenu.PF_TIMEPANEL] = ResultsPanel(menu, "Time Panel", 400, -96);
		list[FPResultsMenu.PF_NEWTIMERECORD] = ResultsPanel(menu, "New Time Record", 560, -96);
		list[FPResultsMenu.PF_GEMSTEXT] = ResultsLabel(menu, "Gems Text", "GEMS", 120, -144);
		list[FPResultsMenu.PF_GEMSPANEL] = ResultsPanel(menu, "Gems Panel", 400, -144);
		list[FPResultsMenu.PF_NEWGEMRECORD] = ResultsPanel(menu, "New Gems Record", 560, -144);
		list[FPResultsMenu.PF_LIVESPANEL] = ResultsPanel(menu, "Lives Panel", 120, -192);
		list[FPResultsMenu.PF_LIVESBONUS] = ResultsPanel(menu, "Lives Bonus", 400, -192);
		list[FPResultsMenu.PF_ITEMPANELA] = ResultsPanel(menu, "Item Panel A", 100, -232);
		list[FPResultsMenu.PF_ITEMPANELB] = ResultsPanel(menu, "Item Panel B", 140, -232);
		list[FPResultsMenu.PF_ITEMPANELC] = ResultsPanel(menu, "Item Panel C", 180, -232);
		list[FPResultsMenu.PF_ITEMBONUS] = ResultsPanel(menu, "Item Bonus", 400, -232);
		list[FPResultsMenu.PF_TOTALTEXT] = ResultsLabel(menu, "Total Text", "TOTAL", 120, -280);
		list[FPResultsMenu.PF_TOTALPANEL] = ResultsPanel(menu, "Total Panel", 400, -280);
		var digit = Prefab("Results Digit");
		Add<SpriteRenderer>(digit);
		Add<FPHudDigit>(digit, d => d.digitFrames = Sprites("Results Digit", 10));
		var powerup = Prefab("Results Item Icon");
		Add<SpriteRenderer>(powerup);
		Add<FPHudDigit>(powerup, d => d.digitFrames = Sprites("Item Icon", System.Enum.GetValues(typeof(FPPowerup)).Length));
		return Add<FPResultsMenu>(menu, r =>
		{
			r.objectList = list;
			r.pfHudDigit = digit;
			r.pfHudPowerup = powerup;
			r.cursor = Cursor(menu);
			r.pfButtons = new[] { SpriteObject(menu, "Continue", 960, -328) };
			r.pfTextBox = SpriteObject(menu, "Text Box", 960, -328);
			Text(r.pfTextBox, "Text", "Back to the main menu.");
			r.menuSpritesRegular = new[] { Sprite("Continue") };
			r.menuSpritesSelected = new[] { Sprite("Continue Selected") };
			r.xOffsetRegular = 160;
			r.xOffsetSelected = 144;
		});
	}

	static GameObject ResultsPanel(GameObject menu, string name, float x, float y) => SpriteObject(menu, name, x + 640, y);

	static GameObject ResultsLabel(GameObject menu, string name, string text, float x, float y)
	{
		var g = Text(menu, name, text).gameObject;
		g.transform.localPosition = new Vector3(x + 640, y, 0);
		return g;
	}
}
