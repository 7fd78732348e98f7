using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text panel of a hotspot: shows the hotspot's text (when use_text is on and the layouts
/// match) on its Text. A shared panel (one of Core.active_hotspot_texts) takes
/// Core.hotspot_visiblity as its alpha.
/// </summary>
public class HotspotTextBehaviour : MonoBehaviour {
	public string layout = "default";
	private ElsatorHotspot _hotspot;

	public ElsatorHotspot hotspot {
		get { return _hotspot; }
		set {
			_hotspot = value;
			Text text = GetComponent<Text> ();
			if (value != null && value.use_text && value.layout == layout) {
				text.text = value.text;
				text.font = FontManager.load (value.text_font);
				text.fontSize = value.text_size;
			} else {
				text.text = string.Empty;
			}
		}
	}

	void Update () {
		Text text = GetComponent<Text> ();
		float visibility = Core.get_instance ().active_hotspot_texts.Contains (this) ? Core.get_instance ().hotspot_visiblity : 1f;
		text.color = new Color (text.color.r, text.color.g, text.color.b, visibility);
		text.enabled = _hotspot != null && visibility > 0;
	}
}
