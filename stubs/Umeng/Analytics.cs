// Stand-in for the Umeng analytics SDK's Unity entry points (Umeng.Analytics and Umeng.GA): own
// code, only the calls that src/ makes. It sends nothing; each call is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Write("StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }

        public static void SetLogEnabled(bool value)
        {
            Write("SetLogEnabled " + value);
        }

        public static void Event(string eventId)
        {
            Write("Event " + eventId);
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            string text = attributes == null ? string.Empty : string.Join(", ", attributes.Select(p => p.Key + "=" + p.Value));
            Write("Event " + eventId + " {" + text + "}");
        }

        public static void onPause() { Write("onPause"); }

        public static void onResume() { Write("onResume"); }

        public static void onKillProcess() { Write("onKillProcess"); }

        internal static void Write(string text)
        {
            Debug.Log("[Umeng] " + text);
        }
    }

    public class GA : Analytics
    {
        public static void StartLevel(string level) { Write("StartLevel " + level); }

        public static void FinishLevel(string level) { Write("FinishLevel " + level); }

        public static void FailLevel(string level) { Write("FailLevel " + level); }
    }
}
