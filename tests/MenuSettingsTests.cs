// The settings and controls menus and the slot 0 save file: what the player changes is kept
// for the next run, within the bounds the menus allow, and a save file only ever loads save data.
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class MenuSettingsTests
{
	// A run past boot with only this menu open (the menu spawned at boot is removed: menus share FPStage.menuInput).
	static Game Open(Func<GameObject> menu, bool keepSaves = false)
	{
		var game = new Game(keepSaves: keepSaves);
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		// Destroy takes effect at the end of the frame. The two frames run below let the old menu
		// go and the new one start before any press.
		foreach (var g in Engine.SceneObjects.Where(g => g.name.StartsWith("Menu") && g.name.EndsWith("(Clone)")))
			UnityEngine.Object.Destroy(g);
		UnityEngine.Object.Instantiate(menu());
		game.Run("2");
		return game;
	}

	// Each press held one frame, then released one frame (menus act on the frame a key becomes held).
	static void Press(Game game, string key, int times = 1)
	{
		for (int i = 0; i < times; i++) game.Run("1 " + key, "1");
	}

	static void NoMenuExceptions() => Game.NoExceptionsFrom("MenuSettings", "MenuControls", "MenuCursor", "MenuText");

	[Fact]
	public void SettingsChangedThenBackAreThereInANewRun()
	{
		var game = Open(() => Menus.settings);
		Press(game, "DownArrow");
		Press(game, "LeftArrow", 2);         // SFX 50% -> 40%
		Press(game, "DownArrow", 3);
		Press(game, "RightArrow");           // Screen size 2 -> 3
		Press(game, "DownArrow");
		Press(game, "LeftArrow");            // Auto zoom 1 -> 0
		// Screen size 3 shows as 1920x1080, which the new run below applies to the screen.
		Assert.Equal("1920x1080", Game.One<MenuSettings>().pfSliderText[3].textMesh.text);
		Press(game, "X");                    // cancel goes to Back...
		game.Run("10");
		Press(game, "X");                    // ...and leaves, saving
		Assert.NotNull(Game.One<MenuDemoMain>());
		Assert.Null(Game.One<MenuSettings>());

		// With keepSaves set to true, the save file written so far is kept. A new Game without it
		// starts with no save file.
		new Game(keepSaves: true);
		Assert.Equal(0.4f, FPSaveManager.volumeSfx, 3);
		Assert.Equal(3, FPSaveManager.screenSize);
		Assert.Equal(0, FPSaveManager.autoZoom);
		Assert.Equal(1920, Screen.width);
		NoMenuExceptions();
	}

	[Fact]
	public void SettingsStayWithinTheirBounds()
	{
		var game = Open(() => Menus.settings);
		// Each row is pushed well past both ends, so a value that wrapped instead of stopping
		// would fail the asserts.
		for (int row = 1; row <= 5; row++)
		{
			Press(game, "DownArrow");
			Press(game, "LeftArrow", 12);
			Press(game, "RightArrow", 12);
		}
		Assert.Equal(new[] { 0.5f, 0.5f, 1f }, new[] { FPSaveManager.volumeSfx, FPSaveManager.volumeMusic, FPSaveManager.volumeVoices });
		Assert.Equal((4, 3), (FPSaveManager.screenSize, FPSaveManager.autoZoom));
		Assert.Equal("100%", Game.One<MenuSettings>().pfSliderText[0].textMesh.text);
		// This goes back up row by row, pushing each row to its lowest value.
		for (int row = 5; row >= 1; row--)
		{
			Press(game, "LeftArrow", 12);
			Press(game, "UpArrow");
		}
		Assert.Equal(new[] { 0f, 0f, 0f }, new[] { FPSaveManager.volumeSfx, FPSaveManager.volumeMusic, FPSaveManager.volumeVoices });
		Assert.Equal((1, 0), (FPSaveManager.screenSize, FPSaveManager.autoZoom));
		NoMenuExceptions();
	}

	[Fact]
	public void ARebindSavedWithOkayDrivesTheMenusNowAndInANewRun()
	{
		var game = Open(() => Menus.controls);
		Press(game, "DownArrow", 4);         // the Jump row, primary column
		Press(game, "Z");                    // capture...
		// Capture takes the next key held, with 12 idle frames on either side.
		game.Run("12", "1 J", "12");         // ...the next key held: J
		Press(game, "RightArrow", 3);        // the Okay/Cancel/Default column, on Okay
		Press(game, "Z");                    // Okay (Jump is still Z until saved)
		Assert.NotNull(Game.One<MenuSettings>());
		// Z no longer confirms here, since Okay saved J in its place.
		Press(game, "Z");
		Assert.Null(Game.One<MenuControls>());
		Press(game, "J");                    // confirm on Controls is J now
		Assert.NotNull(Game.One<MenuControls>());

		// The rebind comes back from the save file in a new run.
		game = Open(() => Menus.settings, keepSaves: true);
		Assert.Equal("J", Controls.buttons.jump.primaryInput.ToString());
		Press(game, "J");
		Assert.NotNull(Game.One<MenuControls>());
		NoMenuExceptions();
	}

	[Fact]
	public void EscapeClearsOnlyExtraBindingsAndDefaultRestoresThemOnlyWithOkay()
	{
		var game = Open(() => Menus.controls);
		Press(game, "Z");                    // Up, primary: Escape does not clear it
		// Escape is pressed while capturing.
		game.Run("12", "1 Escape", "12");
		Press(game, "RightArrow");           // Up, secondary: Escape clears it
		Press(game, "Z");
		game.Run("12", "1 Escape", "12");
		Press(game, "RightArrow", 2);        // Okay
		Press(game, "Z");
		Assert.Equal("UpArrow", Controls.buttons.up.primaryInput.ToString());
		Assert.Equal("None", Controls.buttons.up.secondaryInput.ToString());

		// The first pass ends on Cancel, so the cleared secondary stays None. The second ends on
		// Okay, so Default's binding is kept.
		foreach (var leave in new[] { "UpArrow", "UpArrow UpArrow" })   // Default, then Cancel; Default, then Okay
		{
			Press(game, "Z");                // Controls again from the settings menu
			Press(game, "RightArrow", 3);
			// Three rights reach Okay in the last column, and two downs from Okay reach Default.
			// From Default, one up is Cancel and two ups is Okay.
			Press(game, "DownArrow", 2);
			Press(game, "Z");                // Default
			foreach (var key in leave.Split(' ')) Press(game, key);
			Press(game, "Z");
			Assert.NotNull(Game.One<MenuSettings>());
			Assert.Equal(leave == "UpArrow" ? "None" : "Joystick Axis 2 (-)", Controls.buttons.up.secondaryInput.ToString());
		}
		NoMenuExceptions();
	}

	[Fact]
	public void ARecordSavedToSlot0IsThereInANewRun()
	{
		new Game();                          // no save file yet: empty records
		// There are twenty stages, all at zero.
		Assert.Equal(new int[20], FPSaveManager.timeRecord);
		FPSaveManager.timeRecord[3] = 4567;
		FPSaveManager.crystalRecord[3] = 120;
		FPSaveManager.SaveToFile(0);         // as the results screen does after a new record

		new Game(keepSaves: true);
		Assert.Equal(4567, FPSaveManager.timeRecord[3]);
		Assert.Equal(120, FPSaveManager.crystalRecord[3]);
		Assert.Equal(20, FPSaveManager.timeRecordPowerup.Length);
		NoMenuExceptions();
	}

	[Fact]
	public void ASaveFileHoldingAnotherTypeIsNotLoadedAndANewRunStartsWithoutIt()
	{
		new Game();
		FPSaveManager.timeRecord[3] = 4567;
		// This file deserializes to a List<int>, not to save data.
		using (var file = File.Create(Path.Combine(Application.persistentDataPath, "0.sav")))
			new BinaryFormatter().Serialize(file, new List<int> { 1 });

		// The failed load leaves the records in memory as they were.
		Assert.Throws<SerializationException>(() => FPSaveManager.LoadFromFile(0));
		Assert.Equal(4567, FPSaveManager.timeRecord[3]);

		new Game(keepSaves: true);           // a new run with that file: it starts on empty records
		Assert.Equal(new int[20], FPSaveManager.timeRecord);
		Game.NoExceptionsFrom("FPSaveManager");
	}
}
