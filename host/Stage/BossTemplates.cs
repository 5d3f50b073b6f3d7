// The templates (prefab contents) of the bosses and of the hazards they and the enemies spawn:
// - ProtoPincer and the miniboss TriggerJoy, each with its boss HUD (FPBossHud, on the boss's own object), the parts
//   that are its weak point (BossWeakpoint children: ProtoPincer's eyes, TriggerJoy's cannon base) and the flash it
//   leaves when it blows up (a BossExplosion prefab it Instantiates);
// - the boss alert bar and text, the warning brackets (Warning), and the hazards StingerBomb, SmallShockwave,
//   ChargeBeam and DelaySpark. ProjectileBasic's template is in PlayerTemplates.cs, ClipEnd in EffectTemplates.cs, and
//   Enemy and EnemyPart (what every enemy prefab holds) in EnemyTemplates.cs.
// The object given is the one Scenes.Place makes (SpriteRenderer, Animator, layer 8).
using System.Linq;
using UnityEngine;
using static Build;

static partial class Templates
{
	// The crab robot boss, 200 HP (its ball speed, 10 + (200 - next flinch mark) x 0.05, counts down from 200), flinching
	// every 50. It is put in the middle of its arena, as a ball of 64 px radius on the floor (y -256 on the Stage), waits
	// 1440 px under that place until the player comes within 400 px, so it is kept active on the camera's x alone.
	// Its eyes, on top of its shell, take the hits: each is a BossWeakpoint with its own box, which passes what it takes
	// on to the boss. Its own hbWeakpoint (over the eyes) is
	// off: a kill through its own DamageCheck leaves it off the ground (onGround false) and its KO then drops it 20 px a
	// frame through the floor, while a kill passed on from the eyes finds it on the ground, as State_Death expects.
	// hbAttack is the shell that hurts in ball mode and the claws and kick (animation curves resize it in the game).
	// Its clips' events (ClipEvent): each step of "Walk" (Walk), the claw's snap in "LeftClaw" (32 px under its centre),
	// the bombs of "Slam".
	static void ProtoPincer(GameObject g)
	{
		Walk(g, "Walk");
		ClipEvent.Add(g, "LeftClaw", 0.5f, "Action_ClawSnap", -32);
		ClipEvent.Add(g, "Slam", 0.5f, "Action_Shockwave");
		Arena(g.transform.position, -320 - 160, 320 + 160);
		Enemy<global::ProtoPincer>(g, 200, HitBox(-40, 52, 40, 28, false), p =>
		{
			p.activationMode = FPActivationMode.X_RANGE;
			p.activationRange = new Vector2(480, 320);
			p.hbAttack = HitBox(-60, 60, 60, -60);
			p.leftBoundary = -320;
			p.rightBoundary = 320;
			p.desperationAttackHealth = 50;
			p.childLeftEye = Weakpoint(g, "ProtoPincer Left Eye", -24, 40, 200);
			p.childRightEye = Weakpoint(g, "ProtoPincer Right Eye", 24, 40, 200);
			p.deathExplosion = BossFlash();
		}, halfWidth: 60, halfHeight: 64);
		Add<FPBossHud>(g);
	}

