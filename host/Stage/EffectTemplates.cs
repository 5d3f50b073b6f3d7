// The templates (prefab contents) of the pooled effects and of the crystal and petal items: each adds its script
// with the inspector values, hit boxes, sprites, sounds and child prefabs it reads. The object given is the one
// Scenes.Place makes (SpriteRenderer with a placeholder sprite, Animator, layer 8); FPStage clones it for the pool.
using System.Reflection;
using UnityEngine;
using static Build;

static partial class Templates
{
	// The effects that play one clip and go back to their pool when the clip sets their "finished" flag.
	static void Sparkle(GameObject g) => ClipEnd.Add(Add<global::Sparkle>(g), "Sparkle", "sparkleFinished");
	static void WhiteBurst(GameObject g) => ClipEnd.Add(Add<global::WhiteBurst>(g), "WhiteBurst", "animationFinished");
	static void Splash(GameObject g) => ClipEnd.Add(Add<global::Splash>(g), "Splash", "animationFinished");
	static void TinySplash(GameObject g) => ClipEnd.Add(Add<global::TinySplash>(g), "TinySplash", "animationFinished");
	static void HitSpark(GameObject g) => ClipEnd.Add(Add<global::HitSpark>(g), "HitSpark", "animationFinished");
	static void HitBlock(GameObject g) => ClipEnd.Add(Add<global::HitBlock>(g), "HitBlock", "animationFinished");
	static void Heart(GameObject g) => ClipEnd.Add(Add<global::Heart>(g), "Heart", "heartFinished");

	// Turned a quarter at random when it appears.
	static void SmokeBlast(GameObject g) =>
		ClipEnd.Add(Add<global::SmokeBlast>(g, s => s.useRotation = true), "SmokeBlast", "animationFinished");

	// Points along its flight; gone after `duration` frames.
	static void Spark(GameObject g) => Add<global::Spark>(g, s => s.useRotation = true);

	// A blast whose touch box breaks boxes and breakables, with four small puffs (child sprites) flying out of it.
	static void Explosion(GameObject g)
	{
		var puff = Prefab("Explosion Puff");
		puff.layer = g.layer;
		Add<SpriteRenderer>(puff, r => r.sprite = Sprite("ExplosionSmall"));
		Add<Animator>(puff);
		var child = Add<FPChildSprite>(puff);
		ClipEnd.Add(Add<global::Explosion>(g, e =>
		{
			e.hbTouch = HitBox(-32, 32, 32, -32);
			e.childParticles = new[] { child, child, child, child };
		}), "Explosion", "animationFinished");
	}

	// Falls and turns into a SmokeBlast on the ground (callers set its velocity, gravity and sprite).
	static void Debris(GameObject g) => Add<global::Debris>(g, d =>
	{
		d.gravityStrength = -0.7f;
		d.hbTouch = HitBox(-8, 8, 8, -8);
		d.debrisSprite = Sprite("Debris");
		d.playSound = true;
		d.sfxDebris = Clips("sfxDebris", 3);   // it picks index 1 or 2
	});

	// Falls and turns into Dust on the ground.
	static void Glass(GameObject g) => Add<global::Glass>(g, d =>
	{
		d.gravityStrength = -0.7f;
		d.hbTouch = HitBox(-8, 8, 8, -8);
		d.debrisSprite = Sprite("Glass");
	});

	// Sways down and fades out over its last 20 frames.
	static void FallingLeaf(GameObject g) => Add<global::FallingLeaf>(g, l =>
	{
		l.useRotation = true;
		l.duration = 100;
		l.floatingSpeed = new Vector2(0, -2);
		l.leafSprite = Sprite("Leaf");
	});

	static void Shade(GameObject g) => Add<global::Shade>(g);

	static void ShadeTrail(GameObject g) => Add<global::ShadeTrail>(g, t => t.useScaling = true);

	// A growing ring drawn by a LineRenderer (a prefab would hold it instead of a SpriteRenderer, which is turned off
	// here) that bursts into crystals.
	static void LinePulse(GameObject g)
	{
		g.GetComponent<SpriteRenderer>().enabled = false;
		Add<LineRenderer>(g, l => l.SetWidth(2, 2));
		Add<global::LinePulse>(g, p => p.segments = 16);
	}

	static void InvincibilityStar(GameObject g) => Add<global::InvincibilityStar>(g);

	static void ItemCrystal(GameObject g) => Add<global::ItemCrystal>(g, c =>
	{
		c.sfxCrystalGet = Clip("sfxCrystalGet");
		c.magnetRange = new Vector2(100, 80);
	});

