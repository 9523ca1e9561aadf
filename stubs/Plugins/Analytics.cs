// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events go nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName) { }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) { }
    }
}
