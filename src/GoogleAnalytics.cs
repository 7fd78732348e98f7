using UnityEngine;


public class GoogleAnalytics {
	private string screenRes;
	private string clientID;
	public string propertyID = "UA-XXXXXXXX-X";
	public string bundleID = "com.elravex.elsator";
	public string appName = "Elravex VR Cinema Cardboard";
	public string appVersion = "";
    
	// MonoBehaviourがあるのでシングルトン
	protected static GoogleAnalytics instance = null;
    // 初期化。インスタンス化する際に、裏で処理が隠蔽される様にする。
    private GoogleAnalytics() {
        // Captured once, for example "1920x1080", so later resolution changes are not reported.
        screenRes = Screen.width+"x"+Screen.height;
        clientID = SystemInfo.deviceUniqueIdentifier;
		appVersion = Core.get_instance().version_app;
	}
    public void LogScreen(string page){ 
		LogScreen(page,propertyID,bundleID,appName,appVersion);
	}
  	public void LogScreen(string page, string tracking_id , string bundle_id = "", string app_name = "" , string app_version = "") {
          page = WWW.EscapeURL(page);
          // page, app_name and clientID are URL-escaped. tracking_id, bundle_id and app_version go
          // in as given.
          string url = "http://www.google-analytics.com/collect?v=1&ul=en-us&t=appview" +
                  "&sr=" + screenRes +
                  "&an=" + WWW.EscapeURL(app_name) +
                  "&a=448166238" +
                  "&tid=" + tracking_id +
                  "&aid=" + bundle_id +
                  "&cid=" + WWW.EscapeURL(clientID) +
                  "&_u=.sB" +
				  "&av=" + app_version +
                  "&_v=ma1b3" +
                  "&cd=" + page +
                  "&qt=2500" +
                  "&z=185";
          /*
          GoogleAnalyticsのリクエスト仕様
          http://developer.android.com/distribute/analytics/measurement-protocol.html
          https://developers.google.com/analytics/devguides/collection/protocol/v1/parameters
          */
          WWW www = new WWW(url);
      }
      // インスタンスにアクセスする際のアクセッサのみ用意し、
      // 初期化や、コンストラクタは存在してはいけない、唯一の存在になる事を保証する
      public static GoogleAnalytics get_instance() {
          // The constructor runs here, so Core must be reachable on first use.
          if (instance == null) {
              instance = new GoogleAnalytics();
          }
          return instance;
      }
}
