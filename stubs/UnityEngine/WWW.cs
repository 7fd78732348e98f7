// Stand-in for UnityEngine.WWW and WWWForm: a real request in the background, over HttpClient (the
// default proxy, so HTTP_PROXY is honoured) or read from disk for file:// URLs and plain paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

public class WWW {
	static readonly HttpClient client = new HttpClient();

	public string url { get; private set; }
	volatile bool done;
	volatile float progress_value;
	byte[] response;
	string error_text;
	Texture2D decoded;

	public WWW(string url) : this(url, null, null) {
	}

	public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {
	}

	// A null postData makes a GET (with the headers), as in Unity.
	public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
		this.url = url;
		Task.Run(() => fetch(postData, headers));
	}

	public bool isDone { get { return done; } }
	public float progress { get { return done ? 1 : progress_value; } }
	// null on success; "<code> <reason>" for a non-2xx answer; the failure's message otherwise.
	public string error { get { return done ? error_text : null; } }
	public byte[] bytes { get { return done ? response : null; } }

	public string text {
		get {
			if (bytes == null) {
				return "";
			}
			return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		}
	}

	// Decoded once, on the caller's (main) thread.
	public Texture2D texture {
		get {
			if (decoded == null && bytes != null) {
				decoded = new Texture2D(2, 2);
				decoded.LoadImage(bytes);
			}
			return decoded;
		}
	}

	public static string EscapeURL(string s) {
		return WebUtility.UrlEncode(s);
	}

	async Task fetch(byte[] post_data, Dictionary<string, string> headers) {
		try {
			string path = local_path();
			if (path != null) {
				response = await File.ReadAllBytesAsync(path);
				return;
			}
			HttpRequestMessage request = new HttpRequestMessage(post_data == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (post_data != null) {
				request.Content = new ByteArrayContent(post_data);
			}
			if (headers != null) {
				foreach (KeyValuePair<string, string> header in headers) {
					if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null) {
						request.Content.Headers.Remove(header.Key);
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
			}
			using (HttpResponseMessage answer = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead)) {
				long? total = answer.Content.Headers.ContentLength;
				MemoryStream body = new MemoryStream();
				using (Stream stream = await answer.Content.ReadAsStreamAsync()) {
					byte[] buffer = new byte[81920];
					int n;
					while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
						body.Write(buffer, 0, n);
						if (total > 0) {
							progress_value = (float)body.Length / total.Value;
						}
					}
				}
				response = body.ToArray();
				if (!answer.IsSuccessStatusCode) {
					error_text = (int)answer.StatusCode + " " + answer.ReasonPhrase;
				}
			}
		} catch (Exception e) {
			error_text = e.Message;
		} finally {
			done = true;
		}
	}

	// The file a file:// URL or a plain path names; null for a network URL.
	string local_path() {
		if (url.StartsWith("file://")) {
			return url.Substring("file://".Length);
		}
		return url.Contains("://") ? null : url;
	}
}

public class WWWForm {
	List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

	public void AddField(string fieldName, string value) {
		fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	public void AddField(string fieldName, int i) {
		AddField(fieldName, i.ToString());
	}

	public byte[] data {
		get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
	}

	public Dictionary<string, string> headers {
		get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
	}
}

}
