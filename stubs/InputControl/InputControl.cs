// Replacement of the third-party InputControl asset (not served by any registry), written from the scripts' calls.
// Only the members the scripts use. Keyboard/mouse inputs read UnityEngine.Input; joystick inputs are never held.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public enum KeyModifier { NoModifier }

public enum JoystickAxis { Axis1Positive, Axis1Negative, Axis2Positive, Axis2Negative }

public enum JoystickButton { Button1 = 1, Button2 = 2, Button3 = 3, Button4 = 4, Button10 = 10 }

public abstract class CustomInput {
	protected CustomInput(KeyModifier modifiers) { this.modifiers = modifiers; }

	public KeyModifier modifiers { get; }

	internal abstract bool IsHeld();
}

public class KeyboardInput : CustomInput {
	public KeyboardInput(KeyCode key = KeyCode.None, KeyModifier modifiers = KeyModifier.NoModifier) : base(modifiers) { this.key = key; }

	public KeyCode key { get; }

	internal override bool IsHeld() => key != KeyCode.None && Input.GetKey(key);

	// The KeyCode name ("UpArrow", "Z", "Mouse0", "None"): the menus pick their glyphs from it.
	public override string ToString() => key.ToString();
}

public class JoystickInput : CustomInput {
	private readonly JoystickAxis? axis;
	private readonly JoystickButton button;

	public JoystickInput(JoystickAxis axis, KeyModifier modifiers = KeyModifier.NoModifier) : base(modifiers) { this.axis = axis; }

	public JoystickInput(JoystickButton button, KeyModifier modifiers = KeyModifier.NoModifier) : base(modifiers) { this.button = button; }

	internal override bool IsHeld() => false;

	// "Joystick Axis 2 (-)" or "Joystick Button 10": the format the menus parse.
	public override string ToString() {
		if (axis == null) return "Joystick Button " + (int)button;
		JoystickAxis a = axis.Value;
		int number = a == JoystickAxis.Axis1Positive || a == JoystickAxis.Axis1Negative ? 1 : 2;
		string sign = a == JoystickAxis.Axis1Positive || a == JoystickAxis.Axis2Positive ? "+" : "-";
		return "Joystick Axis " + number + " (" + sign + ")";
	}
}

public class KeyMapping {
	// GetButtonDown state: the frame last asked, the answer then, and whether the mapping was held then.
	internal int downFrame = -1;
	internal bool down, wasHeld;

	public KeyMapping(string name, CustomInput primary = null, CustomInput secondary = null, CustomInput third = null) {
		this.name = name;
		primaryInput = primary;
		secondaryInput = secondary;
		thirdInput = third;
	}

	public KeyMapping(KeyMapping other) : this(other.name, other.primaryInput, other.secondaryInput, other.thirdInput) { }

	public string name { get; }
	public CustomInput primaryInput { get; set; }
	public CustomInput secondaryInput { get; set; }
	public CustomInput thirdInput { get; set; }

	internal bool IsHeld() =>
		(primaryInput != null && primaryInput.IsHeld()) ||
		(secondaryInput != null && secondaryInput.IsHeld()) ||
		(thirdInput != null && thirdInput.IsHeld());

	public override string ToString() => name;
}

public class Axis {
	public Axis(string name, KeyMapping negative, KeyMapping positive) {
		this.name = name;
		this.negative = negative;
		this.positive = positive;
	}

	public string name { get; }
	public KeyMapping negative { get; }
	public KeyMapping positive { get; }
}

public static class InputControl {
	private static readonly List<KeyMapping> keys = new List<KeyMapping>();

	// Registers a mapping, or rebinds the one of that name in place (so Axes and fields holding it follow).
	public static KeyMapping setKey(string name, CustomInput primary, CustomInput secondary = null, CustomInput third = null) {
		KeyMapping mapping = keys.Find(k => k.name == name);
		if (mapping == null) {
			mapping = new KeyMapping(name, primary, secondary, third);
			keys.Add(mapping);
		} else {
			mapping.primaryInput = primary;
			mapping.secondaryInput = secondary;
			mapping.thirdInput = third;
		}
		return mapping;
	}

	public static ReadOnlyCollection<KeyMapping> getKeysList() => keys.AsReadOnly();

	// A keyboard (or mouse button) key held now, or null. No modifiers exist here, so useModifiers changes nothing.
	public static CustomInput currentInput(bool ignoreMouseMovement = false, bool useModifiers = false) {
		foreach (KeyCode key in Input.HeldKeys)
			if (key != KeyCode.None) return new KeyboardInput(key);
		return null;
	}

	public static bool GetButton(KeyMapping button, bool exactKeyModifiers = false) => button != null && button.IsHeld();

	// True only on the frame the mapping became held; asking again in the same frame gives the same answer.
	public static bool GetButtonDown(KeyMapping button, bool exactKeyModifiers = false) {
		if (button == null) return false;
		int frame = Time.frameCount;
		if (frame < button.downFrame) button.wasHeld = false;   // time was reset (Engine.Reset)
		if (button.downFrame != frame) {
			bool held = button.IsHeld();
			button.down = held && !button.wasHeld;
			button.wasHeld = held;
			button.downFrame = frame;
		}
		return button.down;
	}

	// Forgets the GetButtonDown state (bindings stay): for a host that resets the engine between runs.
	internal static void Reset() {
		foreach (KeyMapping mapping in keys) { mapping.downFrame = -1; mapping.down = mapping.wasHeld = false; }
	}

	public static float GetAxis(Axis axis, bool exactKeyModifiers = false) {
		if (axis == null) return 0f;
		return (GetButton(axis.positive) ? 1f : 0f) - (GetButton(axis.negative) ? 1f : 0f);
	}
}
