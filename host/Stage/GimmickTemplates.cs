// Templates (prefab contents) of the gimmicks: the launchers that move the player and the platforms,
// destructibles and scripted terrain. Scenes.Place calls the one named after the class with an object that
// already has a SpriteRenderer, an Animator and layer 8; each adds its script with the values a prefab would hold.
// Objects that are terrain carry a BoxCollider2D on layer 8 tagged as their script expects: the player's sensors cast
// against it, and the script compares the player's colliderGround/colliderWall/colliderRoof with its own collider.
// Sizes are centred on the object unless said otherwise, so "on the floor" (top y=-320) means y = -320 + half height.
// Per-instance scene values (a spring's angle, a platform's path) keep the prefab's default here; a scene sets them.
using System.Linq;
using UnityEngine;
using static Build;

static partial class Templates
{
	// Terrain: the object's own box collider and its tag ("Terrain Solid" blocks from every side, "Terrain Platform" only
	// from above); x, y offset the box from the object's position (the pivot of what turns about an end).
	static void GimmickTerrain(GameObject g, string tag, float width, float height, float x = 0, float y = 0)
	{
		g.tag = tag;
		// The offset moves only the box. With width 192 and x 96 the box runs from the pivot to
		// 192 right of it, so turning the object swings the box about that end.
		Add<BoxCollider2D>(g, c => { c.size = new Vector2(width, height); c.offset = new Vector2(x, y); });
	}

	// What turns carries the angle of the scene into its transform (Unity's scene file holds both).
	static T GimmickTurned<T>(T o, float angle) where T : FPBaseObject
	{
		o.useRotation = true;
		o.angle = angle;
		// Setting the transform as well makes the box collider turn with the object.
		o.transform.rotation = Quaternion.Euler(0, 0, angle);
		return o;
	}

	// The scene object of type T that a placed object refers to: the last one placed before it, else a new one at x, y.
	static T GimmickPartner<T>(float x, float y) where T : Component =>
		(T)Object.FindObjectsOfType(typeof(T)).LastOrDefault() ?? Scenes.Place(typeof(T).Name, x, y).GetComponent<T>();

	// ---- Launchers and movers ----

	// A 32 x 16 spring, solid. Its angle picks the side that launches (0 up, 90 left, 180 down, 270 right) and turns its
	// box; on the floor an up spring sits at y=-312. 15 px/frame throws the player about 300 px up.
	static void Spring(GameObject g)
	{
		// On the floor: -320 + 16 / 2 = -312.
		GimmickTerrain(g, "Terrain Solid", 32, 16);
		GimmickTurned(Add<global::Spring>(g, s =>
		{
			s.springFrames = Sprites("Spring", 6);
			s.springStrength = 15;
			s.sfxLauncher = Clip("sfxSpring");
		}), 0);
	}

	// A 128 px board on a pivot: a landing on its right end (facing right) dips it, and its spring back throws the
	// rider up to 17 px/frame. Stands on the floor at y=-300.
	static void SpringBoard(GameObject g)
	{
		GimmickTerrain(g, "Terrain Platform", 128, 8);
		GimmickTurned(Add<global::SpringBoard>(g, s => s.direction = FPDirection.FACING_RIGHT), 0);
	}

	// A 96 x 8 boost pad (tilt it with angle for a ramp): it guards the player and drives them on at twice launchSpeed
	// (16 px/frame). Lies on the floor at y=-316.
	static void BoostRamp(GameObject g)
	{
		GimmickTerrain(g, "Terrain Solid", 96, 8);
		GimmickTurned(Add<global::BoostRamp>(g, r =>
		{
			r.launchSpeed = 8;
			r.sfxBoost = Clip("sfxBoost");
		}), 0);
	}

