// Stand-in for Unity's engine (UnityEngine) in this project: Camera, Renderer, MeshRenderer, Collider,
// SphereCollider and Physics.RaycastAll (rays against sphere colliders; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Camera : Behaviour {
	public float fieldOfView { get; set; } = 60;

	// The first enabled camera on an active object tagged MainCamera.
	public static Camera main => Engine.live.Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
		.SelectMany(go => go.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

	// From the camera's position through the viewport point (0.5, 0.5 is straight ahead).
	public Ray ViewportPointToRay(Vector3 position) {
		float h = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
		Vector3 direction = new Vector3((position.x - 0.5f) * 2 * h * aspect, (position.y - 0.5f) * 2 * h, 1);
		return new Ray(transform.position, transform.rotation * direction);
	}
}

public class Renderer : Component {
	Material current;

	public bool enabled { get; set; } = true;

	public Material sharedMaterial {
		get { return current; }
		set { current = value; }
	}

	// Reading it gives this renderer its own copy first, as in Unity.
	public Material material {
		get {
			if (current != null && current.owner != this) {
				current = new Material(current) { owner = this };
			}
			return current;
		}
		set { current = value; }
	}
}

public class MeshRenderer : Renderer { }

public class Collider : Component {
	public bool enabled { get; set; } = true;
}

public class SphereCollider : Collider {
	public float radius { get; set; } = 0.5f;
	public Vector3 center { get; set; }
}

public struct RaycastHit {
	public Collider collider;
	public float distance;
	public Vector3 point;
}

public static class Physics {
	// Every enabled sphere collider of an active object the ray enters, nearest first; a ray starting inside
	// a sphere does not hit it (as in Unity).
	public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity) {
		List<RaycastHit> hits = new List<RaycastHit>();
		foreach (GameObject go in Engine.live.Where(o => o.activeInHierarchy)) {
			foreach (SphereCollider s in go.GetComponents<SphereCollider>().Where(c => c.enabled)) {
				Vector3 scale = s.transform.lossyScale;
				float r = s.radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
				Vector3 offset = ray.origin - s.transform.TransformPoint(s.center);
				float b = Vector3.Dot(offset, ray.direction), c = offset.sqrMagnitude - r * r, discriminant = b * b - c;
				if (c <= 0 || discriminant < 0) {
					continue;
				}
				float distance = -b - MathF.Sqrt(discriminant);
				if (distance >= 0 && distance <= maxDistance) {
					hits.Add(new RaycastHit { collider = s, distance = distance, point = ray.GetPoint(distance) });
				}
			}
		}
		return hits.OrderBy(h => h.distance).ToArray();
	}
}

}
