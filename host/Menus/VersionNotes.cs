// The MenuVersionNotes prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject VersionNotes()
	{
		var menu = Prefab("MenuVersionNotes");
		Add<MenuVersionNotes>(menu);
		return menu;
	}
}
