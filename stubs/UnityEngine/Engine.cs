// Stand-in for Unity's player loop (Unity is not here): the object registry, the frame (Start, Update, coroutines,
// LateUpdate, deferred Destroy, scene load), scenes built by code, prefabs and script execution order.
// Only the host and the tests call Engine directly; the scripts reach it through Object, GameObject and friends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		// Set by Application.Quit; the host stops its loop when it sees it.
		public static bool quit;

		static readonly List<GameObject> objects = new List<GameObject>();          // scene objects and assets, by creation
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // by (execution order, creation)
		static readonly List<MonoBehaviour> frameList = new List<MonoBehaviour>();  // the phase's snapshot
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static readonly List<MonoBehaviour> deferredAwake = new List<MonoBehaviour>();
		static string activeScene = "", pendingScene;
		static int behaviourCount, building;
		static bool dirty;   // destroyed objects are waiting to be dropped from the lists

		internal static string ActiveSceneName => activeScene;

		// Live scene GameObjects in creation order (a snapshot).
		public static IEnumerable<GameObject> SceneObjects => objects.Where(g => !g.destroyed && !g.isAsset).ToArray();

		// A new GameObject that is an asset: no messages, not found by Find/FindObjectsOfType, kept across scene loads.
		// Objects parented under it become assets too. Instantiate it to get scene objects.
		public static GameObject Prefab(string name) => new GameObject(name, true);

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Builds a scene right away (program start): like a load, without waiting for the end of a frame.
		public static void Start(string sceneName) => LoadNow(sceneName);

		// What SceneManager.LoadScene does: the load happens at the end of the frame.
		public static void LoadScene(string sceneName) { pendingScene = sceneName; }

		internal static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation(sceneName);
			asyncLoads.Add(op);
			return op;
		}

		// One frame: pending Starts, Update, coroutines, LateUpdate, Destroys, a scene load; then time moves on.
		public static void Step()
		{
			RunStarts();
			RunUpdates(false);
			RunCoroutines();
			RunUpdates(true);
			ProcessDestroys();
			ProcessSceneLoad();
			Time.Advance();
			Input.EndFrame();
		}

		// Forgets everything: objects, prefabs, scenes, execution orders, keys, time, PlayerPrefs cache, quit flag.
		public static void Reset()
		{
			foreach (var g in objects)
			{
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); frameList.Clear(); pendingDestroy.Clear(); routines.Clear();
			scenes.Clear(); asyncLoads.Clear(); deferredAwake.Clear(); orders.Clear(); orderCache.Clear();
			activeScene = ""; pendingScene = null; behaviourCount = 0; building = 0; dirty = false; quit = false;
			Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Resources.Reset(); Screen.Reset(); global::InputControl.Reset();
			Cursor.visible = true; Application.targetFrameRate = -1;
		}

		// ---- registry ----

		internal static void AddObject(GameObject g) => objects.Add(g);

		internal static void Attach(GameObject g, Component c)
		{
			c.go = g;
			g.components.Add(c);
			if (!(c is MonoBehaviour b)) return;
			b.seq = ++behaviourCount;
			b.order = OrderOf(b.GetType());
			var m = MessagesOf(b.GetType());
			b.awakeMsg = m.awake?.CreateDelegate<Action>(b);
			b.startMsg = m.start?.CreateDelegate<Action>(b);
			b.updateMsg = m.update?.CreateDelegate<Action>(b);
			b.lateUpdateMsg = m.lateUpdate?.CreateDelegate<Action>(b);
			int lo = 0, hi = behaviours.Count;   // after every behaviour of the same or a lower order
			while (lo < hi) { int mid = (lo + hi) / 2; if (behaviours[mid].order <= b.order) lo = mid + 1; else hi = mid; }
			behaviours.Insert(lo, b);
		}

		internal static GameObject Find(string name)
		{
			foreach (var g in objects)
				if (!g.destroyed && g.name == name && g.live) return g;
			return null;
		}

		internal static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var g in objects)
			{
				if (g.destroyed || !g.live) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (var c in g.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.go;
			if (!(g is null)) g.transform.root.go.keepOnLoad = true;
		}

		internal static void SetAsset(GameObject g, bool asset)
		{
			g.isAsset = asset;
			foreach (var child in g.transform.children) SetAsset(child.go, asset);
		}

		// ---- messages ----

		sealed class Messages { public MethodInfo awake, start, update, lateUpdate; }
		static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

		static Messages MessagesOf(Type type)
		{
			if (messageCache.TryGetValue(type, out var m)) return m;
			m = new Messages { awake = Message(type, "Awake"), start = Message(type, "Start"), update = Message(type, "Update"), lateUpdate = Message(type, "LateUpdate") };
			return messageCache[type] = m;
		}

		static MethodInfo Message(Type type, string name)
		{
			var m = FindMethod(type, name);
			return m?.ReturnType == typeof(void) ? m : null;
		}

		// The most derived parameterless instance method of that name, public or not, above MonoBehaviour.
		static MethodInfo FindMethod(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
				if (m != null) return m.IsGenericMethodDefinition ? null : m;
			}
			return null;
		}

		static void Call(MonoBehaviour b, Action message, string name)
		{
			try { message(); }
			catch (Exception e) { Report(b.GetType().Name + "." + name, e); }
		}

		// Prints an exception as the engine goes on: "Exception in Type.Method: Kind: message" and the first stack line.
		static void Report(string where, Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Console.Error.WriteLine("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message);
			string stack = e.StackTrace;
			if (!string.IsNullOrEmpty(stack)) Console.Error.WriteLine(stack.Split('\n')[0].TrimEnd());
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.go.live;

		// Awake for a component just added: now, or at the end of the scene build in progress.
		internal static void AwakeNew(MonoBehaviour b)
		{
			if (!b.go.live) return;
			if (building > 0) deferredAwake.Add(b);
			else CallAwake(b);
		}

		static void CallAwake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed || !b.go.live) return;
			b.awoken = true;
			if (b.awakeMsg != null) Call(b, b.awakeMsg, "Awake");
		}

		// Awake, in execution order, for every behaviour under g that is active and has not been woken yet.
		static void AwakeTree(GameObject g, bool now)
		{
			if (!g.live) return;
			var list = new List<MonoBehaviour>();
			CollectSleepers(g, list);
			if (list.Count == 0) return;
			if (building > 0 && !now) { deferredAwake.AddRange(list); return; }
			AwakeAll(list);
		}

		static void CollectSleepers(GameObject g, List<MonoBehaviour> list)
		{
			foreach (var c in g.components) if (c is MonoBehaviour b && !b.awoken) list.Add(b);
			foreach (var t in g.transform.children) if (t.go.active) CollectSleepers(t.go, list);
		}

		static void AwakeAll(List<MonoBehaviour> list)
		{
			list.Sort(ByOrder);
			foreach (var b in list) CallAwake(b);
		}

		static int ByOrder(MonoBehaviour a, MonoBehaviour b) => a.order != b.order ? a.order.CompareTo(b.order) : a.seq.CompareTo(b.seq);

		// Called when g's active state or parent has changed; was = g.live before.
		internal static void ActiveChanged(GameObject g, bool was)
		{
			bool now = g.live;
			if (now && !was) AwakeTree(g, false);
			if (was && !now && routines.Count > 0) routines.RemoveAll(r => !r.owner.go.live);
		}

		static void Snapshot()
		{
			frameList.Clear();
			frameList.AddRange(behaviours);
		}

		// Start, once, for enabled behaviours on active objects, including those made by other Starts.
		static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				int before = behaviourCount;
				Snapshot();
				foreach (var b in frameList)
				{
					if (b.started || !b.awoken || !Live(b)) continue;
					b.started = true;
					if (b.startMsg != null) Call(b, b.startMsg, "Start");
				}
				if (behaviourCount == before) break;
			}
		}

		// As in Unity, a behaviour enabled or activated during the phase (by another's Update) is called from the next one.
		static void RunUpdates(bool late)
		{
			frameList.Clear();
			foreach (var b in behaviours) if (b.started && Live(b)) frameList.Add(b);
			foreach (var b in frameList)
			{
				var message = late ? b.lateUpdateMsg : b.updateMsg;
				if (message != null && b.started && Live(b)) Call(b, message, late ? "LateUpdate" : "Update");
			}
		}

		// ---- execution order ----

		static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
		static readonly Dictionary<Type, int> orderCache = new Dictionary<Type, int>();

		// Lower runs first (default 0); a type without its own entry takes its nearest base type's.
		public static void SetExecutionOrder(Type type, int order)
		{
			orders[type] = order;
			orderCache.Clear();
			foreach (var b in behaviours) b.order = OrderOf(b.GetType());
			behaviours.Sort(ByOrder);
		}

		static int OrderOf(Type type)
		{
			if (orderCache.TryGetValue(type, out int order)) return order;
			order = 0;
			for (var t = type; t != null; t = t.BaseType) if (orders.TryGetValue(t, out order)) break;
			return orderCache[type] = order;
		}

		// ---- coroutines ----

		sealed class Routine { public MonoBehaviour owner; public IEnumerator steps; public string name; public object wait; public int frame; }
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> routineCache = new Dictionary<(Type, string), MethodInfo>();

		internal static void StartCoroutine(MonoBehaviour b, string methodName)
		{
			var type = b.GetType();
			if (!routineCache.TryGetValue((type, methodName), out var m))
			{
				m = FindMethod(type, methodName);
				if (m != null && !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) m = null;
				routineCache[(type, methodName)] = m;
			}
			if (m == null) { Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started!"); return; }
			if (!b.go.live) { Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started because " + b.go.name + " is inactive!"); return; }
			var r = new Routine { owner = b, name = methodName, frame = Time.frameCount };
			try { r.steps = (IEnumerator)m.Invoke(b, null); }
			catch (Exception e) { Report(type.Name + "." + methodName, e); return; }
			if (r.steps != null && Advance(r)) routines.Add(r);
		}

		static bool Advance(Routine r)
		{
			try
			{
				if (!r.steps.MoveNext()) return false;
				r.wait = r.steps.Current;
				return true;
			}
			catch (Exception e) { Report(r.owner.GetType().Name + "." + r.name, e); return false; }
		}

		static void RunCoroutines()
		{
			if (routines.Count == 0) return;
			foreach (var r in routines.ToArray())
			{
				if (r.frame == Time.frameCount) continue;   // started this frame: it already ran to its first yield
				if (r.owner.destroyed || !r.owner.go.live) { routines.Remove(r); continue; }
				if (r.wait is AsyncOperation op && !op.isDone) continue;
				if (!Advance(r)) routines.Remove(r);
			}
		}

		// ---- destroy and scene loading ----

		internal static void Destroy(Object o)
		{
			if (!(o is null) && !o.destroyed) pendingDestroy.Add(o);
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < pendingDestroy.Count; i++) DestroyNow(pendingDestroy[i]);
			pendingDestroy.Clear();
			Compact();
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed || o is Transform) return;   // a Transform goes only with its GameObject
			dirty = true;
			if (o is GameObject g)
			{
				g.transform.Link(null);
				Kill(g);
			}
			else if (o is Component c)
			{
				c.go?.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach (var c in g.components) c.destroyed = true;
			foreach (var t in g.transform.children) Kill(t.go);
		}

		static void Compact()
		{
			if (!dirty) return;
			dirty = false;
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			routines.RemoveAll(r => r.owner.destroyed);
		}

		static void ProcessSceneLoad()
		{
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadNow(name);
			}
			else if (asyncLoads.Count > 0 && asyncLoads[0].allowSceneActivation)
			{
				var op = asyncLoads[0];
				asyncLoads.RemoveAt(0);
				LoadNow(op.sceneName);
				op.isDone = true;
			}
		}

		// Destroys every root scene object not kept by DontDestroyOnLoad, then builds the scene. Components added while
		// the builder runs get Awake when it has finished (as after a scene is read), in execution order.
		static void LoadNow(string name)
		{
			if (!scenes.TryGetValue(name, out var build))
			{
				Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded: it is not registered.");
				return;
			}
			foreach (var g in objects.ToArray())
				if (!g.destroyed && !g.isAsset && !g.keepOnLoad && g.transform.parentTransform is null) DestroyNow(g);
			Compact();
			activeScene = name;
			building++;
			try { build?.Invoke(); }
			catch (Exception e) { Report("scene " + name, e); }
			finally { building--; }
			if (building > 0) return;
			var woken = new List<MonoBehaviour>(deferredAwake);
			deferredAwake.Clear();
			foreach (var b in woken) Deserialize(b);
			AwakeAll(woken);
		}
	}
}
