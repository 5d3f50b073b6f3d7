// Templates (prefab contents) of the item containers and bonuses: item boxes, the floating box, the
// chest and its label, bike fuel, the shield orb a shield box sends to the player, the speed gate and the tags it makes
// the player drop, and the crystal-bonus counter of the HUD. Each adds its script with the inspector values, sounds,
// sprites and child prefabs it reads; hit boxes the scripts set in Start are theirs. The object given is the one
// Scenes.Place makes (SpriteRenderer with a placeholder sprite, Animator, layer 8).
using UnityEngine;
using static Build;

static partial class Templates
{
	const int UILayer = 5;   // the HUD's layer: its objects are placed in screen pixels (x 0..640, y 0..-360)

	// An item box: breaks when hit (attack, boost, explosion, shots) and gives what itemType says; the charms,
	// NO_PETALS, MORE_PETALS and ITEMS_TO_BOMBS change what is inside. The box's controller starts in "Box_Start",
	// which makes the box show its content's state on its first frame.
	static void ItemBox(GameObject g)
	{
		Add<global::ItemBox>(g, b =>
		{
			b.itemType = FPItemBoxTypes.BOX_CRYSTALS;
			b.solid = true;
			b.sfxItemBoxGet = Clip("sfxItemBoxGet");
			b.sfxGlass = Clip("sfxGlass");
			b.sfxShield = Clips("sfxShield", 5);   // indexed by shieldID: wood, earth, water, fire, metal
			b.sfxBombActivate = Clip("sfxBombActivate");
			b.sfxExplode = Clip("sfxExplode");
			b.sfxExplodeChain = Clips("sfxExplodeChain", 3);
			b.bgmPowerup = Clip("bgmPowerup", 20);  // as long as the 1200 frames of invincibility
			b.debrisSprites = Sprite("Box Glass");
		});
		g.GetComponent<Animator>().Play("Box_Start");
	}

	// The floating box: the same breaking, without the shield, invincibility and bomb contents.
	static void ItemFloatingBox(GameObject g) => Add<global::ItemFloatingBox>(g, b =>
	{
		b.itemType = FPItemFloatingBoxTypes.BOX_CRYSTALS;
		b.sfxItemFloatingBoxGet = Clip("sfxItemBoxGet");
		b.sfxGlass = Clip("sfxGlass");
		b.debrisSprites = Sprite("Box Glass");
	});

	// A chest: stand by it on the ground and press up. The item (a child sprite that rises from it and floats to the
	// player) is a crystal pouch by default; its label spells out labelMessage.
	static void ItemChest(GameObject g)
	{
		var item = Prefab("Chest Item");
		Add<SpriteRenderer>(item, r => r.sprite = Sprite("Chest Item"));
		Add<global::ItemChest>(g, c =>
		{
			c.chestType = FPItemChestTypes.CHEST_COMMON;
			c.contents = FPItemChestContent.CRYSTALS;
			c.powerupType = FPPowerup.NONE;
			c.item = Add<FPChildSprite>(item, s => s.zOffset = -0.1f);
			c.itemSprite = Sprite("Chest Crystals");
			// The label is built with the same text as labelMessage, so change both together.
			c.label = Label(Prefab("Chest Label"), "50 CRYSTALS");
			c.labelMessage = "50 CRYSTALS";
			c.solid = true;
			c.sfxOpen = Clip("sfxChestOpen");
			c.sfxItemGet = Clip("sfxItemGet");
			c.debrisSprites = Sprite("Chest Debris");
		});
	}

	// A label placed on its own spells out "ITEM".
	static void ItemLabel(GameObject g) => Label(g, "ITEM");

	// The name of what a chest gave, at the bottom middle of the screen (HUD layer): each letter scrambles for
	// letterSpawnTime frames, then shows; the label and its text go after 120 frames.
	static ItemLabel Label(GameObject g, string name)
	{
		// The text below goes on the same layer, so both are drawn with the HUD.
		g.layer = UILayer;
		// These are screen pixels: 320 is the middle of the 640 px width, and -296 is 64 above the
		// bottom edge at -360.
		g.transform.position = new Vector3(320, -296, -5);
		var text = Prefab("Item Label Text");
		text.layer = UILayer;
		Add<TextMesh>(text);
		return Add<global::ItemLabel>(g, l =>
		{
			l.itemText = text;
			l.itemName = name;
			l.letterSpawnTime = 10;
		});
	}

	// Fuel for Carol's bike: touching it puts Carol on her bike.
	static void ItemFuel(GameObject g) => Add<global::ItemFuel>(g, f => f.sfxCollect = Clip("sfxFuelGet"));

	// The orb a shield box sends to the player: it follows the player (faces the player: scale.x) until the shield
	// is gone or another orb takes its place. The box plays its "Wood".."Metal" state.
	static void ShieldOrb(GameObject g) => Add<global::ShieldOrb>(g, o => o.useScaling = true);

	// A speed gate: a ring of orbs spinning around an upright ellipse (child sprites), with a touch box the size of
	// the ring. Passing it flashes the orbs, plays the gate sound and the bonus jingle, and starts the player's bonus
	// bar (100, going down 0.2 a frame) that drops tags while the player runs; the gate shrinks away.
	static void SpeedGate(GameObject g)
	{
		// One count sizes both childOrbs and orbSprites, which keeps them the same length.
		const int orbs = 8;
		var orb = Prefab("Speed Gate Orb");
		orb.layer = g.layer;
		Add<SpriteRenderer>(orb, r => r.sprite = Sprite("Speed Gate Orb"));
		var child = Add<FPChildSprite>(orb);
		Add<global::SpeedGate>(g, s =>
		{
			s.gateWidth = 16;
			s.gateHeight = 64;
			s.childOrbs = new FPChildSprite[orbs];
			// Every slot holds the same child sprite prefab.
			for (int i = 0; i < orbs; i++) s.childOrbs[i] = child;
			s.orbSprites = Sprites("Speed Gate Orb", orbs);
			s.flashSprite = Sprite("Speed Gate Orb Flash");
			// Half sizes 16 and 64 match gateWidth and gateHeight, giving a 32 x 128 box.
			s.hbTouch = HitBox(-16, 64, 16, -64);
			s.sfxGate = Clip("sfxSpeedGate");
			s.bgmSpeedGate = Clip("bgmSpeedGate", 9);   // about as long as the bonus bar (500 frames)
		});
	}

	// A tag the player drops every 100 px while the bonus bar lasts; when it runs out the tags fly back as crystals.
	static void SpeedGateTag(GameObject g) => Add<global::SpeedGateTag>(g, t =>
	{
		t.sfxTag = Clip("sfxSpeedGateTag");
		t.sfxCrystalGet = Clip("sfxCrystalGet");
		t.tagLimitPerPlayer = 100;
	});

	// The HUD's crystal counter pop-up (a collected petal at full health, and the "HUD_Add" 1UP): it is placed in
	// screen pixels, so it is on the HUD layer.
	static void CrystalBonus(GameObject g)
	{
		// The layer is set before the script is added, as in Label.
		g.layer = UILayer;
		Add<global::CrystalBonus>(g, c => c.duration = 20);
	}
}
