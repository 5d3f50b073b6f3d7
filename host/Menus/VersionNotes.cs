// The MenuVersionNotes prefab: the notes and the cursor whose select animation paces the way on.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject VersionNotes()
	{
		var menu = Prefab("MenuVersionNotes");
		Text(menu, "Notes", "Demo version. Some stages and features are not finished yet.").transform.localPosition = new Vector3(320, -160, 0);
		var cursor = Cursor(menu);
		cursor.transform.localPosition = new Vector3(300, -300, 0);
		Add<MenuVersionNotes>(menu, v => v.cursor = cursor);
		return menu;
	}
}
