/*
 * Chooses, on each OnUpdate call, between the solo play button and the party play panel, and fills
 * their labels with the game mode's display name. Outside a party the mode comes from stored
 * settings. In a party it comes from the party: the leader gets the normal button, and other
 * members get the party panel with its mode, effect and info texts.
 */
namespace com.syvefen.fra.ui
{
	using System.Collections.Generic;
	using com.syvefen.fra.config;
	using com.syvefen.fra.model;
	using com.syvefen.fra.model.party;
	using com.syvefen.fra.network.partyserver;
	using UnityEngine;
	using UnityEngine.UI;

	public class PlayButtonHandler : MonoBehaviour
	{
		public GameObject PlayButtonObject;
		public GameObject PartyPlayObject;

		public void OnUpdate()
		{
			if (PartyModule.Instance.InParty())
			{
				DrawInPartyPlayButton();
			}
			else
			{
				DrawDefaultButton();
			}
		}

		private void DrawDefaultButton()
		{
			PlayButtonObject.SetActive(true);
			PartyPlayObject.SetActive(false);

			string playModeNameString = GameModes.GetDisplayName(Storage.Instance.GameStateData.Settings.CurrentGameMode);
			SetTextOnPlayButton(PlayButtonObject, "PlayButton/PlayModeText", playModeNameString);
		}

		private void DrawInPartyPlayButton()
		{
			PartyModule partyModule = PartyModule.Instance;
			bool isLeader = partyModule.IsPartyLeader();

			Party party = partyModule.GetParty();
			string playModeNameString = GameModes.GetDisplayName(party.GameMode);

			if (isLeader)
			{
				PlayButtonObject.SetActive(true);
				SetTextOnPlayButton(PlayButtonObject, "PlayButton/PlayModeText", playModeNameString);

				PartyPlayObject.SetActive(false);
			}
			else
			{
				PlayButtonObject.SetActive(false);
				PartyPlayObject.SetActive(true);
				SetTextOnPlayButton(PartyPlayObject, "PlayModeText", playModeNameString);
				SetTextOnPlayButton(PartyPlayObject, "PlayModeEffect", playModeNameString);

				// If Custom is playMode, we have to display the map name aswell
				if (party.GameMode == GameMode.Custom)
				{
					// Fallback when the map config has no entry for the party's map id. For
					// example, id 7 with only ids 1 to 5 configured shows RANDOM.
					string customMapName = "RANDOM";
					Dictionary<int, MapConfiguration.MapData> maps = Config.Instance.MapConfig.maps;
					int mapId = party.CustomGameSettings.CustomMapId;
					if (maps != null && maps.ContainsKey(mapId))
					{
						customMapName = maps[mapId].title;
					}

					SetTextOnPlayButton(PartyPlayObject, "PlayInfo", customMapName);
				}
				else
				{
					SetTextOnPlayButton(PartyPlayObject, "PlayInfo", string.Empty);
				}
			}
		}

		private void SetTextOnPlayButton(GameObject obj, string buttonPath, string text)
		{
			// buttonPath is relative to obj. A missing child makes Find return null, and this line
			// then throws.
			obj.transform.Find(buttonPath).GetComponent<Text>().text = text;
		}
	}
}
