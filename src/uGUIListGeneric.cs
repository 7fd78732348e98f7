using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A vertical list of movie rows under this object, row_height apart. Each row is an object named
/// "on_shared_item" with a Text showing the movie and the Movie attached (SetInstance). Rows marked
/// dirty are written in Update; the list is all displayed when no row waits to be written.
/// </summary>
public class uGUIListGeneric : MonoBehaviour
{
	public float row_height = 80;

	private List<GameObject> children = new List<GameObject> ();
	private bool all_displayed = true;

	void Update ()
	{
		foreach (GameObject row in children) {
			InstanceHolderExtension.GetInstance<Movie> (row).get_ui_instance ().sync (row);
		}
		check_all_displayed ();
	}

	public void clear_children ()
	{
		foreach (GameObject row in children) {
			GameObject.Destroy (row);
		}
		children.Clear ();
		check_all_displayed ();
	}

	public void add_child (Movie movie)
	{
		GameObject row = new GameObject ("on_shared_item");
		row.AddComponent<RectTransform> ();
		row.AddComponent<Text> ();
		row.transform.SetParent (transform);
		row.transform.localPosition = new Vector3 (0, -row_height * children.Count, 0);
		row.transform.localScale = Vector3.one;
		row.SetInstance (movie);
		children.Add (row);
		RectTransform rect_transform = GetComponent<RectTransform> ();
		if (rect_transform != null) {
			rect_transform.sizeDelta = new Vector2 (rect_transform.sizeDelta.x, row_height * children.Count);
		}
	}

	public bool contains_child (Movie movie)
	{
		return children.Exists (row => InstanceHolderExtension.GetInstance<Movie> (row) == movie);
	}

	public bool is_all_displayed ()
	{
		return all_displayed;
	}

	public void check_all_displayed ()
	{
		all_displayed = children.TrueForAll (row => !InstanceHolderExtension.GetInstance<Movie> (row).get_ui_instance ().dirty);
	}
}
