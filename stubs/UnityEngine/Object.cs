// Stand-in for UnityEngine's Object (Unity is not here): the base of every engine object, with Unity's null rules
// (a destroyed object equals null and converts to false) and the static Destroy/Instantiate/Find entry points.
using System;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		readonly int id = ++lastId;
		string objectName = "";
		internal bool destroyed;

		// A component's name is its GameObject's name.
		public string name
		{
			get => this is Component c && c.go != null ? c.go.name : objectName;
			set { if (this is Component c && c.go != null) c.go.name = value; else objectName = value ?? ""; }
		}

		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => id;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

		public static bool operator ==(Object a, Object b)
		{
			if (a is null) return b is null || b.destroyed;
			if (b is null) return a.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		// Removed at the end of the frame; a GameObject takes its children and components with it.
		public static void Destroy(Object obj) => Engine.Destroy(obj);
		public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);
		public static Object[] FindObjectsOfType(Type type) => Engine.FindObjectsOfType(type);

		// Clones a GameObject tree (or the tree of a component's GameObject, returning the matching component).
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, true, position, rotation);
	}
}
