// Stand-in for UnityEngine's Transform (Unity is not here): position, rotation and scale relative to a parent, and the
// parent/child links of the scene tree. World position = parent.position + parent.rotation * (parent scale * local).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScaleValue = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = Clean(value); }
		public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

		public Vector3 position
		{
			get => parentTransform is null ? localPos : parentTransform.ToWorld(localPos);
			set => localPos = parentTransform is null ? value : parentTransform.ToLocal(value);
		}

		public Quaternion rotation
		{
			get => parentTransform is null ? localRot : parentTransform.rotation * localRot;
			set => localRot = parentTransform is null ? Clean(value) : Inverse(parentTransform.rotation) * Clean(value);
		}

		public Vector3 eulerAngles => rotation.eulerAngles;

		// Setting the parent keeps the world position, rotation and scale, as Unity's parent setter does.
		public Transform parent { get => parentTransform; set => SetParent(value); }

		internal Transform root { get { var t = this; while (!(t.parentTransform is null)) t = t.parentTransform; return t; } }
		/// <summary>
		/// The scales up the tree are multiplied part by part, ignoring rotation; Unity's
		/// lossyScale also allows for rotated parents.
		/// </summary>
		internal Vector3 lossyScale => parentTransform is null ? localScaleValue : Mul(parentTransform.lossyScale, localScaleValue);

		Vector3 ToWorld(Vector3 p)
		{
			var w = rotation * Mul(lossyScale, p);
			var o = position;
			return new Vector3(o.x + w.x, o.y + w.y, o.z + w.z);
		}

		Vector3 ToLocal(Vector3 p)
		{
			var o = position;
			var r = Inverse(rotation) * new Vector3(p.x - o.x, p.y - o.y, p.z - o.z);
			var s = lossyScale;
			return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
		}

		void SetParent(Transform p)
		{
			if (ReferenceEquals(p, parentTransform)) return;
			for (var t = p; !(t is null); t = t.parentTransform) if (ReferenceEquals(t, this)) return;   // would make a loop
			bool was = go.live;
			Vector3 pos = position, scl = lossyScale;
			Quaternion rot = rotation;
			Link(p);
			position = pos;
			rotation = rot;
			var ps = p is null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
			localScaleValue = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
			if (!(p is null) && p.go.isAsset != go.isAsset) Engine.SetAsset(go, p.go.isAsset);
			Engine.ActiveChanged(go, was);
		}

		// Moves this transform under p without touching its local values.
		internal void Link(Transform p)
		{
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static float Div(float a, float b) => b == 0f ? a : a / b;

		// The all-zero `new Quaternion()` stands for no rotation.
		static Quaternion Clean(Quaternion q) => q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f ? Quaternion.identity : q;

		static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return n < 1e-12f ? Quaternion.identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
	}
}
