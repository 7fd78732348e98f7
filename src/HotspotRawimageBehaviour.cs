using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image panel of a hotspot: shows the hotspot's image on its RawImage. A shared panel (one of
/// Core.active_hotspot_rawimages) takes Core.hotspot_visiblity as its alpha.
/// </summary>
public class HotspotRawimageBehaviour : MonoBehaviour {
	public string layout = "default";
	private ElsatorHotspot _hotspot;

	public ElsatorHotspot hotspot {
		get { return _hotspot; }
		set {
			_hotspot = value;
			RawImage raw_image = GetComponent<RawImage> ();
			raw_image.texture = null;
			if (value != null && value.image != null) {
				value.image.assign_image (raw_image, true);
			}
		}
	}

	void Update () {
		RawImage raw_image = GetComponent<RawImage> ();
		float visibility = Core.get_instance ().active_hotspot_rawimages.Contains (this) ? Core.get_instance ().hotspot_visiblity : 1f;
		raw_image.color = new Color (raw_image.color.r, raw_image.color.g, raw_image.color.b, visibility);
		raw_image.enabled = _hotspot != null && visibility > 0;
	}
}
