using UnityEngine;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// A GET in the background; the task faults when the request fails or answers non-2xx.
/// </summary>
public class HttpTask {
	private static HttpClient client = new HttpClient ();

	public static Task<string> get_async (string url) {
		Debug.Log ("HttpTask: GET " + url);
		return client.GetStringAsync (url);
	}
}
