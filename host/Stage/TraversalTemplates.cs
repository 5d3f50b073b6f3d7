// Templates (prefab contents) of the traversal and water gimmicks and of the camera and background helpers
// that a stage places. Each adds its script with the inspector values, hit boxes, sounds, sprites and child
// objects it reads; the hit boxes a script makes in Start (ladder top, bar edges, switcher box) are its own. The
// object given is the one Scenes.Place makes (SpriteRenderer with a placeholder sprite, Animator, layer 8).
// Sizes fit the test stage and the players' boxes (hbTouch 24 wide, from 32 below the centre to 24 above it):
//   FPLadderTrigger@1250,-320   a ladder from the floor up to the one-way platform (top y=-212)
//   FPBarTrigger@300,-160       a bar to jump to and shimmy along; BarLift@300,-160 a handle that rides to the right
//   Chair@300,-304              a chair on the floor: crouch on it (or idle 300 frames) to sit
//   PlaneSwitcher@300,-288      passing it rightwards puts the player on plane B, leftwards on plane A (the stage's
//                               terrain is all on plane A, layer 8: on plane B the player falls through it)
//   FPWaterSurface@300,-240     water over the whole stage below y=-240 (the script follows the camera sideways)
//   WaterFountain@300,-208 with WaterFountainBase@300,-320: a jet from the floor that lifts the player
//   FPCameraHotspot@900,-200    a one-screen arena (x 580..1220): the camera's bounds while the player is inside
//   IceBlock@400,-288           a solid block of ice, 64 wide, that sparkles while near the view
using UnityEngine;
using static Build;

static partial class Templates
{
	/// <summary>
	/// GameObject.Find returns null until the stage camera exists, and GetComponent then throws, so
	/// call this only after Common.
	/// </summary>
	static FPCamera StageCameraOf() => GameObject.Find("Stage Camera").GetComponent<FPCamera>();

	// An object drawn as a mesh: a prefab holds a MeshFilter and a MeshRenderer instead of the SpriteRenderer.
	static void MeshInsteadOfSprite(GameObject g, int sortingOrder)
	{
		// The SpriteRenderer is disabled, not removed, so the object keeps the renderer
		// Scenes.Place gave it but draws only the mesh.
		g.GetComponent<SpriteRenderer>().enabled = false;
		Add<MeshFilter>(g);
		// Water uses 10 and Distortion 12, so the haze draws over the water.
		Add<MeshRenderer>(g, r => r.sortingOrder = sortingOrder);
	}

	// ---- Traversal and water ----

	// A ladder 16 wide and 108 tall from the object up: up while touching it climbs (State_LadderClimb, climbingSpeed);
	// past its top the player steps off onto what is there; down while standing on its top climbs down.
	static void FPLadderTrigger(GameObject g) =>
		Add<global::FPLadderTrigger>(g, l => l.ladderDimensions = HitBox(-8, 108, 8, 0));

	// A bar 192 wide: falling onto it from below grabs it (State_Hanging) with the hands at the object's height; left
	// and right shimmy along it up to its ends, jump lets go. Its box reaches 24 below the bar so that a fall of up to
	// 24 px a frame still catches it.
	static void FPBarTrigger(GameObject g) => Add<global::FPBarTrigger>(g, b =>
	{
		// The box reaches 96 to each side, from 8 px above the object down to 24 below it.
		b.barDimensions = HitBox(-96, 8, 96, -24);
		b.allowSliding = true;
		b.sfxBar = Clip("sfxBar");
	});

	// A handle hanging from a wheel on a rail: grabbed like a bar, it rides 512 px right and 64 down (top speed
	// liftSpeed of the way a frame: 1/60, about 8.5 px), and goes back to its start when let go.
	static void BarLift(GameObject g)
	{
		// The wheel sits 32 above the handle, and the yOffset below must stay equal to this.
		var wheel = SpriteObject(g, "BarLift Wheel", 0, 32);
		wheel.layer = g.layer;
		Add<global::BarLift>(g, b =>
		{
			b.wheel = Add<FPChildSprite>(wheel, c => { c.yOffset = 32; c.zOffset = 0.1f; });
			b.endPoint = new Vector2(512, -64);
			b.liftSpeed = 1f / 60;
			// This is narrower than FPBarTrigger's: 32 px wide.
			b.barDimensions = HitBox(-16, 8, 16, -24);
			b.allowSliding = false;
			b.sfxBar = Clip("sfxBar");
		});
	}

