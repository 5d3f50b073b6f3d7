// Stand-in for UnityEngine's GameObject (Unity is not here): a named node of the scene holding a Transform and other
// components, with its own active flag, tag and layer. Prefab assets (Engine.Prefab) are GameObjects too.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool isAsset;      // a prefab or resource: gets no messages and is not found by Find
		internal bool keepOnLoad;   // DontDestroyOnLoad

		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			transform = new Transform();
			Engine.AddObject(this);
			Engine.Attach(this, transform);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parentTransform is null || transform.parentTransform.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = live;
			active = value;
			Engine.ActiveChanged(this, was);
		}

		internal bool live => !isAsset && activeInHierarchy;   // gets messages

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			Engine.Attach(this, c);
			if (c is MonoBehaviour b) Engine.AwakeNew(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		// Depth first over this object and its children; inactive objects are skipped, as in Unity.
		public T GetComponentInChildren<T>() => activeInHierarchy && FindBelow(this, out T found) ? found : default;

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			if (activeInHierarchy) CollectBelow(this, list);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			if (!activeInHierarchy) return default;
			for (var t = transform; !(t is null); t = t.parentTransform)
				foreach (var c in t.go.components) if (c is T found) return found;
			return default;
		}

		static bool FindBelow<T>(GameObject g, out T found)
		{
			foreach (var c in g.components) if (c is T t) { found = t; return true; }
			foreach (var child in g.transform.children)
				if (child.go.active && FindBelow(child.go, out found)) return true;
			found = default;
			return false;
		}

		static void CollectBelow<T>(GameObject g, List<T> list)
		{
			foreach (var c in g.components) if (c is T t) list.Add(t);
			foreach (var child in g.transform.children) if (child.go.active) CollectBelow(child.go, list);
		}

		// The first active scene object with exactly this name.
		public static GameObject Find(string name) => Engine.Find(name);
	}
}
