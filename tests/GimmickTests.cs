// Gimmicks, played on the Stage scene with the objects placed next to the player (spawn x=100, on the
// floor y=-288): each launcher throws or carries the player, each platform carries them, each destructible breaks, as
// its code says, driven from the keys; and the moving platforms' paths over FPStage.platformTimer.
using UnityEngine;
using Xunit;

public class GimmickTests : IDisposable
{
	Game game;
	FPPlayer p;
	string[] types = new string[0];
	(FPBaseObject o, float x)[] placed;
	// No placed object threw ("Exception in Type.Method: ..." is what the engine prints for a script).
	public void Dispose() => Game.NoExceptionsFrom(types);

	// The stage with the objects placed; setup gives them what a scene would set on them before the first frame.
	// Returns when Player 1 has the controls.
	void Play(string[] placements, Action setup = null)
	{
		// The type name is the text before '@'; Dispose checks these types for exceptions.
		types = placements.Select(s => s.Split('@')[0]).ToArray();
		game = new Game("Stage", placements: placements);
		// The x of each object is taken before the first frame, while every object still stands
		// where it was placed; At looks objects up by this x.
		placed = UnityEngine.Object.FindObjectsOfType(typeof(FPBaseObject)).Cast<FPBaseObject>().Select(o => (o, o.transform.position.x)).ToArray();
		// setup runs before any frame, as a scene's values would.
		setup?.Invoke();
		game.Run("1");
		p = Game.Find<FPPlayer>("Player 1");
		// Up to 400 frames for the start sequence to hand over the controls.
		Assert.True(game.Until(() => p.inputMethod != null, 400), "Player 1 got no controls");
	}

	// The object of type T placed at x (pooled copies stand at x=-500).
	T At<T>(float x) where T : FPBaseObject => placed.Where(e => e.x == x).Select(e => e.o).OfType<T>().First();

	/// <summary>
	/// The 300 px window leaves out pooled copies at x=-500 for objects placed at x=-200 or right
	/// of that.
	/// </summary>
	static int Near<T>(float x) where T : FPBaseObject =>
		UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Count(o => o.gameObject.activeInHierarchy && Math.Abs(o.position.x - x) < 300);

	bool Until(Func<bool> condition, int limit, string keys = "") => game.Until(condition, limit, keys);

