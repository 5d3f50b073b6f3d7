// Helpers that make what a scene file or a prefab would hold: objects, their components with fields set, and the
// blank placeholders that stand for the art and sound (not in the repo), each with a name.
using System;
using UnityEngine;

static class Build
{
	// A prefab: an asset that menus and pools Instantiate; it gets no messages itself.
	public static GameObject Prefab(string name) => Engine.Prefab(name);

	// An object under parent (a prefab's child is part of the prefab), at a local position.
	public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		var g = new GameObject(name);
		if (parent) g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	public static T Add<T>(GameObject g, Action<T> set = null) where T : Component
	{
		var c = g.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	// A hit box relative to its object's position (FPCollision), on and drawn unless told otherwise.
	public static FPHitBox HitBox(float left, float top, float right, float bottom, bool enabled = true) =>
		new FPHitBox { left = left, top = top, right = right, bottom = bottom, enabled = enabled, visible = true };

	public static Sprite Sprite(string name) => new Sprite { name = name };

	public static Sprite[] Sprites(string name, int count)
	{
		var list = new Sprite[count];
		for (int i = 0; i < count; i++) list[i] = Sprite(name + " " + i);
		return list;
	}

	public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, seconds);

	public static AudioClip[] Clips(string name, int count)
	{
		var list = new AudioClip[count];
		for (int i = 0; i < count; i++) list[i] = Clip(name + " " + i);
		return list;
	}

	// A sprite object: SpriteRenderer with a placeholder sprite.
	public static GameObject SpriteObject(GameObject parent, string name, float x = 0, float y = 0)
	{
		var g = Child(parent, name, x, y);
		Add<SpriteRenderer>(g, r => r.sprite = Sprite(name));
		return g;
	}

	// A text object as the menus use them: TextMesh and MenuText with its paragraphs.
	public static MenuText Text(GameObject parent, string name, params string[] paragraphs)
	{
		var g = Child(parent, name);
		Add<TextMesh>(g, t => t.text = paragraphs.Length > 0 ? paragraphs[0] : "");
		return Add<MenuText>(g, m => m.paragraph = paragraphs);
	}

	// A row of sprite frames shown by value (digits, icons, button glyphs).
	public static FPHudDigit Digit(GameObject parent, string name, int frames)
	{
		var g = Child(parent, name);
		Add<SpriteRenderer>(g);
		return Add<FPHudDigit>(g, d => d.digitFrames = Sprites(name, frames));
	}

	// The menus' blinking cursor: MenuCursor plays its states on an Animator.
	public static MenuCursor Cursor(GameObject parent, string name = "Cursor")
	{
		var g = Child(parent, name);
		Add<SpriteRenderer>(g);
		Add<Animator>(g);
		return Add<MenuCursor>(g);
	}
}
