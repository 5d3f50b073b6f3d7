// The MenuControls prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Controls()
	{
		var menu = Prefab("MenuControls");
		Add<MenuControls>(menu);
		return menu;
	}
}
