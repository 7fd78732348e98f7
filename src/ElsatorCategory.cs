using System.Collections.Generic;

/// <summary>
/// The movies shown together; the finder refills it with the files of the folder it lists.
/// </summary>
public class ElsatorCategory
{
	public List<ElsatorMovie> movies = new List<ElsatorMovie> ();
}
