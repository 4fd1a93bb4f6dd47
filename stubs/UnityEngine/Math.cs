// Stand-in for the Unity engine's maths types (UnityEngine): only the members the game calls.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		/// <summary>
		/// Any index other than 0 or 1 reads z here, unlike Unity, which throws for an index
		/// outside 0 to 2.
		/// </summary>
		public float this [int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3 (a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator * (float f, Vector3 a) { return a * f; }
		public static Vector3 operator / (Vector3 a, float f) { return new Vector3 (a.x / f, a.y / f, a.z / f); }
		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static float Angle (Vector3 a, Vector3 b)
		{
			return (float)(Math.Acos (Mathf.Clamp (Dot (a.normalized, b.normalized), -1, 1)) * 180 / Math.PI);
		}

		// Turns a toward b by the fraction t of the angle between them, and lerps the length.
		public static Vector3 Slerp (Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01 (t);
			Vector3 an = a.normalized, bn = b.normalized;
			float d = Mathf.Clamp (Dot (an, bn), -1, 1), th = (float)Math.Acos (d) * t;
			Vector3 side = (bn - an * d).normalized;
			return (an * (float)Math.Cos (th) + side * (float)Math.Sin (th)) * Mathf.Lerp (a.magnitude, b.magnitude, t);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		public static Quaternion AngleAxis (float degrees, Vector3 axis)
		{
			axis = axis.normalized;
			float h = degrees * Mathf.PI / 360, s = (float)Math.Sin (h);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos (h));
		}

		// Unity's order: z about forward, then x about right, then y about up.
		public static Quaternion Euler (float x, float y, float z)
		{
			return AngleAxis (y, Vector3.up) * AngleAxis (x, new Vector3 (1, 0, 0)) * AngleAxis (z, Vector3.forward);
		}

		public Vector3 eulerAngles {
			get {
				float ex = (float)Math.Asin (Mathf.Clamp (2 * (w * x - y * z), -1, 1));
				float ey = (float)Math.Atan2 (2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				float ez = (float)Math.Atan2 (2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
				Func<float, float> deg = r => (r * 180 / Mathf.PI + 360) % 360;
				return new Vector3 (deg (ex), deg (ey), deg (ez));
			}
		}

		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		public static Quaternion LookRotation (Vector3 forward) { return LookRotation (forward, Vector3.up); }

		public static Quaternion LookRotation (Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized, r = Vector3.Cross (up, f).normalized;
			if (r.magnitude < 0.5f) {
				r = Vector3.Cross (new Vector3 (0, 0, -1), f).normalized;
			}
			Vector3 u = Vector3.Cross (f, r);
			float t = r.x + u.y + f.z, s;
			if (t > 0) {
				s = (float)Math.Sqrt (t + 1) * 2;
				return new Quaternion ((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			} else if (r.x > u.y && r.x > f.z) {
				s = (float)Math.Sqrt (1 + r.x - u.y - f.z) * 2;
				return new Quaternion (s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			} else if (u.y > f.z) {
				s = (float)Math.Sqrt (1 + u.y - r.x - f.z) * 2;
				return new Quaternion ((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			s = (float)Math.Sqrt (1 + f.z - r.x - u.y) * 2;
			return new Quaternion ((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z), t = 2 * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}
	}

	public struct Matrix4x4
	{
		internal Vector3 c0, c1, c2;

		public Vector3 MultiplyVector (Vector3 v) { return c0 * v.x + c1 * v.y + c2 * v.z; }
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds (Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min { get { return center - size / 2; } }
		public Vector3 max { get { return center + size / 2; } }

		public bool Intersects (Bounds b)
		{
			for (int i = 0; i < 3; i++) {
				if (min [i] > b.max [i] || b.min [i] > max [i]) {
					return false;
				}
			}
			return true;
		}

		// Slab test; distance is in units of the ray's direction.
		public bool IntersectRay (Ray ray, out float distance)
		{
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin [i], d = ray.direction [i];
				if (d == 0) {
					if (o < min [i] || o > max [i]) {
						near = far + 1;
					}
					continue;
				}
				float a = (min [i] - o) / d, b = (max [i] - o) / d;
				near = Math.Max (near, Math.Min (a, b));
				far = Math.Min (far, Math.Max (a, b));
			}
			distance = near;
			return near <= far;
		}

		// The box of the 8 corners of a local box (centre c, size s) placed by t.
		internal static Bounds Of (Transform t, Vector3 c, Vector3 s)
		{
			Vector3 lo = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			for (int i = 0; i < 8; i++) {
				Vector3 p = t.TransformPoint (c + Vector3.Scale (s, new Vector3 ((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
				lo = new Vector3 (Math.Min (lo.x, p.x), Math.Min (lo.y, p.y), Math.Min (lo.z, p.z));
				hi = new Vector3 (Math.Max (hi.x, p.x), Math.Max (hi.y, p.y), Math.Max (hi.z, p.z));
			}
			return new Bounds ((lo + hi) / 2, hi - lo);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		/// <summary>
		/// The direction is kept as given, unlike Unity's Ray, which normalizes it; so
		/// IntersectRay's distance scales with its length.
		/// </summary>
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	/// <summary>
	/// No fields at all here, unlike Unity's Rect with its x, y, width and height.
	/// </summary>
	public struct Rect
	{
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Sin (float f) { return (float)Math.Sin (f); }
		public static float Cos (float f) { return (float)Math.Cos (f); }
		public static float Abs (float f) { return Math.Abs (f); }
		public static float Sign (float f) { return f >= 0 ? 1 : -1; }
		public static float Clamp (float v, float lo, float hi) { return v < lo ? lo : v > hi ? hi : v; }
		public static int Clamp (int v, int lo, int hi) { return v < lo ? lo : v > hi ? hi : v; }
		public static float Clamp01 (float v) { return Clamp (v, 0, 1); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01 (t); }
		/// <summary>
		/// A fixed tolerance of 1e-6 whatever the size of the values, unlike Unity, which scales
		/// the tolerance with the larger magnitude.
		/// </summary>
		public static bool Approximately (float a, float b) { return Math.Abs (a - b) < 1e-6f; }
		public static int CeilToInt (float f) { return (int)Math.Ceiling (f); }

		public static float LerpAngle (float a, float b, float t)
		{
			float d = ((b - a) % 360 + 360) % 360;
			return a + (d > 180 ? d - 360 : d) * Clamp01 (t);
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run gives the same sequence, unlike Unity, which seeds its
		/// generator differently at each start.
		/// </summary>
		static System.Random random = new System.Random (0);

		public static float Range (float min, float max) { return min + (float)random.NextDouble () * (max - min); }
	}
}
