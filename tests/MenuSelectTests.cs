// The way from the main menu into a stage (character, items, stage select) and the game-over continue screen.
// Each test starts the menu scene with its menu spawner making that menu first, instead of the splash screen.
using UnityEngine;
using Xunit;

public class MenuSelectTests
{
	static Game StartAt(Func<GameObject> menu)
	{
		var game = new Game();
		// This is set before any frame runs, because the first frames spawn menuList[0].
		Game.One<MenuSpawner>().menuList[0] = menu();   // the scene's own prefab, made as the scene was built
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		return game;
	}

	[Fact]
	public void TheWheelTurnsBothWaysAndYesPicksItsCharacter()
	{
		var game = StartAt(() => Menus.characterSelect);
		var menu = Game.One<MenuCharacterSelect>();
		game.Run("20", "1 LeftArrow", "1");
		Assert.Equal(3, menu.character);   // from Lilac left to Neera, round the wheel
		game.Run("1 RightArrow", "1", "1 RightArrow", "1");
		// Two rights from 3 pass 0 and land on 1. The wheel wraps over four characters, and 1 is
		// Carol.
		Assert.Equal(1, menu.character);
		game.Run("1 Z", "20", "1 Z", "1");   // confirm, then Yes (the first option)
		Assert.Equal(FPCharacterID.CAROL, FPSaveManager.character);
		Assert.True(game.Until(() => Game.One<MenuDifficulty>() != null, 60));
	}

	[Fact]
	public void CancelOnTheWheelGoesBackToTheMainMenu()
	{
		var game = StartAt(() => Menus.characterSelect);
		game.Run("20", "1 X", "1");
		Assert.Null(Game.One<MenuCharacterSelect>());
		Assert.NotNull(Game.One<MenuDemoMain>());
	}

	[Fact]
	public void APresetOrTwoCustomItemsMakeTheLoadout()
	{
		var game = StartAt(() => Menus.difficulty);
		game.Run("1 DownArrow", "1", "1 Z", "1");   // from Normal to Hard
		Assert.Equal(new[] { FPPowerup.DOUBLE_DAMAGE, FPPowerup.NO_REVIVALS }, FPSaveManager.powerups);
		Assert.True(game.Until(() => Game.One<MenuStageSelect>() != null, 30));

		game = StartAt(() => Menus.difficulty);
		game.Run("1 DownArrow", "1", "1 DownArrow", "1", "1 Z", "1");   // Custom
		game.Run("1 Z", "1");   // slot 1: eight items right of none
		// Eight steps right from none reach POWERUP_START, and one step left from none wraps round
		// to ONE_HIT_KO.
		for (int i = 0; i < 8; i++) game.Run("1 RightArrow", "1");
		game.Run("1 Z", "1");
		game.Run("1 DownArrow", "1", "1 Z", "1", "1 LeftArrow", "1", "1 Z", "1");   // slot 2: left of none, round to the last
		game.Run("1 DownArrow", "1", "1 Z", "1");   // Go
		Assert.Equal(new[] { FPPowerup.POWERUP_START, FPPowerup.ONE_HIT_KO }, FPSaveManager.powerups);
	}

	[Fact]
	public void BackFromTheLoadoutReturnsToTheCharacterSelect()
	{
		var game = StartAt(() => Menus.difficulty);
		game.Run("1 X", "12", "1 Z", "1");   // cancel jumps to Back, which then takes confirm
		Assert.Null(Game.One<MenuDifficulty>());
		Assert.NotNull(Game.One<MenuCharacterSelect>());
	}

	[Fact]
	public void StageSelectShowsTheRecordsAndStartsItsStage()
	{
		var game = StartAt(() => Menus.stageSelect);
		// Times are kept in hundredths, so 1*6000 + 23*100 + 45 = 8345.
		FPSaveManager.timeRecord[0] = 1 * 6000 + 23 * 100 + 45;   // 1:23.45
		FPSaveManager.crystalRecord[0] = 120;
		game.Run("40");
		var digits = Game.One<MenuStageSelect>().GetComponentsInChildren<FPHudDigit>()
			.Where(d => d.name.StartsWith("Record Digit")).Select(d => d.digitValue).ToArray();
		// There are six time digits (01 23 45), one digit of gold gems and three digits for the
		// 120 crystals.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 0, 1, 2, 0 }, digits);   // time, gold gems, crystals
		string output = game.Run("1 Z", "1", "120");
		Assert.Contains("scene: Stage", output);
	}

	[Fact]
	public void PunchesEarnTheCrystalsThatPayForAContinue()
	{
		var game = new Game();
		// A menuToLoad of 1 makes the menu scene open the continue screen. Setting a checkpoint is
		// what lets it offer Continue.
		FPSaveManager.menuToLoad = 1;
		FPSaveManager.previousStage = "Stage";
		FPStage.checkpointEnabled = true;
		FPStage.checkpointPos = new Vector2(1600, -288);
		game.Run("60", "1 UpArrow", "1");   // from Continue (too dear yet) up to Punch
		int price = Game.One<MenuContinue>().priceRestart;
		// This punches at most 60 times, each a press followed by 12 idle frames, until the
		// crystals pass the price.
		for (int i = 0; i < 60 && FPSaveManager.totalCrystals <= price; i++) game.Run("1 Z", "12");
		Game.NoExceptionsFrom("MenuContinue");   // a punch spawns its spark and crystal from the stage's pools
		int crystals = FPSaveManager.totalCrystals;
		Assert.True(crystals > price);
		string output = game.Run("60", "1 DownArrow", "1", "1 Z", "1", "120");
		// Continuing charges exactly the price and keeps the checkpoint.
		Assert.Equal(crystals - price, FPSaveManager.totalCrystals);
		Assert.Contains("scene: Stage", output);
		Assert.True(FPStage.checkpointEnabled);
	}

	[Fact]
	public void WithoutACheckpointContinueIsSkippedAndQuitOpensTheMainMenu()
	{
		var game = new Game();
		FPSaveManager.menuToLoad = 1;
		game.Run("60", "1 DownArrow", "1");   // the hidden Continue passes the cursor on to Restart; down to Quit
		game.Run("1 Z", "1");
		Assert.True(game.Until(() => Game.One<MenuDemoMain>() != null, 120));
		Assert.Equal(2, FPSaveManager.menuToLoad);
		Assert.Null(Game.One<MenuContinue>());
	}
}
