// Part of the UnityEngine stand-in: vectors, quaternions, matrices, colours, rects, rays and Mathf.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);

		public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		// Helpers for the stand-in's own maths (not Unity API).
		internal static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		internal static Vector3 Mul(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross(Vector3 a, Vector3 b) =>
			new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		internal float Length => (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z);
		/// <summary>
		/// Unity's Vector3.Normalize is public, while this one is internal; as in Unity, it returns
		/// zero when the length is not above 1e-5.
		/// </summary>
		internal static Vector3 Normalize(Vector3 v)
		{
			float m = v.Length;
			return m > 1e-5f ? Mul(v, 1f / m) : zero;
		}
		internal static readonly Vector3 Up = new Vector3(0f, 1f, 0f);
		internal static readonly Vector3 Forward = new Vector3(0f, 0f, 1f);
		internal static readonly Vector3 One = new Vector3(1f, 1f, 1f);
	}

	public struct Quaternion
	{
		/// <summary>
		/// Unity's Quaternion exposes x, y, z and w as public fields, but here they are internal,
		/// so game code cannot read or set them.
		/// </summary>
		internal float x;
		internal float y;
		internal float z;
		internal float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		// Unity's order: Z first, then X, then Y (about the fixed axes).
		public static Quaternion Euler(float x, float y, float z) =>
			Mul(Mul(AngleAxis(y, new Vector3(0f, 1f, 0f)), AngleAxis(x, new Vector3(1f, 0f, 0f))), AngleAxis(z, new Vector3(0f, 0f, 1f)));

		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float s = Dot(a, b) < 0f ? -1f : 1f;
			Quaternion r = new Quaternion(
				a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t,
				a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
			return Normalize(r);
		}

		// Helpers for the stand-in's own maths (not Unity API).
		internal static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		internal static Quaternion Normalize(Quaternion q)
		{
			double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
			if (n < 1e-6 || double.IsNaN(n)) return identity;
			return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
		}

		internal static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2u x (u x v), u = (x,y,z)
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Mul(Vector3.Cross(u, v), 2f);
			return v + Vector3.Mul(t, q.w) + Vector3.Cross(u, t);
		}

		internal static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			if (n < 1e-12f) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		/// <summary>
		/// This method is internal here, as are Inverse, FromToRotation and LookRotation, but Unity
		/// offers all four as public static methods.
		/// </summary>
		internal static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = Vector3.Normalize(axis);
			double h = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		internal static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			from = Vector3.Normalize(from);
			to = Vector3.Normalize(to);
			float d = Vector3.Dot(from, to);
			if (d < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(new Vector3(1f, 0f, 0f), from);
				if (axis.Length < 1e-5f) axis = Vector3.Cross(new Vector3(0f, 1f, 0f), from);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(from, to);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		internal static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = Vector3.Normalize(forward);
			if (f.Length < 1e-5f) return identity;
			Vector3 r = Vector3.Cross(up, f);
			if (r.Length < 1e-5f) return FromToRotation(Vector3.Forward, f);
			r = Vector3.Normalize(r);
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		// Rotation whose columns are the given right, up and forward axes.
		internal static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			float m00 = r.x, m10 = r.y, m20 = r.z;
			float m01 = u.x, m11 = u.y, m21 = u.z;
			float m02 = f.x, m12 = f.y, m22 = f.z;
			float tr = m00 + m11 + m22;
			Quaternion q;
			if (tr > 0f)
			{
				float s = (float)Math.Sqrt(tr + 1.0) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1.0 + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1.0 + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1.0 + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}
	}

	public struct Matrix4x4
	{
		/// <summary>
		/// Unity's Matrix4x4 element fields are public, but here they are internal.
		/// </summary>
		internal float m00, m01, m02, m03;
		internal float m10, m11, m12, m13;
		internal float m20, m21, m22, m23;
		internal float m30, m31, m32, m33;

		// Helpers for the stand-in's own maths (not Unity API).
		internal float this[int r, int c]
		{
			get
			{
				switch (r * 4 + c)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; default: return m33;
				}
			}
			set
			{
				switch (r * 4 + c)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; default: m33 = value; break;
				}
			}
		}

		internal static Matrix4x4 Identity
		{
			get { Matrix4x4 m = default; m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; }
		}

		internal static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s)
		{
			Vector3 r = Quaternion.Rotate(q, new Vector3(s.x, 0f, 0f));
			Vector3 u = Quaternion.Rotate(q, new Vector3(0f, s.y, 0f));
			Vector3 f = Quaternion.Rotate(q, new Vector3(0f, 0f, s.z));
			Matrix4x4 m = Identity;
			m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
			m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
			m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
			m.m03 = p.x; m.m13 = p.y; m.m23 = p.z;
			return m;
		}

		internal static Matrix4x4 Mul(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 m = default;
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}

		/// <summary>
		/// A w of 0 or 1 leaves the point undivided, whereas Unity's public MultiplyPoint always
		/// multiplies by 1/w, so there a w of 0 gives infinities; this method is also internal
		/// here.
		/// </summary>
		internal Vector3 MultiplyPoint(Vector3 p)
		{
			float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
			float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
			float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			if (w != 0f && w != 1f) { x /= w; y /= w; z /= w; }
			return new Vector3(x, y, z);
		}

		// General inverse by Gauss-Jordan elimination; a singular matrix gives the identity.
		internal static Matrix4x4 Inverse(Matrix4x4 a)
		{
			double[,] m = new double[4, 8];
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++) m[r, c] = a[r, c];
				m[r, 4 + r] = 1.0;
			}
			for (int c = 0; c < 4; c++)
			{
				int piv = c;
				for (int r = c + 1; r < 4; r++) if (Math.Abs(m[r, c]) > Math.Abs(m[piv, c])) piv = r;
				if (Math.Abs(m[piv, c]) < 1e-12) return Identity;
				if (piv != c) for (int k = 0; k < 8; k++) { double t = m[c, k]; m[c, k] = m[piv, k]; m[piv, k] = t; }
				double d = m[c, c];
				for (int k = 0; k < 8; k++) m[c, k] /= d;
				for (int r = 0; r < 4; r++)
				{
					if (r == c || m[r, c] == 0.0) continue;
					double f = m[r, c];
					for (int k = 0; k < 8; k++) m[r, k] -= f * m[c, k];
				}
			}
			Matrix4x4 o = default;
			for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) o[r, c] = (float)m[r, 4 + c];
			return o;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

		public static Color black => new Color(0f, 0f, 0f, 1f);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public struct Rect
	{
		float m_x, m_y, m_w, m_h;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }

		public float x { get => m_x; set => m_x = value; }
		public float y { get => m_y; set => m_y = value; }
		public float width { get => m_w; set => m_w = value; }
		public float height { get => m_h; set => m_h = value; }
	}

	public struct Ray
	{
		/// <summary>
		/// Unity's Ray exposes origin and direction as public properties, but here they are
		/// internal fields.
		/// </summary>
		internal Vector3 origin;
		internal Vector3 direction;

		internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = Vector3.Normalize(direction); }

		public Vector3 GetPoint(float distance) => origin + Vector3.Mul(direction, distance);
	}

	public struct Mathf
	{
		public static float Atan2(float y, float x) => (float)Math.Atan2((double)y, (double)x);
		public static float Sqrt(float f) => (float)Math.Sqrt((double)f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

		/// <summary>
		/// Unity's Mathf.Clamp01 is public, but here it is internal.
		/// </summary>
		internal static float Clamp01(float t) => t < 0f ? 0f : (t > 1f ? 1f : t);
	}
}