	// A chair 32 wide standing on the floor (the object 16 above it): crouch on it, or stand idle on it for 300
	// frames, and the player sits ("Sit"), facing right.
	static void Chair(GameObject g) => Add<global::Chair>(g, c => c.hbTouch = HitBox(-16, 16, 16, -16));

	// A switcher 32 wide and 128 tall: the player's collisionLayer becomes plane A on its left half, plane B on its
	// right half (above and below the centre alike), so passing it rightwards moves to plane B, leftwards back to A.
	static void PlaneSwitcher(GameObject g) => Add<global::PlaneSwitcher>(g, s =>
	{
		// Chained assignments set top and bottom alike.
		s.topLeftPlane = s.bottomLeftPlane = PlaneLayerIDs.PLANE_A;
		s.topRightPlane = s.bottomRightPlane = PlaneLayerIDs.PLANE_B;
		s.xsize = 32;
		s.ysize = 128;
	});

	// The water's surface at the object's height, across the whole stage: going below it makes the player swim
	// (Action_SetWaterFlag: slower, lower jumps, State_Swimming once in the air), coming above it jumps out; each
	// crossing splashes (a Splash and a dip in the mesh's ripple simulation). The mesh: a 12 px light band, then the
	// deep colour; the ripples spread with tensionA on the neighbours and die out by tensionC each frame.
	static void FPWaterSurface(GameObject g)
	{
		MeshInsteadOfSprite(g, 10);
		Add<global::FPWaterSurface>(g, w =>
		{
			w.surfaceSize = 12;
			w.surfaceColor = new Color(0.6f, 0.85f, 1f, 0.6f);
			w.deepColor = new Color(0.1f, 0.3f, 0.6f, 0.5f);
			w.bufferSize = 4096;   // 8 px a cell: 32768 px of stage
			w.tensionA = 0.25f;
			w.tensionB = 1.5f;
			// Keeping 96% a frame, after 60 frames a ripple has 0.96^60, about 9%, of its height.
			w.tensionC = 0.96f;
			w.sfxSplash = Clip("sfxSplash");
		});
	}

	// The top of a water jet, bobbing 8 px (hoverSpeed degrees a frame); its box is the jet, 48 wide, from 16 above
	// the top to 112 below it. A player in it is lifted (velocity.y + fountainStrength a frame, up to
	// fountainMaxVelocity, against gravity 0.375) and sprays TinySplash; the jet's back half is drawn behind it.
	static void WaterFountain(GameObject g)
	{
		var back = SpriteObject(Prefab("WaterFountain Back"), "WaterFountain Back");
		Add<global::WaterFountain>(g, f =>
		{
			f.backSprite = Add<FPChildSprite>(back, c => c.zOffset = 1);
			// At 3 degrees a frame, one full bob takes 360 / 3 = 120 frames.
			f.hoverSpeed = 3;
			f.hoverHeight = 8;
			// Placed at y=-208, the box's bottom is at -208 - 112 = -320, the floor.
			f.hbTouch = HitBox(-24, 16, 24, -112);
			f.fountainStrength = 1;
			f.fountainMaxVelocity = 6;
			f.sfxSplash = Clip("sfxSplash");
		});
	}

	// The jet's spout on the floor: sprays a TinySplash every frame, 16 above it.
	static void WaterFountainBase(GameObject g) =>
		Add<global::WaterFountainBase>(g, b => b.spawnOffset = new Vector2(0, 16));

	// ---- Camera and background helpers ----

	// A one-screen area (640 x 360 around the object): while the player is inside, the camera's bounds are its edges
	// (newXboundaryL/R, newYboundaryT/B); on leaving, the stage's bounds come back.
	static void FPCameraHotspot(GameObject g) => Add<global::FPCameraHotspot>(g, h =>
	{
		// These are half sizes: at x=900 the area spans 580..1220, and 180 up and down.
		h.range = new Vector2(320, 180);
		h.left = h.right = h.top = h.bottom = true;
	});

