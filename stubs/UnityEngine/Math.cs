// The engine stand-in (not Unity): value types and maths that the game's scripts use (Vector2/3/4, Quaternion, Color, Rect, Bounds, Matrix4x4, Mathf, Random, AnimationCurve).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float _x, float _y) { x = _x; y = _y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public void Normalize()
		{
			float m = magnitude;
			if (m > 1e-5f) { x /= m; y /= m; } else { x = 0f; y = 0f; }
		}

		public static float Distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
		public static float Dot(Vector2 _a, Vector2 _b) { return _a.x * _b.x + _a.y * _b.y; }
		public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) { _t = Mathf.Clamp01(_t); return new Vector2(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t); }
		public static Vector2 Scale(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }

		public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
		public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
		public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
		public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator *(float _d, Vector2 _a) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }
		public static bool operator ==(Vector2 _a, Vector2 _b) { return (_a - _b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 _a, Vector2 _b) { return !(_a == _b); }
		public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
		public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }

		public override bool Equals(object _o) { return _o is Vector2 && x.Equals(((Vector2)_o).x) && y.Equals(((Vector2)_o).y); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
		public Vector3(float _x, float _y) { x = _x; y = _y; z = 0f; }

		/// <summary>
		/// Any index other than 0 or 1 reads z here, and the setter writes z; Unity throws
		/// IndexOutOfRangeException for an index outside 0..2.
		/// </summary>
		public float this[int _i]
		{
			get { return _i == 0 ? x : (_i == 1 ? y : z); }
			set { if (_i == 0) x = value; else if (_i == 1) y = value; else z = value; }
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }

		public void Normalize() { this = Normalize(this); }

		public static Vector3 Normalize(Vector3 _v)
		{
			float m = _v.magnitude;
			return m > 1e-5f ? _v / m : zero;
		}
		public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
		public static float Dot(Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
		public static Vector3 Cross(Vector3 _a, Vector3 _b) { return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x); }
		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { _t = Mathf.Clamp01(_t); return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t); }
		public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }
		public static float Angle(Vector3 _a, Vector3 _b)
		{
			float d = (float)Math.Sqrt(_a.sqrMagnitude * _b.sqrMagnitude);
			if (d < 1e-15f) return 0f;
			return (float)Math.Acos(Mathf.Clamp(Dot(_a, _b) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator *(float _d, Vector3 _a) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }
		public static bool operator ==(Vector3 _a, Vector3 _b) { return (_a - _b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }

		public override bool Equals(object _o) { return _o is Vector3 && x.Equals(((Vector3)_o).x) && y.Equals(((Vector3)_o).y) && z.Equals(((Vector3)_o).z); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
		public static Vector4 one { get { return new Vector4(1f, 1f, 1f, 1f); } }

		public static Vector4 operator +(Vector4 _a, Vector4 _b) { return new Vector4(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z, _a.w + _b.w); }
		public static Vector4 operator -(Vector4 _a, Vector4 _b) { return new Vector4(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z, _a.w - _b.w); }
		public static Vector4 operator *(Vector4 _a, float _d) { return new Vector4(_a.x * _d, _a.y * _d, _a.z * _d, _a.w * _d); }
		public static Vector4 operator *(float _d, Vector4 _a) { return _a * _d; }
		public static Vector4 operator /(Vector4 _a, float _d) { return new Vector4(_a.x / _d, _a.y / _d, _a.z / _d, _a.w / _d); }
		public static bool operator ==(Vector4 _a, Vector4 _b) { Vector4 d = _a - _b; return d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w < 9.99999944E-11f; }
		public static bool operator !=(Vector4 _a, Vector4 _b) { return !(_a == _b); }
		public static implicit operator Vector4(Vector3 _v) { return new Vector4(_v.x, _v.y, _v.z, 0f); }
		public static implicit operator Vector3(Vector4 _v) { return new Vector3(_v.x, _v.y, _v.z); }

		/// <summary>
		/// Equals goes through the tolerant == in this stub, so vectors less than about 1e-5 apart
		/// count as equal; Unity's Equals compares each component exactly.
		/// </summary>
		public override bool Equals(object _o) { return _o is Vector4 && this == (Vector4)_o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ", " + w.ToString("F1") + ")"; }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Z, then X, then Y (Unity's order), angles in degrees
		public static Quaternion Euler(float _x, float _y, float _z)
		{
			Quaternion qx = AngleAxis(_x, Vector3.right);
			Quaternion qy = AngleAxis(_y, Vector3.up);
			Quaternion qz = AngleAxis(_z, Vector3.forward);
			return qy * qx * qz;
		}
		public static Quaternion Euler(Vector3 _e) { return Euler(_e.x, _e.y, _e.z); }

		public static Quaternion AngleAxis(float _angle, Vector3 _axis)
		{
			Vector3 n = _axis.normalized;
			double half = _angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		public static Quaternion FromToRotation(Vector3 _from, Vector3 _to)
		{
			Vector3 f = _from.normalized;
			Vector3 t = _to.normalized;
			float d = Vector3.Dot(f, t);
			if (d > 0.999999f) return identity;
			if (d < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(Vector3.right, f);
				if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, f);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(f, t);
			Quaternion q = new Quaternion(c.x, c.y, c.z, 1f + d);
			return Normalize(q);
		}

		// the rotation whose forward is _forward and whose up is as close to up as possible
		public static Quaternion LookRotation(Vector3 _forward)
		{
			Vector3 f = _forward.normalized;
			// A zero forward silently gives identity here; Unity also returns identity but logs a
			// message about the zero viewing vector.
			if (f.sqrMagnitude < 1e-12f) return identity;
			Vector3 r = Vector3.Cross(Vector3.up, f);
			if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			float m00 = r.x, m11 = u.y, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float k = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u.z - f.y) / k, (f.x - r.z) / k, (r.y - u.x) / k, 0.25f * k);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float k = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * k, (u.x + r.y) / k, (f.x + r.z) / k, (u.z - f.y) / k);
			}
			else if (m11 > m22)
			{
				float k = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((u.x + r.y) / k, 0.25f * k, (f.y + u.z) / k, (f.x - r.z) / k);
			}
			else
			{
				float k = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((f.x + r.z) / k, (f.y + u.z) / k, 0.25f * k, (r.y - u.x) / k);
			}
			return Normalize(q);
		}

		public static Quaternion Inverse(Quaternion _q)
		{
			float n = _q.x * _q.x + _q.y * _q.y + _q.z * _q.z + _q.w * _q.w;
			if (n == 0f) return identity;
			return new Quaternion(-_q.x / n, -_q.y / n, -_q.z / n, _q.w / n);
		}

		public static Quaternion Normalize(Quaternion _q)
		{
			float m = (float)Math.Sqrt(_q.x * _q.x + _q.y * _q.y + _q.z * _q.z + _q.w * _q.w);
			if (m < 1e-9f) return identity;
			return new Quaternion(_q.x / m, _q.y / m, _q.z / m, _q.w / m);
		}

		public static float Dot(Quaternion _a, Quaternion _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w; }

		public Vector3 eulerAngles
		{
			get
			{
				// inverse of Euler(): q = qy * qx * qz
				float sinx = 2f * (w * x - y * z);
				float ex, ey, ez;
				if (Math.Abs(sinx) >= 0.99999f)
				{
					ex = (float)(Math.Sign(sinx) * Math.PI / 2);
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				else
				{
					ex = (float)Math.Asin(sinx);
					ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				return new Vector3(Mathf.Repeat(ex * Mathf.Rad2Deg, 360f), Mathf.Repeat(ey * Mathf.Rad2Deg, 360f), Mathf.Repeat(ez * Mathf.Rad2Deg, 360f));
			}
			set { this = Euler(value); }
		}

		public static Quaternion operator *(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(
				_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
				_a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
				_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			Vector3 u = new Vector3(_q.x, _q.y, _q.z);
			Vector3 t = Vector3.Cross(u, _v) * 2f;
			return _v + t * _q.w + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion _a, Quaternion _b) { return Dot(_a, _b) > 0.999999f; }
		public static bool operator !=(Quaternion _a, Quaternion _b) { return !(_a == _b); }

		/// <summary>
		/// Equals uses the dot-product test of == in this stub, so nearly equal rotations count as
		/// equal; Unity's Equals compares the four components exactly.
		/// </summary>
		public override bool Equals(object _o) { return _o is Quaternion && this == (Quaternion)_o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ", " + w.ToString("F1") + ")"; }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float _r, float _g, float _b, float _a) { r = _r; g = _g; b = _b; a = _a; }
		public Color(float _r, float _g, float _b) { r = _r; g = _g; b = _b; a = 1f; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color _a, Color _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
		}

		public static Color operator +(Color _a, Color _b) { return new Color(_a.r + _b.r, _a.g + _b.g, _a.b + _b.b, _a.a + _b.a); }
		public static Color operator -(Color _a, Color _b) { return new Color(_a.r - _b.r, _a.g - _b.g, _a.b - _b.b, _a.a - _b.a); }
		public static Color operator *(Color _a, Color _b) { return new Color(_a.r * _b.r, _a.g * _b.g, _a.b * _b.b, _a.a * _b.a); }
		public static Color operator *(Color _a, float _d) { return new Color(_a.r * _d, _a.g * _d, _a.b * _d, _a.a * _d); }
		public static Color operator *(float _d, Color _a) { return _a * _d; }
		public static Color operator /(Color _a, float _d) { return new Color(_a.r / _d, _a.g / _d, _a.b / _d, _a.a / _d); }
		/// <summary>
		/// Colors must match exactly here, whereas Unity's == converts both colors to Vector4 and
		/// accepts a tiny difference.
		/// </summary>
		public static bool operator ==(Color _a, Color _b) { return _a.r == _b.r && _a.g == _b.g && _a.b == _b.b && _a.a == _b.a; }
		public static bool operator !=(Color _a, Color _b) { return !(_a == _b); }
		public static implicit operator Vector4(Color _c) { return new Vector4(_c.r, _c.g, _c.b, _c.a); }
		public static implicit operator Color(Vector4 _v) { return new Color(_v.x, _v.y, _v.z, _v.w); }

		public override bool Equals(object _o) { return _o is Color && this == (Color)_o; }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
		public override string ToString() { return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")"; }
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte _r, byte _g, byte _b, byte _a) { r = _r; g = _g; b = _b; a = _a; }

		public static Color32 Lerp(Color32 _a, Color32 _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Color32((byte)(_a.r + (_b.r - _a.r) * _t), (byte)(_a.g + (_b.g - _a.g) * _t), (byte)(_a.b + (_b.b - _a.b) * _t), (byte)(_a.a + (_b.a - _a.a) * _t));
		}

		public static implicit operator Color32(Color _c)
		{
			return new Color32((byte)Math.Round(Mathf.Clamp01(_c.r) * 255f), (byte)Math.Round(Mathf.Clamp01(_c.g) * 255f), (byte)Math.Round(Mathf.Clamp01(_c.b) * 255f), (byte)Math.Round(Mathf.Clamp01(_c.a) * 255f));
		}
		public static implicit operator Color(Color32 _c) { return new Color(_c.r / 255f, _c.g / 255f, _c.b / 255f, _c.a / 255f); }

		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Rect
	{
		private float m_x;
		private float m_y;
		private float m_width;
		private float m_height;

		public Rect(float _x, float _y, float _width, float _height) { m_x = _x; m_y = _y; m_width = _width; m_height = _height; }
		public Rect(Vector2 _position, Vector2 _size) { m_x = _position.x; m_y = _position.y; m_width = _size.x; m_height = _size.y; }


		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_width; } set { m_width = value; } }
		public float height { get { return m_height; } set { m_height = value; } }
		public Vector2 position { get { return new Vector2(m_x, m_y); } set { m_x = value.x; m_y = value.y; } }
		public Vector2 size { get { return new Vector2(m_width, m_height); } set { m_width = value.x; m_height = value.y; } }
		public float xMin { get { return m_x; } set { float xm = xMax; m_x = value; m_width = xm - m_x; } }
		public float yMin { get { return m_y; } set { float ym = yMax; m_y = value; m_height = ym - m_y; } }
		public float xMax { get { return m_x + m_width; } set { m_width = value - m_x; } }
		public float yMax { get { return m_y + m_height; } set { m_height = value - m_y; } }

		public bool Contains(Vector2 _p) { return _p.x >= xMin && _p.x < xMax && _p.y >= yMin && _p.y < yMax; }

		private static Rect orderMinMax(Rect _r)
		{
			if (_r.xMin > _r.xMax) { float t = _r.xMin; _r.xMin = _r.xMax; _r.xMax = t; }
			if (_r.yMin > _r.yMax) { float t = _r.yMin; _r.yMin = _r.yMax; _r.yMax = t; }
			return _r;
		}
		public bool Overlaps(Rect _other) { return _other.xMax > xMin && _other.xMin < xMax && _other.yMax > yMin && _other.yMin < yMax; }
		public bool Overlaps(Rect _other, bool _allowInverse)
		{
			Rect self = this;
			if (_allowInverse) { self = orderMinMax(self); _other = orderMinMax(_other); }
			return self.Overlaps(_other);
		}

		public static bool operator ==(Rect _a, Rect _b) { return _a.m_x == _b.m_x && _a.m_y == _b.m_y && _a.m_width == _b.m_width && _a.m_height == _b.m_height; }
		public static bool operator !=(Rect _a, Rect _b) { return !(_a == _b); }
		public override bool Equals(object _o) { return _o is Rect && this == (Rect)_o; }
		public override int GetHashCode() { return m_x.GetHashCode() ^ (m_width.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_height.GetHashCode() >> 1); }
		public override string ToString() { return "(x:" + m_x.ToString("F2") + ", y:" + m_y.ToString("F2") + ", width:" + m_width.ToString("F2") + ", height:" + m_height.ToString("F2") + ")"; }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 _center, Vector3 _size) { center = _center; extents = _size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 TRS(Vector3 _pos, Quaternion _q, Vector3 _s)
		{
			Matrix4x4 m = new Matrix4x4();
			Vector3 cx = _q * new Vector3(_s.x, 0f, 0f);
			Vector3 cy = _q * new Vector3(0f, _s.y, 0f);
			Vector3 cz = _q * new Vector3(0f, 0f, _s.z);
			m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
			m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
			m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
			m.m03 = _pos.x; m.m13 = _pos.y; m.m23 = _pos.z;
			m.m33 = 1f;
			return m;
		}

		public Vector3 MultiplyPoint3x4(Vector3 _p)
		{
			return new Vector3(
				m00 * _p.x + m01 * _p.y + m02 * _p.z + m03,
				m10 * _p.x + m11 * _p.y + m12 * _p.z + m13,
				m20 * _p.x + m21 * _p.y + m22 * _p.z + m23);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		public static float Abs(float _f) { return Math.Abs(_f); }
		public static int Abs(int _i) { return Math.Abs(_i); }
		public static float Sin(float _f) { return (float)Math.Sin(_f); }
		public static float Cos(float _f) { return (float)Math.Cos(_f); }
		public static float Acos(float _f) { return (float)Math.Acos(_f); }
		public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
		public static float Sqrt(float _f) { return (float)Math.Sqrt(_f); }
		public static float Pow(float _f, float _p) { return (float)Math.Pow(_f, _p); }
		public static float Sign(float _f) { return _f >= 0f ? 1f : -1f; }
		public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
		/// <summary>
		/// An empty argument list throws IndexOutOfRangeException at _values[0] in this stub, where
		/// Unity returns 0. The same holds for the other params overloads of Min and Max.
		/// </summary>
		public static float Min(params float[] _values) { float m = _values[0]; foreach (float v in _values) if (v < m) m = v; return m; }
		public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }
		public static int Min(params int[] _values) { int m = _values[0]; foreach (int v in _values) if (v < m) m = v; return m; }
		public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
		public static float Max(params float[] _values) { float m = _values[0]; foreach (float v in _values) if (v > m) m = v; return m; }
		public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }
		public static int Max(params int[] _values) { int m = _values[0]; foreach (int v in _values) if (v > m) m = v; return m; }
		public static int CeilToInt(float _f) { return (int)Math.Ceiling(_f); }
		public static float Clamp(float _v, float _min, float _max) { return _v < _min ? _min : (_v > _max ? _max : _v); }
		public static int Clamp(int _v, int _min, int _max) { return _v < _min ? _min : (_v > _max ? _max : _v); }
		public static float Clamp01(float _v) { return _v < 0f ? 0f : (_v > 1f ? 1f : _v); }
		public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }
		public static float MoveTowards(float _cur, float _target, float _maxDelta)
		{
			if (Math.Abs(_target - _cur) <= _maxDelta) return _target;
			return _cur + Sign(_target - _cur) * _maxDelta;
		}
		public static float SmoothStep(float _from, float _to, float _t)
		{
			_t = Clamp01(_t);
			_t = -2f * _t * _t * _t + 3f * _t * _t;
			return _to * _t + _from * (1f - _t);
		}
		public static float Repeat(float _t, float _length) { return Clamp(_t - (float)Math.Floor(_t / _length) * _length, 0f, _length); }
		public static float PingPong(float _t, float _length)
		{
			_t = Repeat(_t, _length * 2f);
			return _length - Math.Abs(_t - _length);
		}

		// gradient noise on a lattice, values in 0..1
		public static float PerlinNoise(float _x, float _y)
		{
			int xi = (int)Math.Floor(_x), yi = (int)Math.Floor(_y);
			float xf = _x - xi, yf = _y - yi;
			float u = fade(xf), v = fade(yf);
			float n00 = grad(hash(xi, yi), xf, yf);
			float n10 = grad(hash(xi + 1, yi), xf - 1f, yf);
			float n01 = grad(hash(xi, yi + 1), xf, yf - 1f);
			float n11 = grad(hash(xi + 1, yi + 1), xf - 1f, yf - 1f);
			float nx0 = n00 + (n10 - n00) * u;
			float nx1 = n01 + (n11 - n01) * u;
			float n = nx0 + (nx1 - nx0) * v;
			return Clamp01(n * 0.5f + 0.5f);
		}
		private static float fade(float _t) { return _t * _t * _t * (_t * (_t * 6f - 15f) + 10f); }
		private static int hash(int _x, int _y)
		{
			unchecked
			{
				int h = _x * 374761393 + _y * 668265263;
				h = (h ^ (h >> 13)) * 1274126177;
				return h ^ (h >> 16);
			}
		}
		private static float grad(int _h, float _x, float _y)
		{
			switch (_h & 3)
			{
				case 0: return _x + _y;
				case 1: return -_x + _y;
				case 2: return _x - _y;
				default: return -_x - _y;
			}
		}
	}

	// Random numbers of the engine: one generator, seedable (seed / InitState), so that runs repeat.
	public static class Random
	{
		/// <summary>
		/// The generator starts from seed 0, so each run gives the same numbers until InitState or
		/// seed is set. Unity seeds its generator differently on each start.
		/// </summary>
		private static System.Random s_random = new System.Random(0);
		private static int s_seed = 0;

		public static int seed
		{
			get { return s_seed; }
			set { InitState(value); }
		}

		public static void InitState(int _seed)
		{
			s_seed = _seed;
			s_random = new System.Random(_seed);
		}

		// max exclusive
		public static int Range(int _min, int _max)
		{
			if (_max <= _min) return _min;
			return s_random.Next(_min, _max);
		}

		// max inclusive
		public static float Range(float _min, float _max) { return _min + (float)s_random.NextDouble() * (_max - _min); }

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float _time, float _value, float _inTangent, float _outTangent) { time = _time; value = _value; inTangent = _inTangent; outTangent = _outTangent; }
	}

	// Hermite curve through the keys (tangents as given); outside the keys the end values hold.
	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] _keys) { m_keys.AddRange(_keys); m_keys.Sort((a, b) => a.time.CompareTo(b.time)); }

		public float Evaluate(float _time)
		{
			if (m_keys.Count == 0) return 0f;
			if (_time <= m_keys[0].time) return m_keys[0].value;
			Keyframe last = m_keys[m_keys.Count - 1];
			if (_time >= last.time) return last.value;
			for (int i = 0; i < m_keys.Count - 1; i++)
			{
				Keyframe k0 = m_keys[i], k1 = m_keys[i + 1];
				if (_time > k1.time) continue;
				float dt = k1.time - k0.time;
				if (dt <= 0f) return k1.value;
				float t = (_time - k0.time) / dt;
				float t2 = t * t, t3 = t2 * t;
				float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
				return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
			}
			return last.value;
		}

		public static AnimationCurve EaseInOut(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
		{
			return new AnimationCurve(new Keyframe(_timeStart, _valueStart, 0f, 0f), new Keyframe(_timeEnd, _valueEnd, 0f, 0f));
		}
	}
}
