// Stands in for the Unity engine: vectors, quaternions, colours, rectangles, Mathf and Random,
// with real math (left-handed axes, angles in degrees, Euler order Z then X then Y).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public Vector2 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? new Vector2(x / m, y / m) : zero;
			}
		}

		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

		public static float Angle(Vector2 from, Vector2 to)
		{
			float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (d < 1e-15f) return 0f;
			float c = Mathf.Clamp(Dot(from, to) / d, -1f, 1f);
			return (float)Math.Acos(c) * Mathf.Rad2Deg;
		}

		// Counter-clockwise from 'from' to 'to' is positive.
		public static float SignedAngle(Vector2 from, Vector2 to)
		{
			float sign = Math.Sign(from.x * to.y - from.y * to.x);
			if (sign == 0f) sign = 1f;
			return Angle(from, to) * sign;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }

		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override bool Equals(object other) { return other is Vector2 && ((Vector2)other).x == x && ((Vector2)other).y == y; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? new Vector3(x / m, y / m, z / m) : zero;
			}
		}

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public override bool Equals(object other)
		{
			if (!(other is Vector3)) return false;
			Vector3 v = (Vector3)other;
			return v.x == x && v.y == y && v.z == z;
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }

		public override bool Equals(object other)
		{
			if (!(other is Vector4)) return false;
			Vector4 v = (Vector4)other;
			return v.x == x && v.y == y && v.z == z && v.w == w;
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		// Rotates about z, then x, then y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix entries of this quaternion (R = Ry * Rx * Rz).
				float m00 = 1f - 2f * (y * y + z * z);
				float m02 = 2f * (x * z + w * y);
				float m10 = 2f * (x * y + w * z);
				float m11 = 1f - 2f * (x * x + z * z);
				float m12 = 2f * (y * z - w * x);
				float m20 = 2f * (x * z - w * y);
				float m22 = 1f - 2f * (x * x + y * y);

				float sx = Mathf.Clamp(-m12, -1f, 1f);
				float ex = (float)Math.Asin(sx);
				float ey, ez;
				if (Math.Abs(sx) < 0.9999f)
				{
					ey = (float)Math.Atan2(m02, m22);
					ez = (float)Math.Atan2(m10, m11);
				}
				else
				{
					ey = (float)Math.Atan2(-m20, m00);
					ez = 0f;
				}
				return new Vector3(Wrap360(ex * Mathf.Rad2Deg), Wrap360(ey * Mathf.Rad2Deg), Wrap360(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap360(float a)
		{
			a %= 360f;
			if (a < 0f) a += 360f;
			if (a >= 360f) a -= 360f;
			return a;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-12f) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2u x (u x v), with u the vector part.
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion)) return false;
			Quaternion q = (Quaternion)other;
			return q.x == x && q.y == y && q.z == z && q.w == w;
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Epsilon = float.Epsilon;
		public const float Infinity = float.PositiveInfinity;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Log10(float f) { return (float)Math.Log10(f); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }

		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		// Halves go to the even neighbour.
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}

		// Hermite ease between from and to.
		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}

		// A critically damped spring: approaches target over roughly smoothTime, never overshooting.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			if (deltaTime <= 0f) return current;
			float omega = 2f / smoothTime;
			float k = omega * deltaTime;
			float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);

			float goal = target;
			float offset = current - target;
			float maxOffset = maxSpeed * smoothTime;
			offset = Clamp(offset, -maxOffset, maxOffset);
			target = current - offset;

			float step = (currentVelocity + omega * offset) * deltaTime;
			currentVelocity = (currentVelocity - omega * step) * decay;
			float result = target + (offset + step) * decay;

			if ((goal - current > 0f) == (result > goal))
			{
				result = goal;
				currentVelocity = (result - goal) / deltaTime;
			}
			return result;
		}
	}

	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1f; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }

		// h, s, v all in 0..1.
		public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
		{
			float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
			float min = Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
			float delta = max - min;
			V = max;
			S = max > 0f ? delta / max : 0f;
			if (delta <= 0f)
			{
				H = 0f;
				return;
			}
			float h;
			if (max == rgb.r) h = (rgb.g - rgb.b) / delta;
			else if (max == rgb.g) h = 2f + (rgb.b - rgb.r) / delta;
			else h = 4f + (rgb.r - rgb.g) / delta;
			h /= 6f;
			if (h < 0f) h += 1f;
			H = h;
		}

		public static Color HSVToRGB(float H, float S, float V)
		{
			if (S <= 0f) return new Color(V, V, V, 1f);
			float h = (H - (float)Math.Floor(H)) * 6f;
			int sector = (int)Math.Floor(h);
			float f = h - sector;
			float p = V * (1f - S);
			float q = V * (1f - S * f);
			float t = V * (1f - S * (1f - f));
			switch (sector % 6)
			{
				case 0: return new Color(V, t, p, 1f);
				case 1: return new Color(q, V, p, 1f);
				case 2: return new Color(p, V, t, 1f);
				case 3: return new Color(p, q, V, 1f);
				case 4: return new Color(t, p, V, 1f);
				default: return new Color(V, p, q, 1f);
			}
		}

		public override bool Equals(object other)
		{
			if (!(other is Color)) return false;
			Color c = (Color)other;
			return c.r == r && c.g == g && c.b == b && c.a == a;
		}
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		public static implicit operator Color32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
	}

	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public static class Random
	{
		static System.Random s_Random = new System.Random();

		/// <summary>
		/// A seed gives a different sequence here than in Unity, whose generator is a xorshift and
		/// not System.Random, so seeded results do not match the engine's.
		/// </summary>
		public static void InitState(int seed) { s_Random = new System.Random(seed); }

		// Min inclusive, max exclusive; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Random.Next(min, max);
		}

		// Both ends inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// 0..1, both ends inclusive.
		public static float value
		{
			get { return (float)(s_Random.Next(0, 0x1000001) / (double)0x1000000); }
		}
	}
}
