/*
 * Handles party-server messages for the main menu. A FIND_GAME pregame state received while in a
 * party unloads the arena-enter scene and loads the finding scene that matches the game mode. A
 * game-server address message is held in a static field. An outfit update is passed to an
 * InspectPowerups object if the loaded scenes contain one.
 */
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.scenes
{
	public class MainMenuPartyNetworking : PartyNetworkListener
	{
		// holds a possible game server type message
		public static PartyServerMessage PrematureGameServerAddress;

		public override void PartyServerCallback(PartyServerMessage message)
		{
			if (message.type == MessageType.SET_PREGAME_STATE)
			{
				// The FIND_GAME state is acted on only while still in a party, and any stored
				// game-server message is dropped first.
				if (PartyModule.Instance.InParty() && message.setPregameStateMessage.pregameState == SetPregameStateMessage.PregameState.FIND_GAME)
				{
					// Any stored address belongs to an earlier search, so it is cleared before a
					// new search starts.
					PrematureGameServerAddress = null;
					ChangeScene.UnloadScene(ChangeScene.LoadableScene.ArenaEnter);
					// Arena mode loads the arena finding scene, and every other mode loads the
					// general one.
					if (PartyModule.Instance.GetGameMode() == GameMode.Arena) 
					{
						ChangeScene.LoadScene(ChangeScene.LoadableScene.findingArena, true);
					}
					else 
					{
						ChangeScene.LoadScene(ChangeScene.LoadableScene.findingGame, true);
					}
				}
				return;
			}
			else if (message.type == MessageType.GAME_SERVER_ADDRESS)
			{
				PrematureGameServerAddress = message;
			}
			else if (message.type == MessageType.UPDATE_OUTFIT)
			{
				InspectPowerups inspectPowerups = UnityEngine.Object.FindObjectOfType<InspectPowerups>();
				// Unity's object-to-bool check skips the forward when no InspectPowerups exists.
				if (inspectPowerups) {
					inspectPowerups.OnPlayerUpdatedOutfit(message.outfitUpdate.playerId, message.outfitUpdate.powerups);
				}
			}
		}
		
		public override void OnDisconnected()
		{

		}
		
	}
}
