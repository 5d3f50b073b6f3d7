// The enemies: what reaches an enemy hurts, is blocked by, kills or freezes it (DamageCheck of
// FPBaseEnemy and FPBase360Enemy), a killed one bursts and goes back to its pool, and each enemy of the Stage scene
// acts as its script says and hurts the player by contact or by its shots. The player attacks with its keys: Lilac's
// attack box (0 to 48 px in front of her, 24 up and down) is on while an attack clip plays.
using UnityEngine;
using Xunit;

public class EnemyTests
{
	/// <summary>
	/// Static, and replaced by Stage at the start of each test.
	/// </summary>
	static Game game;
	static FPPlayer player;

	// The Stage with these objects, and the player in control at the spawn (x 100, on the floor): the title card is
	// cut short, since it is not what is tested here.
	static void Stage(params string[] placements)
	{
		game = new Game("Stage", placements: placements);
		player = game.InControl();
		// Waits until the player is on the floor, so Strike's placement holds.
		Assert.True(game.Until(() => State(player) == "State_Ground", 60));   // placed at its start
	}

	// Attack pressed with the player (facing right on the floor) placed for its box to reach x: the clip turns the box
	// on at the end of the frame, and the hair whip's stats (3 power) are set on the next.
	static void Strike(float x)
	{
		// Attacking from the floor gives the ground clip, whose box is known.
		Assert.True(game.Until(() => State(player) == "State_Ground", 60));
		// Standing 48 px short of x puts x at the far edge of the box. For Strike(300) she is at
		// 252 and the box covers 252 to 300.
		player.position = new Vector2(x - 48, -288);
		// One frame with X held, then one more frame for the stats to be set.
		game.Run("1 X", "1");
	}

	/// <summary>
	/// The box's centre is mirrored in x when the object faces the other way (negative x scale); y
	/// is not mirrored.
	/// </summary>
	static Vector2 Centre(FPBaseObject o, FPHitBox box) =>
		o.position + new Vector2((box.left + box.right) / 2 * (o.scale.x < 0 ? -1 : 1), (box.top + box.bottom) / 2);

	static string State(Component o) => ((Delegate)o.GetType().GetField("state").GetValue(o))?.Method.Name;

	static List<T> Active<T>() where T : FPBaseObject => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>()
		.Where(o => o.gameObject.activeInHierarchy && o.position.x > -400).ToList();

