/// <summary>
/// A local video file of the finder's current folder (full path).
/// </summary>
public class ElsatorMovie
{
	public string path;

	public ElsatorMovie (string path)
	{
		this.path = path;
	}
}
