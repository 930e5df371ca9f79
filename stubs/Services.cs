// Stand-ins for the Flurry analytics and ads plugin, the Google Analytics client and the
// Android bridge to Java: none of these services is reached from here, each call logs what it was asked.
using UnityEngine;

public enum FlurryAdPlacement { IN_ACTIVITY, INTERSTITIAL_INTERSTITIAL }

public static class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool enableLogging, bool enableTestAds) { Debug.Log("Flurry: onStartSession " + apiKey); }
    public static void logEvent(string eventId, bool timed) { Debug.Log("Flurry: logEvent " + eventId + (timed ? " (timed)" : "")); }
    public static void endTimedEvent(string eventId) { Debug.Log("Flurry: endTimedEvent " + eventId); }
    public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement placement) { Debug.Log("Flurry: fetchAdsForSpace " + adSpace + " " + placement); }
    public static void displayAd(string adSpace, FlurryAdPlacement placement, long timeout) { Debug.Log("Flurry: displayAd " + adSpace + " " + placement); }
    public static void removeAd(string adSpace) { Debug.Log("Flurry: removeAd " + adSpace); }
}

public class GoogleAnalytics
{
    public static GoogleAnalytics Client = new GoogleAnalytics();
    public void SendScreenHit(string screenName) { Debug.Log("GoogleAnalytics: screen " + screenName); }
    public void SendEventHit(string category, string action, string label, int value)
    {
        Debug.Log("GoogleAnalytics: event " + category + " " + action + " " + label + " " + value);
    }
}

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    // No Java VM: each call logs the Java call; a runnable handed in runs (runOnUiThread).
    public class AndroidJavaObject
    {
        readonly string javaName;
        public AndroidJavaObject(string className) { javaName = className; }

        void Log(string kind, string method, object[] args)
        {
            string[] parts = System.Array.ConvertAll(args, a => a is AndroidJavaRunnable ? "runnable" : System.Convert.ToString(a));
            Debug.Log("Java: " + kind + javaName + "." + method + "(" + string.Join(", ", parts) + ")");
            // Any runnable argument runs at once on the calling thread, whatever the method is;
            // Unity's runOnUiThread would queue it for the Java UI thread.
            foreach (object a in args)
                if (a is AndroidJavaRunnable) ((AndroidJavaRunnable)a)();
        }

        public T GetStatic<T>(string fieldName)
        {
            Log("static ", fieldName, new object[0]);
            // Gives a new object named after the field, whatever T is; Unity would read the Java
            // field's value instead.
            return (T)(object)new AndroidJavaObject(javaName + "." + fieldName);
        }

        public void Call(string methodName, params object[] args) { Log("", methodName, args); }

        public T Call<T>(string methodName, params object[] args)
        {
            Log("", methodName, args);
            return (T)(object)new AndroidJavaObject(javaName + "." + methodName + "()");
        }

        public void CallStatic(string methodName, params object[] args) { Log("static ", methodName, args); }

        public override string ToString() { return javaName; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
