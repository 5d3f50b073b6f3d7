// The bosses and the hazard projectiles on the Stage scene: ProtoPincer wakes, fights, flinches
// every 50 HP and drops the star card; TriggerJoy ambushes at its activation points, then fights and drops the card;
// the boss alert bar and text; each hazard hurts the player, and a shot hurts only the other faction. The player
// attacks with its keys.
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and disposes it after, so the exception check runs once
/// per test.
/// </summary>
public class BossTests : IDisposable
{
	Game game;
	FPPlayer player;

	// No exception from what is tested here.
	public void Dispose() => Game.NoExceptionsFrom("ProtoPincer", "TriggerJoy", "BossWeakpoint", "FPBossHud", "BossExplosion",
		"BossAlertBar", "BossAlertText", "Warning", "ProjectileBasic", "StingerBomb", "SmallShockwave", "ChargeBeam", "DelaySpark");

	// The Stage with these objects and this character, in control at the spawn (x 100, on the floor): the title card is
	// cut short, since it is not what is tested here.
	void Stage(FPCharacterID character, params string[] placements)
	{
		// Each test builds its own game; the character is set after the scene is made and before
		// the player is taken in control.
		game = new Game("Stage", placements: placements);
		FPSaveManager.character = character;
		player = game.InControl();
	}

	// Attack pressed in the air beside a boss's part, Lilac held there (facing right, her attack box 0 to 48 px in front
	// of her) until the part takes a blow (3 HP, passed on to the boss), or for 10 frames; then the boss sees it, and she
	// is put back on the floor 100 px behind. Whether the boss lost health.
	bool Hit(FPBase360Enemy boss, BossWeakpoint part)
	{
		// Measured on the boss, not the part, since the part passes its blow on to the boss.
		float health = boss.health;
		// Set again every frame so that gravity and her own motion do not carry her off. At part.x
		// - 24 the part sits mid-way in her 0 to 48 px box.
		void Beside() { player.position = part.position - new Vector2(24, 0); player.velocity = new Vector2(0, 0); }
		Beside();
		// Two frames let her leave the floor, so X gives the air attack.
		game.Run("2");   // falling
		// X is held each frame for up to 10 frames; a part that is still invincible takes nothing,
		// and this gives false.
		bool hit = game.Until(() => { Beside(); return boss.health < health; }, 10, "X");
		game.Run("1");
		// y -288 is the player's height on the floor (as at the spawn). Being 100 px back keeps
		// her box off the part.
		player.position = new Vector2(player.position.x - 100, -288);
		return hit;
	}

	/// <summary>
	/// Reads the public `state` field as a delegate and gives its method name, or null when no
	/// state is set. A type with no such field throws, since GetField gives null.
	/// </summary>
	static string State(Component o) => ((Delegate)o.GetType().GetField("state").GetValue(o))?.Method.Name;

	static List<T> Active<T>() where T : Component => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>()
		.Where(o => o.gameObject.activeInHierarchy && o.transform.position.x > -400).ToList();

	static bool Playing(AudioClip music) =>
		UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Any(a => a.clip == music && a.isPlaying);

	// ProtoPincer placed at 600 on the floor (its arena around it), woken by the player walking up, played until it walks.
	ProtoPincer WakeProtoPincer()
	{
		// The player starts 500 px to its left (x 100).
		Stage(FPCharacterID.LILAC, "ProtoPincer@600,-256");   // the ledge (800 to 1000) is in its arena
		var boss = Game.One<ProtoPincer>();
		var hud = boss.GetComponent<FPBossHud>();
		game.Run("30");
		// Compared as a tuple, so a failure shows both values.
		Assert.Equal(("State_Default", false), (State(boss), hud.movingIn));   // the player is 500 px away
		// Holding RightArrow walks the player up to it.
		Assert.True(game.Until(() => State(boss) == "State_Initialize", 120, "RightArrow"));
		Assert.True(hud.movingIn);
		Assert.True(game.Until(() => State(boss) == "State_Walking", 900));   // after its first round as a ball
		float x = boss.position.x;
		Assert.True(game.Until(() => boss.position.x > x, 30));   // its walk clip's steps move it (right, first)
		Assert.True(game.Until(() => Active<SmallShockwave>().Count == 0, 60));   // its last bomb's shock waves are gone
		return boss;
	}

