// Stand-in for Firebase Analytics: an event is printed, not sent.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            StandIn.Host.Print("[analytics] " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
