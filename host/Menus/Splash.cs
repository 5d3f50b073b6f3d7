// The MenuSplashScreen prefab: the logo skit. Positions are screen pixels (the menu sits at the origin, the screen
// centre is at 320,-180): the character walks in from the left, the white line sweeps to the centre, the logo sits there.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Splash()
	{
		var menu = Prefab("MenuSplashScreen");
		var character = SpriteObject(menu, "Logo Character", -32, -236);
		Add<MenuSplashScreen>(menu, s =>
		{
			s.logoBase = SpriteObject(menu, "Logo Base", 320, -180);
			s.logoSwirl = SpriteObject(menu, "Logo Swirl", 320, -180);
			s.whiteLine = SpriteObject(menu, "White Line", -320, -180);
			s.logoShineBase = SpriteObject(menu, "Logo Shine Base", 320, -180);
			s.logoShineEffect = SpriteObject(menu, "Logo Shine Effect", -472, -180);
			s.logoCharacter = character;
			s.characterAnimator = Add<Animator>(character);
			s.logoFull = Sprite("Logo Full");
			s.sfxPushButton = Clip("sfxPushButton");
			s.sfxLogoAppear = Clip("sfxLogoAppear");
			s.vaHuh = Clip("vaHuh");
			s.vaScream = Clip("vaScream");
			s.sfxKnockAway = Clip("sfxKnockAway");
			s.sfxHeavyBounce = Clip("sfxHeavyBounce");
			s.sfxShine = Clip("sfxShine");
		});
		return menu;
	}
}
