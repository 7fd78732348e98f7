/*
 * Turns the device gyroscope and accelerometer into this object's local rotation by way of an
 * orientation filter. Start creates the filter and calls start_tracking, which builds two fixed
 * rotation matrices, enables the gyro and resets the filter. After that, each Update feeds the
 * current sensor readings into the filter and asks it for a rotation predicted slightly ahead.
 * That prediction is wrapped between the display and tracker matrices and written out as Euler
 * angles, with a sign flip available on each axis. The debug GUI methods change those signs, the
 * screen angle and the gyro source while the app runs.
 */
using UnityEngine;

public class CardboardEKFTracker : MonoBehaviour {

	OrientationEKF orientation_ekf;

	/// <summary>
	/// Gates update_tracking; start_tracking sets it and stop_tracking clears it.
	/// </summary>
	bool in_tracking = false;

	Vector3 euler_angles = Vector3.one;

	/// <summary>
	/// Sign multipliers for each axis, applied in update_transform; -1 mirrors that Euler angle.
	/// </summary>
	private float x_direction = -1f;
	private float y_direction = -1f;
	private float z_direction = 1f;

	private float update_interval = 0.02f;
	private float accleration_threshold = 0.0001f;

	private double[] predicted_mat = null;
	private Vector3 last_acceleration = Vector3.zero;
	private Matrix3x3d rotation_mat=null;

	private float x;
	private float y;
	private float z;

	private bool use_unbiased_rotation = false;

	/// <summary>
	/// Degrees about Z read only by init_rotation, so a change takes effect only after
	/// init_rotation runs again, for example through start_tracking.
	/// </summary>
	private float screen_rotation = 0;

	private Matrix4x4 sensor_to_display;
	private Matrix4x4 ekf_to_tracker;
	private Matrix4x4 head_view;


	void Start () {
		orientation_ekf = new OrientationEKF ();

		start_tracking ();
	}
	
	// Update is called once per frame
	void Update () {
		if (in_tracking) {
			update_tracking ();
		}
	}

	void OnGUI(){
		
	}

	public void start_tracking()
	{
		// The matrices are built before in_tracking is set, so the first update_tracking already
		// has both of them.
		init_rotation ();
		start_sensors ();
		orientation_ekf.reset ();
		in_tracking = true;
	}

	public void stop_tracking()
	{
		stop_sensors ();
		in_tracking = false;
	}

	public void reset(){
		orientation_ekf.reset ();
	}



	public void set_display_angle(){
	}

	public void update_tracking()
	{
		int sensor_timestamp = TimeUtils.now_in_milliseconds();

		Vector3 accel = Input.acceleration;
		Vector3 gyro = Vector3.zero;
		if (use_unbiased_rotation) {
			gyro = Input.gyro.rotationRateUnbiased;
		} else {
			gyro = Input.gyro.rotationRate;
		}

		orientation_ekf.update(sensor_timestamp, accel, gyro);

		// Example: a sensor time of 1000 ms and a last gyro event at 980 ms give 0.02 s; adding
		// 1/30 s (about 0.033 s) asks for a pose about 0.053 s ahead.
		var gyro_event_time_offset = (sensor_timestamp-orientation_ekf.getLastestGyroEventClockTimeMS()) / 1000f;
		var time_to_predict_in_seconds = gyro_event_time_offset + 1f/30f;


		predicted_mat = orientation_ekf.getPredictedGLMatrix(time_to_predict_in_seconds);

		Matrix4x4 track_m = from_double_array_to_matrix4x4(predicted_mat);

		head_view = apply_rotation (track_m);

		// The filter's timestamp is advanced only after the prediction, so the offset above is
		// measured against the previous time.
		orientation_ekf.update_last_time(sensor_timestamp);


		update_transform (head_view);
	}

	public void stop_sensors()
	{
	}

	public void start_sensors()
	{
		Input.gyro.enabled=true;
	}

	public void init_rotation()
	{
		// sensor_to_display undoes the screen angle about Z; ekf_to_tracker tilts by -90 degrees
		// about X and reapplies the screen angle.
		sensor_to_display = Matrix4x4.TRS(
			Vector3.zero, 
			Quaternion.Euler(0, 0,-screen_rotation),
			Vector3.one);
		ekf_to_tracker = Matrix4x4.TRS(
			Vector3.zero, 
			Quaternion.Euler (-90f, 0f,screen_rotation), 
			Vector3.one);
	}

	public Matrix4x4 apply_rotation(Matrix4x4 head_view)
	{
		// Matrix products do not commute: the prediction is pre-multiplied by the display rotation
		// and post-multiplied by the tracker rotation.
		return sensor_to_display * head_view * ekf_to_tracker;
	}


	public void update_transform(Matrix4x4 m)
	{
		var q=matrix_to_quaternion(m);
		euler_angles = q.eulerAngles;

		// eulerAngles returns values from 0 to 360, so a flipped 350 becomes -350, which
		// Quaternion.Euler treats the same as 10.
		this.transform.localRotation = Quaternion.Euler (x_direction*euler_angles.x, y_direction*euler_angles.y, z_direction*euler_angles.z) ;
	}

