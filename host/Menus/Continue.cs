// The MenuContinue prefab, the game-over screen: Punch, Continue (with its price tag; hidden without a checkpoint),
// Restart and Quit slide in to x 160. The punching bag hangs by a chain from its base at 300,-40 so that the bag sits
// at the Punch button's height, where the glove (the Punch button) reaches it.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Continue()
	{
		var menu = Prefab("MenuContinue");
		const int price = 10;
		string[] names = { "Punch", "Continue", "Restart", "Quit" };
		var buttons = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++) buttons[i] = SpriteObject(menu, names[i], 800, -120 - 36 * i);
		var bagBase = SpriteObject(menu, "Bag Base", 300, -40);
		var chain = new GameObject[10];
		for (int i = 0; i < chain.Length; i++) chain[i] = SpriteObject(bagBase, "Chain " + i, 0, -8 - 8 * i);
		Add<MenuContinue>(menu, c =>
		{
			c.cursor = Cursor(menu);
			c.pfButtons = buttons;
			c.pfTotalCrystals = Text(menu, "Total Crystals", "0");
			c.pfTotalCrystals.transform.localPosition = new Vector3(560, -24, 0);
			c.pfPriceTag = SpriteObject(buttons[1], "Price Tag", 96, 0);
			c.pfText = new[] { Text(menu, "Header", "Game over"), Text(buttons[1], "Price", price.ToString()) };
			c.pfText[0].transform.localPosition = new Vector3(320, -24, 0);
			c.pfText[1].transform.localPosition = new Vector3(112, 0, 0);
			c.pfTextBox = SpriteObject(menu, "Text Box");
			c.lockSprite = Sprite("Continue Locked");
			c.menuSpritesRegular = System.Array.ConvertAll(names, n => Sprite(n));
			c.menuSpritesSelected = System.Array.ConvertAll(names, n => Sprite(n + " Selected"));
			c.xOffsetRegular = -160;
			c.xOffsetSelected = -176;
			c.priceRestart = price;
			c.pfBagBase = bagBase;
			c.pfBagChain = chain;
			c.pfBag = SpriteObject(bagBase, "Bag", 0, -80);
			c.bagSprites = new[] { Sprite("Bag"), Sprite("Bag ProtoPincer"), Sprite("Bag TriggerJoy") };
			c.bagYOffset = -8;
			c.crystalsToCollect = 30;
			c.sfxCrystal = Clip("sfxCrystal");
			c.sceneToLoad = "";
		});
		return menu;
	}
}
