using UnityEngine;

public class GoogleConversionTrackingUtils
{

    private static AndroidJavaObject AdWordsConversionReporter = new AndroidJavaClass("com.google.ads.conversiontracking.AdWordsConversionReporter");
    private static AndroidJavaObject unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    /// <summary>
    /// The activity is read once, when the class first loads; every report uses that activity's
    /// application context.
    /// </summary>
    private static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");


    //  Report with conversion id.
    # region Report with conversion id.
    public static void report_with_conversion_id(string id1, string id2, string value, bool last = false) {
        // The arguments go to reportWithConversionId in the order given: id1, id2, value, last.
        AndroidJavaObject applicationContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        AdWordsConversionReporter.CallStatic("reportWithConversionId", applicationContext, id1, id2, value, last );
    }
    #endregion

}
