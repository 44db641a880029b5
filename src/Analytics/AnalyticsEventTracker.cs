using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    // The Flurry service is not part of this build: events are written to the log.
    public class AnalyticsEventTracker : MonoSingleton<AnalyticsEventTracker>
    {
        public static void Track(FlurryEvent e, bool timed)
        {
            Debug.Log("Flurry event: " + e + (timed ? " (timed)" : string.Empty));
        }

        public static void Track(FlurryEvent e, params KeyValuePair<string, string>[] parameters)
        {
            string text = "Flurry event: " + e;
            foreach (KeyValuePair<string, string> p in parameters)
            {
                text += " " + p.Key + "=" + p.Value;
            }
            Debug.Log(text);
        }
    }
}