	[Fact]
	public void ProtoPincerWakesWhenThePlayerComesNearFightsAndDropsTheStarCardWhenDefeated()
	{
		var boss = WakeProtoPincer();
		Assert.Equal(0, boss.GetComponent<FPBossHud>().offScreenOffset);
		Assert.True(Playing(boss.bgmBoss));

		// Next to it, at its feet (on the floor or the ledge), its claw reaches the player, and the continue screen will
		// know who did it.
		Assert.True(game.Until(() => { player.position = boss.position - new Vector2(40, 56); return FPSaveManager.previousBoss == "ProtoPincer"; }, 300));
		// A claw blow takes half a point: 7 - 0.5 = 6.5.
		Assert.Equal(("State_Claw", 6.5f), (State(boss), player.health));

		// It walks to its right boundary and turns, and its slam throws a bomb on each side.
		Assert.True(game.Until(() => boss.groundVel < 0, 600));
		// Waiting for it to turn first means the slam comes after it has met its boundary.
		Assert.True(game.Until(() => State(boss) == "State_Slam", 600));
		// One bomb about 160 px to each side of the boss, within 1 px.
		Assert.True(game.Until(() => Active<StingerBomb>().Count(b => Mathf.Abs(Mathf.Abs(b.position.x - boss.position.x) - 160) < 1) == 2, 30));

		// A blow to an eye that takes its last HP: it blows up in slow motion, bounces about its arena, lands where it
		// was put, flashes the screen, and leaves the star card.
		boss.health = 1;   // its last HP: the drop past its marks makes it flinch into a ball; it walks again after
		// A few frames for the drop below its marks to take effect before the wait.
		game.Run("5");
		// The eye must be out of its invincibility, or the blow in Hit would not land.
		Assert.True(game.Until(() => State(boss) == "State_Walking" && boss.childLeftEye.invincibility <= 0, 900));
		Assert.True(Hit(boss, boss.childLeftEye));
		// deltaTime 0.25 is the slow motion of its death.
		Assert.Equal(("State_Death", 0.25f), (State(boss), FPStage.deltaTime));
		Assert.True(game.Until(() => !boss.gameObject.activeSelf, 900));
		Assert.NotEmpty(Active<BossExplosion>());
		// Within 50 px of its placement at x 600.
		Assert.Contains(Active<ItemStarCard>(), c => Mathf.Abs(c.position.x - 600) <= 50);
	}

	[Fact]
	public void ProtoPincerFlinchesBackToBallModeAtEvery50HPLost()
	{
		var boss = WakeProtoPincer();
		var flash = FPResources.material[FPResources.MATERIAL_FLASH].name;
		// 156 - 3 = 153 stays above 150.
		boss.health = 156;   // a blow over its next mark (150)
		Assert.True(Hit(boss, boss.childRightEye));
		Assert.Equal("State_Walking", State(boss));   // above its mark: it walks on
		Assert.True(boss.health > 150);
		game.Run("15");
		// 151 - 3 = 148 crosses the mark at 150.
		boss.health = 151;
		Assert.True(Hit(boss, boss.childLeftEye));
		Assert.Equal("State_BallModeEnter", State(boss));
		Assert.True(game.Until(() => boss.GetComponent<SpriteRenderer>().material.name.StartsWith(flash), 10));
		float health = boss.health;
		Assert.InRange(boss.childLeftEye.invincibility, 50, 60);   // the eyes shut for a while
		// Hit gives false after its 10 frames, since the shut eye takes no blow.
		Assert.False(Hit(boss, boss.childLeftEye));
		Assert.Equal(health, boss.health);
		Assert.True(game.Until(() => State(boss) == "State_BallMode", 60));
		Assert.Equal(15, boss.velocity.x);   // faster, for the next mark (100)
		Assert.True(game.Until(() => Active<StingerBomb>().Count > 0, 120));   // dropped where the ball hits the floor
	}

