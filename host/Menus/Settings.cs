// The MenuSettings prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Settings()
	{
		var menu = Prefab("MenuSettings");
		Add<MenuSettings>(menu);
		return menu;
	}
}