	// A ring that throws the player along its angle (0 = right, 90 = up) at 16 px/frame for 20 frames.
	static void BoostRing(GameObject g) => GimmickTurned(Add<global::BoostRing>(g, r =>
	{
		r.hbTouch = HitBox(-24, 24, 24, -24);
		r.launchSpeed = 16;
		r.duration = 20;
		r.sfxBoost = Clip("sfxBoost");
	}), 0);

	// An updraft 192 wide rising 320 px from its position (place it on the floor, y=-320): airborne players in it
	// rise at up to 6 px/frame; leaves blow up through it.
	static void WindCollider(GameObject g) => Add<global::WindCollider>(g, w =>
	{
		// The box reaches 96 px to each side and 320 px up from the object's position, so one
		// placed at y=-320 reaches y=0.
		w.hbTouch = HitBox(-96, 320, 96, 0);
		w.pushSpeed = new Vector2(0, 6);
		w.debrisSprites = Sprites("Wind Leaf", 3);
	});

	// A flower that spins by itself and faster when the player runs or flies through it (no collider: it is scenery).
	static void SpinningFlower(GameObject g) => Add<global::SpinningFlower>(g, f =>
	{
		f.useRotation = true;
		f.hbTouch = HitBox(-24, 24, 24, -24);
	});

	// A tree with wires: a player flying past it faster than 2 px/frame is caught and swung round in a ball; jump lets
	// go. The wires are four leafy sprites it instantiates, shown during the swing. It reaches from y-32 to y+160.
	static void WireTree(GameObject g)
	{
		var wire = Prefab("Wire Leaves");
		wire.layer = g.layer;
		Add<SpriteRenderer>(wire, r => r.sprite = Sprite("Wire Leaves"));
		Add<global::WireTree>(g, t =>
		{
			t.wireSprites = new[] { wire, wire, wire, wire };
			t.leafSprite = Sprite("Leaf");
			t.hbTouch = HitBox(-16, 160, 16, -32);
		});
	}

	// A J pipe: the mouth on the left (its run's centre line 64 below the object) takes a player walking or rolling in,
	// carries them right at 18 px/frame, round a quarter turn of radius 64 and up, and shoots them out of the top
	// (x+64) at 18 px/frame; a player falling back into the top comes out of the mouth going left. Placed at y=-224,
	// the mouth is at floor level.
	static void PipeTunnel(GameObject g) => Add<global::PipeTunnel>(g, p =>
	{
		// The mouth's box spans y -32..-96, centred 64 below the object. The exit box below spans
		// x 48..80, centred on +64.
		p.hbPipeEntry = HitBox(-160, -32, -128, -96);
		p.hbPipeExit = HitBox(48, 96, 80, 64);
		p.entryAngle = 0;      // travel into the mouth: right
		p.exitAngle = 270;     // travel out of the top: up (the code moves along exitAngle + 180)
		p.curveRadius = 64;
		p.curveLength = 90;    // degrees of the curve
		p.sfxEntry = Clip("sfxPipeEntry");
		p.sfxExit = Clip("sfxPipeExit");
	});

	// A 128 px square zone that moves whoever is in it 3 px/frame to the right (a conveyor, a current).
	static void FPPusher(GameObject g) => Add<global::FPPusher>(g, p =>
	{
		p.hbTouch = HitBox(-64, 64, 64, -64);
		p.pushVelocity = new Vector2(3, 0);
	});

	// ---- Platforms, destructibles and scripted terrain ----

	// A 128 x 16 one-way platform that swings 96 px to each side of where it is placed, a round trip every 180 frames
	// (FPStage.platformTimer x platformSpeed degrees). A scene picks CIRCULAR or PENDULUM, the amplitudes, or tag
	// "Terrain Solid" for a block the player cannot pass through (its hbSolid is then its box).
	static void FPMovingPlatform(GameObject g)
	{
		GimmickTerrain(g, "Terrain Platform", 128, 16);
		Add<global::FPMovingPlatform>(g, p =>
		{
			p.platformType = FPPlatformTypes.LINEAR;
			p.amplitudeX = 96;
			p.amplitudeY = 0;
			// At 2 degrees a frame, a round trip takes 360 / 2 = 180 frames.
			p.platformSpeed = 2;
		});
	}

