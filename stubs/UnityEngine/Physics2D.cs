// Stand-in for UnityEngine's 2D physics queries (Unity is not here): Collider2D, BoxCollider2D, RaycastHit2D and the three
// Physics2D casts the scripts use. The casts are real geometry against the enabled BoxCollider2D components of active scene
// objects whose layer is in the mask. Each box is centred on position + rotation * (offset * scale), sized size * |scale|
// (scale = the product of localScale up the parent chain) and turned by the transform's z rotation; rotated boxes are handled
// by all three casts (line and circle casts in the box's own frame, box casts by a separating-axis sweep). A cast that starts
// inside (or touching) a box reports it at the start: point = origin, normal = -direction, distance and fraction 0.
// Results are filled nearest first, one per collider, and the count is capped at the array's length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		// A collider's box in world space: centre, half size, unit axes u (local x) and v (local y).
		struct Box { public double cx, cy, hx, hy, ux, uy, vx, vy; public BoxCollider2D col; }

		struct Hit { public double t, px, py, nx, ny; public int order; public BoxCollider2D col; }

		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask)
		{
			double dx = (double)end.x - start.x, dy = (double)end.y - start.y, len = Math.Sqrt(dx * dx + dy * dy);
			if (len > 0) { dx /= len; dy /= len; } else { dx = dy = 0; }
			return Cast(start, dx, dy, len, results, layerMask, (b, ox, oy) => RoundBox(b, ox, oy, dx, dy, len, 0));
		}

		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
		{
			Dir(direction, distance, out double dx, out double dy, out double len);
			double r = Math.Abs((double)radius);
			return Cast(origin, dx, dy, len, results, layerMask, (b, ox, oy) => RoundBox(b, ox, oy, dx, dy, len, r));
		}

		public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
		{
			Dir(direction, distance, out double dx, out double dy, out double len);
			double a = angle * Math.PI / 180.0, ax = Math.Abs((double)size.x) / 2, ay = Math.Abs((double)size.y) / 2;
			return Cast(origin, dx, dy, len, results, layerMask, (b, ox, oy) => SweepBox(b, ox, oy, ax, ay, Math.Cos(a), Math.Sin(a), dx, dy, len));
		}

		static void Dir(Vector2 direction, float distance, out double dx, out double dy, out double len)
		{
			dx = direction.x; dy = direction.y;
			double m = Math.Sqrt(dx * dx + dy * dy);
			if (m > 1e-12) { dx /= m; dy /= m; len = Math.Max(0.0, (double)distance); }
			else { dx = dy = 0; len = 0; }
		}

		static int Cast(Vector2 origin, double dx, double dy, double len, RaycastHit2D[] results, int layerMask, Func<Box, double, double, Hit?> test)
		{
			if (results == null || results.Length == 0) return 0;
			var hits = new List<Hit>();
			foreach (Box b in Boxes(layerMask))
			{
				Hit? h = test(b, origin.x, origin.y);
				if (h == null) continue;
				Hit hit = h.Value;
				hit.col = b.col; hit.order = hits.Count;
				if (hit.t <= 0)
				{
					// Started inside: report at the start, facing back along the cast.
					hit.t = 0; hit.px = origin.x; hit.py = origin.y; hit.nx = -dx + 0.0; hit.ny = -dy + 0.0;   // + 0.0: no negative zeros
				}
				hits.Add(hit);
			}
			hits.Sort((p, q) => p.t != q.t ? p.t.CompareTo(q.t) : p.order.CompareTo(q.order));   // equal distances keep scene order
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++)
			{
				Hit h = hits[i];
				results[i] = new RaycastHit2D
				{
					point = new Vector2((float)h.px, (float)h.py),
					normal = new Vector2((float)h.nx, (float)h.ny),
					distance = (float)h.t,
					fraction = len > 0 && !double.IsInfinity(len) ? (float)(h.t / len) : 0f,
					collider = h.col
				};
			}
			return n;
		}

		static List<Box> Boxes(int layerMask)
		{
			var list = new List<Box>();
			// Only BoxCollider2D components are gathered here, while Unity's casts hit every kind
			// of Collider2D.
			Object[] found = Object.FindObjectsOfType(typeof(BoxCollider2D));
			if (found == null) return list;
			foreach (Object o in found)
			{
				var col = o as BoxCollider2D;
				if (col == null || !col.enabled) continue;
				GameObject go = col.gameObject;
				if (go == null || (layerMask & (1 << go.layer)) == 0) continue;
				Transform tr = col.transform;
				double sx = 1, sy = 1;
				for (Transform t = tr; t != null; t = t.parent) { sx *= t.localScale.x; sy *= t.localScale.y; }
				Vector3 ax = tr.rotation * new Vector3(1f, 0f, 0f);
				double ux = ax.x, uy = ax.y, um = Math.Sqrt(ux * ux + uy * uy);
				if (um < 1e-9) { ux = 1; uy = 0; } else { ux /= um; uy /= um; }
				double lx = col.offset.x * sx, ly = col.offset.y * sy;
				Vector3 p = tr.position;
				list.Add(new Box
				{
					cx = p.x + ux * lx - uy * ly, cy = p.y + uy * lx + ux * ly,
					hx = Math.Abs(col.size.x * sx) / 2, hy = Math.Abs(col.size.y * sy) / 2,
					ux = ux, uy = uy, vx = -uy, vy = ux, col = col
				});
			}
			return list;
		}

		// Hit for a point (r = 0) or a circle of radius r moving from (ox, oy) along unit (dx, dy) for len. t <= 0 means it
		// starts inside. Worked in the box's frame, against the box grown by r with rounded corners.
		static Hit? RoundBox(Box b, double ox, double oy, double dx, double dy, double len, double r)
		{
			double rx = ox - b.cx, ry = oy - b.cy;
			double px = rx * b.ux + ry * b.uy, py = rx * b.vx + ry * b.vy;      // origin, local
			double qx = dx * b.ux + dy * b.uy, qy = dx * b.vx + dy * b.vy;      // direction, local
			double ex = Math.Max(0, Math.Abs(px) - b.hx), ey = Math.Max(0, Math.Abs(py) - b.hy);
			if (ex * ex + ey * ey <= r * r) return new Hit { t = 0 };
			if (len <= 0) return null;

			double best = double.PositiveInfinity, nx = 0, ny = 0;
			// The box grown by r along x (entered through an x face), and along y (through a y face).
			if (Slab(px, py, qx, qy, b.hx + r, b.hy, out double t, out int axis) && axis == 0 && t < best) { best = t; nx = qx > 0 ? -1 : 1; ny = 0; }
			if (Slab(px, py, qx, qy, b.hx, b.hy + r, out t, out axis) && axis == 1 && t < best) { best = t; nx = 0; ny = qy > 0 ? -1 : 1; }
			if (r > 0)
				for (int i = 0; i < 4; i++)
				{
					double kx = (i & 1) == 0 ? -b.hx : b.hx, ky = (i & 2) == 0 ? -b.hy : b.hy;
					double fx = px - kx, fy = py - ky, bq = fx * qx + fy * qy, c = fx * fx + fy * fy - r * r, disc = bq * bq - c;
					if (disc < 0) continue;
					double tc = -bq - Math.Sqrt(disc);
					if (tc >= 0 && tc < best) { best = tc; nx = (fx + tc * qx) / r; ny = (fy + tc * qy) / r; }
				}
			if (best > len) return null;
			double cx = px + best * qx - nx * r, cy = py + best * qy - ny * r;       // contact point on the box
			return World(b, best, cx, cy, nx, ny);
		}

		// Ray (px, py) + t (qx, qy) against the box [-hx, hx] x [-hy, hy]: entry time and the axis of the face entered.
		static bool Slab(double px, double py, double qx, double qy, double hx, double hy, out double t, out int axis)
		{
			double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
			t = 0; axis = -1;
			for (int k = 0; k < 2; k++)
			{
				double p = k == 0 ? px : py, q = k == 0 ? qx : qy, h = k == 0 ? hx : hy;
				if (Math.Abs(q) < 1e-12) { if (p < -h || p > h) return false; continue; }
				double a = (-h - p) / q, c = (h - p) / q;
				if (a > c) (a, c) = (c, a);
				if (a > t0) { t0 = a; axis = k; }
				if (c < t1) t1 = c;
			}
			if (t0 > t1 || t0 < 0 || axis < 0) return false;
			t = t0;
			return true;
		}

		// Box of half size (ax, ay), turned by (ca, sa) in world, moving along unit (dx, dy) for len: separating-axis sweep.
		static Hit? SweepBox(Box b, double ox, double oy, double ax, double ay, double ca, double sa, double dx, double dy, double len)
		{
			double rx = ox - b.cx, ry = oy - b.cy;
			double px = rx * b.ux + ry * b.uy, py = rx * b.vx + ry * b.vy;
			double qx = dx * b.ux + dy * b.uy, qy = dx * b.vx + dy * b.vy;
			// Cast box axes in the collider's frame.
			double a1x = ca * b.ux + sa * b.uy, a1y = ca * b.vx + sa * b.vy, a2x = -a1y, a2y = a1x;
			double[,] axes = { { 1, 0 }, { 0, 1 }, { a1x, a1y }, { a2x, a2y } };
			double tIn = double.NegativeInfinity, tOut = double.PositiveInfinity, enx = 0, eny = 0, ev = 0;
			for (int k = 0; k < 4; k++)
			{
				double nx = axes[k, 0], ny = axes[k, 1];
				double R = b.hx * Math.Abs(nx) + b.hy * Math.Abs(ny) + ax * Math.Abs(a1x * nx + a1y * ny) + ay * Math.Abs(a2x * nx + a2y * ny);
				double c = px * nx + py * ny, v = qx * nx + qy * ny;
				if (Math.Abs(v) < 1e-12) { if (Math.Abs(c) > R) return null; continue; }
				double t0 = (-R - c) / v, t1 = (R - c) / v;
				if (t0 > t1) (t0, t1) = (t1, t0);
				if (t0 > tIn) { tIn = t0; enx = nx; eny = ny; ev = v; }
				if (t1 < tOut) tOut = t1;
			}
			if (tIn > tOut || tOut < 0) return null;
			if (tIn <= 0) return new Hit { t = 0 };
			if (tIn > len) return null;
			double sgn = ev > 0 ? -1 : 1, nrx = enx * sgn, nry = eny * sgn;      // collider face normal, towards the cast box
			// Contact: the collider's and the moved box's features that touch along the normal; their overlap's middle.
			double mx = px + tIn * qx, my = py + tIn * qy;
			var cv = new double[8]; var mv = new double[8];
			for (int i = 0; i < 4; i++)
			{
				double sx = (i & 1) == 0 ? -1 : 1, sy = (i & 2) == 0 ? -1 : 1;
				cv[2 * i] = sx * b.hx; cv[2 * i + 1] = sy * b.hy;
				mv[2 * i] = mx + sx * ax * a1x + sy * ay * a2x; mv[2 * i + 1] = my + sx * ax * a1y + sy * ay * a2y;
			}
			double eps = 1e-6 * (1 + b.hx + b.hy + ax + ay);
			Feature(cv, nrx, nry, true, eps, out double s, out double clo, out double chi, out int cn);
			Feature(mv, nrx, nry, false, eps, out _, out double mlo, out double mhi, out int mn);
			double tx = -nry, ty = nrx, mid;
			if (cn == 1) mid = clo;
			else if (mn == 1) mid = mlo;
			else { double lo = Math.Max(clo, mlo), hi = Math.Min(chi, mhi); mid = lo <= hi ? (lo + hi) / 2 : (clo + chi) / 2; }
			return World(b, tIn, nrx * s + tx * mid, nry * s + ty * mid, nrx, nry);
		}

		// The vertices of a quad furthest along (max) or against (min) the normal: their extent along the normal's tangent.
		static void Feature(double[] v, double nx, double ny, bool max, double eps, out double s, out double lo, out double hi, out int count)
		{
			s = max ? double.NegativeInfinity : double.PositiveInfinity;
			for (int i = 0; i < 4; i++) { double d = v[2 * i] * nx + v[2 * i + 1] * ny; s = max ? Math.Max(s, d) : Math.Min(s, d); }
			lo = double.PositiveInfinity; hi = double.NegativeInfinity; count = 0;
			for (int i = 0; i < 4; i++)
			{
				double d = v[2 * i] * nx + v[2 * i + 1] * ny;
				if (Math.Abs(d - s) > eps) continue;
				double tt = -v[2 * i] * ny + v[2 * i + 1] * nx;
				lo = Math.Min(lo, tt); hi = Math.Max(hi, tt); count++;
			}
			if (count > 1 && hi - lo <= eps) count = 1;
		}

		static Hit World(Box b, double t, double lx, double ly, double nx, double ny) => new Hit
		{
			t = t,
			px = b.cx + lx * b.ux + ly * b.vx, py = b.cy + lx * b.uy + ly * b.vy,
			nx = nx * b.ux + ny * b.vx, ny = nx * b.uy + ny * b.vy
		};
	}
}
