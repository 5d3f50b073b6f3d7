// The player on the Stage scene, played with keys: the stage start, movement on the terrain, each
// character's moves started from input; and the FPBase360 rules the terrain rests on.
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the Stage scene through Game runs of key strings, each "N keys" step holding those keys
/// for N frames, then checks FPPlayer fields, states by their method name and the active pooled
/// objects that moves spawn. Play and Start choose the character and loadout before the first
/// frame, and Play also waits for input. Most tests feed input and assert after each step. The last
/// part drops the Stage altogether: it builds one FPBase360 body against hand-made boxes and calls
/// Process360Movement directly. Dispose checks the listed types for exceptions after every test.
/// </summary>
public class PlayerTests : IDisposable
{
	// No exception from the player or from what its moves spawn.
	public void Dispose() => Game.NoExceptionsFrom("FPPlayer", "FPChildSprite", "BoostFireball", "BoostExplosion", "BoostFlame",
		"BoostFlameTrail", "CarolSpin", "CarolJumpDisc", "MillaShield", "MillaCube", "MillaMasterCube", "NeeraFreeze", "ProjectileBasic",
		"IceFloor", "GuardFlash", "Dust", "ShieldHit");

	// A new run of the Stage with this character and loadout (PlayerSpawnPoint reads them on the first frame), played
	// until the title card hands Player 1 its input.
	static (Game, FPPlayer) Play(FPCharacterID character, params FPPowerup[] loadout)
	{
		// Start has already run one frame; Play then allows up to 400 more for the title card to
		// finish.
		var game = Start(character, loadout);
		var player = Game.Find<FPPlayer>("Player 1");
		// inputMethod stays null while the title card plays, so it marks the moment input starts
		// reaching the player.
		Assert.True(game.Until(() => player.inputMethod != null, 400), "the title card never gave Player 1 its input");
		return (game, player);
	}

	static Game Start(FPCharacterID character, FPPowerup[] loadout, params string[] placements)
	{
		// Placements are "Name@x,y" strings; the Neera test passes "Turretus@300,-304" to put an
		// enemy in her path.
		var game = new Game("Stage", placements: placements);
		FPSaveManager.character = character;
		// An empty params array becomes a fresh two-slot array, the same size as the loadouts the
		// difficulty menu writes.
		FPSaveManager.powerups = loadout.Length > 0 ? loadout : new FPPowerup[2];
		game.Run("1");
		return game;
	}

	// The active pooled objects of a type.
	static T[] Active<T>() where T : FPBaseObject =>
		UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(o => o.gameObject.activeInHierarchy).ToArray();

	/// <summary>
	/// state holds a delegate, so its method name, such as "State_Guard", lets tests compare states
	/// as plain strings.
	/// </summary>
	static string State(FPPlayer p) => p.state.Method.Name;

	[Fact]
	public void StageStartsWithTheTitleCardThenGivesTheChosenCharacterWithItsLoadoutInputAndTheClock()
	{
		// Uses Start rather than Play so the player can be checked before the title card grants
		// input.
		var game = Start(FPCharacterID.MILLA, new[] { FPPowerup.EXTRA_STOCK, FPPowerup.MAX_LIFE_UP });
		var milla = Game.Find<FPPlayer>("Player 1");
		Assert.Equal(FPCharacterID.MILLA, milla.characterID);
		Assert.Equal(new Vector2(100, -288), milla.position);
		Assert.Equal((3, 8f, 8f), (milla.lives, milla.healthMax, milla.health));
		Assert.Empty(Active<StingerBomb>().Where(b => b.state == null || b.state.Method.Name != "State_Default"));   // the pool's templates fall free

		// RightArrow is held for 60 frames while Ready is up; groundVel staying 0 shows that input
		// is ignored until then.
		game.Run("60 RightArrow");
		Assert.NotNull(Game.One<Ready>());
		Assert.Null(milla.inputMethod);
		Assert.True(milla.invincibilityTime > 0);
		Assert.False(FPStage.timeEnabled);
		Assert.Equal(0f, milla.groundVel);

		Assert.True(game.Until(() => milla.inputMethod != null, 300));
		Assert.True(FPStage.timeEnabled);
		// Another 70 held frames are enough for the clock to pass one second and for Milla to
		// start moving right.
		game.Run("70 RightArrow");
		Assert.Null(Game.One<Ready>());   // "GO" slid off
		Assert.True(FPStage.currentStage.seconds >= 1);
		Assert.True(milla.groundVel > 0);
	}