	// A 192 px girder on a pivot that tips toward the rider's side, up to 30 degrees.
	static void GirderSeesaw(GameObject g)
	{
		GimmickTerrain(g, "Terrain Platform", 192, 16);
		GimmickTurned(Add<global::GirderSeesaw>(g, s => s.maxAngle = 30), 0);
	}

	// A 96 x 16 one-way platform that lights up under the player and turns over (180 degrees, 5 a frame) when they
	// step off; while it turns it is "Terrain None".
	static void FlipPlatform(GameObject g)
	{
		GimmickTerrain(g, "Terrain Platform", 96, 16);
		GimmickTurned(Add<global::FlipPlatform>(g, f =>
		{
			f.direction = FPDirection.FACING_RIGHT;
			f.inactiveSprite = Sprite("FlipPlatform");
			f.activeSprite = Sprite("FlipPlatform Active");
			f.sfxPress = Clip("sfxFlipPress");
			f.sfxRotate = Clip("sfxFlipRotate");
			f.sfxRotateStop = Clip("sfxFlipStop");
		}), 0);
	}

	// A 256 x 16 train car (one-way on top). It waits out of sight until a player is within 600 px of where it is
	// placed, then runs right from there at 6 px/frame for 1400 px, carrying riders, hidden after 1200, and comes again
	// 60 frames later. It must stay active while parked out of the camera's range.
	static void MovingTrain(GameObject g)
	{
		GimmickTerrain(g, "Terrain Platform", 256, 16);
		// The triggers are fixed from where the train is placed. At x=3000 it wakes for a player
		// in 2400..3600, shows at 3000 and hides at 4200.
		float x = g.transform.position.x;
		Add<global::MovingTrain>(g, t =>
		{
			t.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			t.moveSpeed = 6;
			t.distanceToTravel = 1400;
			t.triggerStartX = x - 600;
			t.triggerEndX = x + 600;
			t.triggerShowX = x;
			t.triggerHideX = x + 1200;
			t.respawnDelay = 60;
			t.playSounds = true;
		});
	}

	// A rope bridge of 12 planks (16 px, one-way) spanning 192 px, that sags up to 16 px under the player, the planks
	// bending (4 frames) where they are stepped on. Over the pit: BridgeSpawner@2100,-328.
	static void BridgeSpawner(GameObject g)
	{
		var plank = Prefab("Bridge Plank");
		plank.layer = g.layer;
		plank.tag = "Terrain Platform";
		Add<SpriteRenderer>(plank, r => r.sprite = Sprite("Bridge Plank"));
		// Each plank is a one-way 16 px box, and all 12 segments below refer to this one plank.
		Add<BoxCollider2D>(plank, c => c.size = new Vector2(16, 16));
		var segment = Add<FPChildSprite>(plank);
		Add<global::BridgeSpawner>(g, b =>
		{
			b.segments = Enumerable.Repeat(segment, 12).ToArray();
			b.width = 88;
			b.maxTension = 16;
			b.animateOnStep = true;
			b.frames = Sprites("Bridge Plank", 4);
		});
	}

	// A 64 x 16 floor of bones that rattles for 20 frames when a player lands on it.
	static void BoneFloor(GameObject g)
	{
		GimmickTerrain(g, "Terrain Solid", 64, 16);
		Add<global::BoneFloor>(g, b =>
		{
			// The box is 64 wide and runs from 8 below the centre to 16 above, reaching 8 px over
			// the floor's top edge (+8).
			b.hbCollision = HitBox(-32, 16, 32, -8);
			b.sfxBone = Clip("sfxBone");
		});
	}

