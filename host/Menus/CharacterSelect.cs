// The MenuCharacterSelect prefab: a wheel of four characters (MenuCharacterWheel, a quarter turn apart; the chosen one
// turns to the front, at the bottom of the wheel centred on 320,-160) with the rings under it, the name label and the
// arrows; and the info panel, kept off screen at x 704 until a character is confirmed, holding the life icon, the
// description, the jump/attack/special glyph places with each character's moves, and the Yes/No box with its cursor.
using UnityEngine;
using static Build;

static partial class Menus
{
	static GameObject CharacterSelect()
	{
		var menu = Prefab("MenuCharacterSelect");
		string[] names = { "Lilac", "Carol", "Milla", "Neera" };
		var select = Add<MenuCharacterSelect>(menu);
		var wheel = new MenuCharacterWheel[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			float offset = 180 - 90 * i;   // sprite i is at the front (180 degrees) when character == i
			wheel[i] = Add<MenuCharacterWheel>(SpriteObject(menu, names[i]), w =>
			{
				w.parentObject = select;
				w.startPosition = new Vector2(320, -584);   // rises to 320,-160
				w.distance = new Vector2(128, 40);
				w.rotationOffset = offset;
			});
		}
		var panel = Child(menu, "Info Panel", 704, 0);
		SpriteObject(panel, "Info Panel Box", 160, -180);
		var places = new GameObject[3];
		var moves = new MenuText[3];
		string[][] moveTexts =
		{
			new[] { "Double jump", "Wall jump", "Double jump", "Double jump" },
			new[] { "Kick combo", "Punch combo", "Phantom block", "Ice blade" },
			new[] { "Dragon boost", "Wild claw", "Shield", "Ice crystal" },
		};
		for (int i = 0; i < 3; i++)
		{
			places[i] = SpriteObject(panel, "Button Place " + i, 48, -176 - 32 * i);
			moves[i] = Text(panel, "Move " + i, moveTexts[i]);
			moves[i].transform.localPosition = new Vector3(144, -176 - 32 * i, 0);
		}
		var description = Text(panel, "Description", "Fast and agile dragon.", "Tough wildcat with a motorbike.",
			"Gentle hound with a shield.", "Cool-headed ice warrior.");
		description.transform.localPosition = new Vector3(160, -112, 0);
		var question = Text(panel, "Question", "Play as this character?");
		question.transform.localPosition = new Vector3(160, -276, 0);
		var yes = Text(panel, "Yes", "Yes");
		var no = Text(panel, "No", "No");
		yes.transform.localPosition = new Vector3(160, -300, 0);
		no.transform.localPosition = new Vector3(160, -324, 0);
		var cursor = Cursor(panel);
		cursor.transform.localPosition = new Vector3(128, -300, 0);
		select.characterSprites = wheel;
		select.nameLabel = SpriteObject(menu, "Name Label", 320, -300);
		select.nameLabelSprites = System.Array.ConvertAll(names, n => Sprite("Name " + n));
		select.ring = new[] { SpriteObject(menu, "Ring Back", 320, -140), SpriteObject(menu, "Ring Front", 320, -220) };
		select.rightArrow = SpriteObject(menu, "Right Arrow", 480, -200);
		select.leftArrow = SpriteObject(menu, "Left Arrow", 160, -200);
		select.infoPanel = panel;
		select.characterIcon = Digit(panel, "Life Icon", 12);
		select.characterIcon.transform.localPosition = new Vector3(40, -72, 0);
		select.infoText = new[] { description, moves[0], moves[1], moves[2] };
		select.pfText = Text(Prefab("Character Select Label"), "Character Select Label");
		select.pfButton = Digit(Prefab("Character Select Glyph"), "Character Select Glyph", 14);
		select.buttonPlaceholders = places;
		select.cursor = cursor;
		select.highlight = SpriteObject(panel, "Highlight", 160, -300);
		select.confirmationLabels = new[] { yes.gameObject, no.gameObject };
		return menu;
	}
}
