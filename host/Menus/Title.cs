// The MenuTitleScreen prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Title()
	{
		var menu = Prefab("MenuTitleScreen");
		Add<MenuTitleScreen>(menu);
		return menu;
	}
}
