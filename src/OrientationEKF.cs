using UnityEngine;
using System;

/// <summary>
/// The head orientation from the gyroscope and the accelerometer: the rotation rate is integrated
/// over the time between events, and the tilt is pulled toward the measured gravity (a
/// complementary filter). orientation turns device coordinates into world ones; the world's z is
/// down, so gravity is (0, 0, 1) there, and acceleration is read as Unity's Input.acceleration is
/// (along gravity: a device lying face up reads (0, 0, -1), an upright one (0, -1, 0)). The GL
/// matrix is the other way, world into device, as the tracker's head view needs.
/// </summary>
public class OrientationEKF
{
	/// <summary>
	/// Seconds over which a tilt error is mostly corrected.
	/// </summary>
	private const double tilt_time_constant = 0.5;
	private static readonly double[] gravity = { 0, 0, 1 };

	private Matrix3x3d orientation;
	private double[] last_gyro;
	private int last_time;
	private bool has_time;

	public OrientationEKF ()
	{
		reset ();
	}

	public void reset ()
	{
		orientation = Matrix3x3d.identity ();
		last_gyro = new double[3];
		last_time = 0;
		has_time = false;
	}

	/// <summary>
	/// gyro in rad/s about the device axes; acceleration in any unit (only its direction counts; a
	/// zero one is ignored). The first event after reset sets the tilt from the acceleration at once.
	/// </summary>
	public void update (int timestamp_ms, Vector3 acceleration, Vector3 gyro)
	{
		double dt = has_time ? Math.Max (0, (timestamp_ms - last_time) / 1000.0) : 0;
		last_gyro = new double[] { gyro.x, gyro.y, gyro.z };
		orientation = Matrix3x3d.mult (orientation, Matrix3x3d.rotation (scale (last_gyro, dt)));
		correct_tilt (acceleration, has_time ? Math.Min (1, dt / tilt_time_constant) : 1);
		orientation.orthonormalize ();
		update_last_time (timestamp_ms);
	}

	/// <summary>
	/// Turns the device frame about (measured x predicted) by gain times the angle between the measured
	/// gravity and the one the orientation predicts, which moves the prediction toward the measure.
	/// </summary>
	private void correct_tilt (Vector3 acceleration, double gain)
	{
		double[] measured = { acceleration.x, acceleration.y, acceleration.z };
		double n = Math.Sqrt (dot (measured, measured));
		if (n < 1e-6 || gain <= 0) {
			return;
		}
		measured = scale (measured, 1 / n);
		double[] predicted = orientation.transpose ().mult (gravity);
		double[] axis = cross (measured, predicted);
		double angle = Math.Atan2 (Math.Sqrt (dot (axis, axis)), dot (measured, predicted));
		if (dot (axis, axis) < 1e-18) {
			if (angle < 1e-9) {
				return;
			}
			// Opposite directions: any axis across them.
			axis = cross (measured, Math.Abs (measured [0]) < 0.9 ? new double[] { 1, 0, 0 } : new double[] { 0, 1, 0 });
		}
		axis = scale (axis, gain * angle / Math.Sqrt (dot (axis, axis)));
		orientation = Matrix3x3d.mult (orientation, Matrix3x3d.rotation (axis));
	}

	public int getLastestGyroEventClockTimeMS ()
	{
		return last_time;
	}

	public void update_last_time (int timestamp_ms)
	{
		last_time = timestamp_ms;
		has_time = true;
	}

	/// <summary>
	/// The orientation turned further at the last rotation rate for seconds, world into device, as an
	/// OpenGL matrix: 16 doubles, column-major (index row + 4 * col).
	/// </summary>
	public double[] getPredictedGLMatrix (double seconds)
	{
		Matrix3x3d p = Matrix3x3d.mult (orientation, Matrix3x3d.rotation (scale (last_gyro, seconds)));
		double[] gl = new double[16];
		for (int row = 0; row < 3; row++) {
			for (int col = 0; col < 3; col++) {
				gl [row + 4 * col] = p.get (col, row);
			}
		}
		gl [15] = 1;
		return gl;
	}

	private static double[] scale (double[] v, double s)
	{
		return new double[] { v [0] * s, v [1] * s, v [2] * s };
	}

	private static double dot (double[] a, double[] b)
	{
		return a [0] * b [0] + a [1] * b [1] + a [2] * b [2];
	}

	private static double[] cross (double[] a, double[] b)
	{
		return new double[] { a [1] * b [2] - a [2] * b [1], a [2] * b [0] - a [0] * b [2], a [0] * b [1] - a [1] * b [0] };
	}
}
