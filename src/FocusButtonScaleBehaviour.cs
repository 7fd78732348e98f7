/*
 * Keeps this object facing the main camera and scales it inversely to the focus filling.
 */
using UnityEngine;

public class FocusButtonScaleBehaviour : MonoBehaviour {

	void Start () {
		
		this.gameObject.transform.LookAt(Camera.main.transform.position);
	}

	public void OnFocus(FocusData focus){
		
		this.gameObject.transform.LookAt(Camera.main.transform.position);

		float scale=0;
		if (focus.current_filling () > 0)
			scale = 5f / focus.current_filling ();
		this.gameObject.transform.localScale = new Vector3 (scale, scale,scale);
	}

	public void OnPressed(){
		Destroy (this.gameObject);
	}
}
