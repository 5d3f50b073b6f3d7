// The templates (prefab contents) of the enemies and of the objects they spawn (MacerBall, PellerBomb, CocoonSegment)
// or work with (PlantBlockFallTrigger, LargeBell): health, the hit boxes they are hit on (hbWeakpoint) and block with
// (hbBlock), the boxes that hurt the player (hbAttack, hbSpike, hbLaser, hbTouch), speeds and ranges, the child sprite
// prefabs their Start instantiates, sprites, debris sprites and sounds. The object given is the one Scenes.Place
// makes (SpriteRenderer, Animator, layer 8); its position is the enemy's centre, so a walker on the floor (top -320)
// is placed at -320 + its halfHeight.
// Every AudioClip field gets a placeholder named "<Class> <field>", every AudioClip[] three of them (the scripts pick
// one at random), every RuntimeAnimatorController (the shots' animation) a named placeholder, and debrisSprites four.
// The enemies' shots are the pooled ProjectileBasic; they fire level (shotVelocityY 0): ProjectileBasic has no gravity
// of its own (only BlastCone sets one), so a rising shot would never come down on the player.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Build;

static partial class Templates
{
	// The script with what every enemy prefab holds, then set for the rest. size: halfWidth, halfHeight of the
	// FPBase360 ones (their terrain sensors).
	static T Enemy<T>(GameObject g, float health, FPHitBox weakpoint, Action<T> set = null, FPHitBox block = default,
		float halfWidth = 0, float halfHeight = 0) where T : MonoBehaviour
	{
		var script = g.AddComponent<T>();
		string name = typeof(T).Name;
		foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(AudioClip)) f.SetValue(script, Clip(name + " " + f.Name));
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(script, Clips(name + " " + f.Name, 3));
			else if (f.FieldType == typeof(RuntimeAnimatorController))
				f.SetValue(script, new RuntimeAnimatorController { name = name + " " + f.Name });
			else if (f.Name == "debrisSprites") f.SetValue(script, Sprites(name + " Debris", 4));
			else if (f.Name == "health") f.SetValue(script, health);
			else if (f.Name == "faction") f.SetValue(script, "Enemy");
			else if (f.Name == "hbWeakpoint") f.SetValue(script, weakpoint);
			else if (f.Name == "hbBlock") f.SetValue(script, block);
			else if (f.Name == "halfWidth") f.SetValue(script, halfWidth);
			else if (f.Name == "halfHeight") f.SetValue(script, halfHeight);
		}
		set?.Invoke(script);
		return script;
	}

	// A child sprite prefab (a part drawn over its parent and following it), which the enemy's Start instantiates.
	static FPChildSprite EnemyPart(string name, float x = 0, float y = 0, float z = 0)
	{
		var g = Prefab(name);
		g.layer = Scenes.TerrainLayer;
		Add<SpriteRenderer>(g, r => r.sprite = Sprite(name));
		Add<Animator>(g);
		return Add<FPChildSprite>(g, c => { c.xOffset = x; c.yOffset = y; c.zOffset = z; });
	}

	static FPChildSprite[] EnemyParts(string name, int count)
	{
		var part = EnemyPart(name);
		return Enumerable.Repeat(part, count).ToArray();
	}

	static void SolidBox(GameObject g, float width, float height)
	{
		g.tag = "Terrain Solid";
		Add<BoxCollider2D>(g, c => c.size = new Vector2(width, height));
	}

	// ---------- Turrets: they face the player and fire ProjectileBasic shots ----------

	// On the floor: every 100 frames a shot 32 px ahead, 16 px up.
	static void Turretus(GameObject g) => Enemy<global::Turretus>(g, 6, HitBox(-16, 16, 16, -16), t =>
	{
		t.shotVelocityX = 7;
		t.shotVelocityY = 0;
	});

	// Hovers (a figure eight 64 px wide) and fires two shots when the player is within 250 px and 20 px of its height.
	static void SpyTurretus(GameObject g) => Enemy<global::SpyTurretus>(g, 6, HitBox(-16, 16, 16, -16), t =>
	{
		t.patrolWidth = 64;
		t.patrolHeight = 16;
		t.patrolSpeedX = 2;
		t.patrolSpeedY = 0.5f;
		t.shotVelocityX = 7;
		t.shotVelocityY = 0;
	});

	// A tower on the floor (64 high): it turns every 50 frames and fires three shots; the head is its weak point, the
	// armoured base blocks.
	static void TowerCannon(GameObject g) => Enemy<global::TowerCannon>(g, 10, HitBox(-16, 32, 16, 0), t =>
	{
		t.shotVelocityX = 7;
		t.shotVelocityY = 0;
		t.shotsToFire = 3;
	}, HitBox(-20, 0, 20, -32), 16, 32);

	// A flame turret: every 90 frames it sprays shots along its angle and the opposite way for 45 frames. The head is
	// hit, the base (a child sprite below it) blocks. Placed 32 px over the floor: its head bobs down 10 px as it fires
	// and a shot closer than 12 px to the floor bursts at once.
	static void Torcher(GameObject g) => Enemy<global::Torcher>(g, 8, HitBox(-14, 14, 14, -6), t =>
	{
		t.shotVelocityX = 6;
		t.baseSprite = EnemyPart("Torcher Base", 0, -8);
		t.gunSprite = EnemyPart("Torcher Gun", 0, 4);
		t.headFrames = Sprites("Torcher Head", 4);
		t.baseFrames = Sprites("Torcher Base", 4);
		t.gunFrames = Sprites("Torcher Gun", 2);
	}, HitBox(-18, -6, 18, -16));

	// Bobs on its jet pack; its turret (above it, then below) lobs shots that fall (shotGravity) and burst after 60.
	static void BlastCone(GameObject g) => Enemy<global::BlastCone>(g, 8, HitBox(-16, 16, 16, -16), b =>
	{
		b.jetpackSprite = EnemyPart("BlastCone Jetpack", 0, 0, 0.01f);
		b.turretSprite = EnemyPart("BlastCone Turret", 0, 84);
	});

	// Flies to and fro over flyRange with four body segments trailing, and breathes shots down ahead of it.
	static void DrakeFly(GameObject g) => Enemy<global::DrakeFly>(g, 10, HitBox(-16, 16, 16, -16), d =>
	{
		d.flySpeed = 2;
		d.flyHeight = 16;
		d.flyRange = 160;
		d.body = EnemyParts("DrakeFly Body", 4);
		d.bodySpacing = 16;
		d.tailSprite = Sprite("DrakeFly Tail");
		d.shotVelocityX = 4;
		d.shotVelocityY = -3;
	});

	// A walker on two legs of four child sprites each, drawn from walkStep (its hips 80 px over its feet, so it is placed
	// 100 px over the floor): a step of 180 degrees every walkFrequency frames moves it 72 px, between minStep and
	// maxStep; it turns to face the player, and every stepsBeforeShooting steps fires a ChargeBeam from a foot. The
	// body is hit, the legs block.
	static void Flamingo(GameObject g) => Enemy<global::Flamingo>(g, 30, HitBox(-24, 16, 24, -16), f =>
	{
		f.walkSpeed = 6;
		f.walkFrequency = 30;
		f.minStep = -360;
		f.maxStep = 360;
		f.stepsBeforeShooting = 3;
		f.spriteYOffset = -8;
		f.shoulderSprite = EnemyPart("Flamingo Shoulder", 0, 0, -0.02f);
		f.frontLegSpriteA = EnemyPart("Flamingo Front Thigh", 0, 0, -0.01f);
		f.frontLegSpriteB = EnemyPart("Flamingo Front Knee", 0, 0, -0.01f);
		f.frontLegSpriteC = EnemyPart("Flamingo Front Shin", 0, 0, -0.01f);
		f.frontLegSpriteD = EnemyPart("Flamingo Front Foot", 0, 0, -0.01f);
		f.backLegSpriteA = EnemyPart("Flamingo Back Thigh", 0, 0, 0.01f);
		f.backLegSpriteB = EnemyPart("Flamingo Back Knee", 0, 0, 0.01f);
		f.backLegSpriteC = EnemyPart("Flamingo Back Shin", 0, 0, 0.01f);
		f.backLegSpriteD = EnemyPart("Flamingo Back Foot", 0, 0, 0.01f);
		f.frontLegSpriteDFrames = Sprites("Flamingo Front Foot", 3);
		f.backLegSpriteDFrames = Sprites("Flamingo Back Foot", 3);
	}, HitBox(-20, -16, 20, -90));

	// ---------- Hazards that hurt on contact ----------

	// Hangs under its anchor (where it is placed) by four segments (28 px each) and swings; its body hurts (0.5). Its
	// "Shooting" clip keys shootFlag at its end (ClipEnd), and the script drops a StingerBomb.
	static void Cocoon(GameObject g) => ClipEnd.Add(Enemy<global::Cocoon>(g, 8, HitBox(-16, 16, 16, -24), c =>
	{
		c.segments = 4;
		c.swingIntensity = 30;
		c.swingSpeed = 2;
		c.hbAttack = HitBox(-14, 14, 14, -22);
		var segment = Prefab("CocoonSegment");
		segment.layer = Scenes.TerrainLayer;
		Add<SpriteRenderer>(segment, r => r.sprite = Sprite("CocoonSegment"));
		Add<Animator>(segment);
		CocoonSegment(segment);
		c.pfSegment = segment.GetComponent<global::CocoonSegment>();
	}), "Shooting", "shootFlag");

	// A link of a Cocoon's chain (Cocoon instantiates them from its pfSegment; they register their own pool of 128).
	static void CocoonSegment(GameObject g) => Enemy<global::CocoonSegment>(g, 3, HitBox(-10, 10, 10, -10),
		s => s.destroyedSprite = Sprite("CocoonSegment Destroyed"));

	// Hops toward the player (12 up, 5 across), lands, opens and lashes its tongue 160 px ahead (0.5).
	static void WoodHopper(GameObject g) => Enemy<global::WoodHopper>(g, 6, HitBox(-16, 16, 16, -16), w =>
	{
		w.tongueSprite = EnemyPart("WoodHopper Tongue");
		w.tongueSpriteFrames = Sprites("WoodHopper Tongue", 3);
		w.hbAttack = HitBox(0, 8, 10, -8, false);   // its right edge follows the tongue
	}, default, 16, 16);

	// Levitates and swings a ball on a chain (two LineRenderers) about 94 px below it; the ball hurts (0.5).
	static void Pendurum(GameObject g) => Enemy<global::Pendurum>(g, 8, HitBox(-16, 16, 16, -16), p =>
	{
		p.patrolWidth = 48;
		p.patrolHeight = 8;
		p.patrolSpeedX = 1;
		p.patrolSpeedY = 3;
		p.childEye = EnemyPart("Pendurum Eye", 0, 0, -0.01f);
		p.childBall = EnemyPart("Pendurum Ball", 0, -94);
		p.ballDistance = 64;
		p.ballAmplitude = 60;
		p.ballSpeed = 2;
		p.lineBack = Chain("Pendurum Chain Back");
		p.lineFront = Chain("Pendurum Chain Front");
	});

	static LineRenderer Chain(string name)
	{
		var g = Prefab(name);
		return Add<LineRenderer>(g, l => l.SetWidth(12, 12));
	}

	// A ghost patrolling 64 px each way with eight orbs; every 100 frames the orbs snap in pairs around the player
	// (48 and 96 px above and below it) and fire four lasers (1 damage) that sweep through the player.
	static void Traumagotcha(GameObject g) => Enemy<global::Traumagotcha>(g, 10, HitBox(-20, 20, 20, -20), t =>
	{
		t.patrolWidth = 64;
		t.patrolHeight = 16;
		t.childOrb = EnemyParts("Traumagotcha Orb", 8);
		t.childLaser = EnemyParts("Traumagotcha Laser", 4);
		t.targetCoordinates = new[] { new Vector2(0, 48), new Vector2(0, -48), new Vector2(0, 96), new Vector2(0, -96) };
		t.hbLaser = t.targetCoordinates.Select(c => HitBox(-60, 10, 60, -10, false)).ToArray();
		t.orbSpriteOff = Sprite("Traumagotcha Orb Off");
		t.orbSpriteOn = Sprite("Traumagotcha Orb On");
	});

	// Swings a spiked ball (a MacerBall held on three chain links: it hurts, 1) and throws it as a bouncing MacerBall
	// that bursts after shotDuration frames.
	static void Macer(GameObject g) => Enemy<global::Macer>(g, 12, HitBox(-16, 16, 16, -16), m =>
	{
		m.shotVelocityX = 7;
		m.shotVelocityY = 6;
		m.shotDuration = 120;
		m.speed = 1;
		m.chainSprites = EnemyParts("Macer Chain", 3);
		var ball = Prefab("MacerBall");
		ball.layer = Scenes.TerrainLayer;
		Add<SpriteRenderer>(ball, r => r.sprite = Sprite("MacerBall"));
		Add<Animator>(ball);
		MacerBall(ball);
		m.spikeballSprite = ball.GetComponent<global::MacerBall>();
	});

	// The thrown ball: it bounces 10 px/frame up off the floor, back off walls, hurts on its block box (1) and bursts
	// into an Explosion when explodeTimer runs out. It cannot be killed: attacks only bounce off it (hbBlock).
	static void MacerBall(GameObject g) => Enemy<global::MacerBall>(g, 5, HitBox(-12, 12, 12, -12, false), b =>
	{
		b.explodeType = FPExplodeType.EXPLOSION;
		b.gravityStrength = -0.375f;
		b.soundRange = 64;
	}, HitBox(-12, 12, 12, -12), 12, 12);

	// Buried (its block box up) until the player comes within detectRange, then it bursts 64 px out of the ground,
	// walks after the player, turns into a jump at walls, and hurts on contact (0.5).
	static void Keon(GameObject g) => Enemy<global::Keon>(g, 4, HitBox(-12, 14, 12, -16), k =>
	{
		k.detectRange = new Vector2(160, 96);
		k.hbAttack = HitBox(-12, 12, 12, -16);
		k.digSprite = Sprite("Keon Dig");
		k.wallOffset = -4;
	}, HitBox(-16, 8, 16, -16), 12, 16);

	// Patrols 64 px each way; when the player is below it (48 px across) it drops spike first (0.5), lands, and opens
	// its jaws (the two child halves) to bite (0.5) on both sides.
	static void Jawdrop(GameObject g) => Enemy<global::Jawdrop>(g, 10, HitBox(-16, 16, 16, -16), j =>
	{
		j.spriteFront = Sprite("Jawdrop Front");
		j.spriteLeft = Sprite("Jawdrop Left");
		j.spriteRight = Sprite("Jawdrop Right");
		j.spriteTaunt = Sprite("Jawdrop Taunt");
		j.childLeft = EnemyPart("Jawdrop Jaw Left", -16);
		j.childRight = EnemyPart("Jawdrop Jaw Right", 16);
		j.patrolWidth = 64;
		j.patrolVelocity = 1;
		j.triggerRangeX = 48;
		j.triggerRangeY = 400;
		j.hbAttack = HitBox(-64, 16, 64, -24, false);
		j.hbSpike = HitBox(-16, -8, 16, -28, false);
	}, HitBox(-20, 80, 20, 20), 20, 24);

	// Flies 70 px over the player (2 px/frame) and every shootDelay frames drops a cluster of ten PellerBombs.
	static void Peller(GameObject g) => Enemy<global::Peller>(g, 6, HitBox(-16, 16, 16, -16), p =>
	{
		p.moveSpeed = 2;
		p.shootDelay = 120;
	}, default, 16, 16);

	// A bomb that bounces on terrain (ignoreTerrain: it does not burst on touching it) and bursts when its timer ends:
	// its touch box is on for that last frame and the 3 frames of the burst (1 damage), or when it meets the player.
	static void PellerBomb(GameObject g) => Add<global::PellerBomb>(g, b =>
	{
		b.faction = "Enemy";
		b.explodeType = FPExplodeType.EXPLOSION;
		b.gravityStrength = -0.375f;
		b.ignoreTerrain = true;
		b.hbTouch = HitBox(-12, 12, 12, -12, false);
		b.soundRange = 64;
		b.sfxBounce = Clip("PellerBomb sfxBounce");
		b.sfxExplode = Clips("PellerBomb sfxExplode", 3);
		b.halfWidth = 8;
		b.halfHeight = 8;
	});

	// Placed where it lands: when the player comes within spawnRange it crashes down from 600 px up (warned), bounces,
	// and rolls along the floor (4 px/frame) in flames (0.5) that water puts out.
	static void MeteorRoller(GameObject g) => Enemy<global::MeteorRoller>(g, 10, HitBox(-24, 24, 24, -24, false), m =>
	{
		m.flameSpriteA = EnemyPart("MeteorRoller Flame A", -30, 0, 0.01f);
		m.flameSpriteB = EnemyPart("MeteorRoller Flame B", 0, 0, -0.01f);
		m.spawnRange = new Vector2(240, 200);
		m.crashVelocity = new Vector2(3, 6);
		m.hbAttack = HitBox(-28, 24, 28, -24, false);
	}, default, 24, 24);

	// Hidden in the ground (placed pointing up, angle 90): when the player enters its range it digs out along
	// targetAngle (turning every timeBeforeAngleChange), spins its saw blade (0.2 a hit, hit after hit) for 60 frames
	// and retreats. The blade blocks; the face behind it is hit.
	static void LineCutter(GameObject g) => Enemy<global::LineCutter>(g, 8, HitBox(-12, 12, 12, -12), l =>
	{
		l.angle = 90;
		l.detectionRange = new Vector2(96, 96);
		l.detectionOffset = new Vector2(0, 64);
		l.bladeSprites = new[] { Sprite("LineCutter"), Sprite("LineCutter Saw") };
		l.targetAngle = new float[] { 90, 90, 60 };
		l.timeBeforeAngleChange = 48;
		l.duration = 96;
		l.faceSprite = EnemyPart("LineCutter Face", 0, 0, -0.01f);
		l.tailSprites = EnemyParts("LineCutter Tail", 4);
		l.digSprite = Sprite("LineCutter Dig");
	}, HitBox(-20, 20, 20, -20));

	// ---------- Others ----------

	// A block that pops out (solid, hittable) and hides with FPStage.platformTimer (180 frames a cycle).
	static void Saga(GameObject g)
	{
		SolidBox(g, 32, 32);
		Enemy<global::Saga>(g, 3, HitBox(-16, 16, 16, -16));
	}

	// A solid plant block that one hit (or a LineCutter's blade) bursts into leaves; with a fall trigger (the last
	// PlantBlockFallTrigger placed before it) it drops fallDistance when the player walks into the trigger.
	static void PlantBlock(GameObject g)
	{
		SolidBox(g, 32, 32);
		var trigger = UnityEngine.Object.FindObjectsOfType(typeof(global::PlantBlockFallTrigger)).LastOrDefault();
		Enemy<global::PlantBlock>(g, 1, HitBox(-16, 16, 16, -16), p =>
		{
			p.leafSprite = Sprite("PlantBlock Leaf");
			p.fallTrigger = (global::PlantBlockFallTrigger)trigger;
			p.fallDistance = -64;
		});
	}

	static void PlantBlockFallTrigger(GameObject g) => Add<global::PlantBlockFallTrigger>(g, t =>
	{
		t.range = new Vector2(48, 64);
		t.sfxTrigger = Clip("PlantBlockFallTrigger sfxTrigger");
	});

	// Hangs from its pivot (where it is placed), the bell 80-160 px below it: hits swing it, the first releases its
	// crystals there; it cannot be destroyed (its health is held at 0).
	static void LargeBell(GameObject g) => Enemy<global::LargeBell>(g, 0, HitBox(-40, -80, 40, -160), b =>
	{
		b.useRotation = true;
		b.containsCrystals = true;
	});
}
