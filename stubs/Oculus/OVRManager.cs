// Stands in for the Oculus Utilities' OVRManager and its OVRDisplay; RecenterPose is counted.
using UnityEngine;

public class OVRDisplay {
	public int recenter_count;

	public void RecenterPose() {
		recenter_count++;
		Debug.Log("OVRDisplay: RecenterPose");
	}
}

public class OVRManager : MonoBehaviour {
	public static OVRDisplay display = new OVRDisplay();
}
