// The build's core: the game's stage registers its objects and runs them on the engine stand-in (terrain casts are
// tried through FPBase360 in PlayerTests).
using UnityEngine;
using Xunit;

public class BuildTests
{
	[Fact]
	public void StageRegistersAnObjectTypeAndRunsItsMessages()
	{
		var game = new Game();
		// Objects are registered over the first frames, so this waits up to 30.
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		int sparkles = FPStage.FindObjectType("Sparkle");
		// The type is found by name only once it is registered.
		Assert.True(sparkles >= 0);
		var sparkle = FPStage.CreateStageObject(Sparkle.classID, 10, 20);
		Assert.Equal(new Vector2(10, 20), sparkle.position);
		Assert.True(sparkle.gameObject.activeSelf);
	}
}
