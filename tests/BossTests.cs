// The bosses (job 23) and the hazard projectiles (job 24) on the Stage scene: ProtoPincer wakes, fights, flinches
// every 50 HP and drops the star card; TriggerJoy ambushes at its activation points, then fights and drops the card;
// the boss alert bar and text; each hazard hurts the player, and a shot hurts only the other faction. The player's
// attack boxes are set by animation curves in the game: here a test sets hbAttack and the attack stats as they would.
using System.Reflection;
using UnityEngine;
using Xunit;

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
		game = new Game("Stage", placements: placements);
		FPSaveManager.character = character;
		player = game.InControl();
	}

	// One frame of an attack animation (a small attack box on a point of the world, with this power), and the next frame,
	// in which the boss sees what its part took.
	void Hit(Vector2 at, float power)
	{
		player.hbAttack = new FPHitBox { left = at.x - player.position.x - 4, right = at.x - player.position.x + 4,
			top = at.y - player.position.y + 4, bottom = at.y - player.position.y - 4, enabled = true };
		player.attackPower = power;
		player.attackHitstun = 4;
		player.attackEnemyInvTime = 10;
		game.Run("1");
		player.hbAttack.enabled = false;
		game.Run("1");
	}

	static string State(Component o) => ((Delegate)o.GetType().GetField("state").GetValue(o))?.Method.Name;

	static List<T> Active<T>() where T : Component => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>()
		.Where(o => o.gameObject.activeInHierarchy && o.transform.position.x > -400).ToList();

	static bool Playing(AudioClip music) =>
		UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Any(a => a.clip == music && a.isPlaying);

	// ProtoPincer placed at 600 on the floor (its arena around it), woken by the player walking up, played until it walks.
	ProtoPincer WakeProtoPincer()
	{
		Stage(FPCharacterID.LILAC, "ProtoPincer@600,-256");
		var boss = Game.One<ProtoPincer>();
		var hud = boss.GetComponent<FPBossHud>();
		game.Run("30");
		Assert.Equal(("State_Default", false), (State(boss), hud.movingIn));   // the player is 500 px away
		Assert.True(game.Until(() => State(boss) == "State_Initialize", 120, "RightArrow"));
		Assert.True(hud.movingIn);
		Assert.True(game.Until(() => State(boss) == "State_Walking", 900));   // after its first round as a ball
		Assert.True(game.Until(() => Active<SmallShockwave>().Count == 0, 60));   // its last bomb's shock waves are gone
		return boss;
	}

	[Fact]
	public void ProtoPincerWakesWhenThePlayerComesNearFightsAndDropsTheStarCardWhenDefeated()
	{
		var boss = WakeProtoPincer();
		Assert.Equal(0, boss.GetComponent<FPBossHud>().offScreenOffset);
		Assert.True(Playing(boss.bgmBoss));

		// Next to it on the floor, its claw reaches the player, and the continue screen will know who did it.
		player.position = new Vector2(boss.position.x - 40, -288);
		Assert.True(game.Until(() => FPSaveManager.previousBoss == "ProtoPincer", 300));
		Assert.Equal(("State_Claw", 6.5f), (State(boss), player.health));

		// A blow to an eye that takes its last HP: it blows up in slow motion, bounces about its arena, lands where it
		// was put, flashes the screen, and leaves the star card.
		Hit(boss.childLeftEye.position, 300);
		Assert.Equal(("State_Death", 0.25f), (State(boss), FPStage.deltaTime));
		Assert.True(game.Until(() => !boss.gameObject.activeSelf, 900));
		Assert.NotEmpty(Active<BossExplosion>());
		Assert.Contains(Active<ItemStarCard>(), c => Mathf.Abs(c.position.x - 600) <= 50);
	}

	[Fact]
	public void ProtoPincerFlinchesBackToBallModeAtEvery50HPLost()
	{
		var boss = WakeProtoPincer();
		var flash = FPResources.material[FPResources.MATERIAL_FLASH].name;
		Hit(boss.childRightEye.position, 30);
		Assert.Equal(("State_Walking", 170f), (State(boss), boss.health));   // above its mark (150): it walks on
		Assert.True(game.Until(() => boss.GetComponent<SpriteRenderer>().material.name.StartsWith(flash), 10));
		game.Run("15");
		Hit(boss.childLeftEye.position, 20);
		Assert.Equal(("State_BallModeEnter", 150f), (State(boss), boss.health));
		Assert.InRange(boss.childLeftEye.invincibility, 55, 60);   // the eyes shut for a while
		Hit(boss.childLeftEye.position, 20);
		Assert.Equal(150, boss.health);
		Assert.True(game.Until(() => State(boss) == "State_BallMode", 60));
		Assert.Equal(15, boss.velocity.x);   // faster, for the next mark (100)
		Assert.True(game.Until(() => Active<StingerBomb>().Count > 0, 120));   // dropped where the ball hits the floor
	}

	[Fact]
	public void TriggerJoyAmbushesAtItsActivationPointsThenFightsAtTheLastAndDropsTheStarCard()
	{
		Stage(FPCharacterID.LILAC, "TriggerJoy@500,-100");
		var boss = Game.One<TriggerJoy>();
		var hud = boss.GetComponent<FPBossHud>();
		// The player passing it makes it drop, shoot (a laser from its cannon, a casing from its base), walk and jump
		// away to the next point.
		foreach (var (x, next) in new[] { (500f, 1), (1100f, 2) })
		{
			Assert.Equal(x, boss.position.x);
			player.position = new Vector2(x + 150, -288);
			Assert.True(game.Until(() => State(boss) == "State_Shoot", 120));
			Assert.True(game.Until(() => Active<ProjectileBasic>().Any(p => p.parentObject == boss && p.velocity.x > 10), 60));
			Assert.True(game.Until(() => boss.currentActivationPoint == next, 600));
			Assert.False(hud.movingIn);
		}
		// At the last point the fight begins: its HUD moves in, it lands in slow motion, then its music plays.
		player.position = new Vector2(1700 + 150, -288);
		Assert.True(game.Until(() => hud.movingIn, 30));
		Assert.True(game.Until(() => FPStage.deltaTime == 0.5f, 60));
		Assert.True(game.Until(() => FPStage.deltaTime == 1 && Playing(boss.bgmBoss), 120));
		Assert.True(game.Until(() => State(boss) == "State_Walking", 60));
		Assert.True(game.Until(() => Active<ProjectileBasic>().Any(p => p.parentObject == boss), 300));   // its next attack

		// Its cannon base takes the hit that ends it: the star card drops where the base was.
		Hit(boss.childCannonBase.position, 300);
		Assert.Equal("State_Death", State(boss));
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
		Assert.True(flash.transform.localScale.y > 1 && flash.transparency == 1);
		Assert.True(game.Until(() => flash.transparency < 1, 20));
		Assert.True(game.Until(() => !flash, 60));

		// Each slides off 50 px a frame after `slide` frames, and is gone after `end`.
		var alerts = new[] { (BossAlertBar.classID, "BossAlertBar", 100, 113), (BossAlertText.classID, "BossAlertText", 85, 100) };
		foreach (var (classID, name, slide, end) in alerts)
		{
			var alert = FPStage.CreateStageObject(classID, 320, -100);
			Assert.Equal(name, alert.GetComponent<Animator>().currentState);
			game.Run(slide + "");
			Assert.Equal(320, alert.position.x);
			game.Run("2");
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
			Assert.True(game.Until(() => State(player) == "State_Ground" && player.invincibilityTime <= 0, 120));
			player.health = 7;
			player.position = new Vector2(100, -288);
		}

		// A StingerBomb dropped ahead falls, sticks to the floor, bursts, and its shock waves run along the floor.
		var bomb = Spawn<StingerBomb>(200, -100);
		Assert.True(game.Until(() => State(bomb) == "State_Countdown", 60));
		Assert.InRange(bomb.position.y, -320 + 8, -320 + 16);   // stuck on the floor
		Assert.True(game.Until(() => player.health < 7, 120));
		Assert.Equal(6.5f, player.health);
		Assert.NotEmpty(Active<SmallShockwave>());
		Heal();

		// A ChargeBeam shot at the player charges, then its beam (drawn additive) flies with a Warning on it.
		var beam = Spawn<ChargeBeam>(300, -288);
		beam.direction = FPDirection.FACING_LEFT;
		Assert.True(game.Until(() => State(beam) == "State_Fire", 30));
		Assert.StartsWith(FPResources.material[FPResources.MATERIAL_ADDITIVE].name, beam.GetComponent<Renderer>().material.name);
		Assert.Contains(Active<Warning>(), w => w.parentObject == beam);
		Assert.True(game.Until(() => player.health < 7, 60));
		Assert.Equal(6, player.health);
		Heal();

		// A DelaySpark hurts to touch, then fires its ring of shots, of its faction, and bursts.
		var spark = Spawn<DelaySpark>(100, -280);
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
			var shot = Spawn<ProjectileBasic>(player.position.x + 80, player.position.y);
			(shot.faction, shot.velocity, shot.explodeTimer, shot.gravityStrength) = (faction, new Vector2(-4, 0), 120, 0);
			return shot;
		}
		var own = Shoot("Player");
		Assert.True(game.Until(() => own.position.x < player.position.x - 30, 60));
		Assert.Equal(7, player.health);
		Shoot("Enemy");
		Assert.True(game.Until(() => player.health < 7, 60));
		Assert.Equal(6.5f, player.health);

		Assert.True(game.Until(() => State(player) == "State_Ground" && player.invincibilityTime <= 0, 120));
		game.Run("10 C");
		Assert.Equal("State_Milla_Shield", State(player));
		var shot = Shoot("Enemy");
		Assert.True(game.Until(() => shot.velocity.x > 0, 30, "C"));
		Assert.Equal(("Player", (FPBaseObject)player), (shot.faction, shot.parentObject));
		Assert.Equal(6.5f, player.health);
	}
}
