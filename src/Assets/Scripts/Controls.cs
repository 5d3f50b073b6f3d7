// Project file (in projects using the InputControl asset it is made from the asset's Controls template),
// written from its callers: FPStage, FPPlayer, FPPauseMenu, MenuControls, MenuTitleScreen, MenuCharacterSelect.
using System;
using UnityEngine;

public static class Controls {
	public struct Buttons {
		public KeyMapping up, down, left, right, jump, attack, special, guard, pause;
	}

	public struct Axes {
		public Axis vertical;
	}

	public static Buttons buttons;
	public static Axes axes;
	// FPPlayer reads up/down when GetAxis(axes.vertical) goes past +/- this.
	public static float sensitivity = 0.5f;

	// The 9 mappings, in the order MenuControls lists them, with the defaults its "Default" option restores.
	static Controls() {
		buttons.up = InputControl.setKey("Up", new KeyboardInput(KeyCode.UpArrow), new JoystickInput(JoystickAxis.Axis2Negative), new KeyboardInput(KeyCode.W));
		buttons.down = InputControl.setKey("Down", new KeyboardInput(KeyCode.DownArrow), new JoystickInput(JoystickAxis.Axis2Positive), new KeyboardInput(KeyCode.S));
		buttons.left = InputControl.setKey("Left", new KeyboardInput(KeyCode.LeftArrow), new JoystickInput(JoystickAxis.Axis1Negative), new KeyboardInput(KeyCode.A));
		buttons.right = InputControl.setKey("Right", new KeyboardInput(KeyCode.RightArrow), new JoystickInput(JoystickAxis.Axis1Positive), new KeyboardInput(KeyCode.D));
		buttons.jump = InputControl.setKey("Jump", new KeyboardInput(KeyCode.Z), new JoystickInput(JoystickButton.Button2), new KeyboardInput(KeyCode.Mouse1));
		buttons.attack = InputControl.setKey("Attack", new KeyboardInput(KeyCode.X), new JoystickInput(JoystickButton.Button1), new KeyboardInput(KeyCode.Mouse0));
		buttons.special = InputControl.setKey("Special", new KeyboardInput(KeyCode.C), new JoystickInput(JoystickButton.Button3), new KeyboardInput(KeyCode.Mouse2));
		buttons.guard = InputControl.setKey("Guard", new KeyboardInput(KeyCode.Space), new JoystickInput(JoystickButton.Button4), new KeyboardInput());
		buttons.pause = InputControl.setKey("Pause", new KeyboardInput(KeyCode.Return), new JoystickInput(JoystickButton.Button10), new KeyboardInput());
		axes.vertical = new Axis("Vertical", buttons.down, buttons.up);
		load();
	}

	// Writes each mapping's three inputs as their text, e.g. "Controls.Up.0" = "UpArrow".
	public static void save() {
		foreach (KeyMapping mapping in InputControl.getKeysList()) {
			CustomInput[] inputs = { mapping.primaryInput, mapping.secondaryInput, mapping.thirdInput };
			for (int i = 0; i < 3; i++)
				PlayerPrefs.SetString("Controls." + mapping.name + "." + i, (inputs[i] ?? new KeyboardInput()).ToString());
		}
		PlayerPrefs.Save();
	}

	// Reads back what save() wrote; a missing or unreadable entry keeps the default.
	private static void load() {
		foreach (KeyMapping mapping in InputControl.getKeysList()) {
			CustomInput[] inputs = { mapping.primaryInput, mapping.secondaryInput, mapping.thirdInput };
			for (int i = 0; i < 3; i++) {
				string key = "Controls." + mapping.name + "." + i;
				if (PlayerPrefs.HasKey(key)) inputs[i] = Parse(PlayerPrefs.GetString(key, string.Empty)) ?? inputs[i];
			}
			InputControl.setKey(mapping.name, inputs[0], inputs[1], inputs[2]);
		}
	}

	// Inverse of the inputs' ToString: "Joystick Axis 1 (+)", "Joystick Button 2", or a KeyCode name.
	private static CustomInput Parse(string text) {
		if (text.StartsWith("Joystick Axis ")) {
			switch (text.Substring("Joystick Axis ".Length)) {
				case "1 (+)": return new JoystickInput(JoystickAxis.Axis1Positive);
				case "1 (-)": return new JoystickInput(JoystickAxis.Axis1Negative);
				case "2 (+)": return new JoystickInput(JoystickAxis.Axis2Positive);
				case "2 (-)": return new JoystickInput(JoystickAxis.Axis2Negative);
				default: return null;
			}
		}
		if (text.StartsWith("Joystick Button ")) {
			return int.TryParse(text.Substring("Joystick Button ".Length), out int n) && Enum.IsDefined(typeof(JoystickButton), n)
				? new JoystickInput((JoystickButton)n) : null;
		}
		return Enum.TryParse(text, false, out KeyCode code) && Enum.IsDefined(typeof(KeyCode), code) ? new KeyboardInput(code) : null;
	}
}
