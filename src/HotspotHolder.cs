using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The label, its shadow and the icon of a marker prefab.
/// </summary>
public class HotspotHolder : MonoBehaviour {
	public Text label;
	public Text label_shadow;
	public RawImage icon;
}
