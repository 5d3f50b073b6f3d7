// The MenuControls prefab: a row background per action (9), the cell highlight, the Okay/Cancel/Default column and the
// description. The script makes the grid itself from the pfText and pfButton prefabs: names at x 164, the three
// bindings at x 224, 304 and 384, rows from y -88 every 24.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Controls()
	{
		var menu = Prefab("MenuControls");
		string[] actions = { "Up", "Down", "Left", "Right", "Jump", "Attack", "Special", "Guard", "Pause" };
		var rows = new GameObject[actions.Length];
		for (int i = 0; i < rows.Length; i++) rows[i] = SpriteObject(menu, "Row " + actions[i], 304, -88 - 24 * i);
		var description = Text(menu, "Description", "Move up in menus; look up.", "Move down in menus; crouch.",
			"Move left.", "Move right.", "Jump; confirm in menus.", "Attack; cancel in menus.", "Special attack.",
			"Guard.", "Pause the game; confirm in menus.", "Keep these controls.", "Leave without changes.",
			"Restore the default controls.");
		description.transform.localPosition = new Vector3(320, -320, 0);
		var glyphs = new[] { "Blank", "Up", "Down", "Left", "Right", "Unused", "Axis 1+", "Axis 2-", "Axis 1-", "Axis 2+",
			"Key", "Mouse", "None", "Pad Button" };
		Add<MenuControls>(menu, c =>
		{
			c.pfText = Text(Prefab("Controls Label"), "Controls Label");
			c.pfButton = Digit(Prefab("Controls Glyph"), "Controls Glyph", glyphs.Length);
			c.pfButton.digitFrames = System.Array.ConvertAll(glyphs, g => Sprite("Glyph " + g));
			c.pfTextbox = SpriteObject(menu, "Option Box", 464, -112);
			c.pfTextbox.GetComponent<SpriteRenderer>().enabled = false;   // shown once the Okay/Cancel/Default column is entered
			c.pfOkay = SpriteObject(menu, "Okay", 464, -112);
			c.pfCancel = SpriteObject(menu, "Cancel", 464, -160);
			c.pfDefault = SpriteObject(menu, "Default", 464, -208);
			c.pfDescription = description;
			c.rowSprite = new[] { Sprite("Row"), Sprite("Row Selected") };
			c.highlightSprite = new[] { Sprite("Cell Highlight"), Sprite("Cell Capture") };
			c.okaySprite = new[] { Sprite("Okay"), Sprite("Okay Selected") };
			c.cancelSprite = new[] { Sprite("Cancel"), Sprite("Cancel Selected") };
			c.defaultSprite = new[] { Sprite("Default"), Sprite("Default Selected") };
			c.buttonNames = actions;
			c.buttonHighlight = SpriteObject(menu, "Cell Highlight", 224, -88);
			c.pfBgRow = rows;
		});
		return menu;
	}
}
