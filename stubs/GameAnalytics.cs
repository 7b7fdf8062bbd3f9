// Stand-in for the GameAnalytics SDK: no analytics server is reached; each call is printed through
// Debug.Log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics
    {
        public static void Initialize() => Debug.Log("GameAnalytics: initialized");

        public static void NewDesignEvent(string eventName, float eventValue) => Debug.Log("GameAnalytics: design event " + eventName + " " + eventValue);
    }
}
