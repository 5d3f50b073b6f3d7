// The scenes the game loads by name, built in code as the scene files would hold them (the files are not in the repo).
using System;
using System.IO;
using UnityEngine;
using static Build;

static partial class Scenes
{
	static TextWriter output;

	public static void Register(TextWriter writer, string[] placements)
	{
		output = writer;
		// Unity's script execution order for this project: the loaders first, then the stage before what it registers.
		Engine.SetExecutionOrder(typeof(FPResources), -300);
		Engine.SetExecutionOrder(typeof(FPSaveManager), -200);
		Engine.SetExecutionOrder(typeof(FPStage), -100);
		Scene("MainMenu", MainMenu);
		Scene("Stage", Stage);
		extraObjects = placements;
	}

	static void Scene(string name, Action build) => Engine.RegisterScene(name, () =>
	{
		output.WriteLine("scene: " + name);
		build();
	});

	// What every scene holds: the loaders, audio, the stage (input and object registry), the transition and the camera.
	static void Common(FPTransitionTypes transition, AudioClip music)
	{
		Add<FPResources>(Child(null, "Resources"));
		Add<FPSaveManager>(Child(null, "Save Manager"));
		Add<FPAudio>(Child(null, "Audio"), a =>
		{
			a.bgmStage = music;
			a.bgmMiniBoss = Clip("bgmMiniBoss");
			a.bgmBoss = Clip("bgmBoss");
			a.jingleInvincibility = Clip("jingleInvincibility", 10f);
			a.jingleStageComplete = Clip("jingleStageComplete", 5f);
			a.jingleGameOver = Clip("jingleGameOver", 5f);
			a.jingle1up = Clip("jingle1up", 3f);
			a.sfxList = new[] { Clip("sfxPause"), Clip("sfxMove"), Clip("sfxSelect"), Clip("sfxNext"), Clip("sfxHitLight"),
				Clip("sfxHitMedium"), Clip("sfxHitHeavy"), Clip("sfxHitDeep"), Clip("sfxTimeLimit"), Clip("sfxGlassBreak"),
				Clip("sfxItemGet"), Clip("sfxSlider"), Clip("sfx1up"), Clip("sfxTally") };
		});
		var fader = SpriteObject(null, "Screen Transition");
		Add<FPScreenTransition>(fader, t => { t.transitionType = transition; t.transitionSpeed = 0.05f; t.sceneToLoad = ""; });
		Add<FPCamera>(Child(null, "Stage Camera"), c => c.parallaxLayers = new ParallaxLayer[0]);
		// The ice block sprites FPResources loads for frozen enemies.
		foreach (var ice in new[] { "IceBlock", "IceBlockBack" })
		{
			var prefab = Prefab(ice);
			Add<SpriteRenderer>(prefab, r => r.sprite = Sprite(ice));
			Add<FPChildSprite>(prefab);
			Resources.Register(ice, prefab);
		}
	}

	static void MainMenu()
	{
		Common(FPTransitionTypes.FADE_IN, null);
		Add<FPStage>(Child(null, "Stage"), s => s.stageName = "");
		Menus.Build();
		Add<MenuSpawner>(Child(null, "Menu Spawner"), m =>
		{
			m.menuList = new[] { Menus.splash, Menus.continueScreen, Menus.main, Menus.main };
			m.menuMusicList = new[] { null, Clip("bgmContinue"), Clip("bgmMenu"), null };
		});
		// The pools of what the menus spawn through FPStage (sparkles; the continue screen's punches).
		foreach (var type in new[] { "Sparkle", "HitSpark", "ItemCrystal" }) Place(type, -500, 500);
		Place("Background3D", 320, -180);   // behind the menus, in the middle of the screen
	}
}

// The menus: prefab-like templates that each menu Instantiates for the next one.
static partial class Menus
{
	public static GameObject splash, title, versionNotes, main, characterSelect, difficulty, stageSelect, settings, controls, continueScreen;

	public static void Build()
	{
		splash = Splash();
		title = Title();
		versionNotes = VersionNotes();
		main = Main();
		characterSelect = CharacterSelect();
		difficulty = Difficulty();
		stageSelect = StageSelect();
		settings = Settings();
		controls = Controls();
		continueScreen = Continue();

		splash.GetComponent<MenuSplashScreen>().nextMenu = title;
		title.GetComponent<MenuTitleScreen>().nextMenu = versionNotes;
		versionNotes.GetComponent<MenuVersionNotes>().nextMenu = main;
		main.GetComponent<MenuDemoMain>().charSelectMenu = characterSelect;
		main.GetComponent<MenuDemoMain>().settingsMenu = settings;
		characterSelect.GetComponent<MenuCharacterSelect>().nextMenu = difficulty;
		characterSelect.GetComponent<MenuCharacterSelect>().sourceMenu = main;
		difficulty.GetComponent<MenuDifficulty>().nextMenu = stageSelect;
		difficulty.GetComponent<MenuDifficulty>().sourceMenu = characterSelect;
		stageSelect.GetComponent<MenuStageSelect>().sourceMenu = difficulty;
		settings.GetComponent<MenuSettings>().controlsMenu = controls.GetComponent<MenuControls>();
		settings.GetComponent<MenuSettings>().sourceMenu = main;
		controls.GetComponent<MenuControls>().settingsMenu = settings.GetComponent<MenuSettings>();
		continueScreen.GetComponent<MenuContinue>().mainMenu = main;
	}
}

static partial class Menus
{
	// A settings menu of its own for the pause menu (its sourceMenu stays null: Back reopens the pause menu).
	public static GameObject PauseSettings()
	{
		var menu = Settings().GetComponent<MenuSettings>();
		menu.controlsMenu = Controls().GetComponent<MenuControls>();
		menu.controlsMenu.settingsMenu = menu;
		return menu.gameObject;
	}
}