	// A 64 x 256 column hung 256 px above where it lands (place it at y=64 to land on the floor). 60 frames after its
	// trigger goes off it falls at 16 px/frame, smashing FPBreakables and crushing a player under it, and shakes the
	// screen as it lands. The trigger is the last FallingColumnTrigger placed before it, else one of its own 256 px to
	// the left. Its Warning goes up only if the stage has the Warning pool.
	static void FallingColumn(GameObject g)
	{
		// Placed at y=64, its bottom is at 64 - 128 = -64. The 256 px fall brings it to -320, the
		// floor.
		GimmickTerrain(g, "Terrain Solid", 64, 256);
		// The trigger is found or made before this column's own script is added.
		var trigger = GimmickPartner<global::FallingColumnTrigger>(g.transform.position.x - 256, g.transform.position.y);
		Add<global::FallingColumn>(g, c =>
		{
			c.activationMode = FPActivationMode.ALWAYS_ACTIVE;   // it lands back to XY_RANGE
			c.parentObject = trigger;
			c.targetCamera = GameObject.Find("Stage Camera").GetComponent<FPCamera>();
			// The value is negative because the fall is downward.
			c.fallDistance = -256;
			c.hbSolid = HitBox(-32, 128, 32, -128);
			// This is decided when the column is placed, so a Warning pool placed after it is not
			// seen.
			c.giveWarning = Object.FindObjectsOfType(typeof(Warning)).Length > 0;
			c.warningDuration = 60;
			c.sfxAlarm = Clip("sfxAlarm");
			c.sfxBreakTerrain = Clips("sfxBreakTerrain", 3);
			c.sfxHitGround = Clip("sfxColumnLand");
		});
	}

	// Goes off when a player walks through the 200 px to the right of where it is placed: an alarm that rises off
	// screen while it times the columns. It must stay active for that.
	static void FallingColumnTrigger(GameObject g) => Add<global::FallingColumnTrigger>(g, t =>
	{
		t.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// The trigger's x is fixed at placement, and its zone runs right from it.
		t.triggerXPosition = g.transform.position.x;
		t.sfxTrigger = Clip("sfxColumnTrigger");
	});

	// A 192 x 16 bridge, solid, pivoting about its left end: it stands raised (angle 90, a wall 192 high) and swings
	// down flat (angleChange -90) when its lever is pulled, and back up the next time. Its lever is the last
	// DrawbridgeLever placed before it, else one of its own 160 px left of it and 160 up (the player's reach from the
	// floor). On the floor at y=-328 it lowers to lie on it; at x=2000 it spans the pit.
	static void Drawbridge(GameObject g)
	{
		// At angle 90 the box stands 192 high above the pivot. The change of -90 brings it to 0,
		// flat to the right.
		GimmickTerrain(g, "Terrain Solid", 192, 16, 96, 0);
		// The lever goes 160 left and 160 up of the bridge's pivot, unless one was placed earlier.
		var lever = GimmickPartner<global::DrawbridgeLever>(g.transform.position.x - 160, g.transform.position.y + 160);
		GimmickTurned(Add<global::Drawbridge>(g, d =>
		{
			d.parentLever = lever;
			d.angleChange = -90;
			d.sfxMove = Clip("sfxDrawbridgeMove");
			d.sfxStop = Clip("sfxDrawbridgeStop");
		}), 90);
	}

	// A 48 px bar to hang from (jump up past it, it is caught on the way down): the weight pulls it 40 px down, which
	// works its Drawbridge; it rises back when let go.
	static void DrawbridgeLever(GameObject g) => Add<global::DrawbridgeLever>(g, l =>
	{
		l.barDimensions = HitBox(-24, 8, 24, -8);
		l.sfxBar = Clip("sfxBar");
	});