	[Fact]
	public void TriggerJoyAmbushesAtItsActivationPointsThenFightsAtTheLastAndDropsTheStarCard()
	{
		Stage(FPCharacterID.LILAC, "TriggerJoy@200,-100");   // its fight, at 1400, clear of the pit
		var boss = Game.One<TriggerJoy>();
		var hud = boss.GetComponent<FPBossHud>();
		// The player passing it makes it drop, shoot (a laser from its cannon, a casing from its base), walk and jump
		// away to the next point.
		foreach (var (x, next) in new[] { (200f, 1), (800f, 2) })
		{
			// It waits at 200, then at 800; `next` is the index it moves on to.
			Assert.Equal(x, boss.position.x);
			// 250 px past the point, so the player has gone by it.
			player.position = new Vector2(x + 250, -288);   // past the ledge
			Assert.True(game.Until(() => State(boss) == "State_Shoot", 120));
			// Only the laser moves faster than 10 px a frame to the right; the casing does not.
			Assert.True(game.Until(() => Active<ProjectileBasic>().Any(p => p.parentObject == boss && p.velocity.x > 10), 60));
			Assert.True(game.Until(() => boss.currentActivationPoint == next, 600));
			Assert.False(hud.movingIn);
		}
		// At the last point the fight begins: its HUD moves in, it lands in slow motion, then its music plays.
		player.position = new Vector2(1400 + 250, -288);
		Assert.True(game.Until(() => hud.movingIn, 30));
		// It lands at half speed, then the stage goes back to full speed with its music.
		Assert.True(game.Until(() => FPStage.deltaTime == 0.5f, 60));
		Assert.True(game.Until(() => FPStage.deltaTime == 1 && Playing(boss.bgmBoss), 120));
		Assert.True(game.Until(() => State(boss) == "State_Walking", 60));
		Assert.True(game.Until(() => boss.groundVel > 0, 30));   // its walk clip's steps move it (right, first)
		Assert.True(game.Until(() => boss.groundVel < 0, 400));  // and it turns at its boundary
		// It has walked at least 400 px past its fight point before turning.
		Assert.True(boss.position.x > 1400 + 400);
		Assert.True(game.Until(() => Active<ProjectileBasic>().Any(p => p.parentObject == boss), 300));   // its next attack

		// Its cannon base takes the hit that ends it: the star card drops where the base was.
		boss.health = 1;   // its last HP: the drop past its marks shuts its base for a while
		game.Run("5");
		Assert.True(game.Until(() => boss.childCannonBase.invincibility <= 0, 90));
		Assert.True(Hit(boss, boss.childCannonBase));
		Assert.Equal("State_Death", State(boss));
		// Read now, before the boss is deactivated.
		Vector2 card = boss.childCannonBase.position;
		Assert.True(game.Until(() => !boss.gameObject.activeSelf, 900));
		Assert.Contains(Active<ItemStarCard>(), c => Vector2.Distance(c.position, card) < 1);
	}

	[Fact]
	public void TheBossAlertBarAndTextPlayThenSlideOffAndTheBossFlashGrowsAndFades()
	{
		Stage(FPCharacterID.LILAC, "BossAlertBar@-500,500", "BossAlertText@-500,500", "BossExplosion@0,0");
		var flash = Game.One<BossExplosion>();   // grows for its 40 frames, fades, and is gone 50 frames later
		game.Run("30");
		// Still growing and fully opaque 30 frames in.
		Assert.True(flash.transform.localScale.y > 1 && flash.transparency == 1);
		Assert.True(game.Until(() => flash.transparency < 1, 20));
		// UnityEngine.Object's bool conversion turns false once the object is destroyed.
		Assert.True(game.Until(() => !flash, 60));

		// Each slides off 50 px a frame after `slide` frames, and is gone after `end`.
		var alerts = new[] { (BossAlertBar.classID, "BossAlertBar", 100, 113), (BossAlertText.classID, "BossAlertText", 85, 100) };
		// For the bar, slide = 100 and end = 113; for the text, 85 and 100.
		foreach (var (classID, name, slide, end) in alerts)
		{
			var alert = FPStage.CreateStageObject(classID, 320, -100);
			Assert.Equal(name, alert.GetComponent<Animator>().currentState);
			// Run takes scripts as strings, so the frame count is turned into one.
			game.Run(slide + "");
			Assert.Equal(320, alert.position.x);
			game.Run("2");
			// At 50 px a frame, at least one frame of sliding gives 320 + 50 = 370.
			Assert.True(alert.position.x >= 370);
			Assert.True(game.Until(() => !alert.gameObject.activeSelf, end - slide));
		}
	}

	// A hazard made by its pool where a script would make it.
	static T Spawn<T>(float x, float y) where T : FPBaseObject =>
		(T)FPStage.CreateStageObject((int)typeof(T).GetField("classID").GetValue(null), x, y);

