// A run through the Stage scene: damage, KO and revive, pause menu, back from the continue screen,
// goal and results, HUD, and the rules they rest on: clock, checkpoint, object pool, activation by camera.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test and calls Dispose after it, so the exception check in
/// Dispose closes every test below.
/// </summary>
public class StageFlowTests : IDisposable
{
	// None of the stage's HUD, menus, transition, goal or checkpoint objects may throw.
	public void Dispose() => Game.NoExceptionsFrom("FPHudMaster", "FPHudDigit", "FPPauseMenu", "FPScreenTransition", "Ready",
		"ItemStarCard", "FPResultsMenu", "FPCheckpoint", "CrystalBonus", "MenuSettings", "MenuCursor", "MenuText");

	/// <summary>
	/// Looked up by name on each call rather than kept, because a reload replaces the player;
	/// callers use ?. since the lookup can come back null while a scene is loading.
	/// </summary>
	static FPPlayer Player() => Game.Find<FPPlayer>("Player 1");
	static FPPauseMenu Pause() => Game.One<FPPauseMenu>();
	/// <summary>
	/// The name of the method the state delegate points to, such as "State_KO", or null when no
	/// state is set.
	/// </summary>
	static string State(FPPlayer p) => p.state?.Method.Name;
	/// <summary>
	/// Folds the clock into one number in hundredths that compares and orders correctly;
	/// milliSeconds holds two digits here, as the HUD test reads it. For example, 1 minute, 2
	/// seconds and 50 gives 6000 + 200 + 50 = 6250.
	/// </summary>
	static int Clock() => FPStage.currentStage.minutes * 6000 + FPStage.currentStage.seconds * 100 + FPStage.currentStage.milliSeconds;

	/// <summary>
	/// Static and shared by every test, and Stage() overwrites it each time; only the goal test
	/// reads it, after its own Stage() call.
	/// </summary>
	static ItemStarCard goal;   // the card at the end of the stage

	// The card furthest right; found while the scene is new (far from the camera, it is soon deactivated, and inactive
	// objects are not found).
	static ItemStarCard Goal() => UnityEngine.Object.FindObjectsOfType(typeof(ItemStarCard)).Cast<ItemStarCard>().MaxBy(c => c.transform.position.x);

	// The Stage as a new run, once the title card has handed Player 1 the controls.
	static Game Stage()
	{
		var game = new Game("Stage");
		// This runs before the first frame, while the card is still active and can be found.
		goal = Goal();
		// inputMethod stays null until the title card ends, so this waits up to 400 frames for it.
		Assert.True(game.Until(() => Player()?.inputMethod != null, 400), "the title card never gave Player 1 control");
		return game;
	}

	// Presses the keys on one frame and lets go on the next, count times (menus and the revive take presses, not holds).
	static void Press(Game game, string keys, int count = 1)
	{
		// Each press costs two frames: one with the keys held and one with nothing held. Three
		// presses therefore take six frames.
		for (int i = 0; i < count; i++) game.Run("1 " + keys, "1");
	}

	static bool PressUntil(Game game, string keys, Func<bool> done, int limit = 400)
	{
		// done is checked before each press, so this returns at once without pressing when the
		// goal already holds. The limit counts presses, which is up to twice as many frames.
		for (int i = 0; i < limit && !done(); i++) Press(game, keys);
		return done();
	}

	// A hit as hazards deal it, once the player can be hurt again.
	static void Hit(Game game, FPPlayer p, float damage)
	{
		// Waiting here means back-to-back calls to Hit each start only after the invincibility
		// from the previous hit has run out.
		Assert.True(game.Until(() => p.invincibilityTime <= 0, 300));
		p.healthDamage = damage;
		game.Run("1");
	}

	// Takes the last petal (health 0 is still standing), then KOs.
	static void KO(Game game, FPPlayer p)
	{
		// With 3 petals, the first hit takes all 3 and leaves health 0 in State_Hurt. The second
		// hit of 1 is the one that KOs.
		Hit(game, p, p.health);
		Hit(game, p, 1);
		Assert.Equal("State_KO", State(p));
	}

	/// <summary>
	/// Game.One expects a single checkpoint in the scene, and every checkpoint helper uses that
	/// one.
	/// </summary>
	static FPCheckpoint Checkpoint() => Game.One<FPCheckpoint>();

	// Stands the player in the checkpoint's range for a frame.
	static void TouchCheckpoint(Game game, FPPlayer p)
	{
		// The player is moved straight onto the checkpoint. The frame that follows is what lets
		// the checkpoint register the touch.
		p.position = Checkpoint().transform.position;
		game.Run("1");
		Assert.True(FPStage.checkpointEnabled);
	}

