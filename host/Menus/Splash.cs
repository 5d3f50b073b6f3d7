// The MenuSplashScreen prefab (placeholder: to be filled with the fields the script reads).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Splash()
	{
		var menu = Prefab("MenuSplashScreen");
		Add<MenuSplashScreen>(menu);
		return menu;
	}
}
