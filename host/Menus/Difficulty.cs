// The MenuDifficulty prefab: the item loadout. Buttons slide in from the right: Easy, Normal, Hard, Custom and Back on
// the left (x 160); the two item slots on the right (x 416), each with its icon and item name, showing the pair of the
// hovered preset; Go and Back under them, off screen until Custom is chosen. The item panel rises from below the
// screen with one slot per pickable item, its cursor, and the picked item's name, bonus and description.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject Difficulty()
	{
		var menu = Prefab("MenuDifficulty");
		string[] names = { "Easy", "Normal", "Hard", "Custom", "Back", "Slot 1", "Slot 2", "Go", "Custom Back" };
		float[] y = { -64, -100, -136, -172, -208, -88, -136, -184, -220 };
		var buttons = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++) buttons[i] = SpriteObject(menu, names[i], 800, y[i]);
		var itemNames = new MenuText[2];
		var icons = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			icons[i] = SpriteObject(buttons[5 + i], "Item Icon", -48, 0);
			itemNames[i] = Text(buttons[5 + i], "Item Name", "");
			itemNames[i].transform.localPosition = new Vector3(16, 0, 0);
		}
		var panel = Child(menu, "Item Panel", 320, -420);   // rises to y -260
		SpriteObject(panel, "Item Panel Box", 0, -8);
		var itemName = Text(panel, "Item Name", "");
		itemName.transform.localPosition = new Vector3(-120, 48, 0);
		var itemBonus = Text(panel, "Item Bonus", "");
		itemBonus.transform.localPosition = new Vector3(140, 48, 0);
		var itemDescription = Text(panel, "Item Description", "");
		itemDescription.transform.localPosition = new Vector3(0, 16, 0);
		var slot = Prefab("Item Slot");
		Add<SpriteRenderer>(slot, r => r.sprite = Sprite("Item Slot"));
		FPPowerup[] items =   // every item a script acts on (and REGENERATION, GEM_BOOSTER), the helpful ones first
		{
			FPPowerup.NONE, FPPowerup.EXTRA_STOCK, FPPowerup.MAX_LIFE_UP, FPPowerup.REGENERATION, FPPowerup.FULL_REVIVALS,
			FPPowerup.EASY_GUARDING, FPPowerup.CHEAPER_STOCKS, FPPowerup.GEM_BOOSTER, FPPowerup.POWERUP_START,
			FPPowerup.MORE_PETALS, FPPowerup.FIRE_CHARM, FPPowerup.WATER_CHARM, FPPowerup.WOOD_CHARM, FPPowerup.EARTH_CHARM,
			FPPowerup.METAL_CHARM, FPPowerup.EXPENSIVE_STOCKS, FPPowerup.PRICY_STOCKS, FPPowerup.STOCK_DRAIN,
			FPPowerup.MINUS_STOCK, FPPowerup.MAX_LIFE_DOWN, FPPowerup.ITEMS_TO_BOMBS, FPPowerup.NO_GUARDING,
			FPPowerup.NO_REVIVALS, FPPowerup.DOUBLE_DAMAGE, FPPowerup.TIME_LIMIT, FPPowerup.NO_PETALS, FPPowerup.ONE_HIT_KO,
		};
		Add<MenuDifficulty>(menu, d =>
		{
			d.cursor = Cursor(menu);
			d.pfHeader = Text(menu, "Header", "Choose your items").gameObject;
			d.pfHeader.transform.localPosition = new Vector3(320, -24, 0);
			d.pfButtons = buttons;
			d.pfText = itemNames;
			d.pfTextBox = SpriteObject(menu, "Text Box");
			d.itemPanel = panel;
			d.itemPanelSlot = slot;
			d.pfItemPanelCursor = SpriteObject(panel, "Item Cursor", -216, -32);
			d.menuSpritesRegular = System.Array.ConvertAll(names, n => Sprite(n));
			d.menuSpritesSelected = System.Array.ConvertAll(names, n => Sprite(n + " Selected"));
			d.itemIcon = icons;
			d.easyItems = new[] { FPPowerup.EXTRA_STOCK, FPPowerup.MAX_LIFE_UP };
			d.normalItems = new[] { FPPowerup.NONE, FPPowerup.NONE };
			d.hardItems = new[] { FPPowerup.DOUBLE_DAMAGE, FPPowerup.NO_REVIVALS };
			d.customItems = new[] { 0, 0 };
			d.customItemList = items;
			d.customItemIconList = System.Array.ConvertAll(items, p => p == FPPowerup.NONE ? null : Sprite("Item " + p));
			d.ItemName = itemName;
			d.ItemBonus = itemBonus;
			d.ItemDescription = itemDescription;
			d.xOffsetRegular = -160;
			d.xOffsetSelected = -176;
			d.customMenuXOffsetRegular = 96;
			d.customMenuXOffsetSelected = 80;
		});
		return menu;
	}
}
