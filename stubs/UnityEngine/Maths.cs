// Stand-in for UnityEngine's maths types (Unity is not here): Vector2/3/4, Quaternion, Color, Mathf, Random, Rect, Bounds,
// written from the calls the game's scripts make. Quaternion rotations use Unity's order (z, then x, then y).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 right => new Vector2(1f, 0f);
		public float magnitude => (float)Math.Sqrt((double)x * x + (double)y * y);

		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

		// Unsigned angle in degrees between the two directions. As in the Unity 5 era, a direction shorter than 1e-5
		// counts as the zero vector, which gives 90.
		public static float Angle(Vector2 from, Vector2 to)
		{
			double fm = from.magnitude, tm = to.magnitude;
			double fx = fm > 1e-5 ? from.x / fm : 0, fy = fm > 1e-5 ? from.y / fm : 0, tx = tm > 1e-5 ? to.x / tm : 0, ty = tm > 1e-5 ? to.y / tm : 0;
			return (float)(Math.Acos(Math.Clamp(fx * tx + fy * ty, -1.0, 1.0)) * 180.0 / Math.PI);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		// Unity compares vectors approximately (difference shorter than 1e-5).
		public static bool operator ==(Vector2 a, Vector2 b) { float dx = a.x - b.x, dy = a.y - b.y; return dx * dx + dy * dy < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

		public override bool Equals(object o) => o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
		/// <summary>
		/// Unlike Unity, which mixes the components' own hash codes with shifts and xor,
		/// HashCode.Combine is seeded per process, so this value differs from Unity's and changes
		/// between runs.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => "(" + Mathf.F(x, 1) + ", " + Mathf.F(y, 1) + ")";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static bool operator ==(Vector3 a, Vector3 b) { float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z; return dx * dx + dy * dy + dz * dz < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

		public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		/// <summary>
		/// As for Vector2, HashCode.Combine gives a per-process value rather than Unity's
		/// shift-and-xor mix of the component hashes.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => "(" + Mathf.F(x, 1) + ", " + Mathf.F(y, 1) + ", " + Mathf.F(z, 1) + ")";
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public override string ToString() => "(" + Mathf.F(x, 1) + ", " + Mathf.F(y, 1) + ", " + Mathf.F(z, 1) + ", " + Mathf.F(w, 1) + ")";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		static Quaternion Axis(double deg, int axis)
		{
			double h = deg * Math.PI / 360.0, s = Math.Sin(h);
			return new Quaternion(axis == 0 ? (float)s : 0f, axis == 1 ? (float)s : 0f, axis == 2 ? (float)s : 0f, (float)Math.Cos(h));
		}

		// z degrees about z, then x about x, then y about y.
		public static Quaternion Euler(float x, float y, float z) => Axis(y, 1) * Axis(x, 0) * Axis(z, 2);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		// Rotates v (the all-zero quaternion of `new Quaternion()` leaves v as it is, as in Unity).
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			double x2 = q.x * 2.0, y2 = q.y * 2.0, z2 = q.z * 2.0;
			double xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			double wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3(
				(float)((1 - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z),
				(float)((xy + wz) * v.x + (1 - (xx + zz)) * v.y + (yz - wx) * v.z),
				(float)((xz - wy) * v.x + (yz + wx) * v.y + (1 - (xx + yy)) * v.z));
		}

		// Angles in degrees, each in [0, 360), such that Euler(e.x, e.y, e.z) gives this rotation.
		public Vector3 eulerAngles
		{
			get
			{
				double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
				if (n < 1e-12) return new Vector3(0f, 0f, 0f);
				double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
				double m12 = 2 * (qy * qz - qw * qx);
				double ex, ey, ez;
				if (Math.Abs(m12) < 0.9999999)
				{
					ex = Math.Asin(-m12);
					ey = Math.Atan2(2 * (qx * qz + qw * qy), 1 - 2 * (qx * qx + qy * qy));
					ez = Math.Atan2(2 * (qx * qy + qw * qz), 1 - 2 * (qx * qx + qz * qz));
				}
				else
				{
					ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-2 * (qx * qz - qw * qy), 1 - 2 * (qy * qy + qz * qz));
					ez = 0;
				}
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
		}

		static float Deg(double rad)
		{
			double d = rad * 180.0 / Math.PI;
			d -= Math.Floor(d / 360.0) * 360.0;
			float f = (float)d;
			return f >= 360f ? 0f : f;
		}

		public override string ToString() => "(" + Mathf.F(x, 1) + ", " + Mathf.F(y, 1) + ", " + Mathf.F(z, 1) + ", " + Mathf.F(w, 1) + ")";
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = t < 0f ? 0f : t > 1f ? 1f : t;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
		public override string ToString() => "RGBA(" + Mathf.F(r, 3) + ", " + Mathf.F(g, 3) + ", " + Mathf.F(b, 3) + ", " + Mathf.F(a, 3) + ")";
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI * 2f / 360f;
		public const float Rad2Deg = 1f / Deg2Rad;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Round(float f) => (float)Math.Round(f);       // halves to even, like Unity
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);

		// t wrapped into [0, length].
		public static float Repeat(float t, float length)
		{
			float r = t - (float)Math.Floor(t / length) * length;
			return r < 0f ? 0f : r > length ? length : r;
		}

		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Min(params float[] values) { if (values.Length == 0) return 0f; float m = values[0]; foreach (float v in values) if (v < m) m = v; return m; }
		public static int Min(params int[] values) { if (values.Length == 0) return 0; int m = values[0]; foreach (int v in values) if (v < m) m = v; return m; }
		// Fixed-point text as Unity's runtime prints a float: 7 significant digits first, halves away from zero, no "-0.0".
		internal static string F(float v, int digits)
		{
			if (float.IsNaN(v) || float.IsInfinity(v) || Math.Abs(v) > 7.9e27f) return v.ToString("F" + digits, CultureInfo.InvariantCulture);
			return Math.Round((decimal)v, digits, MidpointRounding.AwayFromZero).ToString("F" + digits, CultureInfo.InvariantCulture);
		}

		public static float Max(params float[] values) { if (values.Length == 0) return 0f; float m = values[0]; foreach (float v in values) if (v > m) m = v; return m; }
		public static int Max(params int[] values) { if (values.Length == 0) return 0; int m = values[0]; foreach (int v in values) if (v > m) m = v; return m; }
	}

	public static class Random
	{
		/// <summary>
		/// Unlike Unity, which draws from its own generator that InitState can seed, these draws
		/// come from an unseeded System.Random, so the sequences differ from Unity's and can't be
		/// repeated by seeding.
		/// </summary>
		static System.Random rng = new System.Random();

		// A float in [min, max], both ends included.
		public static float Range(float min, float max) => min + (max - min) * (float)(rng.Next(0, 0x1000001) / (double)0x1000000);

		// An int in [min, max); min when they are equal, and one in (max, min] when reversed, as Unity does.
		public static int Range(int min, int max)
		{
			if (max > min) return (int)(min + (long)(rng.NextDouble() * ((long)max - min)));
			if (max == min) return min;
			return (int)(max + 1 + (long)(rng.NextDouble() * ((long)min - max)));
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString() => "(x:" + Mathf.F(x, 2) + ", y:" + Mathf.F(y, 2) + ", width:" + Mathf.F(width, 2) + ", height:" + Mathf.F(height, 2) + ")";
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public override string ToString() => "Center: " + center + ", Extents: " + new Vector3(size.x * 0.5f, size.y * 0.5f, size.z * 0.5f);
	}
}