	// The miniboss, a walker 336 px tall (it lands with its feet 168 px under its centre, where its landing smoke goes),
	// 200 HP, flinching every 50, jumping across its walk range below desperationAttackHealth. It ambushes the player at
	// the place it is put and then at its activation points, 600 and 1200 px further on at the same height, and fights
	// at the last one, over walkRange around it. Its torso and cannon are sprites; the cannon (low on its front, about
	// level with the player's middle on the floor) gives its shots their start and angle. The cannon base is its weak
	// point (its script runs no DamageCheck of its own, so its hbWeakpoint is left empty). It waits for the player far
	// out of the camera's range, so it is always active. The controller's speed parameter "AnimationSpeed" (see
	// AnimatorSpeedParameter) plays its walk and shooting states backwards.
	static void TriggerJoy(GameObject g)
	{
		var at = g.transform.position;
		Enemy<global::TriggerJoy>(g, 200, default, t =>
		{
			t.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			t.direction = FPDirection.FACING_RIGHT;
			t.walkRange = HitBox(-480, 0, 480, -168);
			t.desperationAttackHealth = 60;
			t.activationPoint = new[] { new Vector2(at.x + 600, at.y), new Vector2(at.x + 1200, at.y) };
			t.childTorso = SpriteObject(g, "TriggerJoy Torso", 0, 40);
			t.childCannon = SpriteObject(g, "TriggerJoy Cannon", 64, -120);
			t.childCannonBase = Weakpoint(g, "TriggerJoy Cannon Base", 24, -100, 200);
			t.deathExplosion = BossFlash();
		}, halfWidth: 48, halfHeight: 168);
		Add<FPBossHud>(g);
		Add<AnimatorSpeedParameter>(g, a => a.states = new[] { "Walking", "Shooting", "ShootingBack", "Taunt" });
		Walk(g, "Walking");
	}

	// The two events of a boss's walk clip: the stride, Movement(distance) (groundVel of distance x walk speed), then the
	// foot plant, Movement(0) (it stops; TriggerJoy's stamps and shakes; each turns at its boundary).
	static void Walk(GameObject g, string state)
	{
		ClipEvent.Add(g, state, 0.1f, "Movement", 4);
		ClipEvent.Add(g, state, 0.6f, "Movement", 0);
	}

	// The room a boss stage holds around ProtoPincer (the Stage scene has none): a roof 384 px over the floor, which its
	// ball must hit (its ball mode only turns down at a roof: rising, its vertical speed falls by 0.5 a frame to exactly 0
	// and is set back to full), and walls hanging from it down to 96 px over the floor, under which the player walks in
	// and the ball (128 px) cannot get out. left and right are the walls' inner faces from the boss's place.
	static void Arena(Vector3 at, float left, float right)
	{
		float floor = at.y - 64, top = floor + 384;
		void Solid(string name, float x0, float x1, float y0, float y1)
		{
			var box = Child(null, name, (x0 + x1) / 2, (y0 + y1) / 2);
			box.layer = Scenes.TerrainLayer;
			GimmickTerrain(box, "Terrain Solid", x1 - x0, y1 - y0);
		}
		Solid("ProtoPincer Arena Roof", at.x + left - 64, at.x + right + 64, top, top + 64);
		Solid("ProtoPincer Arena Left Wall", at.x + left - 64, at.x + left, floor + 96, top);
		Solid("ProtoPincer Arena Right Wall", at.x + right, at.x + right + 64, floor + 96, top);
	}

	// A part of a boss that takes its hits: a child sprite with an enemy body of its own (its box is the part's size).
	// Its position follows the boss's transform (allowFloatPositions), as the stage never moves it itself.
	static BossWeakpoint Weakpoint(GameObject boss, string name, float x, float y, float health)
	{
		var part = SpriteObject(boss, name, x, y);
		part.layer = boss.layer;
		return Add<BossWeakpoint>(part, w =>
		{
			w.health = health;
			w.faction = "Enemy";
			w.hbWeakpoint = HitBox(-16, 16, 16, -16);
			w.allowFloatPositions = true;
			w.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		});
	}

	// The screen-wide flash a boss leaves when it blows up (its deathExplosion prefab).
	static GameObject BossFlash()
	{
		var flash = Prefab("BossExplosion");
		Add<SpriteRenderer>(flash, r => r.sprite = Sprite("BossExplosion"));
		BossExplosion(flash);
		return flash;
	}

	// It grows from a line to the screen's height over `duration` frames, fades out, and is gone 50 frames later.
	static void BossExplosion(GameObject g) => Add<global::BossExplosion>(g, e =>
	{
		e.transparency = 1;
		e.duration = 40;
	});

