// The MenuStageSelect prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject StageSelect()
	{
		var menu = Prefab("MenuStageSelect");
		Add<MenuStageSelect>(menu);
		return menu;
	}
}
