using System;

/// <summary>
/// dotnet run --project example -- [scene]: starts on the scene (default elsator_splash_movie), then
/// reads one command a line from standard input until quit or end of input (see Host).
/// </summary>
public static class Program
{
	public static int Main (string[] args)
	{
		Host host = new Host (Console.Out);
		try {
			host.start (args.Length > 0 ? args [0] : "elsator_splash_movie");
			host.frames (3);
		} catch (Exception e) {
			report (e);
		}

		string line;
		while (!host.quit_requested && (line = Console.ReadLine ()) != null) {
			try {
				host.command (line);
			} catch (Exception e) {
				report (e);
			}
		}
		return 0;
	}

	static void report (Exception e)
	{
		Console.WriteLine ("error: " + (e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e));
	}
}
