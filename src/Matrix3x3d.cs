/*
 * Double-precision 3x3 matrix for rotations. identity and rotation build matrices, and mult either
 * combines two matrices or applies one to a vector. transpose gives the inverse of a pure
 * rotation, and orthonormalize restores a rotation after many products. Every operation except
 * orthonormalize returns a new matrix or array and leaves its inputs unchanged.
 */
using System;

/// <summary>
/// A 3x3 matrix of doubles, row-major (m[3 * row + col]), with what OrientationEKF needs; vectors are
/// double[3].
/// </summary>
public class Matrix3x3d
{
	public double[] m = new double[9];

	public static Matrix3x3d identity ()
	{
		Matrix3x3d r = new Matrix3x3d ();
		r.m [0] = r.m [4] = r.m [8] = 1;
		return r;
	}

	public double get (int row, int col)
	{
		return m [3 * row + col];
	}

	public static Matrix3x3d mult (Matrix3x3d a, Matrix3x3d b)
	{
		Matrix3x3d r = new Matrix3x3d ();
		for (int i = 0; i < 3; i++) {
			for (int j = 0; j < 3; j++) {
				r.m [3 * i + j] = a.get (i, 0) * b.get (0, j) + a.get (i, 1) * b.get (1, j) + a.get (i, 2) * b.get (2, j);
			}
		}
		return r;
	}

	public double[] mult (double[] v)
	{
		return new double[] {
			m [0] * v [0] + m [1] * v [1] + m [2] * v [2],
			m [3] * v [0] + m [4] * v [1] + m [5] * v [2],
			m [6] * v [0] + m [7] * v [1] + m [8] * v [2]
		};
	}

	public Matrix3x3d transpose ()
	{
		Matrix3x3d r = new Matrix3x3d ();
		for (int i = 0; i < 3; i++) {
			for (int j = 0; j < 3; j++) {
				r.m [3 * i + j] = m [3 * j + i];
			}
		}
		return r;
	}

	/// <summary>
	/// The rotation by |v| radians about v (right-handed; Rodrigues' formula).
	/// </summary>
	public static Matrix3x3d rotation (double[] v)
	{
		double angle = Math.Sqrt (v [0] * v [0] + v [1] * v [1] + v [2] * v [2]);
		// A near-zero vector returns identity, which also keeps the division below from dividing
		// by zero. Example: v = (0, 0, π/2) gives c = 0, s = 1, t = 1, and a matrix that turns (1,
		// 0, 0) into (0, 1, 0).
		if (angle < 1e-12) {
			return identity ();
		}
		double x = v [0] / angle, y = v [1] / angle, z = v [2] / angle;
		double c = Math.Cos (angle), s = Math.Sin (angle), t = 1 - c;
		Matrix3x3d r = new Matrix3x3d ();
		r.m = new double[] {
			t * x * x + c,     t * x * y - s * z, t * x * z + s * y,
			t * x * y + s * z, t * y * y + c,     t * y * z - s * x,
			t * x * z - s * y, t * y * z + s * x, t * z * z + c
		};
		return r;
	}

	/// <summary>
	/// Makes the columns orthonormal again (Gram-Schmidt), so rounding does not pile up.
	/// </summary>
	public void orthonormalize ()
	{
		// Only the first two columns are kept. The third is rebuilt as their cross product, so the
		// result has determinant +1 whatever the old third column held, and m is replaced by a new
		// array.
		double[] a = { m [0], m [3], m [6] };
		double[] b = { m [1], m [4], m [7] };
		normalize (a);
		double d = a [0] * b [0] + a [1] * b [1] + a [2] * b [2];
		for (int i = 0; i < 3; i++) {
			b [i] -= d * a [i];
		}
		normalize (b);
		double[] c = { a [1] * b [2] - a [2] * b [1], a [2] * b [0] - a [0] * b [2], a [0] * b [1] - a [1] * b [0] };
		m = new double[] { a [0], b [0], c [0], a [1], b [1], c [1], a [2], b [2], c [2] };
	}

	private static void normalize (double[] v)
	{
		double n = Math.Sqrt (v [0] * v [0] + v [1] * v [1] + v [2] * v [2]);
		for (int i = 0; i < 3; i++) {
			v [i] /= n;
		}
	}

	public override string ToString ()
	{
		string s = string.Empty;
		for (int i = 0; i < 3; i++) {
			s += get (i, 0).ToString ("0.0000") + " " + get (i, 1).ToString ("0.0000") + " " + get (i, 2).ToString ("0.0000") + "\n";
		}
		return s;
	}
}
