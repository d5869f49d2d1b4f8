/*
 * Lists player icons with their unlock requirements and works out which icons the current player
 * can use. GetPlayerIconList walks _playerIcons in dictionary order and emits one slot per icon. A
 * slot holds the icon id when every requirement passes and -1 otherwise. The list can then go
 * through CheckForNewIcons, which remembers the previous list and reports new positions, and its
 * -1 slots can be stripped.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.syvefen.fra.config
{
	public class PlayerIconConfig
	{
		[JsonProperty("name")] public string Name;
		[JsonProperty("minBuild")] public int MinBuild;
		/// <summary>
		/// A null requirement means no requirement; the same holds for every nullable field here.
		/// </summary>
		[JsonProperty("lvlReq")] public int? LvlReq;
		[JsonProperty("prestigeReq")] public int? PrestigeReq;
		[JsonProperty("achievementReq")] public int? AchievementReq;
		[JsonProperty("itemReq")] public int? ItemReq;
		[JsonProperty("manuallyAdded")] public bool? ManuallyAdded;
	}
	public class PlayerIconConfiguration: ConfigFile
	{
		[JsonProperty("playerIcons")] 
		private Dictionary<int, PlayerIconConfig> _playerIcons;


		public override bool IsValid()
		{
			if (_playerIcons == null)
			{
				return false;
			}

			return base.IsValid();
		}

		public static string Path = "playerIconConfig";

		private List<int> _availibilityList = new List<int>();

		private List<int> CheckForNewIcons(List<int> newlist)
		{
			// The copy is needed because the loop below overwrites already-known ids in newlist
			// with -1, and the unmodified list must be the one stored.
			List<int> newlistBackup = new List<int>();
			newlistBackup.AddRange(newlist.ToArray());
			
			for (int i = 0; i < newlist.Count; i++)
			{
				for (int j = 0; j < _availibilityList.Count; j++)
				{
					if (newlist[i] == _availibilityList[j])
					{
						newlist[i] = -1;
					}
				}
			}

			bool wasEmpty = _availibilityList.Count == 0;
			_availibilityList.Clear();
			_availibilityList.AddRange(newlistBackup.ToArray());

			if (newlist.Count > 0)
			{
				List<int> notifIconIndexList = new List<int>();
				for (int i = 0; i < newlist.Count; i++)
				{
					if (newlist[i] >= 0)
					{
						// Positions are recorded, not ids: with a previous list [5,-1] and a new
						// list [5,7], newlist becomes [-1,7] and index 1 is reported.
						notifIconIndexList.Add(i);
					}
				}
				// The first call, with no remembered list, reports nothing; otherwise every
				// available icon would count as new.
				if(!wasEmpty)
					utils.NotificationIcon.PlayerIconIndexList(notifIconIndexList);
			}
			// The stored list itself is returned, so when onlyVisible later removes the -1 slots,
			// the remembered list changes as well.
			return _availibilityList;
		}

		public List<int> GetPlayerIconList(bool notifyIcons = false, bool onlyVisible = false)
		{
			bool manuallyAdded = true;
			List<int> list = new List<int>();
			var player = model.Storage.Instance.PlayerAccount;
			var currentMinBuild = utils.ApplicationConfig.Instance.GetMinBuild();
			foreach (var key in _playerIcons.Keys)
			{
				var item = _playerIcons[key];
				// The placeholder keeps one slot per icon; it is replaced by the key only when
				// every check passes.
				list.Add(-1);

				bool buildTooLow = currentMinBuild < item.MinBuild;
				if (buildTooLow)
				{
					continue;
				}

				bool playerLevelTooLow = item.LvlReq != null && player.GetLevel() < item.LvlReq;

				if (playerLevelTooLow)
				{
					continue;
				}

				bool playerPrestigeTooLow = item.PrestigeReq != null && player.Prestige < item.PrestigeReq;

				if (playerPrestigeTooLow)
				{
					continue;
				}

				bool missesAchievementReq = item.AchievementReq != null && !player.HasManuallyAddedIcon(key);
				if (missesAchievementReq)
				{
					continue;
				}

				bool missesPlayerItemReq = item.ItemReq != null && !player.IsItemBought((int) item.ItemReq);

				if (missesPlayerItemReq)
				{
					continue;
				}

				// Icons flagged ManuallyAdded true also need the player to have added them; a
				// false or null flag skips this check.
				bool missesPlayerManualRequirement = item.ManuallyAdded == manuallyAdded && !player.HasManuallyAddedIcon(key);
				if (missesPlayerManualRequirement)
				{
					continue;
				}

				list[list.Count - 1] = key;
			}

			if (notifyIcons)
			{
				list = CheckForNewIcons(list);
			}

			if (onlyVisible)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] == -1)
					{
						list.RemoveAt(i);
						i--;
					}
				}
			}

			return list;
		}

		public bool HasConfig( int id )
		{
			if( _playerIcons == null )
			{
				return false;
			}

			return _playerIcons.ContainsKey( id );
		}
	}
}
