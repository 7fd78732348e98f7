/*
 * Reports an AdWords conversion by calling the Java reportWithConversionId through Unity's JNI
 * bridge, passing the current activity's application context. The static fields are resolved once,
 * the first time the class is used.
 */
using UnityEngine;

public class GoogleConversionTrackingUtils
{

    private static AndroidJavaObject AdWordsConversionReporter = new AndroidJavaClass("com.google.ads.conversiontracking.AdWordsConversionReporter");
    private static AndroidJavaObject unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    /// <summary>
    /// Static initializers run in textual order, so unityPlayer is set before this line reads
    /// currentActivity from it.
    /// </summary>
    private static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");


    //  Report with conversion id.
    # region Report with conversion id.
    public static void report_with_conversion_id(string conversion_id, string label, string value, bool repeatable = false) {
        // The arguments go to reportWithConversionId in the order given: conversion_id, label, value, repeatable.
        AndroidJavaObject applicationContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        AdWordsConversionReporter.CallStatic("reportWithConversionId", applicationContext, conversion_id, label, value, repeatable );
    }
    #endregion

}
