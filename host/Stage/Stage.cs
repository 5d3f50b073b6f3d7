// The "Stage" scene, as a stage scene file would hold it: the stage, the player spawn, camera, HUD, pause menu,
// terrain (a floor with a ledge, a one-way platform, a pit and walls), a checkpoint, a few items, gimmicks and enemies
// past the pit, the goal, and one instance of each pooled object type. Extra objects come from the command line:
// TYPE@X,Y places one object of class TYPE, and each :FIELD=VALUE after it sets a field of its script, as a scene file
// holds it (an enum by its name, a number, true or false).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Build;

static partial class Scenes
{
	public const int TerrainLayer = 8;
	public const float FloorTop = -320, StageEnd = 4000;
	static string[] extraObjects = new string[0];

	// Every type spawned from a pool by the player's moves, the HUD, items and enemies, or iterated by DamageCheck.
	static readonly string[] pooled =
	{
		"Sparkle", "Spark", "WhiteBurst", "SmokeBlast", "Splash", "TinySplash", "Debris", "Dust", "Explosion", "FallingLeaf",
		"Glass", "GuardFlash", "Heart", "CrystalBonus", "BoostExplosion", "BoostFlame", "BoostFlameTrail", "CarolSpin",
		"HitSpark", "HitBlock", "ShieldHit", "Shade", "ShadeTrail", "LinePulse", "InvincibilityStar", "IceFloor",
		"BoostFireball", "CarolJumpDisc", "MillaShield", "MillaCube", "MillaMasterCube", "NeeraFreeze", "ProjectileBasic",
		"ItemCrystal", "ItemPetal", "ItemStarCard", "MacerBall", "PellerBomb", "MeteorRoller",
		"ShieldOrb", "SpeedGateTag", "SmallShockwave", "ProtoPincerBall",
		"StingerBomb", "Warning", "ChargeBeam", "DelaySpark"
	};

	static void Stage()
	{
		Common(FPTransitionTypes.TITLECARD, Clip("bgmStage"));
		StageCamera();
		Add<FPStage>(Child(null, "Stage"), s =>
		{
			s.stageName = "Test Stage";
			s.stageID = 0;
			s.targetTimeInSeconds = 120;
			s.disablePausing = true;   // until the title card ends (FPScreenTransition)
			s.playerList = Players.Build();
		});
		Add<PlayerSpawnPoint>(Child(null, "Player Spawn", 100, FloorTop + 32), p =>
		{
			p.playerName = "Player 1";
			p.characterMusic = new[] { Clip("bgmLilac"), Clip("bgmCarol"), Clip("bgmMilla"), Clip("bgmNeera"), Clip("bgmCarol") };
		});
		StageUI.Build();
		Terrain();
		foreach (var type in pooled) Place(type, -500, 500);
		Place("FPBreakable", -1500, 500);   // solid: the other templates would land on it
		Place("FPCheckpoint", 1600, FloorTop + 32);
		// A few items, gimmicks and enemies past the pit.
		foreach (float x in new[] { 2600f, 2640f, 2680f }) Place("ItemCrystal", x, FloorTop + 32);
		Place("ItemBox", 2800, FloorTop + 24);
		Place("Spring", 3000, FloorTop + 8);
		Place("Turretus", 3300, FloorTop + 16);
		Place("WoodHopper", 3500, FloorTop + 16);
		Place("ItemPetal", 3650, FloorTop + 32);
		Place("ItemStarCard", 3800, FloorTop + 48);
		foreach (var arg in extraObjects)
		{
			var fields = arg.Split(':');
			var parts = fields[0].Split('@', ',');
			var g = Place(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
			var script = g.GetComponent(typeof(FPStage).Assembly.GetType(parts[0]));
			foreach (var pair in fields.Skip(1).Select(f => f.Split('=')))
			{
				var field = script.GetType().GetField(pair[0]) ?? throw new ArgumentException(parts[0] + " has no field " + pair[0]);
				field.SetValue(script, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1])
					: Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
			}
		}
	}

	static void Terrain()
	{
		Box("Wall Left", "Terrain Solid", -32, 0, 64, 1200);
		Box("Floor A", "Terrain Solid", 1000, FloorTop - 64, 2000, 128);
		Box("Ledge", "Terrain Solid", 900, FloorTop + 32, 200, 64);
		Box("Platform", "Terrain Platform", 1250, FloorTop + 100, 150, 16);
		Box("Floor B", "Terrain Solid", 3100, FloorTop - 64, 1800, 128);   // the pit lies between 2000 and 2200
		Box("Wall Right", "Terrain Solid", StageEnd + 32, 0, 64, 1200);
	}

	static void Box(string name, string tag, float x, float y, float width, float height)
	{
		var g = Child(null, name, x, y);
		g.layer = TerrainLayer;
		g.tag = tag;
		Add<BoxCollider2D>(g, c => c.size = new Vector2(width, height));
	}

	// One stage object of a class at x,y: the template the host has for it (a Templates method named after the class,
	// given the object with a sprite and an animator), else the script with the values its own fields start with.
	public static GameObject Place(string type, float x, float y)
	{
		var script = typeof(FPStage).Assembly.GetType(type) ?? throw new ArgumentException("no class named " + type);
		var g = SpriteObject(null, type, x, y);
		g.layer = TerrainLayer;
		Add<Animator>(g);
		var template = typeof(Templates).GetMethod(type, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		if (template != null) template.Invoke(null, new object[] { g });
		else g.AddComponent(script);
		return g;
	}
}

// Templates of stage objects, one method per class (named after it): it adds the script and what it needs.
static partial class Templates
{
}