	[Fact]
	public void EachHazardHurtsThePlayer()
	{
		Stage(FPCharacterID.LILAC);
		void Heal()
		{
			// On the floor and out of invincibility, so the next hazard can hurt her; then back to
			// 7 HP at the spawn.
			Assert.True(game.Until(() => State(player) == "State_Ground" && player.invincibilityTime <= 0, 120));
			player.health = 7;
			player.position = new Vector2(100, -288);
		}

		// A StingerBomb dropped ahead falls, sticks to the floor, bursts, and its shock waves run along the floor.
		var bomb = Spawn<StingerBomb>(200, -100);
		Assert.True(game.Until(() => State(bomb) == "State_Countdown", 60));
		// The floor is at y -320; the bomb rests 8 to 16 px above it.
		Assert.InRange(bomb.position.y, -320 + 8, -320 + 16);   // stuck on the floor
		Assert.True(game.Until(() => player.health < 7, 120));
		// A shock wave takes half a point.
		Assert.Equal(6.5f, player.health);
		Assert.NotEmpty(Active<SmallShockwave>());
		Heal();

		// A ChargeBeam shot at the player charges, then its beam (drawn additive) flies with a Warning on it.
		var beam = Spawn<ChargeBeam>(300, -288);
		// Turned toward the player, who is at x 100, to its left.
		beam.direction = FPDirection.FACING_LEFT;
		Assert.True(game.Until(() => State(beam) == "State_Fire", 30));
		// The Renderer.material getter returns a copy named "<name> (Instance)", so only the start
		// of the name matches.
		Assert.StartsWith(FPResources.material[FPResources.MATERIAL_ADDITIVE].name, beam.GetComponent<Renderer>().material.name);
		Assert.Contains(Active<Warning>(), w => w.parentObject == beam);
		Assert.True(game.Until(() => player.health < 7, 60));
		// The beam takes a whole point.
		Assert.Equal(6, player.health);
		Heal();

		// A DelaySpark hurts to touch, then fires its ring of shots, of its faction, and bursts.
		var spark = Spawn<DelaySpark>(100, -280);
		// Placed at the player, so touching it hurts within a few frames.
		Assert.True(game.Until(() => player.health < 7, 5));
		Assert.Equal(6.5f, player.health);
		Assert.True(game.Until(() => Active<ProjectileBasic>().Any(p => p.parentObject == spark && p.faction == "Enemy"), 70));
		Assert.True(game.Until(() => !spark.gameObject.activeSelf, 60));
		Assert.NotEmpty(Active<WhiteBurst>());
	}

	[Fact]
	public void AShotHurtsOnlyTheOtherFactionAndMillasShieldTurnsItToHers()
	{
		Stage(FPCharacterID.MILLA);
		ProjectileBasic Shoot(string faction)
		{
			// Placed 80 px ahead of her, then given the faction, a leftward speed of 4 with no
			// gravity so it flies level at her, and a 120-frame life.
			var shot = Spawn<ProjectileBasic>(player.position.x + 80, player.position.y);
			(shot.faction, shot.velocity, shot.explodeTimer, shot.gravityStrength) = (faction, new Vector2(-4, 0), 120, 0);
			return shot;
		}
		var own = Shoot("Player");
		// Her own faction's shot passes 30 px behind her and does no harm.
		Assert.True(game.Until(() => own.position.x < player.position.x - 30, 60));
		Assert.Equal(7, player.health);
		Shoot("Enemy");
		Assert.True(game.Until(() => player.health < 7, 60));
		Assert.Equal(6.5f, player.health);

		Assert.True(game.Until(() => State(player) == "State_Ground" && player.invincibilityTime <= 0, 120));
		// C raises Milla's shield.
		game.Run("10 C");
		Assert.Equal("State_Milla_Shield", State(player));
		var shot = Shoot("Enemy");
		// C is held so the shield stays up; a turned shot moves right, away from her.
		Assert.True(game.Until(() => shot.velocity.x > 0, 30, "C"));
		// Cast so that both tuples have the same types for Equal.
		Assert.Equal(("Player", (FPBaseObject)player), (shot.faction, shot.parentObject));
		// A turned shot does no harm: her health stays where the last hit left it.
		Assert.Equal(6.5f, player.health);
	}
}
