using System;

/// <summary>
/// Dates as strings safe in URLs and paths (digits, '_' and '-' only).
/// </summary>
public class DateUtils {
	public static string to_safe_string (DateTime date) {
		return date.ToString ("yyyyMMdd_HHmmss_fff");
	}

	public static string to_safe_date_string (DateTime date) {
		return date.ToString ("yyyy-MM-dd");
	}
}
