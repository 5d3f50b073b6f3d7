// The player prefabs, one per FPCharacterID (placeholder: to be filled with the values a prefab holds).
using UnityEngine;
using static Build;

static class Players
{
	public static FPPlayer[] Build()
	{
		var list = new FPPlayer[4];
		for (int i = 0; i < list.Length; i++)
		{
			var g = Prefab("Player " + (FPCharacterID)i);
			g.layer = Scenes.TerrainLayer;
			Add<SpriteRenderer>(g);
			Add<Animator>(g);
			list[i] = Add<FPPlayer>(g, p => p.characterID = (FPCharacterID)i);
		}
		return list;
	}
}
