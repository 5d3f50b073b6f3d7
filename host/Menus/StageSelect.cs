// The MenuStageSelect prefab for the test stage (stageID 0, scene "Stage"): Start and Back slide in from the right to
// x 160; above them the character's portrait; on the right the best time (6 digits, or "No record"), the gold gem and
// crystal records (digits the script makes from pfHudDigit), and the two chosen items (pfHudPowerup icons and names).
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject StageSelect()
	{
		var menu = Prefab("MenuStageSelect");
		var buttons = new[] { SpriteObject(menu, "Start", 800, -240), SpriteObject(menu, "Back", 800, -276) };
		var itemSlots = new GameObject[2];
		var itemNames = new MenuText[2];
		for (int i = 0; i < 2; i++)
		{
			itemSlots[i] = SpriteObject(menu, "Item Slot " + (i + 1), 360, -184 - 32 * i);
			itemNames[i] = Text(menu, "Item Name " + (i + 1), "");
			itemNames[i].transform.localPosition = new Vector3(392, -184 - 32 * i, 0);
		}
		Text(menu, "Stage Name", "Test Stage").transform.localPosition = new Vector3(320, -32, 0);
		var timePanel = SpriteObject(menu, "Time Panel", 360, -88);
		var noRecord = Text(menu, "No Record", "No record").gameObject;
		noRecord.transform.localPosition = new Vector3(420, -88, 0);
		Add<MenuStageSelect>(menu, s =>
		{
			s.cursor = Cursor(menu);
			s.pfButtons = buttons;
			s.pfTextBox = SpriteObject(menu, "Text Box");
			s.pfHudDigit = Digit(Prefab("Record Digit"), "Record Digit", 10).gameObject;
			s.pfTimePanel = timePanel;
			s.pfBlankTimeRecord = noRecord;
			s.pfGemsPanel = SpriteObject(menu, "Gems Panel", 360, -128);
			s.pfCharacterPortrait = Digit(menu, "Character Portrait", 5);
			s.pfCharacterPortrait.transform.localPosition = new Vector3(160, -140, 0);
			s.menuSpritesRegular = new[] { Sprite("Start"), Sprite("Back") };
			s.menuSpritesSelected = new[] { Sprite("Start Selected"), Sprite("Back Selected") };
			s.xOffsetRegular = -160;
			s.xOffsetSelected = -176;
			var powerups = (FPPowerup[])System.Enum.GetValues(typeof(FPPowerup));
			s.pfHudPowerup = Digit(Prefab("Item Icon"), "Item Icon", powerups.Length).gameObject;
			s.pfHudPowerup.GetComponent<FPHudDigit>().digitFrames = System.Array.ConvertAll(powerups, p => Sprite("Item " + p));
			s.itemSlot = itemSlots;
			s.pfText = itemNames;
			s.stageID = 0;
			s.sceneToLoad = "Stage";
		});
		return menu;
	}
}
