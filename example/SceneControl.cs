using UnityEngine;

/// <summary>
/// The behaviour a scene's own controls have: in its first frame the control raises
/// "&lt;name&gt;_start" with itself as data (the host's press raises "&lt;name&gt;").
/// </summary>
public class SceneControl : MonoBehaviour
{
	void Start ()
	{
		EventManager.get_instance ().execute (gameObject.name + "_start", gameObject);
	}
}
