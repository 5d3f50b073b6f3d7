// The MenuDemoMain prefab: three labels on the left (the cursor and highlight follow the selected one), a preview
// image on the right and the description of the selected label below.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Main()
	{
		var menu = Prefab("MenuDemoMain");
		var labels = new[] { Text(menu, "Start", "Start"), Text(menu, "Settings", "Settings"), Text(menu, "Quit", "Quit") };
		for (int i = 0; i < labels.Length; i++) labels[i].transform.localPosition = new Vector3(180, -120 - 48 * i, 0);
		var description = Text(menu, "Description", "Choose a character and start the game.",
			"Change the volume, the screen size and the controls.", "Close the game.");
		description.transform.localPosition = new Vector3(320, -300, 0);
		Add<MenuDemoMain>(menu, m =>
		{
			m.cursor = Cursor(menu);
			m.pfPreviewImage = SpriteObject(menu, "Preview Image", 480, -160);
			m.highlight = SpriteObject(menu, "Highlight", 180, -120);
			m.labels = System.Array.ConvertAll(labels, l => l.gameObject);
			m.description = description;
		});
		return menu;
	}
}
