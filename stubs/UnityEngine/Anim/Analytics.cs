// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are logged and sent nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Analytics: " + customEventName);
			return AnalyticsResult.Ok;
		}
	}
}