	// A 192 px log standing on its pivot (angle 90: a trunk 32 wide just left of it, solid). A player on the ground who
	// touches it fells it: it becomes a one-way deck (the top of the lying log, 48 above the pivot) and falls to the
	// right to lie flat (endAngle 0). Stands on the floor at y=-320.
	static void FallingLog(GameObject g)
	{
		// Lying flat, the box spans x 0..192 and y 0..32 from the pivot. At angle 90 it turns to x
		// -32..0, y 0..192: the standing trunk.
		GimmickTerrain(g, "Terrain Solid", 192, 32, 96, 16);
		GimmickTurned(Add<global::FallingLog>(g, l =>
		{
			l.direction = FPDirection.FACING_RIGHT;
			// In the log's own axes, the touch box runs along its length from 8 below to 40 above,
			// 8 px beyond the 32 px box on each side.
			l.hbTouch = HitBox(0, 40, 192, -8);
			l.endAngle = 0;
			l.sfxFall = Clip("sfxLogFall");
			l.sfxSlam = Clip("sfxLogSlam");
		}), 90);
	}

	// A 48 px ball that starts rolling right (8 px/frame) when a player comes within 240 x 160 of it, smashes the
	// FPBreakables in its way and drops out of the stage 1600 px on. The wire segments are for a scene that hangs it
	// on a wire (enableWire).
	static void ProtoPincerBall(GameObject g)
	{
		var wire = Prefab("Ball Wire");
		wire.layer = g.layer;
		Add<SpriteRenderer>(wire, r => r.sprite = Sprite("Ball Wire"));
		var sprite = SpriteObject(g, "Ball Sprite");
		// The end is read at placement: a ball placed at x=500 ends at 2100.
		float x = g.transform.position.x;
		Add<global::ProtoPincerBall>(g, b =>
		{
			b.childSprite = sprite.transform;
			// The touch box is 4 px wider on each side than the 24 px half size.
			b.hbTouch = HitBox(-28, 28, 28, -28);
			b.halfWidth = 24;
			b.halfHeight = 24;
			b.detectionRange = new Vector2(240, 160);
			b.startVelocity = new Vector2(8, 0);
			b.endX = x + 1600;
			// The same wire prefab fills all eight slots.
			b.wireSegment = Enumerable.Repeat(wire, 8).ToArray();
			b.sfxRolling = Clip("sfxBallRolling");
		});
	}

	// A 64 px block of rock, solid, that bursts into four pieces of debris when a boost, a roll or an explosion hits it.
	static void FPBreakable(GameObject g)
	{
		GimmickTerrain(g, "Terrain Solid", 64, 64);
		Add<global::FPBreakable>(g, b =>
		{
			// This matches the 64 x 64 collider.
			b.hbSolid = HitBox(-32, 32, 32, -32);
			b.sfxBreak = Clip("sfxBreakable");
			b.debrisSprites = Sprites("Breakable Debris", 4);
		});
	}

	// A 72 px block (its code makes its solid box 74 x 72) that a player walking into it pushes along the ground, and
	// that falls when pushed off an edge. On the floor at y=-284. (It does not move until FPCollision's PLATFORM_LEFT
	// and PLATFORM_RIGHT name the sides FPPushBlock means: the player's side is reversed there.)
	static void FPPushBlock(GameObject g)
	{
		GimmickTerrain(g, "Terrain Solid", 72, 72);
		Add<global::FPPushBlock>(g, b =>
		{
			// 36 each way makes the 72 px box, so on the floor its centre is at -320 + 36 = -284.
			b.halfWidth = 36;
			b.halfHeight = 36;
			b.sfxPush = Clip("sfxPushBlock");
			b.sfxSlam = Clip("sfxPushBlockSlam");
		});
	}

	// A bush that sways and sheds five leaves when a player goes through it faster than 2 px/frame.
	static void Bush(GameObject g) => Add<global::Bush>(g, b =>
	{
		b.useRotation = true;
		b.hbTouch = HitBox(-32, 32, 32, -32);
		b.leafSprite = Sprite("Leaf");
		b.sfxBush = Clip("sfxBush");
	});

	// A firefly that wanders over a range its position picks, playing its glow.
	static void Firefly(GameObject g) => Add<global::Firefly>(g);
}
