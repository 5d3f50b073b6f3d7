// The stage's HUD and pause menu, as the stage scene holds them, with the prefabs their scripts instantiate; also the
// title card pieces of the "Screen Transition" (the Ready / Go text, the loading bar, the HUD it holds down).
// Positions are screen pixels (x 0..640 right, y 0..-360 down), as the UI camera sees them.
using UnityEngine;
using static Build;

static class StageUI
{
	public static void Build()
	{
		var hud = Hud();
		PauseMenu();
		var transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
		transition.titleText = Ready();
		transition.titleLoadingBar = Piece("Loading Bar");
		transition.stageHud = hud;
		transition.transitionSpeed = 28;   // pixels a frame: the card's echo crosses 3200 px in about 2.5 s
	}

	// "Stage HUD": lives, crystals and the bar to the next life, petals, shields, energy, bonus bar, clock, time limit.
	static FPHudMaster Hud()
	{
		return Add<FPHudMaster>(Child(null, "Stage HUD"), h =>
		{
			h.pfHudBase = Piece("Hud Base", 64, -24);
			h.pfHudDigit = DigitPrefab("Hud Digit", 10);                         // 0-9: clock, crystals, lives
			h.pfHudEnergyBar = Piece("Hud Energy Bar", 40, -16);
			h.pfHudEnergyIcon = DigitPrefab("Hud Energy Icon", 7);               // 0-1 filling, 2-6 full and blinking
			h.pfHudCrystal = Piece("Hud Crystal", 340, -31);
			h.pfHudCrystalBar = Piece("Hud Crystal Bar", 340, -44);
			h.pfHudLifeIcon = DigitPrefab("Hud Life Icon", 12, 290, -31);        // 3 blink frames per character
			h.pfHudLifePetal = DigitPrefab("Hud Life Petal", 11);                // 0 empty .. 10 full
			h.pfHudShield = DigitPrefab("Hud Shield", 6);                        // shield id 0-4, 5 none
			h.pfHudBike = DigitPrefab("Hud Bike", 1, 270, -31);
			h.pfHudTimer = Piece("Hud Timer", 555, -31);
			h.pfHudTimeLimit = Piece("Hud Time Limit Bar", 114, -62);
			h.pfHudTimeLimitDigit = DigitPrefab("Hud Time Limit Digit", 10);
			h.pfBigHand = Piece("Hud Clock Big Hand", 487, -31);
			h.pfLittleHand = Piece("Hud Clock Little Hand", 487, -31);
			h.pfHudBonusBar = Piece("Hud Bonus Bar", 340, -336);
			h.pfHudBonusIcon = DigitPrefab("Hud Bonus Icon", 1);
			h.pfHudGameOver = Piece("Hud Game Over", 320, 200);                  // slides down to the middle
			h.pfHudGameOver.SetActive(false);                                    // shown by the HUD at game over
		});
	}

	// A HUD prefab with a sprite; FPHudMaster places it where the prefab is, or where it says.
	static GameObject Piece(string name, float x = 0, float y = 0)
	{
		var g = Prefab(name);
		g.transform.position = new Vector3(x, y, 0);
		Add<SpriteRenderer>(g, r => r.sprite = Sprite(name));
		return g;
	}

	static GameObject DigitPrefab(string name, int frames, float x = 0, float y = 0)
	{
		var g = Piece(name, x, y);
		Add<FPHudDigit>(g, d => d.digitFrames = Sprites(name, frames));
		return g;
	}

	// "Hud Pause Menu": five buttons that slide in from the right, Yes/No in place of rows 1 and 2 when asking.
	static void PauseMenu()
	{
		var menu = Child(null, "Hud Pause Menu", 320, -180);
		string[] names = { "Resume", "Return to Checkpoint", "Restart Stage", "Settings", "Quit" };
		// Each row's label (the script puts it on its button), then what it says while asking Yes (row 1) or No (row 2).
		string[][] texts =
		{
			new[] { "Resume", "Are you sure?" },
			new[] { "Checkpoint", "Yes" },
			new[] { "Restart", "No" },
			new[] { "Settings", "" },
			new[] { "Quit", "" },
		};
		var buttons = new GameObject[names.Length];
		var labels = new MenuText[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			buttons[i] = SpriteObject(menu, names[i], 400, 100 - 36 * i);   // off screen to the right
			labels[i] = Text(menu, names[i] + " Text", texts[i]);
			labels[i].transform.localPosition = new Vector3(432, 100 - 36 * i, 0);
		}
		var portrait = Digit(menu, "Character Portrait", 5);
		portrait.transform.localPosition = new Vector3(-240, 60, 0);
		var boxes = new[] { SpriteObject(menu, "Item Box 1", -260, -100), SpriteObject(menu, "Item Box 2", -220, -100) };
		var icon = DigitPrefab("Pause Item Icon", System.Enum.GetValues(typeof(FPPowerup)).Length);
		string[] sprites = { "Resume", "Return to Checkpoint", "Restart Stage", "Settings", "Quit", "Yes", "No" };
		Add<FPPauseMenu>(menu, p =>
		{
			p.cursor = Cursor(menu);
			p.pfButtons = buttons;
			p.pfText = labels;
			p.pfTextBox = SpriteObject(menu, "Text Box", 400, 100);
			p.pfPlayerInfo = Text(menu, "Player Info", "");
			p.pfPlayerInfo.transform.localPosition = new Vector3(-240, 120, 0);
			p.pfCharacterPortrait = portrait;
			p.pfItemBox = boxes;
			p.itemIcon = new[] { icon.GetComponent<FPHudDigit>(), icon.GetComponent<FPHudDigit>() };
			p.lockSprite = Sprite("Locked");
			p.menuSpritesRegular = System.Array.ConvertAll(sprites, n => Sprite(n));
			p.menuSpritesSelected = System.Array.ConvertAll(sprites, n => Sprite(n + " Selected"));
			p.xOffsetRegular = -80;
			p.xOffsetSelected = -96;
			p.settingsMenu = Menus.PauseSettings().GetComponent<MenuSettings>();
		});
	}

	// The title card's text: "Ready" while the card runs, then "Go" slides off.
	static Ready Ready()
	{
		var g = Prefab("Title Card");
		Add<SpriteRenderer>(g);
		return Add<Ready>(g, r => { r.spriteReady = Sprite("Ready"); r.spriteGo = Sprite("Go"); });
	}
}
