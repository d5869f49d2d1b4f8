/*
 * Achievement progress state mapped from the short JSON keys p, l and c.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.model {
	public class AchievementData {

		[JsonProperty("p")]
		public float Progression;
		[JsonProperty("l")]
		public int Tier;
		[JsonProperty("c")]
		public int Claimed;

		public AchievementData() {
		}
	}

}