	[Fact]
	public void RunBuildsUpToTopSpeedStopsAtTheLedgeJumpsOntoItAndFallsIntoThePit()
	{
		var (game, lilac) = Play(FPCharacterID.LILAC);
		game.Run("10 RightArrow");
		// After 10 frames of acceleration the speed is between 1 and topSpeed minus 2; 50 frames
		// later it has settled at topSpeed to within 0.1.
		Assert.InRange(lilac.groundVel, 1, lilac.topSpeed - 2);
		game.Run("50 RightArrow");
		Assert.Equal(lilac.topSpeed, lilac.groundVel, 0.1);

		// The trailing key argument keeps RightArrow held on each frame while waiting.
		Assert.True(game.Until(() => lilac.colliderWall != null, 100, "RightArrow"));
		game.Run("2 RightArrow");
		// The Ledge's left face is at x=800, so standing flush puts her centre at 800 minus
		// halfWidth, with groundVel cleared.
		Assert.Equal(("Ledge", 800 - lilac.halfWidth, 0f), (lilac.colliderWall.name, lilac.position.x, lilac.groundVel));

		// Jump is held for 20 frames, then for 8 more with RightArrow to drift onto the ledge,
		// whose top at y=-256 puts her centre at -256 plus halfHeight.
		game.Run("20 Z", "8 Z RightArrow");
		Assert.True(game.Until(() => lilac.onGround, 100));
		Assert.Equal(("Ledge", -256 + lilac.halfHeight), (lilac.colliderGround.name, lilac.position.y));

		// Past x=2000 and 200 below Scenes.FloorTop she has run off the ledge into the pit.
		Assert.True(game.Until(() => lilac.position.x > 2000, 300, "RightArrow"));
		Assert.True(game.Until(() => lilac.position.y < Scenes.FloorTop - 200, 100, "RightArrow"));
		Assert.False(lilac.onGround);
	}

	[Fact]
	public void AJumpHeldRisesHigherThanATap()
	{
		var (game, lilac) = Play(FPCharacterID.LILAC);
		// Measures one jump's height as the highest y minus the landing y; the 5 idle frames after
		// landing let the next jump start from rest.
		float Apex(string keys)
		{
			float top = lilac.position.y;
			game.Run("1 Z");
			while (!lilac.onGround) { game.Run("1 " + keys); top = Mathf.Max(top, lilac.position.y); }
			game.Run("5");
			return top - lilac.position.y;
		}
		// Z held for one frame gives 20 to 50 units; held for the whole jump it gives 130 to 160.
		Assert.InRange(Apex(""), 20, 50);
		Assert.InRange(Apex("Z"), 130, 160);
	}

	[Fact]
	public void LilacHoldsSpecialToDragonBoostAndPressesItToBurst()
	{
		var (game, lilac) = Play(FPCharacterID.LILAC);
		// A one-frame press starts DragonBoostPt1, and holding C reaches Pt2 within 40 frames.
		game.Run("1 C");
		Assert.Equal("State_Lilac_DragonBoostPt1", State(lilac));
		Assert.True(game.Until(() => State(lilac) == "State_Lilac_DragonBoostPt2", 40, "C"));
		game.Run("1 C");
		// Pressing C in Pt2 launches her at 18 a frame.
		Assert.Equal(18, lilac.groundVel);
		Assert.Contains(Active<BoostFlame>(), f => f.parentObject == lilac);

		// The one released frame makes the next C a new press, which bursts into an explosion at
		// her position and leaves her in State_Guard.
		game.Run("1", "1 C");
		Assert.Equal("State_Guard", State(lilac));
		Assert.Contains(Active<BoostExplosion>(), e => e.parentObject == lilac && Vector2.Distance(e.position, lilac.position) < 20);
	}

