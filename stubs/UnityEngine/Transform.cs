// Stand-in for Unity's engine (UnityEngine) in this project: Transform and RectTransform, the hierarchy with
// local position / rotation / scale composed through the parents into world ones.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Transform : Component, IEnumerable {
	Transform parent_transform;
	internal List<Transform> children = new List<Transform>();

	public Vector3 localPosition { get; set; }
	public Quaternion localRotation { get; set; } = Quaternion.identity;
	public Vector3 localScale { get; set; } = Vector3.one;

	public Transform parent {
		get { return parent_transform; }
		set { SetParent(value); }
	}

	public Transform GetChild(int index) => children[index];
	public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

	// Keeps the world pose by default, as Unity does.
	public void SetParent(Transform p, bool worldPositionStays = true) {
		if (ReferenceEquals(p, parent_transform)) {
			return;
		}
		Vector3 world_position = position, world_scale = lossyScale;
		Quaternion world_rotation = rotation;
		bool was_active = gameObject.activeInHierarchy;
		detach();
		parent_transform = p;
		p?.children.Add(this);
		if (worldPositionStays) {
			position = world_position;
			rotation = world_rotation;
			Vector3 s = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(divide(world_scale.x, s.x), divide(world_scale.y, s.y), divide(world_scale.z, s.z));
		}
		if (!was_active && gameObject.activeInHierarchy) {
			Engine.activated(gameObject);
		}
	}

	internal void detach() {
		parent_transform?.children.Remove(this);
		parent_transform = null;
	}

	// For a RectTransform added in place of this Transform.
	internal void take_place_of(Transform old) {
		localPosition = old.localPosition;
		localRotation = old.localRotation;
		localScale = old.localScale;
		parent_transform = old.parent_transform;
		if (parent_transform != null) {
			parent_transform.children[parent_transform.children.IndexOf(old)] = this;
		}
		children = old.children;
		foreach (Transform child in children) {
			child.parent_transform = this;
		}
		old.destroyed = true;
	}

	public Vector3 position {
		get { return parent_transform == null ? localPosition : parent_transform.TransformPoint(localPosition); }
		set { localPosition = parent_transform == null ? value : parent_transform.InverseTransformPoint(value); }
	}

	public Quaternion rotation {
		get { return parent_transform == null ? localRotation : parent_transform.rotation * localRotation; }
		set { localRotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
	}

	public Vector3 lossyScale => parent_transform == null ? localScale : Vector3.Scale(parent_transform.lossyScale, localScale);

	public Vector3 eulerAngles {
		get { return rotation.eulerAngles; }
		set { rotation = Quaternion.Euler(value); }
	}

	public Vector3 forward => rotation * Vector3.forward;
	public Vector3 up => rotation * Vector3.up;

	public Vector3 TransformPoint(Vector3 p) {
		Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
		return parent_transform == null ? v : parent_transform.TransformPoint(v);
	}

	public Vector3 InverseTransformPoint(Vector3 p) {
		if (parent_transform != null) {
			p = parent_transform.InverseTransformPoint(p);
		}
		Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
		return new Vector3(divide(v.x, localScale.x), divide(v.y, localScale.y), divide(v.z, localScale.z));
	}

	static float divide(float a, float b) => b == 0 ? 0 : a / b;

	public void LookAt(Vector3 worldPosition) {
		Vector3 direction = worldPosition - position;
		if (direction != Vector3.zero) {
			rotation = Quaternion.LookRotation(direction);
		}
	}

	// Around the object's own axes.
	public void Rotate(float xAngle, float yAngle, float zAngle) {
		localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
	}

	// A direct child by name (inactive ones too); "a/b" walks down.
	public Transform Find(string name) {
		Transform t = this;
		foreach (string part in name.Split('/')) {
			t = t.children.FirstOrDefault(c => c.name == part);
			if (t == null) {
				return null;
			}
		}
		return t;
	}

	public Transform FindChild(string name) => Find(name);
}

public class RectTransform : Transform {
	public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
}

}