	// Shows petalFrames[FPStage.petalFrame] (8 frames); with the NO_PETALS powerup it becomes a crystal (pfCrystal).
	static void ItemPetal(GameObject g)
	{
		var crystal = Prefab("ItemCrystal");
		crystal.layer = g.layer;
		Add<SpriteRenderer>(crystal, r => r.sprite = Sprite("ItemCrystal"));
		Add<Animator>(crystal);
		ItemCrystal(crystal);
		Add<global::ItemPetal>(g, p =>
		{
			p.petalFrames = Sprites("Petal", 8);
			p.pfCrystal = crystal.GetComponent<global::ItemCrystal>();
			p.sfxPetalGet1 = Clip("sfxPetalGet1");
			p.sfxPetalGet2 = Clip("sfxPetalGet2");
			p.magnetRange = new Vector2(100, 80);
		});
	}
}

// What an effect's animation clip does that the Animator stand-in does not: the clip keys a bool of the effect's
// script (animationFinished, sparkleFinished, heartFinished) to true on its last frame, and the script then gives the
// object back to its pool. Unity evaluates clips after Update; this does it in LateUpdate, from the Animator's time.
class ClipEnd : MonoBehaviour
{
	public string state;   // the clip's state
	public string flag;    // the script's bool field it sets
	Animator animator;
	Component script;
	FieldInfo field;

	public static void Add(MonoBehaviour script, string state, string flag) =>
		Build.Add<ClipEnd>(script.gameObject, c => { c.state = state; c.flag = flag; });

	void Start()
	{
		animator = GetComponent<Animator>();
		foreach (var c in gameObject.GetComponents<MonoBehaviour>())
		{
			field = c.GetType().GetField(flag, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null) { script = c; break; }
		}
	}

	void LateUpdate()
	{
		var now = animator.GetCurrentAnimatorStateInfo(0);
		if (now.IsName(state) && now.normalizedTime >= 1f) field.SetValue(script, true);
	}
}

// What a transition of an animator controller does: when a state has played to its end, the animator moves on to the
// next state (the script's currentAnimation stays as it set it). Only Neera's "Crouching" to "Crouching_Loop" is
// played: her crouch attack waits for it, and no other code waits for a state that only a transition reaches.
class ClipNext : MonoBehaviour
{
	public string state;   // the clip's state
	public string next;    // the state the transition plays
	Animator animator;

	public static void Add(GameObject g, string state, string next) =>
		Build.Add<ClipNext>(g, c => (c.state, c.next) = (state, next));

	void Start() => animator = GetComponent<Animator>();

	void LateUpdate()
	{
		var now = animator.GetCurrentAnimatorStateInfo(0);
		if (now.IsName(state) && now.normalizedTime >= 1f) animator.Play(next);
	}
}

// What an animation event does: the clip calls a method of the object's scripts by name (private ones too, as Unity's
// events do) at a point of its state, once per pass through it, again on each loop, and when played backwards too. As
// a Unity event, it passes its float or its object to a method that takes one. With a controller named, it is only in
// that controller (Carol's bike clips are not her own). It is done in LateUpdate, as ClipEnd is.
class ClipEvent : MonoBehaviour
{
	public string state;       // the clip's state
	public float at;           // the event's point, in normalized time (0..1)
	public string method;
	public float floatParameter;
	public Object objectReferenceParameter;
	public string controller;  // "": any
	Animator animator;
	bool playing;
	float last;                // normalized time at the last frame in the state

	public static void Add(GameObject g, string state, float at, string method, float number = 0, Object asset = null,
		string controller = "") => Build.Add<ClipEvent>(g, e =>
		{
			(e.state, e.at, e.method) = (state, at, method);
			(e.floatParameter, e.objectReferenceParameter, e.controller) = (number, asset, controller);
		});

	void Start() => animator = GetComponent<Animator>();

	void LateUpdate()
	{
		var now = animator.GetCurrentAnimatorStateInfo(0);
		bool wasPlaying = playing;
		playing = now.IsName(state) && (controller == "" || animator.runtimeAnimatorController?.name == controller);
		if (!playing) return;
		if (!wasPlaying) last = 0;   // the state starts from its beginning
		if (Mathf.Floor(last - at) != Mathf.Floor(now.normalizedTime - at))
			foreach (var script in gameObject.GetComponents<MonoBehaviour>())
			{
				var call = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (call == null) continue;
				var parameters = call.GetParameters();
				object argument = parameters.Length == 0 ? null : parameters[0].ParameterType == typeof(float) ? floatParameter : objectReferenceParameter;
				call.Invoke(script, parameters.Length == 0 ? null : new[] { argument });
			}
		last = now.normalizedTime;
	}
}
