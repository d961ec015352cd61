// Stand-in for the Unity engine: UnityEngine.Analytics (custom events are logged, not sent).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		// Logs "Analytics: <name> <key=value ...>".
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics: " + customEventName + " " + data);
			return AnalyticsResult.Ok;
		}
	}
}
