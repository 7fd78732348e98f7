using UnityEngine;
using Parse;

/// <summary>
/// Sets Parse up from the settings once: only when both parse_application_id and parse_dotnet_key
/// are set, else the Parse scenes stay idle.
/// </summary>
public class ParseUtils
{
	private static ParseUtils instance = null;
	private bool initialized = false;

	private ParseUtils ()
	{
		Core core = Core.get_instance ();
		if (!string.IsNullOrEmpty (core.parse_application_id) && !string.IsNullOrEmpty (core.parse_dotnet_key)) {
			ParseClient.Initialize (core.parse_application_id, core.parse_dotnet_key);
			initialized = true;
		}
		Debug.Log ("ParseUtils: initialized " + initialized);
	}

	public static ParseUtils get_instance ()
	{
		if (instance == null) {
			instance = new ParseUtils ();
		}
		return instance;
	}

	public bool is_initailzed ()
	{
		return initialized;
	}
}