	[Theory]
	[InlineData("Spring")] [InlineData("Spring left")] [InlineData("Spring right")] [InlineData("Spring down")]
	[InlineData("SpringBoard")] [InlineData("BoostRamp")] [InlineData("BoostRing")] [InlineData("WindCollider")]
	[InlineData("SpinningFlower")] [InlineData("WireTree")] [InlineData("PipeTunnel")] [InlineData("FPPusher")]
	public void LaunchersThrowOrCarryThePlayer(string launcher)
	{
		switch (launcher)
		{
			case "Spring":   // walked onto: thrown up at springStrength
				Play(new[] { "Spring@300,-312" });
				// The spring is 200 px right of the spawn, and the player has 120 frames to run
				// there.
				Assert.True(Until(() => p.currentAnimation == "Spring" && p.velocity.y > 14, 120, "RightArrow"));
				Assert.Equal(p.State_InAir, p.state);
				break;
			case "Spring left":   // a side spring (angle 90) sends back a player who runs into it
				Play(new[] { "Spring@300,-304" }, () => At<Spring>(300).angle = 90);
				Assert.True(Until(() => p.groundVel == -15, 120, "RightArrow"));
				Assert.Equal(FPDirection.FACING_LEFT, p.direction);
				break;
			case "Spring right":
				// The spring is 60 px left of the spawn, so the player runs left into it.
				Play(new[] { "Spring@40,-304" }, () => At<Spring>(40).angle = 270);
				Assert.True(Until(() => p.groundVel == 15, 120, "LeftArrow"));
				Assert.Equal(FPDirection.FACING_RIGHT, p.direction);
				break;
			case "Spring down":   // a ceiling spring (angle 180) hit by a jump throws the player down
				// The spring is 88 px straight above the spawn, within a jump's reach.
				Play(new[] { "Spring@100,-200" }, () => At<Spring>(100).angle = 180);
				Assert.True(Until(() => p.velocity.y < -14, 60, "Z"));
				break;
			case "SpringBoard":   // landed on 50 px from its pivot: it dips, springs back and throws the rider
				// The pivot at x=50 is 50 px left of the spawn at x=100, so the player lands 50 px
				// from it.
				Play(new[] { "SpringBoard@50,-240" });
				var board = At<SpringBoard>(50);
				Assert.True(Until(() => board.angle < -5, 100, "Z"));
				Assert.True(Until(() => p.currentAnimation == "Spring" && p.velocity.y > 15, 60));
				break;
			case "BoostRamp":   // guards the player and drives them on at twice launchSpeed
				Play(new[] { "BoostRamp@300,-316" });
				Assert.True(Until(() => p.state == p.State_Guard && p.groundVel >= 16, 120, "RightArrow"));
				Assert.Equal(1, Near<GuardFlash>(300));
				break;
			case "BoostRing":   // takes the player to its centre and flies them along its angle (0: right) for 20 frames
				Play(new[] { "BoostRing@250,-250" });
				Assert.True(Until(() => p.currentAnimation == "BoostRing", 120, "RightArrow"));
				float startX = p.position.x;
				// Ten frames of flight covering 150-161 px is about 15-16 px a frame.
				game.Run("10");
				Assert.InRange(p.position.x - startX, 150, 161);
				// The flight stays level, within 8 px of the ring's y of -250.
				Assert.InRange(p.position.y, -258, -242);
				break;
			case "WindCollider":   // a jump in the updraft rises past a jump's top (y=-136)
				Play(new[] { "WindCollider@300,-320" });
				game.Run("30 RightArrow");
				// The player is at y=-110, 26 px above a plain jump's top of -136, so the updraft
				// lifted them.
				Assert.True(Until(() => p.position.y > -110, 120, "Z"));
				Assert.True(Near<FallingLeaf>(300) > 0);
				break;
			case "SpinningFlower":   // turns 1-3 degrees a frame by itself, far faster once run through
				Play(new[] { "SpinningFlower@300,-288" });
				var flower = At<SpinningFlower>(300);
				float before = flower.angle;
				game.Run("1");
				// The bounds are 1-3 degrees a frame with 0.1 of slack for float error.
				Assert.InRange(flower.angle - before, 0.9f, 3.1f);
				// 45 frames of running bring the player from x=100 through the flower at 300.
				game.Run("45 RightArrow");
				before = flower.angle;
				game.Run("1 RightArrow");
				Assert.True(flower.angle - before > 6);
				break;
			case "WireTree":   // jumping past it fast: caught and swung in a ball; jump lets go
				Play(new[] { "WireTree@400,-288" });
				var tree = At<WireTree>(400);
				// The jump is pressed once the player is past x=266, 134 px left of the tree.
				Assert.True(Until(() => p.position.x > 266, 60, "RightArrow"));
				Assert.True(Until(() => p.state == p.State_Ball, 60, "Z RightArrow"));
				// The tree's state is a delegate, so its method name tells which state it is in.
				Assert.Equal("State_Swing", tree.state.Method.Name);
				var caught = p.position;
				game.Run("10");
				Assert.Equal(p.State_Ball, p.state);
				Assert.NotEqual(caught, p.position);
				game.Run("2 Z");   // it sees the press the frame after the player reads it
				Assert.Equal(p.State_InAir, p.state);
				Assert.True(p.velocity.y > 0);
				break;
			case "PipeTunnel":   // in at the mouth, out of the top at 18 px/frame
				Play(new[] { "PipeTunnel@400,-224" });
				Assert.True(Until(() => p.state == p.State_Ball, 100, "RightArrow"));
				Assert.True(Until(() => p.velocity.y >= 17, 60));
				// x=464 is 64 px right of the tunnel's placement at 400.
				Assert.Equal(464f, p.position.x);
				Assert.Equal(p.State_InAir, p.state);
				break;
			case "FPPusher":   // over the spawn: it moves the player standing in it to its edge
				Play(new[] { "FPPusher@100,-288" });
				// The push happens before Play returns, during the start sequence.
				Assert.InRange(p.position.x, 176, 179);
				Assert.Equal(0f, p.groundVel);
				break;
		}
	}

