using UnityEngine;
using System.Runtime.InteropServices;


public class MobusiAdSDK : MonoBehaviour
{

		[DllImport("__Internal")]
		private static extern void AddMobusiBanner();

		[DllImport("__Internal")]
		private static extern void AddMobusiInterstitial();

		[DllImport("__Internal")]
		private static extern void RemoveMobusiBanner();

		static AndroidJavaClass gate = null;

		public static void AdBanner ()
		{
			#if UNITY_EDITOR || UNITY_WEBPLAYER || UNITY_STANDALONE
			#elif UNITY_ANDROID

			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic < AndroidJavaObject > ("currentActivity");
			AndroidJavaObject app = activity.Call < AndroidJavaObject > ("getApplicationContext");
			gate = new AndroidJavaClass ("com.mobusi.adsmobusi.MainActivity");
			activity.Call ("runOnUiThread", new AndroidJavaRunnable (()  => {
					gate.CallStatic ("getBanner", app, "BOTTOM", "250");
			}));
			#elif UNITY_IPHONE

			Debug.Log ("Entro al AdBanner de MobusiAdSDK");
			AddMobusiBanner ();
			#endif
		}

		public static void AdInterstitial ()
		{
			#if UNITY_EDITOR || UNITY_WEBPLAYER || UNITY_STANDALONE
			#elif UNITY_ANDROID

			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic < AndroidJavaObject > ("currentActivity");
			AndroidJavaObject app = activity.Call < AndroidJavaObject > ("getApplicationContext");
			gate = new AndroidJavaClass ("com.mobusi.adsmobusi.MainActivity");
			activity.Call ("runOnUiThread", new AndroidJavaRunnable (()  => {
					gate.CallStatic ("getBanner", app, "BOTTOM", "251");
			}));
			#elif UNITY_IPHONE 

			Debug.Log ("Entro al AdInterstitial de MobusiAdSDK");
			AddMobusiInterstitial ();
			#endif
		}

		public static void RemoveBanner ()
		{

			#if UNITY_EDITOR || UNITY_WEBPLAYER || UNITY_STANDALONE || UNITY_EDITOR

			#elif UNITY_ANDROID 

			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic < AndroidJavaObject > ("currentActivity");
			AndroidJavaObject app = activity.Call < AndroidJavaObject > ("getApplicationContext");
			gate = new AndroidJavaClass ("com.mobusi.adsmobusi.MainActivity");
			activity.Call ("runOnUiThread", new AndroidJavaRunnable (()  => {
					gate.CallStatic ("removeBanner", app);
			}));
			#elif UNITY_IPHONE 
			Debug.Log ("Entro al RemoveBanner de MobusiAdSDK");
			RemoveMobusiBanner ();
			#endif

		}


}
