/*
 * Starts one child server process per test run, on a free loopback port, serving a fresh temporary
 * copy of the content folder. The static constructor routes requests through it as a proxy before
 * anything else runs. Its printed lines are gathered under a lock for printed to read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The server stand-in (stubs/server) for the whole test run: one process on a free port, its
/// root a copy of stubs/server/content, credential user:password; its printed lines go to output.
/// HTTP_PROXY points at it (set before the first request), so outside URLs land there too.
/// </summary>
public static class Server
{
	/// <summary>
	/// The OS picks an unused loopback port; the listener is stopped so the child process can bind
	/// it.
	/// </summary>
	public static readonly int port = free_port ();
	public static readonly string url = "http://127.0.0.1:" + port;
	public static string root;
	public static StringBuilder output = new StringBuilder ();
	static Process process;

	static Server ()
	{
		// Loopback addresses skip the proxy, so direct calls to url reach the server itself.
		Environment.SetEnvironmentVariable ("HTTP_PROXY", url);
		Environment.SetEnvironmentVariable ("NO_PROXY", "127.0.0.1,localhost");
	}

	public static void start ()
	{
		// process is set only once, so later calls return at once and the run shares one server.
		if (process != null) {
			return;
		}
		string repo = Path.GetFullPath (Path.Combine (AppContext.BaseDirectory, "../../../.."));
		root = Path.Combine (Path.GetTempPath (), "viewer_server_" + Guid.NewGuid ().ToString ("N"));
		copy (Path.Combine (repo, "stubs/server/content"), root);
		ProcessStartInfo info = new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "Server.dll") + " --port " + port + " --root " + root + " --credential user:password") {
			RedirectStandardOutput = true, UseShellExecute = false
		};
		process = Process.Start (info);
		// Lines arrive on another thread, so appends and printed share the lock on output.
		process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine (e.Data); } };
		process.BeginOutputReadLine ();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill ();
		// Up to 100 connection attempts 100 ms apart, about 10 s, before giving up.
		for (int i = 0; i < 100; i++) {
			try {
				using (new TcpClient ("127.0.0.1", port)) {
					return;
				}
			} catch (SocketException) {
				Thread.Sleep (100);
			}
		}
		throw new Exception ("server stand-in did not start");
	}

	static int free_port ()
	{
		TcpListener listener = new TcpListener (System.Net.IPAddress.Loopback, 0);
		listener.Start ();
		int free = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop ();
		return free;
	}

	public static string printed ()
	{
		lock (output) {
			return output.ToString ();
		}
	}

	static void copy (string from, string to)
	{
		Directory.CreateDirectory (to);
		// A missing source folder still leaves an empty root.
		if (!Directory.Exists (from)) {
			return;
		}
		foreach (string file in Directory.GetFiles (from, "*", SearchOption.AllDirectories)) {
			string target = Path.Combine (to, Path.GetRelativePath (from, file));
			Directory.CreateDirectory (Path.GetDirectoryName (target));
			File.Copy (file, target);
		}
	}
}