	[Theory]
	[InlineData("FPMovingPlatform")] [InlineData("GirderSeesaw")] [InlineData("FlipPlatform")] [InlineData("MovingTrain")]
	[InlineData("BridgeSpawner")] [InlineData("BoneFloor")] [InlineData("FallingColumn")] [InlineData("Drawbridge")]
	[InlineData("FallingLog")] [InlineData("ProtoPincerBall")] [InlineData("FPBreakable")] [InlineData("Bush")]
	[InlineData("Firefly")]
	[InlineData("FPPushBlock")]
	public void PlatformsCarryAndDestructiblesBreak(string gimmick)
	{
		switch (gimmick)
		{
			case "FPMovingPlatform":   // jumped onto, it carries the rider along
				Play(new[] { "FPMovingPlatform@100,-220" });
				var platform = At<FPMovingPlatform>(100);
				// Standing on the platform means colliderGround is its collider.
				Assert.True(Until(() => p.colliderGround == platform.GetComponent<Collider2D>(), 120, "Z"));
				float offset = p.position.x - platform.position.x, start = platform.position.x;
				game.Run("40");
				Assert.True(Math.Abs(platform.position.x - start) > 30);
				// The rider keeps its offset from the platform to within 1 px while the platform
				// moves over 30 px.
				Assert.InRange(p.position.x - platform.position.x - offset, -1, 1);
				break;
			case "GirderSeesaw":   // tips toward the rider's side (right of the pivot: clockwise)
				Play(new[] { "GirderSeesaw@60,-230" });
				var girder = At<GirderSeesaw>(60);
				Assert.True(Until(() => p.colliderGround == girder.GetComponent<Collider2D>(), 120, "Z"));
				game.Run("60");
				// 330-359 degrees means it tipped 1-30 degrees clockwise.
				Assert.InRange(girder.angle, 330, 359);
				break;
			case "FlipPlatform":   // lit while stood on; stepped off, it turns over (no terrain meanwhile)
				Play(new[] { "FlipPlatform@100,-230" });
				var flip = At<FlipPlatform>(100);
				Assert.True(Until(() => p.colliderGround == flip.GetComponent<Collider2D>(), 120, "Z"));
				game.Run("1");
				Assert.Equal(flip.activeSprite, flip.GetComponent<SpriteRenderer>().sprite);
				Assert.True(Until(() => flip.tag == "Terrain None", 60, "RightArrow"));
				Assert.True(Until(() => flip.tag == "Terrain Platform", 60));
				Assert.Equal(180f, flip.angle);
				(p.position, p.velocity, p.groundVel) = (new Vector2(100, -200), new Vector2(0, 0), 0);   // on it again: over to 360
				Assert.True(Until(() => p.colliderGround == flip.GetComponent<Collider2D>(), 60));
				Assert.True(Until(() => flip.tag == "Terrain None", 60, "RightArrow"));
				Assert.True(Until(() => flip.tag == "Terrain Platform", 60));
				Assert.Equal(360f, flip.angle);
				break;
			case "MovingTrain":   // comes when the player is near; a jump onto it rides along at 6 px/frame
				Play(new[] { "MovingTrain@-200,-240" });
				var train = At<MovingTrain>(-200);
				// The train is taken to have arrived when it is at its placed height with x in
				// [-100, -90).
				Assert.True(Until(() => train.position.y == -240 && train.position.x >= -100 && train.position.x < -90, 400));
				Assert.True(Until(() => p.colliderGround == train.GetComponent<Collider2D>(), 60, "Z"));
				float x = p.position.x;
				game.Run("30");
				// 30 frames at 6 px a frame is 180 px, checked to one decimal place.
				Assert.Equal(x + 180, p.position.x, 1);
				break;
			case "BridgeSpawner":   // the planks sag under the player, most under their feet
				Play(new[] { "BridgeSpawner@100,-250" });
				var bridge = At<BridgeSpawner>(100);
				Assert.True(Until(() => p.colliderGround?.name == "Bridge Plank(Clone)", 120, "Z"));
				game.Run("30");
				// Plank 5 sags more than 10 px and more than plank 0.
				Assert.True(bridge.segments[5].yOffset < -10);
				Assert.True(bridge.segments[0].yOffset > bridge.segments[5].yOffset);
				Assert.True(p.position.y < -220);
				break;
			case "BoneFloor":   // walked onto, it rattles for 20 frames, then stands where it was
				Play(new[] { "BoneFloor@250,-320" });
				var bones = At<BoneFloor>(250);
				Assert.True(Until(() => bones.position != new Vector2(250, -320), 60, "RightArrow"));
				game.Run("25");
				// 25 frames is the 20 frames of rattling plus 5 of slack.
				Assert.Equal(new Vector2(250, -320), bones.position);
				break;
			case "FallingColumn":   // passing its trigger drops it: it smashes the rock in its way, lands, shakes the screen
				// The column stands above the rock, both at x=500, so its fall meets the rock; the
				// trigger is 100 px right of the spawn.
				Play(new[] { "FallingColumnTrigger@200,-288", "FallingColumn@500,64", "FPBreakable@500,-100" });
				var column = At<FallingColumn>(500);
				var rock = At<FPBreakable>(500);
				Assert.True(Until(() => p.position.x > 210, 60, "RightArrow"));
				Assert.True(Until(() => !rock.gameObject.activeSelf, 120));
				Assert.Equal(4, Near<Debris>(500));
				// The column's activation mode turns to XY_RANGE when it lands, so that is the
				// signal waited for.
				Assert.True(Until(() => column.activationMode == FPActivationMode.XY_RANGE, 30));   // landed
				Assert.Equal(-192f, column.position.y);
				Assert.True(p.screenShake > 20);
				break;
			case "Drawbridge":   // hanging from its lever pulls it down, which lowers the bridge flat
				Play(new[] { "DrawbridgeLever@100,-160", "Drawbridge@300,-328" });
				var lever = At<DrawbridgeLever>(100);
				var drawbridge = At<Drawbridge>(300);
				Assert.Same(lever, drawbridge.parentLever);
				Assert.True(Until(() => p.state == p.State_Hanging, 120, "Z"));
				Assert.True(Until(() => drawbridge.angle == 0, 120));
				Assert.True(lever.position.y < lever.startY);
				break;
			case "FallingLog":   // touched from the ground, it falls to the right and lies as a one-way deck
				Play(new[] { "FallingLog@300,-320" });
				var log = At<FallingLog>(300);
				Assert.True(Until(() => log.tag == "Terrain Platform", 60, "RightArrow"));
				Assert.True(Until(() => log.state.Method.Name == "State_Ground", 120));
				Assert.InRange(log.angle, -5, 0);
				break;
			case "ProtoPincerBall":   // rolls off when the player comes near and smashes the rock in its way
				Play(new[] { "ProtoPincerBall@450,-296", "FPBreakable@800,-288" });
				var ball = At<ProtoPincerBall>(450);
				var block = At<FPBreakable>(800);
				Assert.True(Until(() => ball.state.Method.Name == "State_Rolling", 60, "RightArrow"));
				Assert.True(Until(() => !block.gameObject.activeSelf, 120));
				Assert.True(ball.position.x > 700);
				break;
			case "FPBreakable":   // Lilac's Dragon Boost (special held) runs into it and bursts it into debris
				Play(new[] { "FPBreakable@250,-288" });
				var breakable = At<FPBreakable>(250);
				Assert.True(Until(() => !breakable.gameObject.activeSelf, 80, "C"));
				Assert.Equal(4, Near<Debris>(250));
				break;
			case "Bush":   // run through, it sheds five leaves and sways
				Play(new[] { "Bush@250,-288" });
				var bush = At<Bush>(250);
				Assert.True(Until(() => Near<FallingLeaf>(250) == 5, 60, "RightArrow"));
				game.Run("5");
				Assert.NotEqual(0f, bush.angle);
				break;
			case "Firefly":   // wanders on its own within a range its start picks
				Play(new[] { "Firefly@300,-200" });
				var firefly = At<Firefly>(300);
				var seen = new List<Vector2>();
				for (int i = 0; i < 10; i++) { game.Run("6"); seen.Add(firefly.position); }
				Assert.Equal(10, seen.Distinct().Count());
				// The firefly must keep within 260 px of its start x and in y -400..0.
				Assert.All(seen, v => { Assert.InRange(v.x, 300 - 260, 300 + 260); Assert.InRange(v.y, -400, 0); });
				break;
			case "FPPushBlock":   // walked into, it moves along with the player pushing it
				Play(new[] { "FPPushBlock@300,-284" });
				var pushed = At<FPPushBlock>(300);
				game.Run("60 RightArrow");
				Assert.True(pushed.position.x > 305);
				// The player stays 37 + 12 = 49 px left of the block's x while pushing.
				Assert.Equal(pushed.position.x - 37 - 12, p.position.x, 1);
				break;
		}
	}

