using System.IO;

public class ElsatorUtils
{
	/// <summary>
	/// A video's file name → its thumbnail's file name, relative to persistentDataPath
	/// ("a.mp4" → "thumbnails/a.mp4.png"; the extension stays so a.mp4 and a.avi do not share one).
	/// </summary>
	public static string get_icon_path (string name)
	{
		return Path.Combine ("thumbnails", name + ".png");
	}
}
