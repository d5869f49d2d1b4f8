// Stand-in for the AppsFlyer attribution SDK (global class AppsFlyer): keeps the keys it is given and records each
// tracked event with its values in TrackedEvents, with a Debug.Log line. Nothing leaves the machine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer {
	public static string AppsFlyerKey { get; private set; }
	public static string AppId { get; private set; }
	public static string GCMProjectNumber { get; private set; }
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void setAppsFlyerKey(string key) {
		AppsFlyerKey = key;
	}

	public static void setAppID(string appId) {
		AppId = appId;
	}

	public static void setGCMProjectNumber(string projectNumber) {
		GCMProjectNumber = projectNumber;
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) {
		Dictionary<string, string> values = new Dictionary<string, string>(eventValues);
		TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, values));
		Debug.Log("AppsFlyer event " + eventName + " {" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "}");
	}
}