	// LINEAR: x, y = pivot + amplitude * sin(a); CIRCULAR: pivot + amplitude * (cos a, sin a); PENDULUM: hangs below the
	// pivot, swinging +-90 degrees: (sin s, -cos s) with s = 90 sin(a). a = platformTimer * platformSpeed + angleOffset.
	[Fact]
	public void MovingPlatformsFollowTheirPathOverThePlatformTimer()
	{
		// The paths are for unit amplitudes, scaled below by amplitudeX 64 and amplitudeY 48.
		var paths = new (float x, FPPlatformTypes type, Func<double, (double, double)> path)[]
		{
			(300, FPPlatformTypes.LINEAR, a => (Math.Sin(a), Math.Sin(a))),
			(500, FPPlatformTypes.CIRCULAR, a => (Math.Cos(a), Math.Sin(a))),
			(700, FPPlatformTypes.PENDULUM, a => { double s = Math.PI / 2 * Math.Sin(a); return (Math.Sin(s), -Math.Cos(s)); }),
		};
		// Every platform sits at y=-100, so the expected y is -100 plus the path's offset.
		Play(paths.Select(c => "FPMovingPlatform@" + c.x + ",-100").ToArray(), () =>
		{
			foreach (var c in paths)
			{
				var m = At<FPMovingPlatform>(c.x);
				(m.platformType, m.amplitudeX, m.amplitudeY, m.platformSpeed, m.angleOffset) = (c.type, 64, 48, 2, 30);
			}
		});
		var platforms = paths.Select(c => At<FPMovingPlatform>(c.x)).ToArray();
		for (int frame = 0; frame < 180; frame++)
		{
			game.Run("1");
			// The angle is taken in degrees and turned into radians. For example, platformTimer 30
			// gives 90 degrees, so the LINEAR platform at x=300 should be at (364, -52).
			double a = (FPStage.platformTimer * 2 + 30) * Math.PI / 180;
			for (int i = 0; i < paths.Length; i++)
			{
				var (dx, dy) = paths[i].path(a);
				// The position may sit up to 1 px below the formula, never above it.
				Assert.InRange(platforms[i].position.x - (paths[i].x + 64 * dx), -1.01, 0.01);
				Assert.InRange(platforms[i].position.y - (-100 + 48 * dy), -1.01, 0.01);
			}
		}
	}
}
