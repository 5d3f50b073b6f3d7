// The stage's systems: the camera follows the player inside the stage bounds, FPAudio's channels play
// music, sfx and jingles, a screen transition loads the scene it names, a pooled effect goes back to its pool; and
// the FPCollision box rules that objects' hit checks rest on.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test builds its own scene through Game, so no state carries over between tests.
/// </summary>
public class StageSystemsTests
{
	/// <summary>
	/// After registration, one more frame runs so the camera and audio have run an update before
	/// the test reads them.
	/// </summary>
	static Game Stage()
	{
		var game = new Game("Stage");
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		game.Run("1");
		return game;
	}

	[Fact]
	public void CameraFollowsThePlayerWithinTheStageBounds()
	{
		var game = Stage();
		var camera = FPCamera.stageCamera;
		var player = Game.Find<FPPlayer>("Player 1");
		Assert.Same(player, camera.targetPlayer);

		// The player is moved to the middle of the stage, near its right end and near its left
		// end, with 90 frames each for the camera to settle.
		foreach (float x in new[] { 1200f, 3950f, 40f })
		{
			player.position = new Vector2(x, -288);
			game.Run("90");
			Assert.InRange(player.position.x, camera.left, camera.right);
			Assert.InRange(player.position.y, camera.bottom, camera.top);
			// The stage runs from x 0 to StageEnd, and downward from y 0 to -StageDepth.
			Assert.True(camera.left >= 0 && camera.right <= Scenes.StageEnd && camera.bottom >= -Scenes.StageDepth && camera.top <= 0,
				$"view {camera.left}..{camera.right} x {camera.bottom}..{camera.top} leaves the stage");
			Assert.Equal(640, camera.right - camera.left, 3);
		}
		// The last position, x 40, leaves the view clamped at the left bound.
		Assert.Equal(0, camera.left);      // at each end it stops at the bound
		player.position = new Vector2(1200, -288);
		game.Run("90");
		// Away from the bounds, the view centre minus lookX stays within xSlack of the player's x.
		Assert.InRange((camera.left + camera.right) / 2 - camera.lookX, 1200 - camera.xSlack, 1200 + camera.xSlack);
	}

	[Fact]
	public void MusicPlaysTheStageTrackAndAJinglePausesItUntilItEnds()
	{
		var game = Stage();
		var channels = Game.Find<FPAudio>("Audio").GetComponentsInChildren<AudioSource>();
		Assert.Equal(5, channels.Length);
		// The five channels are used by index: 0 is music, 2 is sfx, and 4 is jingles.
		AudioSource music = channels[0], sfx = channels[2], jingle = channels[4];
		// The stage track is chosen by the saved character.
		var track = Game.One<PlayerSpawnPoint>().characterMusic[(int)FPSaveManager.character];
		Assert.Equal(track, music.clip);
		Assert.True(music.isPlaying);

		FPSaveManager.volumeMusic = 0.25f;
		FPSaveManager.volumeSfx = 0.75f;
		FPAudio.PlaySfx(FPAudio.SFX_ITEMGET);
		game.Run("1");
		// The volume settings reach the channels within one frame.
		Assert.Equal(0.25f, music.volume);
		Assert.Equal(0.75f, sfx.volume);
		Assert.Equal("sfxItemGet", sfx.lastOneShot);

		FPAudio.PlayJingle(FPAudio.JINGLE_1UP);   // 3 s long
		game.Run("60");
		Assert.Equal("jingle1up", jingle.clip.name);
		Assert.True(jingle.isPlaying);
		// While the jingle plays the music is stopped. Once it ends the same track resumes, which
		// the test waits up to 180 frames for.
		Assert.False(music.isPlaying);
		Assert.True(game.Until(() => music.isPlaying, 180));
		Assert.False(jingle.isPlaying);
		Assert.Equal(track, music.clip);
	}

	[Fact]
	public void AWipeCoversTheScreenThenLoadsTheSceneItNames()
	{
		var game = Stage();
		var transition = Game.Find<FPScreenTransition>("Screen Transition");
		transition.transitionType = FPTransitionTypes.WIPE;   // as the pause menu quits
		transition.transitionSpeed = 48;
		transition.sceneToLoad = "MainMenu";
		transition.BeginTransition();

		Assert.True(game.Until(() => SceneManager.GetActiveScene().name == "MainMenu", 120));
		Assert.Null(Game.One<PlayerSpawnPoint>());
		Assert.NotNull(Game.One<MenuSpawner>());
		// After leaving the stage, its state goes back to STATE_INIT.
		Assert.Equal(FPStageState.STATE_INIT, FPStage.state);
	}

	[Fact]
	public void AnExplosionFromItsPoolAnimatesThenGoesBackToThePool()
	{
		var game = Stage();
		var explosion = (Explosion)FPStage.CreateStageObject(Explosion.classID, 600, -200);
		Assert.True(explosion.gameObject.activeSelf);
		Assert.True(explosion.stageListPos >= 0);
		var animator = explosion.GetComponent<Animator>();
		game.Run("10");
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Explosion"));
		Assert.True(explosion.childParticles[0].xOffset != 0 || explosion.childParticles[0].yOffset != 0);

		// The explosion deactivates itself once its animation has played through, and its
		// stageListPos returns to -1.
		Assert.True(game.Until(() => !explosion.gameObject.activeSelf, 120));
		Assert.Equal(-1, explosion.stageListPos);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
	}

	[Fact]
	public void HitBoxesMirrorWhenFlippedAndTurnWithTheAngle()
	{
		// No scene is loaded here; the boxes are bare objects after Engine.Reset.
		Engine.Reset();
		FPBaseObject Obj(float x, float y)
		{
			var o = new GameObject("Box").AddComponent<FPBaseObject>();
			o.position = new Vector2(x, y);
			o.scale = new Vector3(1, 1, 1);
			return o;
		}
		// reach covers x 0 to 40 in front of its owner, so front at 30 (box 26 to 34) overlaps it
		// and back at -30 does not.
		var reach = new FPHitBox { left = 0, top = 10, right = 40, bottom = -10, enabled = true };
		var small = new FPHitBox { left = -4, top = 4, right = 4, bottom = -4, enabled = true };
		FPBaseObject a = Obj(0, 0), front = Obj(30, 0), back = Obj(-30, 0);

		Assert.True(FPCollision.CheckAABB(a, reach, front, small));
		Assert.False(FPCollision.CheckAABB(a, reach, back, small));
		// Flipped, reach covers -40 to 0, so the two results swap.
		a.scale.x = -1;   // facing left: the box is mirrored
		Assert.False(FPCollision.CheckAABB(a, reach, front, small));
		Assert.True(FPCollision.CheckAABB(a, reach, back, small));
		// A disabled box never hits.
		Assert.False(FPCollision.CheckAABB(a, reach with { enabled = false }, back, small));

		var bar = new FPHitBox { left = -50, top = 5, right = 50, bottom = -5, enabled = true };
		FPBaseObject b = Obj(0, 0), above = Obj(0, 30);
		// The flat bar spans y -5 to 5 and misses the small box at 26 to 34. Turned by 90 degrees
		// it spans y -50 to 50 and hits it.
		Assert.False(FPCollision.CheckOOBB(b, bar, above, small));
		b.useRotation = true;
		b.angle = 90;     // the bar stands up
		Assert.True(FPCollision.CheckOOBB(b, bar, above, small));
		Assert.False(FPCollision.CheckAABB(b, bar, above, small));   // the axis-aligned check ignores the angle
	}
}
