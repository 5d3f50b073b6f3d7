// The traversal and water gimmicks and the camera helpers a stage places, played from keys on the
// Stage scene with their templates (host/Stage/TraversalTemplates.cs).
using UnityEngine;
using Xunit;

public class TraversalTests
{
	// The Stage with objects placed, once Player 1 takes keys (its title card has ended), standing on the floor at x.
	static (Game, FPPlayer) Stage(float x, params string[] placements)
	{
		var game = new Game("Stage", placements: placements);
		game.Run("1");
		var player = Game.Find<FPPlayer>("Player 1");
		// Input arrives only after the title card ends, which can take hundreds of frames.
		Assert.True(game.Until(() => player.inputMethod != null, 400), "Player 1 never got its input");
		player.position = new Vector2(x, Scenes.FloorTop + 32);
		// Two frames let the player land before the test starts.
		game.Run("2");
		return (game, player);
	}

	[Fact]
	public void UpClimbsALadderOntoThePlatformAndAJumpCatchesABarToShimmyAlong()
	{
		var (game, p) = Stage(1250, "FPLadderTrigger@1250,-320", "FPBarTrigger@300,-160");
		Assert.True(game.Until(() => p.state == p.State_LadderClimb, 5, "UpArrow"), "up never took the ladder");
		float y = p.position.y;
		game.Run("10 UpArrow");
		// Each held frame climbs climbingSpeed, so ten frames rise ten times that.
		Assert.Equal(y + 10 * p.climbingSpeed, p.position.y, 1);
		Assert.True(game.Until(() => p.state == p.State_Ground, 60, "UpArrow"), "never stepped off the ladder's top");
		Assert.Equal(-212 + 32, p.position.y, 1);   // standing on the one-way platform, the ladder's top
		Assert.Equal(1250, p.position.x);

		p.position = new Vector2(300, Scenes.FloorTop + 32);
		Assert.True(game.Until(() => p.state == p.State_Hanging, 90, "Z"), "the jump never caught the bar");
		// The player hangs with its touch box's top at the bar's y.
		Assert.Equal(-160 - p.hbTouch.top, p.position.y);   // hands on the bar
		game.Run("10 RightArrow");
		Assert.Equal(p.State_Hanging, p.state);
		Assert.Equal(50, p.gimmickOffset.x, 1);   // 5 px a frame along it, from where it caught the bar
		game.Run("1 Z");
		Assert.NotEqual(p.State_Hanging, p.state);
		// Jumping off the bar leaves the player moving upward.
		Assert.True(p.velocity.y > 0);
	}

	[Fact]
	public void UnderTheWaterSurfaceThePlayerSwimsAndSplashesInAndOut()
	{
		var (game, p) = Stage(300, "FPWaterSurface@300,-240");
		Assert.True(p.inWater);   // the floor is under the surface
		// Top speed is 6 in water and 7.5 once out.
		Assert.Equal(6, p.topSpeed);
		game.Run("1 Z");
		Assert.Equal(p.State_Swimming, p.state);
		Assert.True(game.Until(() => !p.inWater, 30, "Z"), "never broke the surface");
		Assert.Equal(p.State_InAir, p.state);
		Assert.Equal(7.5f, p.topSpeed);

		Assert.True(game.Until(() => p.inWater, 120), "never fell back in");
		// After re-entering the water, the player needs one more frame to switch to swimming.
		game.Run("1");
		Assert.Equal(p.State_Swimming, p.state);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(Splash)).Cast<Splash>(),
			s => s.gameObject.activeInHierarchy && s.position == new Vector2(300, -240));
		var surface = Game.Find<MeshFilter>("FPWaterSurface").mesh.vertices.Where((v, i) => i % 3 == 0);
		Assert.Contains(surface, v => v.y != 0);   // the splashes ripple the mesh's surface
	}

	[Fact]
	public void ACameraHotspotHoldsTheCameraToItsAreaWhileThePlayerIsInside()
	{
		var (game, p) = Stage(500, "FPCameraHotspot@900,-200");
		var camera = FPCamera.stageCamera;
		Assert.True(game.Until(() => p.position.x > 580, 60, "RightArrow"));
		game.Run("60");
		// The hotspot at (900, -200) gives bounds of 900 ± 320 and -200 ± 180, an area of 640 by
		// 360.
		Assert.Equal((580f, 1220f, -20f, -380f), (camera.newXboundaryL, camera.newXboundaryR, camera.newYboundaryT, camera.newYboundaryB));
		// The view eased in to the area's left and bottom edges (without it: left ~280, bottom -400).
		Assert.InRange(camera.left, 575, 585);
		Assert.InRange(camera.bottom, -381, -375);

		Assert.True(game.Until(() => p.position.x < 580, 60, "LeftArrow"));
		game.Run("1");
		// Once the player leaves the area, the full stage bounds return within a frame.
		Assert.Equal((0f, Scenes.StageEnd, 0f, -Scenes.StageDepth), (camera.newXboundaryL, camera.newXboundaryR, camera.newYboundaryT, camera.newYboundaryB));
	}
}