	// Once the player is past the object (rightwards), every frame the camera's parallax planes after the first ease
	// (transitionSpeed a frame, times each plane's xFactor/yFactor) to scrolling on their own at scrollSpeed times
	// that factor: here 4 px a frame leftwards at factor 1. Back left of it, they keep the speed they have.
	static void BGScrollTrigger(GameObject g) => Add<global::BGScrollTrigger>(g, t =>
	{
		// The speed is multiplied by each plane's xFactor, so the hills drift 2 px a frame and the
		// sky 0.5.
		t.scrollSpeed = new Vector2(-4, 0);
		t.transitionSpeed = 0.05f;
		t.enterFromRight = false;
	});

	// Entering its range (128 wide, the stage's height) swaps two backdrops on the hills plane: the first, shown, is
	// hidden and the second shown.
	static void FPBackgroundTransition(GameObject g)
	{
		var shown = BackdropSprite(g, "Backdrop Before");
		var hidden = BackdropSprite(g, "Backdrop After");
		// The second backdrop starts inactive so only one shows until the swap.
		hidden.SetActive(false);
		Add<global::FPBackgroundTransition>(g, t =>
		{
			t.range = new Vector2(64, 400);
			t.spritesToHide = new[] { shown };
			t.spritesToShow = new[] { hidden };
		});
	}

	static GameObject BackdropSprite(GameObject near, string name)
	{
		// x is halved to match the hills plane's xFactor of 0.5, so an object at x=1000 puts its
		// backdrop at 500. -180 is half the plane's 360 px height.
		var b = SpriteObject(null, name, near.transform.position.x * 0.5f, -180);
		// The hills plane's mask picks this layer.
		b.layer = Scenes.BackgroundLayer;
		return b;
	}

	// A heat-haze strip drawn over the view (a mesh, sorting order 12): it keeps to the camera's left edge, drifting
	// left 2 px a frame over a 640 px repeat.
	static void Distortion(GameObject g)
	{
		MeshInsteadOfSprite(g, 12);
		Add<global::Distortion>(g, d => d.targetCamera = StageCameraOf());
	}

	// A twinkling star of the sky plane.
	static void BGStar(GameObject g)
	{
		g.layer = Scenes.SkyLayer;
		Add<global::BGStar>(g);
	}

	// A ship of the hills plane (scrollFactor 0.5, that plane's xFactor): when the player passes the object's x (up
	// to 200 past it), it starts just left of the view at the object's height and flies right 4 px a frame, and is
	// gone past the view's right edge. Always active: it is off the stage plane's view.
	static void BackgroundShip(GameObject g)
	{
		g.layer = Scenes.BackgroundLayer;
		Add<global::BackgroundShip>(g, s =>
		{
			s.targetCamera = StageCameraOf();
			s.flightSpeed = 4;
			// The activation x is fixed at placement.
			s.activationX = g.transform.position.x;
			s.originYPosition = g.transform.position.y;
			// This must equal the hills plane's xFactor in StageCamera, so change them together.
			s.scrollFactor = 0.5f;
			s.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		});
	}

	// A 3D model on the sky plane (a child mesh; the object's own sprite is off) that, while the stage runs, turns
	// 3 degrees every 3 frames (its timer counts frames, as every timer of the game) and blends a tenth of the way to
	// the next colour of colorList each turn: a new pair of colours every 30 frames.
	static void Background3D(GameObject g)
	{
		g.layer = Scenes.SkyLayer;
		g.GetComponent<SpriteRenderer>().enabled = false;
		var model = Child(g, "Background3D Model");
		model.layer = Scenes.SkyLayer;
		Add<MeshFilter>(model);
		Add<MeshRenderer>(model, r => r.material = new Material { name = "Background3D" });
		// The script goes on the model, the child that has the mesh, not on the object.
		Add<global::Background3D>(model, b => b.colorList = new[]
		{
			new Color(0.4f, 0.2f, 0.8f, 1f), new Color(0.2f, 0.6f, 0.9f, 1f), new Color(0.9f, 0.4f, 0.6f, 1f)
		});
	}

	// A block of ice: solid terrain 64 x 64 around the object that, while near the view, throws a Sparkle every 15
	// frames somewhere on it (every other one small).
	static void IceBlock(GameObject g)
	{
		// This is the same terrain setup as GimmickTerrain, with a 64 px box and no offset.
		g.tag = "Terrain Solid";
		Add<BoxCollider2D>(g, c => c.size = new Vector2(64, 64));
		Add<global::IceBlock>(g);
	}
}
