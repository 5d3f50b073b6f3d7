// Runs the host as a new run of the program would: a fresh engine, the game's statics back to their start values,
// its own save folder; then feeds it command lines and keeps what it printed.
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

class Game
{
	public readonly StringWriter output = new StringWriter();
	// What went to stderr during the last run: the engine prints "Exception in Type.Method: ..." for a script that threw.
	public static StringWriter errors = new StringWriter();
	public static readonly string saveFolder = Path.Combine(Path.GetTempPath(), "fp-tests-" + Environment.ProcessId);

	// keepSaves: a second run on the same machine (the prefs and save files of the run before stay).
	public Game(string scene = "MainMenu", bool keepSaves = false, params string[] placements)
	{
		// Without keepSaves the folder goes, so prefs and saves from an earlier test cannot leak
		// into this run.
		if (!keepSaves && Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
		// Set before Host.Start so this run's prefs and saves go under saveFolder.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
		// A new writer per run, so NoExceptionsFrom sees only this run's stderr; it is static
		// because NoExceptionsFrom is static.
		errors = new StringWriter();
		Console.SetError(errors);
		Engine.Reset();
		// Statics are reset before Host.Start so every script starts from its start values, not
		// those a previous test left.
		foreach (var type in typeof(InputControl).Assembly.GetTypes().Concat(typeof(FPStage).Assembly.GetTypes()))
			ResetStatics(type);
		Host.Start(new[] { scene }.Concat(placements).ToArray(), output);
	}

	static void ResetStatics(Type type)
	{
		// An open generic type's statics cannot be set, and the engine's and runtime's own types
		// are left as they are.
		if (type.IsGenericTypeDefinition || type.Namespace == "UnityEngine" || type.Namespace?.StartsWith("System") == true) return;
		// Fields are zeroed first and the initializer runs after, so a field without an
		// initializer ends at its default and one with an initializer gets its start value again.
		// Constants cannot be set; readonly fields get their values only from the rerun
		// initializer.
		foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		if (type.TypeInitializer == null) return;
		// ConstructorInfo.Invoke does not run a type initializer again on .NET 10: call it from IL instead.
		var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
		var il = rerun.GetILGenerator();
		il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
		il.Emit(System.Reflection.Emit.OpCodes.Ret);
		rerun.CreateDelegate<Action>()();
	}

	// Host commands: "N KEY ...", "ls", "? NAME". Returns what this command printed.
	public string Run(params string[] lines)
	{
		// output keeps everything since the start; the length at entry marks where this call's
		// text begins.
		int start = output.GetStringBuilder().Length;
		foreach (var line in lines) Host.Command(line, output);
		return output.ToString().Substring(start);
	}

	// Runs frames until the condition holds (at most limit frames); false if it never did.
	public bool Until(Func<bool> condition, int limit = 600, params string[] keys)
	{
		// The condition is checked before each frame and once more after the last, so a limit of N
		// runs at most N frames. A limit of 0 just checks once.
		for (int i = 0; i < limit; i++)
		{
			if (condition()) return true;
			// One frame with the given keys held.
			Run("1 " + string.Join(" ", keys));
		}
		return condition();
	}

	// None of these scripts threw during the last run.
	public static void NoExceptionsFrom(params string[] types) =>
		Assert.DoesNotContain(errors.ToString().Split('\n'), l => types.Any(t => l.StartsWith("Exception in " + t + ".")));

	// Player 1 in control at the spawn at once: the title card is cut short, where it is not what is tested.
	public FPPlayer InControl()
	{
		// The stage must register its objects within 30 frames.
		Assert.True(Until(() => FPStage.objectsRegistered, 30));
		Run("1");
		var player = Find<FPPlayer>("Player 1");
		// Disabling the transitions is what cuts the title card short.
		foreach (FPScreenTransition t in UnityEngine.Object.FindObjectsOfType(typeof(FPScreenTransition))) t.enabled = false;
		// Input is handed to Player 1 now, and the spawn invincibility is cleared so hits land at
		// once.
		player.inputMethod = player.GetInputFromPlayer1;
		player.invincibilityTime = 0;
		return player;
	}

	/// <summary>
	/// Null when no object has that name.
	/// </summary>
	public static T Find<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();
	/// <summary>
	/// Null when there is none; with several, which one comes back is not set.
	/// </summary>
	public static T One<T>() where T : Component => (T)UnityEngine.Object.FindObjectsOfType(typeof(T)).FirstOrDefault();
}
