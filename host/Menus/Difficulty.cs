// The MenuDifficulty prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Difficulty()
	{
		var menu = Prefab("MenuDifficulty");
		Add<MenuDifficulty>(menu);
		return menu;
	}
}
