using System;

/// <summary>
/// Millisecond stamps of the real clock, as int (they wrap after about 24 days; the difference
/// stays right across the wrap).
/// </summary>
public class TimeUtils {
	public static int now_in_milliseconds () {
		return Environment.TickCount;
	}

	public static int elapsed_in_milliseconds (int since) {
		return unchecked (Environment.TickCount - since);
	}
}