	[Fact]
	public void LilacWithPowerupStartBoostsOnWingsWithFireballs()
	{
		var (game, lilac) = Play(FPCharacterID.LILAC, FPPowerup.POWERUP_START);
		// Tap, release, tap. With POWERUP_START the boost plays Wings, reaches 24 a frame instead
		// of 18 and sends out at least four fireballs.
		game.Run("1 C", "1", "1 C");
		Assert.Equal("Wings", lilac.currentAnimation);
		Assert.True(game.Until(() => State(lilac) == "State_Lilac_DragonBoostPt2", 60));
		game.Run("3");
		Assert.Equal(24, lilac.groundVel);
		Assert.True(Active<BoostFireball>().Count(f => f.parentObject == lilac) >= 4);
	}

	[Fact]
	public void CarolThrowsHerJumpDiscAndWarpsToIt()
	{
		var (game, carol) = Play(FPCharacterID.CAROL);
		game.Run("1 C");
		Assert.Equal("State_Carol_JumpDiscThrow", State(carol));
		Assert.True(game.Until(() => Active<CarolJumpDisc>().Any(d => d.parentObject == carol), 30, "C"));
		var disc = Active<CarolJumpDisc>().Single(d => d.parentObject == carol);
		// The throw uses up her energy, leaving 0 to 1.
		Assert.InRange(carol.energy, 0, 1);
		Assert.True(game.Until(() => State(carol) == "State_Ground", 40));
		Assert.True(disc.position.x > carol.position.x + 100);

		game.Run("1 C");
		Assert.Equal("State_Carol_JumpDiscWarp", State(carol));
		// The disc's x is read once the warp has begun, and she must end 0 to 30 past it.
		float target = disc.position.x;
		Assert.True(game.Until(() => State(carol) != "State_Carol_JumpDiscWarp", 60, "C"));
		Assert.InRange(carol.position.x - target, 0, 30);   // she lands on it and flies on at 12 a frame
	}

	[Fact]
	public void CarolWithPowerupStartWarpsOntoHerBikeAndThrowsItOff()
	{
		var (game, carol) = Play(FPCharacterID.CAROL, FPPowerup.POWERUP_START);
		// Before the swap, swapCharacter holds the bike's stats; after the warp they are Carol's
		// own and swapCharacter holds Carol instead.
		var bike = carol.swapCharacter;
		game.Run("5 C", "20");
		Assert.Contains(Active<CarolJumpDisc>(), d => d.parentObject == carol);

		Assert.True(game.Until(() => carol.characterID == FPCharacterID.BIKECAROL, 60, "Space"));
		Assert.Equal((bike.topSpeed, bike.acceleration), (carol.topSpeed, carol.acceleration));
		Assert.Equal(FPCharacterID.CAROL, carol.swapCharacter.characterID);

		// Energy must refill to 100 before the bike can be thrown.
		Assert.True(game.Until(() => carol.energy >= 100, 300));
		game.Run("1 C");
		Assert.Equal("State_Carol_JumpDiscThrow", State(carol));
		// The bike clip's throw: the bike flies off as a disc of its own.
		Assert.True(game.Until(() => Active<CarolJumpDisc>().Any(d => d.parentObject == carol && d.animator.GetCurrentAnimatorStateInfo(0).IsName("Bike")), 30));
		Assert.True(game.Until(() => carol.characterID == FPCharacterID.CAROL, 60));
		// Back on foot her topSpeed is 7.5 again.
		Assert.Equal(7.5f, carol.topSpeed);
	}

