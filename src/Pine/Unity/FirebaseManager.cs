/*
 * Logs Firebase Analytics events through the static _this set in Awake. event_type becomes the
 * event name, and event_name names a single string parameter holding value.
 */
using Firebase.Analytics;

using UnityEngine;
namespace Pine.Unity
{
    public class FirebaseManager : MonoBehaviour
    {
        public static FirebaseManager _this;

        private void Awake()
        {
            _this = this;
        }

        public void LogEvent(string event_type, string event_name, string value = "")
        {
            FirebaseAnalytics.LogEvent(event_type, event_name, value);
        }
    }
}