	[Fact]
	public void DamageCheckTellsAHitABlockAKillAndAFreeze()
	{
		Stage("TowerCannon@300,-288", "Torcher@600,-288");
		// One enemy of each base; they stay still (disabled) so that only these calls look at the attacks.
		foreach (dynamic enemy in new dynamic[] { Game.One<TowerCannon>(), Game.One<Torcher>() })
		{
			// dynamic, since the two enemies have different bases and no common type shows these
			// members. Disabled, so their own Update never calls DamageCheck.
			enemy.enabled = false;
			FPBaseObject e = enemy;
			player.position = e.position - new Vector2(40, 0);
			float health = enemy.health;

			Strike(Centre(e, enemy.hbWeakpoint).x);
			// The codes are 1 for a hit, 3 for a block, 0 for nothing, 4 for a freeze and 2 for a
			// kill. A hit takes the whip's 3 power.
			Assert.Equal(1, enemy.DamageCheck());
			Assert.Equal(health - 3, enemy.health);
			enemy.invincibility = 0f;   // the enemy is still: nothing counts it down
			// Two px inside the left edge of the block, beyond the weak point.
			Strike(e.position.x + enemy.hbBlock.left + 2);   // the block is wider than the weak point
			Assert.Equal(3, enemy.DamageCheck());
			// A blocked blow takes no health.
			Assert.Equal(health - 3, enemy.health);
			enemy.invincibility = 0f;
			Assert.True(game.Until(() => !player.hbAttack.enabled, 40));   // the clip is over
			// With no attack box on, nothing reaches it.
			Assert.Equal(0, enemy.DamageCheck());

			var freeze = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID, e.position.x, e.position.y);
			// Held still on the enemy, so that it is still touching it at the check.
			freeze.velocity = new Vector2(0, 0);
			game.Run("1");   // the stage lists it among the active objects
			Assert.Equal(4, enemy.DamageCheck());
			FPStage.DestroyStageObject(freeze);

			enemy.invincibility = 0f;
			// One more blow of 3 brings it to 0, so DamageCheck reports a kill.
			enemy.health = 3;
			Strike(Centre(e, enemy.hbWeakpoint).x);
			Assert.Equal(2, enemy.DamageCheck());
			Assert.True(enemy.health <= 0);
		}
	}

	[Fact]
	public void TheMovesOfEveryCharacterHurtAnEnemyAndMakeItFlash()
	{
		Stage("Turretus@300,-304");
		var turretus = Game.One<Turretus>();
		var render = turretus.GetComponent<SpriteRenderer>();
		// `set` makes each object count as the player's where it needs an owner.
		var moves = new (int classID, Action<FPBaseObject> set)[]
		{
			(BoostFireball.classID, o => { }),
			(BoostExplosion.classID, o => { }),
			(CarolJumpDisc.classID, o => { }),
			(MillaShield.classID, o => ((MillaShield)o).parentObject = player),
			(MillaCube.classID, o => { }),
			(ProjectileBasic.classID, o => { var p = (ProjectileBasic)o; p.faction = "Player"; p.parentObject = player; }),   // a shot reflected by Milla's shield
		};
		foreach (var (classID, set) in moves)
		{
			// The last blow's invincibility must be over, or the next move cannot land.
			Assert.True(game.Until(() => turretus.invincibility <= 0, 60));
			turretus.health = 6;
			var move = FPStage.CreateStageObject(classID, turretus.position.x, turretus.position.y);
			set(move);
			// Zeroed after `set`, so the move stays on the turretus.
			move.velocity = new Vector2(0, 0);
			Assert.True(game.Until(() => turretus.health < 6, 3), move.GetType().Name + " did not reach it");
			Assert.StartsWith(FPResources.material[FPResources.MATERIAL_FLASH].name, render.material.name);   // an instance of it
			FPStage.DestroyStageObject(move);
		}
		Game.NoExceptionsFrom("Turretus");
	}

	[Fact]
	public void AKilledEnemySpinsOffAndBurstsIntoDebrisCrystalsAndAnExplosionOnLanding()
	{
		Stage("Turretus@300,-304");
		var turretus = Game.One<Turretus>();
		// Counted first, since these pools may already have active objects.
		int debris = Active<Debris>().Count, crystals = Active<ItemCrystal>().Count;
		Strike(Centre(turretus, turretus.hbWeakpoint).x);   // two blows of the clip
		Assert.True(game.Until(() => State(turretus) == "State_Death", 10));
		// It is thrown upward as it dies.
		Assert.True(turretus.velocity.y > 0);
		game.Run("3");
		Assert.NotEqual(0, turretus.angle);   // the death spin
		Assert.True(game.Until(() => !turretus.gameObject.activeSelf, 120));
		Assert.Equal(-1, turretus.stageListPos);   // back out of the stage list
		Assert.True(Active<Debris>().Count >= debris + 4);
		// Exactly three crystals per kill.
		Assert.Equal(crystals + 3, Active<ItemCrystal>().Count);
		Assert.NotEmpty(Active<Explosion>());
		Game.NoExceptionsFrom("Turretus");
	}

	[Fact]
	public void NeerasFreezeLocksAnEnemyInIceThatTheNextHitShatters()
	{
		Stage("SpyTurretus@300,-288");
		var spy = Game.One<SpyTurretus>();
		var freeze = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID, spy.position.x, spy.position.y);
		freeze.velocity = new Vector2(0, 0);
		// The freeze lands within 3 frames.
		Assert.True(game.Until(() => spy.frozen, 3));
		FPStage.DestroyStageObject(freeze);
		Assert.Equal("State_Frozen", State(spy));
		Assert.NotNull(spy.iceBlock);
		Assert.NotNull(spy.iceBlockBack);
		Assert.Same(spy, spy.iceBlock.parentObject);
		Assert.Equal(0, spy.animator.speed);
		var held = spy.position;
		// The freeze's invincibility must be over for the strike to land; its position is checked
		// after those frames.
		Assert.True(game.Until(() => spy.invincibility <= 0, 30));
		Assert.Equal(held, spy.position);   // no more patrolling

		int glass = Active<Glass>().Count;
		Strike(Centre(spy, spy.hbWeakpoint).x);
		// The shatter happens on the frame after the strike.
		game.Run("1");
		Assert.Equal("State_Death", State(spy));
		Assert.True(spy.cannotBeFrozen);
		Assert.True(Active<Glass>().Count >= glass + 8);
		game.Run("1");
		// `== null` uses UnityEngine.Object's equality, which is true for a destroyed object.
		// Assert.Null would only test the reference.
		Assert.True(spy.iceBlock == null);   // destroyed
		Game.NoExceptionsFrom("SpyTurretus");
	}

	[Fact]
	public void KeonAndMeteorRollerKeepTheirOwnPools()
	{
		Stage("Keon@600,-336", "MeteorRoller@700,-296");   // out of their detection ranges
		Keon keon = Game.One<Keon>();
		MeteorRoller roller = Game.One<MeteorRoller>();
		Assert.Equal(FPStage.FindObjectType("Keon"), Keon.classID);
		Assert.Equal(FPStage.FindObjectType("MeteorRoller"), MeteorRoller.classID);
		Assert.NotEqual(Keon.classID, MeteorRoller.classID);
		Assert.Equal(Keon.classID, keon.objectID);
		Assert.Equal(MeteorRoller.classID, roller.objectID);
	}

	// Shooters: each fires ProjectileBasic shots of its own (parentObject, faction) that reach the player at the spawn.
	[Theory]
	[InlineData("Turretus", 300, -304)]       // on the floor, facing the player
	[InlineData("SpyTurretus", 400, -288)]    // hovering at the player's height
	[InlineData("TowerCannon", 300, -288)]    // turning to and fro
	[InlineData("Torcher", 250, -288)]        // spraying both ways
	[InlineData("BlastCone", 350, -200)]      // lobbing shots that fall
	[InlineData("DrakeFly", 300, -220)]       // flying over, breathing shots down
	public void ShootersHitThePlayerWithTheirShots(string type, float x, float y)
	{
		Stage(type + "@" + x + "," + y);
		// GameObject.Find needs the object named as its type. Assembly.GetType by bare name finds
		// only types outside any namespace in FPStage's assembly.
		var enemy = (FPBaseObject)GameObject.Find(type).GetComponent(typeof(FPStage).Assembly.GetType(type));
		bool fired = false;
		Assert.True(game.Until(() =>
		{
			// Collected over every frame, since a shot may be gone before the player is hurt.
			fired |= Active<ProjectileBasic>().Any(p => p.parentObject == enemy && p.faction == "Enemy");
			// The player starts at 7 HP.
			return player.health < 7;
		}, 400), type + " did not hurt the player");
		Assert.True(fired);
		Game.NoExceptionsFrom(type);
	}

	// Hazards: they go through the states of their script and hurt the player at the spawn by contact (or with what
	// they throw or drop).
	[Theory]
	[InlineData("Cocoon@140,-176", "State_Default State_Shooting")]                            // swinging under its anchor
	[InlineData("WoodHopper@300,-304", "State_JumpingPt2 State_Landing State_Open State_Shooting")]   // hops, tongue
	[InlineData("Pendurum@150,-180", "State_Default")]                                         // the swinging ball
	[InlineData("Traumagotcha@300,-250", "State_Default State_Shooting")]                      // lasers around the player
	[InlineData("Keon@250,-336", "State_Appear State_Land State_Walk")]                        // out of the ground
	[InlineData("Jawdrop@150,-150", "State_Default State_Falling State_Open")]                 // drops, bites
	[InlineData("MeteorRoller@300,-296", "State_Falling State_Crash State_Active")]            // crashes down, rolls
	[InlineData("LineCutter@100,-340", "State_Appear State_Spin")]                             // the saw out of the floor
	[InlineData("Macer@250,-304", "State_Default State_Bouncing")]                             // the mace, then thrown
	[InlineData("Peller@300,-180", "State_Shooting State_Explode")]                            // its bombs
	public void HazardsGoThroughTheirMovesAndHurtThePlayer(string placement, string states)
	{
		Stage(placement);
		string type = placement.Split('@')[0];
		// Objects thrown or dropped by the hazard also count toward the states it goes through.
		string[] watched = { type, "MacerBall", "PellerBomb" };
		var seen = new HashSet<string>();
		// The result is not asserted here, so the checks below can give their own messages.
		game.Until(() =>
		{
			foreach (var o in Active<FPBaseObject>().Where(o => watched.Contains(o.GetType().Name))) seen.Add(State(o));
			return player.health < 7 && states.Split(' ').All(seen.Contains);
		}, 600);
		Assert.True(player.health < 7, type + " did not hurt the player");
		// Every listed state must have been seen; extra states are allowed.
		Assert.Subset(seen, states.Split(' ').ToHashSet());
		Game.NoExceptionsFrom(watched);
	}

	[Fact]
	public void CocoonSegmentsBreakOneByOneAndTheCocoonFallsWithTheLast()
	{
		Stage("Cocoon@300,-176");
		var cocoon = Game.One<Cocoon>();
		// Kept in segmentID order; each link is broken in turn.
		var segments = Active<CocoonSegment>().Where(s => s.parentObject == cocoon).OrderBy(s => s.segmentID).ToList();
		Assert.Equal(4, segments.Count);
		player.position = new Vector2(200, -288);   // out of the cocoon's reach: its shooting clip drops a bomb
		Assert.True(game.Until(() => Active<StingerBomb>().Any(), 120));
		foreach (var segment in segments)
		{
			// The cocoon lives on while any link is unbroken.
			Assert.NotEqual("State_Death", State(cocoon));
			// An attack in the air beside the swinging link, held there until the link breaks: a little higher, for the
			// box (48 px high) to miss the cocoon under the last link.
			void Beside() { player.position = segment.position + new Vector2(-24, 20); player.velocity = new Vector2(0, 0); }
			// Placed 24 px left and 20 px up of the link, and set again every frame.
			Beside();
			game.Run("2");   // falling
			// Up to 20 frames with X held.
			Assert.True(game.Until(() => { Beside(); return State(segment) == "State_Deactivated"; }, 20, "X"));
			Assert.Same(segment.destroyedSprite, segment.GetComponent<SpriteRenderer>().sprite);
		}
		// One frame for the cocoon to react to the last link.
		game.Run("1");
		Assert.Equal("State_Death", State(cocoon));
		Assert.True(game.Until(() => !cocoon.gameObject.activeSelf && segments.All(s => !s.gameObject.activeSelf), 300));
		Game.NoExceptionsFrom("Cocoon", "CocoonSegment");
	}

	[Fact]
	public void FlamingoWalksTurnsToThePlayerAndFiresAChargeBeam()
	{
		Stage("Flamingo@400,-220");
		var flamingo = Game.One<Flamingo>();
		player.position = new Vector2(700, -288);   // behind it
		bool walked = false;
		// `walked` holds once true, so the walk and the beam can come in different frames.
		Assert.True(game.Until(() => (walked |= flamingo.position.x != 400) && Active<ChargeBeam>().Any(), 200));
		Assert.True(game.Until(() => flamingo.direction == FPDirection.FACING_RIGHT, 300));
		Game.NoExceptionsFrom("Flamingo");
	}

	[Fact]
	public void SagaPopsInAndOutWithThePlatformTimer()
	{
		Stage("Saga@300,-304");
		var saga = Game.One<Saga>();
		var render = saga.GetComponent<SpriteRenderer>();
		var box = saga.GetComponent<BoxCollider2D>();
		// Up to 180 frames per phase, for both the sprite and the collider.
		Assert.True(game.Until(() => render.enabled && box.enabled, 180));
		Assert.True(game.Until(() => !render.enabled && !box.enabled, 180));
		Assert.True(game.Until(() => render.enabled && box.enabled, 180));
		Game.NoExceptionsFrom("Saga");
	}

	[Fact]
	public void PlantBlocksFallWithTheirTriggerAndBurstIntoLeavesWhenHitOrCut()
	{
		Stage("PlantBlock@700,-256", "LineCutter@700,-340", "PlantBlockFallTrigger@300,-288", "PlantBlock@300,-200");
		// Sorted by x: the block at 300 falls, and the one at 700 is cut.
		var blocks = UnityEngine.Object.FindObjectsOfType(typeof(PlantBlock)).Cast<PlantBlock>().OrderBy(b => b.position.x).ToArray();
		PlantBlock falling = blocks[0], cut = blocks[1];
		player.position = new Vector2(290, -288);   // into the trigger
		Assert.True(game.Until(() => falling.position.y == -264, 60));
		int leaves = Active<FallingLeaf>().Count;
		// An attack while she stands under the fallen block.
		game.Run("1 X");
		Assert.True(game.Until(() => State(falling) == "State_Inactive", 3));
		Assert.False(falling.GetComponent<BoxCollider2D>().enabled);
		// At least 16 leaves from one burst.
		Assert.True(Active<FallingLeaf>().Count >= leaves + 16);

		// Her attack clip must be over, so that only the LineCutter reaches the other block.
		Assert.True(game.Until(() => !player.hbAttack.enabled, 40));
		player.position = new Vector2(640, -288);   // near the LineCutter under the other block
		Assert.True(game.Until(() => State(cut) == "State_Inactive", 200));
		Game.NoExceptionsFrom("PlantBlock", "PlantBlockFallTrigger", "LineCutter");
	}

	[Fact]
	public void TheLargeBellSwingsWhenHitAndDropsItsCrystalsOnce()
	{
		Stage("LargeBell@160,-160");
		var bell = Game.One<LargeBell>();
		int crystals = Active<ItemCrystal>().Count;
		Strike(160);
		// The first hit drops three crystals.
		Assert.Equal(crystals + 3, Active<ItemCrystal>().Count);
		game.Run("5");
		Assert.True(bell.angle > 0);
		Assert.True(game.Until(() => bell.angle == 0, 600));   // it comes to rest
		// Its health stays at 0 after that hit, so later hits drop nothing.
		Assert.Equal(0, bell.health);
		crystals = Active<ItemCrystal>().Count;
		Strike(160);
		Assert.Equal(crystals, Active<ItemCrystal>().Count);
		Game.NoExceptionsFrom("LargeBell");
	}
}
