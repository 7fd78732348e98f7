using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fonts by the integer ids the tour data uses; one Font per id, made on first use.
/// </summary>
public class FontManager {
	private static Dictionary<int, Font> fonts = new Dictionary<int, Font> ();

	public static Font load (int id) {
		Font font;
		if (!fonts.TryGetValue (id, out font)) {
			font = new Font ("font_" + id);
			fonts [id] = font;
		}
		return font;
	}
}
