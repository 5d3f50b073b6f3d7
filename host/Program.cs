// The start of the game: does what Unity's player does. It builds the scene it is asked for (MainMenu by default),
// then reads its input line by line: "N KEY ..." runs N frames with those keys held, "ls" lists the active objects,
// "? NAME" shows an object's fields. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
	public static int Main(string[] args)
	{
		Run(args, Console.In, Console.Out);
		return 0;
	}

	// Builds the first scene, then runs the commands read from input until it ends or the game quits.
	public static void Run(string[] args, TextReader input, TextWriter output)
	{
		Start(args, output);
		string line;
		while (!Engine.quit && (line = input.ReadLine()) != null) Command(line, output);
		if (Engine.quit) output.WriteLine("quit");
	}

	public static void Start(string[] args, TextWriter output)
	{
		Scenes.Register(output, args.Skip(1).ToArray());
		Engine.Start(args.Length > 0 ? args[0] : "MainMenu");
	}

	public static void Command(string line, TextWriter output)
	{
		// A null separator splits on any whitespace and empty entries are dropped, so runs of
		// spaces do no harm and a blank line does nothing.
		var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		if (words[0] == "ls")
		{
			foreach (var g in Engine.SceneObjects.Where(g => g && g.activeInHierarchy))
				output.WriteLine(g.name + " " + g.transform.position);
		}
		else if (words[0] == "?")
			Show(line.Substring(line.IndexOf('?') + 1).Trim(), output);
		else if (int.TryParse(words[0], out int frames))
		{
			// Every key name is checked before any is applied, so one bad name leaves the held
			// keys unchanged and runs no frame. Names match in any case.
			var bad = words.Skip(1).FirstOrDefault(k => !Enum.TryParse(k, true, out KeyCode _));
			if (bad != null) { output.WriteLine("unknown key: " + bad); return; }
			var keys = words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
			Input.SetKeys(keys);
			// A count of 0 or less only changes the held keys. A quit during the run drops the
			// frames left.
			for (int i = 0; i < frames && !Engine.quit; i++) Engine.Step();
		}
		else output.WriteLine("unknown command: " + line);
	}

	// Each active object of that name: its position, then every public field of each of its components.
	static void Show(string name, TextWriter output)
	{
		foreach (var g in Engine.SceneObjects.Where(g => g && g.activeInHierarchy && g.name == name))
		{
			output.WriteLine(g.name + " " + g.transform.position);
			foreach (var c in g.GetComponents<Component>())
			{
				var type = c.GetType();
				// OrderBy puts instance fields (false) before static ones. GetValue takes null for
				// a static field.
				foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).OrderBy(f => f.IsStatic))
					output.WriteLine(type.Name + "." + f.Name + " = " + Text(f.GetValue(f.IsStatic ? null : c)));
			}
		}
	}

	static string Text(object value)
	{
		switch (value)
		{
			case null: return "null";
			// Strings must come before IEnumerable, which they also are, or they would print as a
			// list of characters.
			case string s: return "\"" + s + "\"";
			// A destroyed Unity object tests false and prints as "null".
			case UnityEngine.Object o: return o ? o.name : "null";
			// At most 32 items are shown, each formatted by this same method, so nested
			// collections recurse.
			case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Take(32).Select(Text)) + "]";
			case Delegate d: return d.Method.Name;
			// Invariant culture keeps '.' as the decimal point whatever the machine's locale.
			case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
			default: return value.ToString();
		}
	}
}