	[Fact]
	public void MillaGuardsForACubeThenHoldsHerShieldAndFiresACubeShot()
	{
		var (game, milla) = Play(FPCharacterID.MILLA);
		// Guarding summons the master cube and sets cube energy to 100; the 40 idle frames let the
		// guard end.
		game.Run("1 Space");
		Assert.Contains(Active<MillaMasterCube>(), c => c.parentObject == milla);
		Assert.Equal(100, milla.millaCubeEnergy);
		game.Run("40");

		// Holding C for 10 frames raises the shield, and 2 released frames fire a single cube to
		// the right for 10 energy, 100 to 90.
		game.Run("10 C");
		Assert.Equal("State_Milla_Shield", State(milla));
		Assert.Contains(Active<MillaShield>(), s => s.parentObject == milla);
		game.Run("2");
		Assert.Equal("State_Milla_ShieldRelease", State(milla));
		var shot = Active<MillaCube>().Single(c => c.parentObject == milla);
		Assert.True(shot.velocity.x > 0);
		Assert.Equal(90, milla.millaCubeEnergy);
	}

	[Fact]
	public void NeeraFreezesAndHerClipSendsAFreezeShardThatFreezesAnEnemyAndHerCrouchAttackShootsLow()
	{
		var game = Start(FPCharacterID.NEERA, new FPPowerup[2], "Turretus@300,-304");
		var neera = Game.Find<FPPlayer>("Player 1");
		// The placed Turretus is picked out by the x it was placed at.
		var turretus = Active<Turretus>().Single(t => t.position.x == 300);
		Assert.True(game.Until(() => neera.inputMethod != null, 400));
		game.Run("1 C");
		Assert.Equal(("State_Neera_Freeze", "Freeze"), (State(neera), neera.currentAnimation));

		Assert.True(game.Until(() => Active<NeeraFreeze>().Any(f => f.parentObject == neera), 20));   // the clip's event
		var shard = Active<NeeraFreeze>().Single(f => f.parentObject == neera);
		game.Run("5");
		Assert.True(shard.position.x > neera.position.x + 32);   // it flies on ahead
		Assert.InRange(neera.energy, 0, 5);
		Assert.True(game.Until(() => turretus.state.Method.Name == "State_Frozen", 30));
		Assert.True(game.Until(() => State(neera) == "State_Ground", 60));

		// Her crouch attack: Down held until "Crouching" has played on to "Crouching_Loop", then X held on.
		game.Run("40 DownArrow");
		Assert.Equal(("State_Crouching", "Crouching"), (State(neera), neera.currentAnimation));
		Assert.True(neera.animator.GetCurrentAnimatorStateInfo(0).IsName("Crouching_Loop"));
		game.Run("1 DownArrow X");
		Assert.Equal(("State_Neera_AttackNeutral", "CrouchAttack"), (State(neera), neera.currentAnimation));
		Assert.True(game.Until(() => neera.currentAnimation == "CrouchAttack_Loop", 40, "DownArrow", "X"));
		Assert.True(game.Until(() => Active<ProjectileBasic>().Any(p => p.parentObject == neera), 30, "DownArrow", "X"));
		var shot = Active<ProjectileBasic>().Single(p => p.parentObject == neera);
		// The crouch shot leaves 8 units below her centre at 20 a frame.
		Assert.Equal((neera.position.y - 8, 20f), (shot.position.y, shot.velocity.x));   // low, ahead of her
		Assert.True(game.Until(() => State(neera) == "State_Crouching", 60, "DownArrow"));
		// Without DownArrow held she stands up from the crouch within 2 frames.
		Assert.True(game.Until(() => State(neera) == "State_Ground", 2));
	}

