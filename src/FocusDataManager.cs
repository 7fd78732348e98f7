/*
 * Runs one shared gaze raycast per frame for every registered FocusData. It clears all hit flags,
 * marks those whose collider the ray crosses and lets each one update its active state. It then
 * sends the largest current filling to every registered loading object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class FocusDataManager : MonoBehaviour {

	public List<FocusData> focuses = new List<FocusData>();
	public List<GameObject> loadings = new List<GameObject> ();
	public GameObject target;

	/// <summary>
	/// Looks up a scene object by name on every call and creates one if none exists.
	/// </summary>
	public static FocusDataManager get_instance(){

		FocusDataManager instance=null;
		var go=GameObject.Find ("FocusDataManager");
		if (go == null) {
			go = new GameObject ("FocusDataManager");
			instance=go.AddComponent<FocusDataManager> ();
		} else {
			instance=go.GetComponent<FocusDataManager> ();
		}

		return instance;
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
			raycast ();
	}

	private void raycast(){
		var ray = get_ray ();

		var hits = Physics.RaycastAll (ray);

		// Flags are cleared first so that a collider no longer under the gaze ends up inactive.
		foreach (var focus in this.focuses) {
			focus.hitted = false;
		}

		foreach (var hit in hits) {
			apply_hit (hit.collider);
		}

		foreach (var focus in focuses) {
			focus.update_active ();
		}

		var most_filled = get_most_filled ();
		foreach (var o in loadings) {
			o.SendMessage("OnFocus",most_filled,SendMessageOptions.DontRequireReceiver);
		}
	}

	void apply_hit (Collider collider)
	{
		foreach (var focus in focuses) {
			if (focus.collider == collider) {
				focus.hitted=true;
			}
		}
	}

	private float get_most_filled(){
		// An empty list gives 0.
		var fd = focuses.OrderByDescending (ff => ff.current_filling ()).FirstOrDefault ();
		if (fd != null) {
			return fd.current_filling ();
		}
		return 0f;
	} 

	private Ray get_ray(){
		
		var ray = Camera.main.ViewportPointToRay (new Vector3 (0.5f, 0.5f, 0f));

		// On Gear VR the ray starts at the origin and points toward the target's position.
		if (Core.get_instance ().is_gearvr () && target != null) {
			//keep the camera at (0,0,0). We don't need it's transform.
			ray = new Ray (Vector3.zero, target.transform.position);
		}

		return ray;
	}
}
