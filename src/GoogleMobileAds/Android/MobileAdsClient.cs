/*
 * Starts the Google Mobile Ads SDK on Android through JNI, using one eagerly created instance
 * reached via Instance.
 */
using UnityEngine;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android {

    public class MobileAdsClient : IMobileAdsClient {

        private static MobileAdsClient instance = new MobileAdsClient();

        private MobileAdsClient() {}

        public static MobileAdsClient Instance {
            get {
                return instance;
            }
        }

        public void Initialize(string appId) {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // The Java initialize call takes the running Unity activity as its context, followed
            // by the app id.
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass mobileAdsClass = new AndroidJavaClass("com.google.android.gms.ads.MobileAds");
            mobileAdsClass.CallStatic("initialize", activity, appId);
        }
    }
}