	// The "boss alert" bar and text (pools of 1): each plays its clip and slides off to the right at its end.
	static void BossAlertBar(GameObject g) => Add<global::BossAlertBar>(g, b => b.activationMode = FPActivationMode.ALWAYS_ACTIVE);

	static void BossAlertText(GameObject g) => Add<global::BossAlertText>(g, b => b.activationMode = FPActivationMode.ALWAYS_ACTIVE);

	// Brackets around where something comes from off screen, drawn by a LineRenderer (the spawner sets size and sides).
	static void Warning(GameObject g)
	{
		Add<LineRenderer>(g);
		Add<global::Warning>(g, w => w.warningBoxIcon = Sprite("Warning"));
	}

	// A bomb that falls, sticks where it hits terrain, charges (its charge sprite fades in over it) and bursts into an
	// Explosion and two lines of SmallShockwaves running along the ground. Its box is only for Milla's shield to reflect.
	static void StingerBomb(GameObject g) => Add<global::StingerBomb>(g, b =>
	{
		b.gravityStrength = -0.5f;
		b.hbTouch = HitBox(-8, 8, 8, -8);
		b.chargeSprite = EnemyPart("StingerBomb Charge", 0, 0, -0.01f);
		HazardSounds(b, 64);
	});

	// A spark of a shock wave 13 px under its bomb's centre, reaching the player's feet on the floor (0.5 damage);
	// gone when its clip ends.
	static void SmallShockwave(GameObject g) =>
		ClipEnd.Add(Add<global::SmallShockwave>(g, s => s.hbTouch = HitBox(-12, 24, 12, -8)), "SmallShockwave", "animationFinished");

	// An orb that shrinks for 20 frames, then a beam (additive material) that grows 100 px long from it along its angle
	// and flies on at `speed` (1 damage), gone after 200 frames.
	static void ChargeBeam(GameObject g) => Add<global::ChargeBeam>(g, b =>
	{
		b.useScaling = true;
		b.speed = 8;
		b.hbTouch = HitBox(-8, 8, 8, -8);
		HazardSounds(b, 0);
	});

	// A spark that grows over launchDelay frames (0.5 damage to touch), then fires a ring of nine shots 40 degrees apart
	// turning from its aim at the player (ProjectileBasic of its faction, bursting into a WhiteBurst), one every 6
	// frames, and bursts.
	static void DelaySpark(GameObject g) => Add<global::DelaySpark>(g, d =>
	{
		d.useScaling = true;
		d.faction = "Enemy";
		d.launchDelay = 60;
		d.launchSpeed = 6;
		d.hbTouch = HitBox(-12, 12, 12, -12);
		d.childAnimator = new RuntimeAnimatorController { name = "DelaySpark Shot" };
		HazardSounds(d, 64);
	});

	// Every sound of a hazard is a placeholder named after its class and field; soundRange is how far off screen they play.
	static void HazardSounds(FPBaseObject o, float soundRange)
	{
		foreach (var f in o.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			f.SetValue(o, Clip(o.GetType().Name + " " + f.Name));
		o.GetType().GetField("soundRange")?.SetValue(o, soundRange);
	}
}

// What TriggerJoy's animator controller does that the Animator stand-in does not: its states listed here play at the
// speed the script sets in the float parameter "AnimationSpeed" (their speed multiplier; backwards below 0; 1 until
// it is set, the parameter's default), the others at speed 1.
class AnimatorSpeedParameter : MonoBehaviour
{
	public string parameter = "AnimationSpeed";
	public string[] states;
	Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();
		animator.SetFloat(parameter, 1);
	}

	void LateUpdate()
	{
		float speed = states.Contains(animator.currentState) ? animator.GetFloat(parameter) : 1;
		if (animator.speed != speed) animator.speed = speed;
	}
}