	[Theory]
	[InlineData(FPCharacterID.LILAC)]
	[InlineData(FPCharacterID.CAROL)]
	[InlineData(FPCharacterID.MILLA)]
	[InlineData(FPCharacterID.NEERA)]
	public void GuardFlashesAndMakesInvincibleForAMoment(FPCharacterID character)
	{
		var (game, player) = Play(character);
		game.Run("1 Space");
		Assert.Equal("State_Guard", State(player));
		// Guarding sets guardTime and at least 14 frames of invincibility.
		Assert.True(player.guardTime > 0 && player.invincibilityTime >= 14);
		Assert.Contains(Active<GuardFlash>(), f => f.parentObject == player);
		Assert.True(game.Until(() => State(player) == "State_Ground", 60));
	}

	// The rules the terrain rests on: an FPBase360 body against boxes, through the stand-in's casts.
	static FPBase360 Body(float x, float y)
	{
		// Reset clears the scene, and deltaTime 1 makes each Process360Movement call move the body
		// by its velocity exactly once.
		Engine.Reset();
		FPStage.deltaTime = 1;
		Box("Floor", "Terrain Solid", 0, -64, 400, 128);          // top at y=0
		Box("Wall", "Terrain Solid", 150, 100, 20, 200);           // left face at x=140
		Box("Platform", "Terrain Platform", -100, 60, 100, 16);    // one-way, top at y=68
		var g = new GameObject("Body") { layer = Scenes.TerrainLayer };
		g.transform.position = new Vector3(x, y, 0);
		var body = g.AddComponent<FPBase360>();
		// These sizes give the expected values below: standing on y=0 puts the centre at 32, and
		// touching the wall face at 140 puts it at 128.
		body.halfWidth = 12;
		body.halfHeight = 32;
		body.wallOffset = -8;
		// One Step lets the new body run a frame before the tests drive it by hand.
		Engine.Step();
		return body;
	}

	static void Box(string name, string tag, float x, float y, float width, float height)
	{
		var g = new GameObject(name) { layer = Scenes.TerrainLayer, tag = tag };
		g.transform.position = new Vector3(x, y, 0);
		// Boxes are centred on their position; the Floor at y=-64 with height 128 spans -128 to 0.
		g.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
	}

	[Fact]
	public void AFallingBodyLandsOnTheFloorTopAndGoesThroughAPlatformFromBelow()
	{
		// Starting with its centre at 60 and falling 10 a frame, the body's bottom passes y=0 on
		// the third frame and snaps to centre 32, keeping its x speed of 3 as groundVel.
		var body = Body(0, 60);
		body.velocity = new Vector2(3, -10);
		for (int i = 0; i < 5; i++) body.Process360Movement();
		Assert.True(body.onGround);
		Assert.Equal(("Floor", 32f, 0f, 3f), (body.colliderGround.name, body.position.y, body.groundAngle, body.groundVel));

		// The body's top at 64 is already inside the platform's span of 52 to 68, so rising at 10
		// a frame it passes through; falling back it lands on top, with its centre at 100.
		body = Body(-100, 32);
		body.velocity = new Vector2(0, 10);
		for (int i = 0; i < 10; i++) body.Process360Movement();
		Assert.True(body.position.y > 68 + 32);
		body.velocity = new Vector2(0, -10);
		for (int i = 0; i < 10; i++) body.Process360Movement();
		Assert.Equal(("Platform", 68 + 32f), (body.colliderGround?.name, body.position.y));
	}

	[Fact]
	public void ABodyRunningIntoAWallStopsFlushAgainstIt()
	{
		// At 7.5 a frame the right edge reaches the face at 140, leaving the centre at 128 with
		// groundVel zeroed and y unchanged at 32.
		var body = Body(0, 32);
		body.onGround = true;
		body.groundVel = 7.5f;
		for (int i = 0; i < 30 && body.colliderWall == null; i++) body.Process360Movement();
		Assert.Equal(("Wall", 140 - 12f, 0f, 32f), (body.colliderWall?.name, body.position.x, body.groundVel, body.position.y));
	}
}
