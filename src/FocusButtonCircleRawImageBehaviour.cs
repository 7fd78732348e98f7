using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rotates a raw image around its view axis according to fill and shows it only while focused.
/// </summary>
public class FocusButtonCircleRawImageBehaviour : MonoBehaviour {
	//whether we should rotate circle follow the camera to make sure the face of the
	//circle will always faces the viewer .
	//highly not recommended since flashing circle hurts player's eyes
	public bool update_look_at = false;

	private RawImage image;
	//360 degree per second mapped into ratio
	float ratio = -360f;

	// Use this for initialization
	void Start () {

		if (Core.get_instance ().display_circle_center) {
			this.gameObject.SetActive (false);
		}
		image = this.gameObject.GetComponent<RawImage> ();
	}
	
	// Update is called once per frame
	void Update () {
		//if user decided not to display circle by default, the circle will be disabled in each update;
		//and only show when state is active
		if (!Core.get_instance ().display_circle_by_default) {
			if (image) {
				image.enabled = false;
			}
		}
	}

	public void OnFocus(FocusData focus){

		// Rotation is set absolutely from fill, not added to, so it never drifts between frames.
		this.gameObject.transform.localRotation = Quaternion.Euler (0f,0f,ratio * focus.current_filling());

		if(focus.is_active()){
			if (image) {
				image.enabled = true;
			}
		}
	}
}