	// Waits out a KO (no mashing) until the scene has been loaded again.
	static bool Reloaded(Game game, string scene, FPPlayer old) =>
		game.Until(() => SceneManager.GetActiveScene().name == scene && old == null && (scene != "Stage" || Player() != null), 900);

	// ---- Damage, KO, revive, respawn, game over ----

	[Fact]
	public void HitTakesPetalsAndMashingRevivesAtTheCostOfALife()
	{
		var game = Stage();
		var p = Player();
		float health = p.health;
		int lives = p.lives;
		// At least 2 petals are needed so that the first hit of 1 leaves the player standing with
		// petals still left.
		Assert.True(health >= 2 && lives >= 1, "the player prefab starts with petals and lives");

		Hit(game, p, 1);
		Assert.Equal(health - 1, p.health);
		Assert.Equal("State_Hurt", State(p));

		Hit(game, p, p.health);
		Assert.Equal(0, p.health);
		Assert.Equal("State_Hurt", State(p));
		Hit(game, p, 1);
		Assert.Equal("State_KO", State(p));
		// This allows up to 60 presses, well above the 8 the message names, so the test does not
		// depend on the exact count.
		Assert.True(PressUntil(game, "Z", () => State(p) != "State_KO", 60), "8 presses of jump revive");
		Assert.Equal("State_KO_Recover", State(p));
		Assert.Equal(lives - 1, p.lives);
	}

	[Fact]
	public void KoWithoutRevivingReloadsTheStageAtTheCheckpointWithItsStats()
	{
		var game = Stage();
		var p = Player();
		// These stats are set before the touch so the checkpoint records them; totalCrystals is
		// then changed to 20 afterwards.
		p.totalCrystals = 12;
		p.crystals = p.extraLifeCost - 12;
		TouchCheckpoint(game, p);
		int lives = p.lives;
		p.totalCrystals = 20;
		game.Run("60");

		KO(game, p);
		Assert.True(Reloaded(game, "Stage", p), "the stage reloads after a KO");
		// State(Player()) reads the new player, because p still points at the destroyed one until
		// the next line.
		Assert.True(game.Until(() => State(Player()) != "State_Init", 30));
		p = Player();
		Assert.Equal(Checkpoint().transform.position.x, p.position.x);
		Assert.Equal(lives - 1, p.lives);
		Assert.Equal(p.healthMax, p.health);
		// The reload keeps the 20 the player had at the KO, not the 12 stored at the checkpoint,
		// while the crystals match what the checkpoint stored.
		Assert.Equal(20, p.totalCrystals);
		Assert.Equal(p.extraLifeCost - 12, p.crystals);
		Assert.True(Clock() >= 100, "the clock goes on from the time of the KO");
	}

	[Fact]
	public void KoWithNoLivesLeftOpensTheContinueScreen()
	{
		var game = Stage();
		var p = Player();
		p.lives = 0;
		KO(game, p);
		Assert.True(game.Until(() => p.genericTimer >= -1, 200));
		Press(game, "Z", 10);   // no life to pay with: mashing does not revive
		Assert.Equal("State_KO", State(p));
		// With no lives left the KO ends in MainMenu rather than a Stage reload, and menuToLoad
		// picks the continue screen.
		Assert.True(Reloaded(game, "MainMenu", p));
		Assert.Equal(FPSaveManager.MENU_CONTINUE, FPSaveManager.menuToLoad);
		Assert.True(game.Until(() => Game.One<MenuContinue>() != null, 30));
	}

	// ---- Pause menu ----

	[Fact]
	public void PauseStopsTheClockOpensSettingsAndResumes()
	{
		// A plain Game is used instead of Stage() so that Return can be pressed while the title
		// card is still running.
		var game = new Game("Stage");
		game.Run("20");
		Press(game, "Return");   // not while the title card runs
		Assert.Null(Pause());
		Assert.True(game.Until(() => Player()?.inputMethod != null, 400));
		Press(game, "Return");
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);
		Assert.NotNull(Pause());
		// While paused the clock must not change over 60 frames.
		int time = Clock();
		game.Run("60");
		Assert.Equal(time, Clock());

