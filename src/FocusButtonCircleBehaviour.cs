using UnityEngine;

/// <summary>
/// Turns the circle to face the camera and spins it by fill, showing its inner ring while focused.
/// </summary>
public class FocusButtonCircleBehaviour : MonoBehaviour {

	//whether we should rotate circle follow the camera to make sure the face of the
	//circle will always faces the viewer .
	//highly not recommended since flashing circle hurts player's eyes
	public bool update_look_at = false;

	private GameObject child;
	/// <summary>
	/// Degrees per unit fill, so full fill is one whole turn.
	/// </summary>
	float ratio = 360f;

	// Use this for initialization
	void Start () {

		// This circle hides when the center loading indicator is used instead.
		if (Core.get_instance ().display_circle_center) {
			this.gameObject.SetActive (false);
		}

		this.gameObject.transform.LookAt(Camera.main.transform.position);

		//Find the circle that will rotate
		child=this.transform.GetChild(0).gameObject;
	}
	
	// Update is called once per frame
	void Update () {
		if (update_look_at) {
			this.gameObject.transform.LookAt(Camera.main.transform.position);
		}
		// When circles are hidden by default the renderer is turned off every frame; OnFocus turns
		// it on again while the focus is active.
		if (child != null && !Core.get_instance ().display_circle_by_default) {
			child.GetComponent<Renderer>().enabled=false;
		}
	}

	public void OnFocus(FocusData focus){

		this.gameObject.transform.LookAt(Camera.main.transform.position);
		this.gameObject.transform.Rotate(0,0,ratio*focus.current_filling());

		if(child!=null && focus.is_active()){
			child.GetComponent<Renderer>().enabled=true;
		}
	}
}
