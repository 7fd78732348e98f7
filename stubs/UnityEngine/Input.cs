// Stand-in for UnityEngine.Input and Gyroscope: the sensors hold what the host sets.
namespace UnityEngine {

public static class Input {
	public static Vector3 acceleration { get; set; }
	public static Gyroscope gyro { get; } = new Gyroscope();
}

public class Gyroscope {
	public Vector3 rotationRate { get; set; }
	public Vector3 rotationRateUnbiased { get; set; }
	public Vector3 userAcceleration { get; set; }
	public bool enabled { get; set; }

	internal Gyroscope() {
	}
}

}