		// Starting from Resume (0), DownArrow goes through Return to checkpoint (1) and Restart
		// (2) to Settings (3). UpArrow from 0 wraps round to Quit, the last option.
		Press(game, "DownArrow", 3);
		Press(game, "Z");   // Settings
		Assert.True(game.Until(() => Game.One<MenuSettings>() != null, 10));
		// Settings replaces the pause menu instead of opening over it.
		Assert.Null(Pause());
		game.Run("30");
		Press(game, "UpArrow");   // from Controls up to Back
		Press(game, "Z");
		Assert.True(game.Until(() => Pause() != null && Game.One<MenuSettings>() == null, 60), "Back reopens the pause menu");
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);

		// Return closes the menu as well as opening it.
		Press(game, "Return");
		Assert.Equal(FPStageState.STATE_RUNNING, FPStage.state);
		Assert.Null(Pause());
		game.Run("60");
		Assert.True(Clock() > time);
		Press(game, "Return");
		// The reopened menu's cursor is back on Resume, so a single Z resumes.
		Press(game, "Z");   // Resume
		Assert.Equal(FPStageState.STATE_RUNNING, FPStage.state);
	}

	[Fact]
	public void ReturnToCheckpointIsLockedWithoutOneAndAsksYesOrNo()
	{
		var game = Stage();
		Press(game, "Return");
		Press(game, "DownArrow");
		var pause = Pause();
		// Button 1 is Return to checkpoint; while no checkpoint has been touched it shows the lock
		// sprite.
		var button = pause.pfButtons[1].GetComponent<SpriteRenderer>();
		Assert.Equal(pause.lockSprite, button.sprite);
		Press(game, "Z");
		Assert.True(pause.pfButtons[0].activeSelf, "a locked option asks nothing");
		Press(game, "Return");

		TouchCheckpoint(game, Player());
		Press(game, "Return");
		Press(game, "DownArrow");
		Assert.NotEqual(pause.lockSprite, button.sprite);
		Press(game, "Z");
		// A confirmation hides the option buttons and puts Yes and No into text slots 1 and 2.
		Assert.False(pause.pfButtons[0].activeSelf);
		Assert.Equal("Yes", pause.pfText[1].textMesh.text);
		Assert.Equal("No", pause.pfText[2].textMesh.text);
		Press(game, "DownArrow");
		Press(game, "Z");   // No
		Assert.True(pause.pfButtons[0].activeSelf);
		Assert.Equal(FPStageState.STATE_PAUSED, FPStage.state);

		var old = Player();
		// The cursor is still on Return to checkpoint, so the first Z opens the question and the
		// second takes Yes, the first answer.
		Press(game, "Z");   // Return to checkpoint, then Yes
		Press(game, "Z");
		Assert.True(Reloaded(game, "Stage", old));
		Assert.True(FPStage.checkpointEnabled);
		Assert.True(game.Until(() => State(Player()) != "State_Init", 30));
		Assert.Equal(Checkpoint().transform.position.x, Player().position.x);
	}

	[Fact]
	public void RestartOnYesLoadsTheStageFromItsStart()
	{
		var game = Stage();
		TouchCheckpoint(game, Player());
		game.Run("120");
		Press(game, "Return");
		Press(game, "DownArrow", 2);
		Press(game, "Z");
		Assert.Equal("Yes", Pause().pfText[1].textMesh.text);
		var old = Player();
		Press(game, "Z");
		// Choosing Yes clears the checkpoint at once, before the reload, so the stage starts at
		// Player Spawn and not at the checkpoint.
		Assert.False(FPStage.checkpointEnabled);
		Assert.True(Reloaded(game, "Stage", old));
		// A restart zeroes the clock, unlike a KO reload, which keeps it running.
		Assert.Equal(0, Clock());
		Assert.True(game.Until(() => State(Player()) != "State_Init", 30));
		Assert.Equal(GameObject.Find("Player Spawn").transform.position.x, Player().position.x);
	}

	[Fact]
	public void QuitOnYesGoesToTheMainMenu()
	{
		var game = Stage();
		Press(game, "Return");
		Press(game, "UpArrow");   // wraps round to Quit
		Press(game, "Z");
		Assert.Equal("Yes", Pause().pfText[1].textMesh.text);
		var old = Player();
		Press(game, "Z");
		Assert.True(Reloaded(game, "MainMenu", old));
		Assert.Equal(FPSaveManager.MENU_MAIN, FPSaveManager.menuToLoad);
		Assert.True(game.Until(() => Game.One<MenuDemoMain>() != null, 30));
	}

	// ---- The continue screen, stage side: Continue goes back to the checkpoint ----

	[Fact]
	public void ContinueFromTheContinueScreenReturnsToTheStageAtTheCheckpoint()
	{
		var game = Stage();
		var p = Player();
		TouchCheckpoint(game, p);
		p.lives = 0;
		KO(game, p);
		Assert.True(Reloaded(game, "MainMenu", p));
		Assert.True(game.Until(() => Game.One<MenuContinue>() != null, 30));
		var menu = Game.One<MenuContinue>();
		// Setting the crystals to exactly the price makes Continue affordable, and the 0
		// afterwards shows the whole price was taken.
		FPSaveManager.totalCrystals = menu.priceRestart;
		game.Run("60");

		Assert.Equal(menu.menuSpritesSelected[1], menu.pfButtons[1].GetComponent<SpriteRenderer>().sprite);   // on Continue
		Press(game, "Z");
		// The old player is already gone, so passing null satisfies the old == null part of the
		// wait.
		Assert.True(Reloaded(game, "Stage", null));
		Assert.Equal(0, FPSaveManager.totalCrystals);
		Assert.True(FPStage.checkpointEnabled);
		Assert.True(game.Until(() => State(Player()) != "State_Init", 30));
		Assert.Equal(Checkpoint().transform.position.x, Player().position.x);
	}

	// ---- Goal card and results ----

	[Fact]
	public void StarCardStopsTheClockTalliesKeepsTheRecordsAndReturnsToTheMainMenu()
	{
		var game = Stage();
		var p = Player();
		p.totalCrystals = 42;
		game.Run("90");
		// The card is far away and likely inactive by now, so it is moved onto the player instead
		// of the player walking to it.
		goal.position = p.position;   // the card is brought to the player
		Assert.True(game.Until(() => Game.One<FPResultsMenu>() != null, 30));
		Assert.False(FPStage.timeEnabled);
		Assert.Equal("State_Victory", State(p));
		int time = Clock();
		game.Run("100");
		Assert.Equal(time, Clock());
		// Records are stored per stageID, and this one holds the stopped clock.
		Assert.Equal(time, FPSaveManager.timeRecord[FPStage.currentStage.stageID]);
		Assert.Equal(42, FPSaveManager.crystalRecord[FPStage.currentStage.stageID]);

		var results = Game.One<FPResultsMenu>();
		// The tally adds 50 crystals for each life beyond the first. With 3 lives that gives 42 +
		// 100 = 142, and with 1 life it adds nothing.
		int total = 42 + Math.Max((p.lives - 1) * 50, 0);
		// The last four result digits are read as one decimal number; for example, 0, 1, 4, 2
		// folds to 142.
		var digits = results.GetComponentsInChildren<FPHudDigit>().Where(d => d.name == "Results Digit(Clone)").TakeLast(4).ToArray();
		Assert.True(game.Until(() => digits.Aggregate(0, (n, d) => n * 10 + d.digitValue) == total, 600), "the total is tallied");

		Assert.True(PressUntil(game, "Z", () => SceneManager.GetActiveScene().name == "MainMenu", 400));
		Assert.Equal(FPSaveManager.MENU_MAIN, FPSaveManager.menuToLoad);
		Assert.False(FPStage.checkpointEnabled);
		Assert.True(game.Until(() => Game.One<MenuDemoMain>() != null, 30));

		// keepSaves loads what the finished run wrote. The index-0 checks match the earlier ones
		// only when this stage's stageID is 0.
		new Game("MainMenu", keepSaves: true);   // the next run of the program has the records
		Assert.Equal(time, FPSaveManager.timeRecord[0]);
		Assert.Equal(42, FPSaveManager.crystalRecord[0]);
	}

	// ---- HUD ----

	[Fact]
	public void HudShowsLivesCrystalsPetalsEnergyAndTheClock()
	{
		var game = Stage();
		var p = Player();
		var hud = Game.Find<FPHudMaster>("Stage HUD");
		p.lives = 4;
		p.totalCrystals = 123;
		p.health = p.healthMax - 1;
		p.energy = 100;
		FPStage.currentStage.minutes = 1;
		FPStage.currentStage.seconds = 2;
		game.Run("30");

		int[] Digits(string name) => hud.GetComponentsInChildren<FPHudDigit>().Where(d => d.name == name).Select(d => d.digitValue).ToArray();
		Assert.Equal(4, hud.hudLives[0].digitValue);
		// The seventh to ninth HUD digit clones are the crystal counter, and they show 123.
		Assert.Equal(new[] { 1, 2, 3 }, Digits("Hud Digit(Clone)").Skip(6).Take(3));
		var petals = Digits("Hud Life Petal(Clone)");
		Assert.Equal((int)p.healthMax, petals.Length);
		Assert.Equal(10, petals[petals.Length - 2]);
		Assert.Equal(0, petals[petals.Length - 1]);
		Assert.True(Digits("Hud Energy Icon(Clone)")[0] >= 2, "full energy shows the full icon");
		var stage = FPStage.currentStage;
		// The seconds and hundredths have moved on during the 30 frames, so they are read back
		// from the stage; the minutes show as 0 and 1.
		Assert.Equal(new[] { 0, 1, stage.seconds / 10, stage.seconds % 10, stage.milliSeconds / 10, stage.milliSeconds % 10 },
			hud.hudTime.Select(d => d.digitValue));
		Assert.Equal(1, stage.minutes);
	}

	// ---- the rules under them ----

	[Fact]
	public void ClockRollsOverToTheNextMinuteAndStopsAt99()
	{
		var game = Stage();
		var hud = Game.Find<FPHudMaster>("Stage HUD");
		FPStage.currentStage.seconds = 59;
		// The seconds wrap to 0 within 70 frames. The extra frame that follows lets the HUD catch
		// up before it is checked.
		Assert.True(game.Until(() => FPStage.currentStage.seconds == 0, 70));
		game.Run("1");
		Assert.Equal(1, FPStage.currentStage.minutes);
		Assert.Equal(new[] { 0, 1, 0, 0 }, hud.hudTime.Take(4).Select(d => d.digitValue));

		FPStage.currentStage.minutes = 99;
		FPStage.currentStage.seconds = 59;
		// Starting from 99:59, 70 frames would pass a minute boundary, but the clock stops instead
		// of wrapping, and it stays frozen for the next 60 frames.
		game.Run("70");
		Assert.False(FPStage.timeEnabled);
		int stopped = Clock();
		game.Run("60");
		Assert.Equal(stopped, Clock());
		Assert.Equal(new[] { 9, 9, 5, 9 }, hud.hudTime.Take(4).Select(d => d.digitValue));
	}

	[Fact]
	public void CheckpointSavesTheStatsThatARestartThereGivesBack()
	{
		var game = Stage();
		var p = Player();
		p.crystals = 60;
		p.totalCrystals = 40;
		p.lives = 5;
		TouchCheckpoint(game, p);
		// The cast compares only x and y, since the checkpoint stores a Vector2.
		Assert.Equal((Vector2)Checkpoint().transform.position, FPStage.checkpointPos);
		Assert.Equal((60, 40, 5), (FPStage.checkpointCrystals, FPStage.checkpointTotalCrystals, FPStage.checkpointLives));

		p.crystals = 1;
		p.totalCrystals = 99;
		p.lives = 1;
		// The player's stats are scrambled first, so the 60, 40 and 5 can only come from the
		// checkpoint through this save-and-spawn pair.
		FPSaveManager.currentSave.Local_Restart();   // what a restart from the pause menu saves
		FPSaveManager.StageStart(p);                 // what the spawn point gives the player of the reloaded stage
		Assert.Equal((60, 40, 5), (p.crystals, p.totalCrystals, p.lives));
	}

	[Fact]
	public void PoolHandsOutAFreeCloneAndReusesADestroyedOne()
	{
		var game = new Game("Stage");
		// CreateStageObject is called only after the stage has registered its objects.
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		var a = FPStage.CreateStageObject(Sparkle.classID, 10, 20);
		var b = FPStage.CreateStageObject(Sparkle.classID, 30, 40);
		Assert.NotSame(a, b);
		Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf);
		Assert.Equal(new Vector2(30, 40), b.position);

		FPStage.DestroyStageObject(b);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal(-1, b.stageListPos);
		var c = FPStage.CreateStageObject(Sparkle.classID, 50, 60);
		// A destroyed clone is deactivated and gets stageListPos -1; the next request for the same
		// class gets that same instance back.
		Assert.Same(b, c);
		Assert.True(c.gameObject.activeSelf);
		Assert.True(c.stageListPos > -1);
	}

	[Fact]
	public void ObjectFarFromTheCameraIsDeactivatedAndComesBackInRange()
	{
		var game = new Game("Stage");
		// The card is found before any frame runs, while it is still active.
		var card = Goal();
		Assert.Equal(FPActivationMode.XY_RANGE, card.activationMode);
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		// Two frames after registration, the card is out of range of the camera and is inactive.
		game.Run("2");
		Assert.False(card.gameObject.activeSelf);

		var camera = FPCamera.stageCamera;
		// The card is placed 8 units inside the view's top-left corner. One frame later it is
		// active again, which shows that inactive objects are still range-checked.
		card.position = new Vector2(camera.left + 8, camera.top - 8);
		game.Run("1");
		Assert.True(card.gameObject.activeSelf);
	}
}
