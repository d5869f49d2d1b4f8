/*
 * Achievement definition read from JSON, holding a title, a hidden flag and ordered steps fetched
 * by index.
 */
using Newtonsoft.Json;
using UnityEngine;
using com.syvefen.core.log;

namespace com.syvefen.fra.model {
	public class AchievementConfig {

		[JsonProperty("title")]
		public string Title;
		[JsonProperty("hidden")]
		public bool Hidden;
		[JsonProperty("steps")]
		public AchievementStep[] Steps;

		public AchievementConfig() {
		}

		public int GetNumberOfSteps() {
			if (Steps == null) {
				return 0;
			}
			return Steps.Length;
		}

		public bool MultipleSteps() {
			return GetNumberOfSteps () > 1;
		}

		/// <summary>
		/// An index out of range, or any index when Steps is null, logs an error and returns null.
		/// </summary>
		public AchievementStep GetStep(int stepIndex) {
			if (stepIndex < 0 || stepIndex >= GetNumberOfSteps ()) {
				Loggers.Config.Error ("Could not find Achievement stepIndex {0} of {1} steps available", stepIndex, GetNumberOfSteps ());
				return null;
			}

			return Steps [stepIndex];
		}
	}
}