	private Matrix4x4 from_double_array_to_matrix4x4(double[] array)
	{
		Matrix4x4 m;
		m = new Matrix4x4();

		// Unity's single-index accessor is column-major, so element i fills row i % 4 and column i
		// / 4.
		for (int i = 0; i < array.Length; i++) {
			m [i] = (float)array [i];
		}

		return m;
	}


	public Quaternion matrix_to_quaternion(Matrix4x4 m, int offset = 0)
	{
		float s;
		float x, y, z, w;

		// Indices 0, 5 and 10 form the diagonal. A non-negative trace keeps s well away from zero;
		// otherwise the largest diagonal element picks which axis is solved first. Example: the
		// identity gives trace 3, s = 2, w = 1 and x = y = z = 0.
		float trace = m[0] + m[5] + m[10];

		if( trace >= 0.0f )
		{
			s = Mathf.Sqrt(trace + 1.0f);
			w = 0.5f * s;
			s = 0.5f / s;
			x = (m[9] - m[6]) * s;
			y = (m[2] - m[8]) * s;
			z = (m[4] - m[1]) * s;
		} 
		else 
		{
			if(m[0] > m[5] && m[0] > m[10])
			{
				s  = Mathf.Sqrt(1.0f + m[0] - m[5] - m[10]);
				x = s * 0.5f;
				s = 0.5f / s;
				y = (m[4] + m[1]) * s;
				z = (m[2] + m[8]) * s;
				w = (m[9] - m[6]) * s;

			} 
			else if(m[5] > m[10])
			{
				s  = Mathf.Sqrt(1.0f + m[5] - m[0] - m[10]);
				y = s * 0.5f;
				s = 0.5f / s;
				x = (m[4] + m[1]) * s;
				z = (m[9] + m[6]) * s;
				w = (m[2] - m[8]) * s;

			} 
			else 
			{
				s  = Mathf.Sqrt(1.0f + m[10] - m[0] - m[5]);
				z = s * 0.5f;
				s = 0.5f / s;
				x = (m[2] + m[8]) * s;
				y = (m[9] + m[6]) * s;
				w = (m[4] - m[1]) * s;
			}
		}

		return new Quaternion(x, y, z, w);
	}

	/// <summary>
	/// Each button is a 100-pixel square in rows 100 pixels apart. The sign and gyro-source toggles
	/// take effect on the next update, while the screen angle waits for init_rotation.
	/// </summary>
	void on_gui_debug(){
		GUILayout.Box (this.euler_angles.ToString ());
		GUILayout.Box (Input.gyro.userAcceleration.sqrMagnitude.ToString ("0.0000000000"));
		GUILayout.Box (Input.gyro.rotationRate.sqrMagnitude.ToString ("0.0000000000"));



		if (GUI.Button (new Rect (0, 100, 100, 100), " -accleration_threshold")) {
			accleration_threshold -= 0.001f;
		}
		if (GUI.Button (new Rect (100, 100, 100, 100), " +accleration_threshold")) {
			accleration_threshold += 0.001f;
		}


		if (GUI.Button (new Rect (0, 200, 100, 100), " -Y")) {
			y -= 10f;
		}
		if (GUI.Button (new Rect (100, 200, 100, 100), " +Y")) {
			y += 10f;
		}

		if (GUI.Button (new Rect (0, 300, 100, 100), " -Z")) {
			z -= 10f;
		}
		if (GUI.Button (new Rect (100, 300, 100, 100), " +Z")) {
			z += 10f;
		}

		if (GUI.Button (new Rect (0, 400, 100, 100), x_direction.ToString())) {
			x_direction*=-1f;
		}
		if (GUI.Button (new Rect (100, 400, 100, 100), y_direction.ToString())) {
			y_direction*=-1f;
		}
		if (GUI.Button (new Rect (200, 400, 100, 100), z_direction.ToString())) {
			z_direction*=-1f;
		}
		if (GUI.Button (new Rect (300, 400, 100, 100), use_unbiased_rotation.ToString())) {
			use_unbiased_rotation=!use_unbiased_rotation;
		}
		if (GUI.Button (new Rect (0, 500, 100, 100), " -screen")) {
			screen_rotation-=10f;
		}
		if (GUI.Button (new Rect (100, 500, 100, 100), " +screen")) {
			screen_rotation+= 10f;
		}

		if (GUI.Button (new Rect (0, 600, 100, 100), "Reset" )) {
			orientation_ekf.reset ();
		}


	}

	/// <summary>
	/// Lists the predicted matrix values one per line in a narrow box, next to the raw
	/// accelerometer and gyro readings.
	/// </summary>
	void on_gui_inspect_value(){
		if (predicted_mat != null) {
			string str = string.Empty;
			foreach (var m in predicted_mat) {
				str += m.ToString ("0.0000") + "\n";
			}
			GUI.Box (new Rect (0, 0, 50, 800), str);
			GUI.Box (new Rect (100, 0, 200, 50), Input.acceleration.ToString ());
			GUI.Box (new Rect (100, 50, 200, 50), Input.gyro.rotationRate.ToString ());
		}

		if (rotation_mat != null) {
			GUI.Box (new Rect (50, 0, 50, 800), rotation_mat.ToString ());
		}
	}

}
