// The MenuContinue prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Continue()
	{
		var menu = Prefab("MenuContinue");
		Add<MenuContinue>(menu);
		return menu;
	}
}
