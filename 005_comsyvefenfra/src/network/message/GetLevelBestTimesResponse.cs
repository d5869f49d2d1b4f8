/*
 * Saves per-level best times into PlayerPrefs and sets a flag key to 1 to mark that times were
 * fetched, even when the map is null.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message
{
	public class GetLevelBestTimesResponse : Response
	{
		[JsonProperty("t")] public Dictionary<int, long> BestTimes;

		public GetLevelBestTimesResponse()
		{
		}

		public override void Execute()
		{
			base.Execute();

			PlayerPrefs.SetInt ("LevelBestTimeRequested", 1);
			if (BestTimes != null) {
				foreach (int level in BestTimes.Keys) {
					// Level 3 is stored under "LevelBestTimeLevel3". The long time is cast to int,
					// and values above int.MaxValue do not survive the unchecked cast.
					PlayerPrefs.SetInt ("LevelBestTimeLevel" + level, (int)BestTimes [level]);
				}
			}
		}
	}
}
