// The front end from the start of a run: boot, splash, title, version notes and the main menu's three options.
using UnityEngine;
using Xunit;

/// <summary>
/// Every test ends by checking that none of the front-end menus logged an exception.
/// </summary>
public class MenuBootTests : IDisposable
{
	public void Dispose() =>
		Game.NoExceptionsFrom("MenuSplashScreen", "MenuTitleScreen", "MenuVersionNotes", "MenuDemoMain", "MenuCursor", "MenuText");

	/// <summary>
	/// The music is the clip on the first AudioSource under "Audio"; the name is null while no clip
	/// is set.
	/// </summary>
	static string Music() => GameObject.Find("Audio").GetComponentsInChildren<AudioSource>()[0].clip?.name;

	// Skips the splash, then confirms on the title and on the version notes.
	static MenuDemoMain ToMainMenu(Game game)
	{
		// "1 Z" holds Z for one frame and "1" releases it, so each confirm is a fresh press.
		game.Run("1 Z", "1");
		Assert.True(game.Until(() => Game.One<MenuTitleScreen>() != null, 200));
		game.Run("1 Z", "1");
		Assert.True(game.Until(() => Game.One<MenuVersionNotes>() != null, 100));
		game.Run("1 Z", "1");
		Assert.True(game.Until(() => Game.One<MenuDemoMain>() != null, 100));
		game.Run("5");   // the notes go; a key pressed while two menus read the input would be taken by the first
		return Game.One<MenuDemoMain>();
	}

	[Fact]
	public void BootOpensTheSplash()
	{
		var game = new Game();
		Assert.StartsWith("unknown key: Enterr", game.Run("1 Enterr"));   // a mistyped key is said, not fatal
		game.Run("1");
		Assert.NotNull(Game.One<MenuSplashScreen>());
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
	}

	[Fact]
	public void SplashRunsToTheTitleByItselfOrIsSkipped()
	{
		var game = new Game();
		Assert.False(game.Until(() => Game.One<MenuTitleScreen>() != null, 400));
		// By itself the splash takes over 400 frames, and gives way to the title within 1600
		// frames.
		Assert.True(game.Until(() => Game.One<MenuTitleScreen>() != null, 1200));
		Assert.Null(Game.One<MenuSplashScreen>());

		game = new Game();
		game.Run("10", "1 Z", "1");
		Assert.True(game.Until(() => Game.One<MenuTitleScreen>() != null, 200));
		Assert.Null(Game.One<MenuSplashScreen>());
	}

	[Fact]
	public void TitleGoesThroughTheNotesToTheMainMenuWithItsMusic()
	{
		var game = new Game();
		game.Run("1");
		Assert.Null(Music());
		var main = ToMainMenu(game);
		Assert.Equal("bgmMenu", Music());
		Assert.Null(Game.One<MenuTitleScreen>());
		Assert.Null(Game.One<MenuVersionNotes>());
		Assert.Equal("Choose a character and start the game.", main.description.textMesh.text);
		var background = Game.One<Background3D>();   // behind the menus, cycling its colours
		int colour = background.currentColor;
		Assert.True(game.Until(() => background.currentColor != colour, 100));
	}

	[Theory]
	[InlineData(0, "")]
	[InlineData(1, "DownArrow")]
	[InlineData(2, "UpArrow")]
	public void MainMenuOptionsOpenTheirMenuOrQuit(int option, string key)
	{
		var game = new Game();
		var main = ToMainMenu(game);
		game.Run("1 " + key, "1");
		Assert.Equal(main.labels[option].transform.position.y, main.cursor.transform.position.y);
		game.Run("1 Z", "1");
		Func<bool> done = option == 0 ? () => Game.One<MenuCharacterSelect>() != null
			: option == 1 ? () => Game.One<MenuSettings>() != null : () => Engine.quit;
		Assert.True(game.Until(done, 200));
		if (option < 2) Assert.True(game.Until(() => Game.One<MenuDemoMain>() == null, 60));
	}

	// Menus read FPStage.menuInput: a held direction counts as a press on its first frame, then every 16 frames.
	[Fact]
	public void AHeldDirectionRepeatsEvery16Frames()
	{
		var game = new Game();
		// Idle frames come first, so the count starts with no key held.
		game.Run("30");
		int presses = 0;
		// Held for 40 frames, the key counts on frames 1, 17 and 33: three presses.
		for (int i = 0; i < 40; i++)
		{
			game.Run("1 DownArrow");
			if (FPStage.menuInput.down) presses++;
		}
		Assert.Equal(3, presses);
		Assert.True(FPStage.menuInput.downHold);
	}
}
