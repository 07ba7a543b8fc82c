// Stand-in for the Flurry plug-in: FlurryAnalyticsAgent (keys set in the scene) and FlurryAnalytics (events).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds the API keys; no session is opened, nothing leaves the machine.</summary>
public class FlurryAnalyticsAgent : MonoBehaviour
{
	public string apiKeyIOS;
	public string apiKeyAndroid;
}

/// <summary>Keeps the logged event names in LoggedEvents, in order, instead of sending them.</summary>
public class FlurryAnalytics
{
	static FlurryAnalytics current;

	public readonly List<string> LoggedEvents = new List<string>();

	public static FlurryAnalytics Instance()
	{
		if (current == null)
			current = new FlurryAnalytics();
		return current;
	}

	public void LogEvent(string eventName)
	{
		LoggedEvents.Add(eventName);
	}
}
