// The MenuCharacterSelect prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject CharacterSelect()
	{
		var menu = Prefab("MenuCharacterSelect");
		Add<MenuCharacterSelect>(menu);
		return menu;
	}
}
