// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): records each event with its values in Events,
// with a Debug.Log line. Nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK {
	public static class GameAnalytics {
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) {
			Dictionary<string, string> values = new Dictionary<string, string> {
				{ "currency", currency }, { "amount", amount.ToString() }, { "itemType", itemType }, { "itemId", itemId },
				{ "cartType", cartType }, { "receipt", receipt }, { "signature", signature }
			};
			Events.Add(new KeyValuePair<string, Dictionary<string, string>>("business:GooglePlay", values));
			Debug.Log("GameAnalytics business event (Google Play): " + amount + " " + currency + " " + itemType + "/" + itemId + " cart " + cartType);
		}
	}
}
