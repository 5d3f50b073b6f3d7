// The build's core: the game's stage registers its objects and runs them on the engine stand-in; terrain casts hit.
using UnityEngine;
using Xunit;

public class BuildTests
{
	[Fact]
	public void StageRegistersAnObjectTypeAndRunsItsMessages()
	{
		var game = new Game();
		Assert.True(game.Until(() => FPStage.objectsRegistered, 30));
		int sparkles = FPStage.FindObjectType("Sparkle");
		Assert.True(sparkles >= 0);
		var sparkle = FPStage.CreateStageObject(Sparkle.classID, 10, 20);
		Assert.Equal(new Vector2(10, 20), sparkle.position);
		Assert.True(sparkle.gameObject.activeSelf);
	}

	[Fact]
	public void LineCastHitsTheNearestBoxOnTheMaskedLayer()
	{
		Engine.Reset();
		var floor = new GameObject("Floor") { layer = 8 };
		floor.AddComponent<BoxCollider2D>().size = new Vector2(100, 20);
		var other = new GameObject("Other layer") { layer = 9 };
		other.transform.position = new Vector3(0, 30, 0);
		other.AddComponent<BoxCollider2D>().size = new Vector2(100, 20);
		var hits = new RaycastHit2D[4];

		int count = Physics2D.LinecastNonAlloc(new Vector2(0, 50), new Vector2(0, -50), hits, 1 << 8);

		Assert.Equal(1, count);
		Assert.Equal(floor.GetComponent<BoxCollider2D>(), hits[0].collider);
		Assert.Equal(new Vector2(0, 10), hits[0].point);
		Assert.Equal(new Vector2(0, 1), hits[0].normal);
	}
}
