using UnityEngine;
using UnityEngine.UI;

public static class RawImageExtension {

	/// <summary>
	/// Sets the height and takes the width from the texture's aspect, e.g. a 200x100 texture at
	/// height 40 gives 80x40. Without a texture the size is left as it is.
	/// </summary>
	public static void adjust_ratio (this RawImage image, float height) {
		if (image.texture == null || image.texture.height == 0) {
			return;
		}
		float width = height * image.texture.width / image.texture.height;
		image.rectTransform.sizeDelta = new Vector2 (width, height);
	}
}
