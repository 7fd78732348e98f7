// Stands in for the Oculus Utilities' OVRManager and its OVRDisplay; RecenterPose is traced.
using UnityEngine;

public class OVRDisplay {
	public void RecenterPose() {
		Debug.Log("OVRDisplay: RecenterPose");
	}
}

public class OVRManager : MonoBehaviour {
	public static OVRDisplay display = new OVRDisplay();
}
