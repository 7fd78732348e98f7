using System;

public static class DateTimeExtension {
	/// <summary>
	/// "ss.fff " of the time, for traces.
	/// </summary>
	public static string debug_second_ms_string (this DateTime date) {
		return date.ToString ("ss.fff ");
	}
}
