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
	}

	// Core's start asks for this instance too: it is set before init reads Core, so Parse is set up once.
	private void init ()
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
			instance.init ();
		}
		return instance;
	}

	public bool is_initailzed ()
	{
		return initialized;
	}
}
