using UnityEngine;

/// <summary>
/// Geometry helpers for placing objects on the viewing sphere.
/// </summary>
public class CardboardUtils {

	/// <summary>
	/// The point of an equirectangular image at (u, v), both 0 to 1, on a sphere of this radius:
	/// u 0.5 and v 0.5 is straight ahead (+Z), u grows to the right (+X), v grows downward (-Y).
	/// </summary>
	public static Vector3 uv_to_spherical (float radius, float u, float v) {
		float longitude = (u - 0.5f) * 2f * Mathf.PI;
		float latitude = (0.5f - v) * Mathf.PI;

		return new Vector3 (radius * Mathf.Cos (latitude) * Mathf.Sin (longitude),
			radius * Mathf.Sin (latitude),
			radius * Mathf.Cos (latitude) * Mathf.Cos (longitude));
	}
}
