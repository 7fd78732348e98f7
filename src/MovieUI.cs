using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// How a Movie shows in its list row: the row's Text holds its title (the file name when it has
/// none). set_dirty marks it to be written again in the list's next Update.
/// </summary>
public class MovieUI
{
	public Movie movie;
	public bool dirty = true;

	public MovieUI (Movie movie)
	{
		this.movie = movie;
	}

	public void set_dirty ()
	{
		dirty = true;
	}

	public string label ()
	{
		return string.IsNullOrEmpty (movie.title) ? Path.GetFileName (movie.path ?? string.Empty) : movie.title;
	}

	public void sync (GameObject row)
	{
		if (dirty) {
			row.GetComponent<Text> ().text = label ();
			dirty = false;
		}
	}
}
