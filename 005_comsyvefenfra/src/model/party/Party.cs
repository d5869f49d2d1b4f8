/*
 * Keeps the client's view of a party lobby: where its server is, its id, its mode, custom match
 * options and the list of players. The player list is the same List passed to the constructor, and
 * Players returns it directly, so outside code and this class see and change one list. Lookups by
 * player id scan from the end of the list.
 */
using System.Collections.Generic;
using com.syvefen.fra.network.partyserver;

namespace com.syvefen.fra.model.party
{
	public class Party
	{
		public string partyServerAddress = null;
		public string partyId = null;
		public bool InArena = false;
		public GameMode GameMode;
		public CustomGameSettings CustomGameSettings = new CustomGameSettings();
		private List<PlayerLobbyState> players = null;

		public Party(string address, string partyId, List<PlayerLobbyState> players) {
			this.partyServerAddress = address;
			this.partyId = partyId;
			this.players = players;
		}

		public void AddPlayer(PlayerLobbyState player) {
			players.Add(player);
		}

		/// <summary>
		/// Removes only the last entry with a matching id and reports whether one was found;
		/// duplicates added through AddPlayer would need repeated calls.
		/// </summary>
		public bool RemovePlayer(string playerId) {
			for (int i = players.Count - 1; i >= 0; --i) {
				PlayerLobbyState p = players[i];
				if (p.playerId.Equals(playerId)) {
					players.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public int Count() {
			return players.Count;
		}

		public PlayerLobbyState GetPlayer(int index) {
			return players[index];
		}

		public PlayerLobbyState GetPlayer(string playerId) {
			for (int i = players.Count - 1; i >= 0; --i) {
				PlayerLobbyState p = players[i];
				// Every entry must have a non-null playerId, since Equals is called on it.
				if (p.playerId.Equals(playerId))
				{
					return players[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Copies the values into the player's existing outfit and powerup lists rather than
		/// storing the passed lists; unknown ids are ignored.
		/// </summary>
		public void SetOutfitData(string playerId, List<int> outfit, List<int> powerups, int icon) {
			PlayerLobbyState player = GetPlayer(playerId);
			if (player != null) {
				player.outfit.Clear();
				player.outfit.AddRange(outfit);
				player.powerups.Clear();
				player.powerups.AddRange(powerups);
				player.icon = icon;
			}
		}

		public int GetPlayerIndex(string playerId) {
			for (int i = players.Count - 1; i >= 0; --i) {
				PlayerLobbyState p = players[i];
				if (p.playerId.Equals(playerId)) {
					return i;
				}
			}
			return -1;
		}

		public List<PlayerLobbyState> Players() {
			return players;
		}

		public void ToggleBotsEnabled() {
			this.CustomGameSettings.BotsEnabled = !this.CustomGameSettings.BotsEnabled;
		}

		public void SetCustomGameMap(int mapId) {
			this.CustomGameSettings.CustomMapId = mapId;
		}

		public void ResetArenaLobby() {
			for (int i = players.Count - 1; i >= 0; --i) {
				players[i].arenaReadyToPlay = false;
			}
		}
	}
}
