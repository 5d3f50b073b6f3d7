// The MenuTitleScreen prefab: "Press" and the pause key's glyph (instantiated from the pfText and pfButton prefabs
// next to the "Press Start" text), the highlight that flashes on start, and the menu music it starts.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Title()
	{
		var menu = Prefab("MenuTitleScreen");
		SpriteObject(menu, "Title Logo", 320, -120);
		var press = Text(menu, "Press Start", "Press");
		press.transform.localPosition = new Vector3(300, -280, 0);
		Add<MenuTitleScreen>(menu, t =>
		{
			t.pfText = Text(Prefab("Button Label"), "Button Label");
			t.pfStartText = press.gameObject;
			t.pfButton = Digit(Prefab("Button Glyph"), "Button Glyph", 14);
			t.buttonXOffset = 48;
			t.highlight = SpriteObject(menu, "Highlight", 320, -280);
			t.sfxStart = Clip("sfxStart");
			t.bgmMenu = Clip("bgmMenu");
		});
		return menu;
	}
}
