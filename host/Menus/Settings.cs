// The MenuSettings prefab: seven buttons that slide in from the right (Controls, SFX, Music, Voices, Screen size,
// Auto zoom, Back); each option row carries its slider knob (moved by the script along the row) and its value text.
// Made again for the pause menu, whose copy keeps a null sourceMenu.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Settings()
	{
		var menu = Prefab("MenuSettings");
		string[] names = { "Controls", "SFX Volume", "Music Volume", "Voice Volume", "Screen Size", "Auto Zoom", "Back" };
		var buttons = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++) buttons[i] = SpriteObject(menu, names[i], 720, -72 - 36 * i);
		var knobs = new GameObject[5];
		var values = new MenuText[5];
		for (int i = 0; i < 5; i++)
		{
			knobs[i] = SpriteObject(buttons[i + 1], "Slider Knob");
			values[i] = Text(buttons[i + 1], "Value", i == 3 ? new[] { "640x360", "1280x720", "1920x1080", "Fullscreen" }
				: i == 4 ? new[] { "Low", "Medium", "High", "Smooth" } : new[] { "100%" });
			values[i].transform.localPosition = new Vector3(440, 0, 0);
		}
		Add<MenuSettings>(menu, s =>
		{
			s.cursor = Cursor(menu);
			s.pfButtons = buttons;
			s.pfText = new[] { Text(menu, "Title", "Settings") };
			s.pfText[0].transform.localPosition = new Vector3(320, -32, 0);
			s.pfTextBox = SpriteObject(menu, "Text Box");
			s.pfSliderBar = knobs;
			s.pfSliderText = values;
			s.menuSpritesRegular = System.Array.ConvertAll(names, n => Sprite(n));
			s.menuSpritesSelected = System.Array.ConvertAll(names, n => Sprite(n + " Selected"));
			s.xOffsetRegular = -200;
			s.xOffsetSelected = -216;
		});
		return menu;
	}
}
