// Stands in for Google's Android ad service class
// com.google.ads.conversiontracking.AdWordsConversionReporter: reports are recorded and printed.
using System.Collections.Generic;
using UnityEngine;

namespace com.google.ads.conversiontracking {

public class AdWordsConversionReporter {
	public static List<string> reports = new List<string>();

	public void reportWithConversionId(object context, string conversion_id, string label, string value, bool repeatable) {
		string report = conversion_id + " " + label + " " + value + " " + repeatable;
		reports.Add(report);
		Debug.Log("AdWordsConversionReporter: " + report);
	}
}
}
