// Stand-in for Unity's engine (UnityEngine) in this project: the math types (Vector2, Vector3, Quaternion,
// Matrix4x4, Mathf, Random, Color, Rect, Ray), with Unity's conventions (left-handed, Euler order ZXY, degrees).
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;

	public Vector2(float x, float y) { this.x = x; this.y = y; }

	public float magnitude => MathF.Sqrt(x * x + y * y);

	public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
	public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

	public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
	public override int GetHashCode() => HashCode.Combine(x, y);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
}

public struct Vector3 {
	public float x, y, z;

	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);
	public static Vector3 right => new Vector3(1, 0, 0);

	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => MathF.Sqrt(sqrMagnitude);
	public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

	public static float Angle(Vector3 from, Vector3 to) {
		float d = from.magnitude * to.magnitude;
		return d < 1e-15f ? 0 : MathF.Acos(Mathf.Clamp(Dot(from, to) / d, -1, 1)) * Mathf.Rad2Deg;
	}

	public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

public struct Quaternion {
	public float x, y, z, w;

	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static Quaternion identity => new Quaternion(0, 0, 0, 1);

	// Unity's order: z first, then x, then y (q = qy * qx * qz).
	public static Quaternion Euler(float x, float y, float z) =>
		AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

	public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		float half = angle * Mathf.Deg2Rad / 2;
		Vector3 a = axis.normalized * MathF.Sin(half);
		return new Quaternion(a.x, a.y, a.z, MathF.Cos(half));
	}

	// Degrees in 0..360, the inverse of Euler.
	public Vector3 eulerAngles {
		get {
			float sx = 2 * (w * x - y * z), ex, ey, ez;
			if (MathF.Abs(sx) > 0.99999f) {
				ex = MathF.CopySign(MathF.PI / 2, sx);
				ey = MathF.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z));
				ez = 0;
			} else {
				ex = MathF.Asin(sx);
				ey = MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				ez = MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
			}
			return new Vector3(degrees(ex), degrees(ey), degrees(ez));
		}
	}

	static float degrees(float radians) {
		float d = radians * Mathf.Rad2Deg % 360;
		return d < 0 ? d + 360 : d;
	}

	public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

	public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
		Vector3 f = forward.normalized;
		// A zero forward returns identity silently in this stub, whereas Unity also returns
		// identity but logs that the look rotation viewing vector is zero.
		if (f == Vector3.zero) {
			return identity;
		}
		Vector3 r = Vector3.Cross(upwards, f);
		r = r.sqrMagnitude < 1e-10f ? Vector3.right : r.normalized;
		Vector3 u = Vector3.Cross(f, r);
		// Rotation matrix with columns r, u, f, turned into a quaternion.
		float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
		float trace = m00 + m11 + m22, s;
		if (trace > 0) {
			s = MathF.Sqrt(trace + 1) * 2;
			return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4);
		}
		if (m00 > m11 && m00 > m22) {
			s = MathF.Sqrt(1 + m00 - m11 - m22) * 2;
			return new Quaternion(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
		}
		if (m11 > m22) {
			s = MathF.Sqrt(1 + m11 - m00 - m22) * 2;
			return new Quaternion((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s);
		}
		s = MathF.Sqrt(1 + m22 - m00 - m11) * 2;
		return new Quaternion((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s);
	}

	public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Vector3 u = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
		return v + t * q.w + Vector3.Cross(u, t);
	}

	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
}

public struct Matrix4x4 {
	[InlineArray(16)]
	struct Cells { float first; }

	Cells m;

	// Column-major, as Unity: index = row + column * 4.
	public float this[int index] {
		get { return m[index]; }
		set { m[index] = value; }
	}

	public float this[int row, int column] {
		get { return m[row + column * 4]; }
		set { m[row + column * 4] = value; }
	}

	public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
		Vector3[] axes = { q * Vector3.right * s.x, q * Vector3.up * s.y, q * Vector3.forward * s.z, pos };
		Matrix4x4 r = new Matrix4x4();
		for (int c = 0; c < 4; c++) {
			r[0, c] = axes[c].x;
			r[1, c] = axes[c].y;
			r[2, c] = axes[c].z;
		}
		r[3, 3] = 1;
		return r;
	}

	public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
		Matrix4x4 r = new Matrix4x4();
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < 4; j++) {
				for (int k = 0; k < 4; k++) {
					r[i, j] += a[i, k] * b[k, j];
				}
			}
		}
		return r;
	}
}

public static class Mathf {
	public const float PI = MathF.PI;
	public const float Deg2Rad = PI / 180;
	public const float Rad2Deg = 180 / PI;
	public const float Infinity = float.PositiveInfinity;

	public static float Sqrt(float f) => MathF.Sqrt(f);
	public static float Sin(float f) => MathF.Sin(f);
	public static float Cos(float f) => MathF.Cos(f);
	public static float Atan2(float y, float x) => MathF.Atan2(y, x);
	public static float Abs(float f) => MathF.Abs(f);
	public static int Abs(int i) => Math.Abs(i);
	public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
	public static float Clamp01(float value) => Clamp(value, 0, 1);
}

public static class Random {
	static readonly System.Random rng = new System.Random();

	// max is exclusive, as in Unity.
	public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
}

public struct Color {
	public float r, g, b, a;

	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

	public static Color white => new Color(1, 1, 1);
	public static Color black => new Color(0, 0, 0);

	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Rect {
	public float x, y, width, height;

	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public struct Ray {
	public Vector3 origin, direction;

	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

	public Vector3 GetPoint(float distance) => origin + direction * distance;
}

}
