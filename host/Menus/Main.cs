// The MenuDemoMain prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Main()
	{
		var menu = Prefab("MenuDemoMain");
		Add<MenuDemoMain>(menu);
		return menu;
	}
}
