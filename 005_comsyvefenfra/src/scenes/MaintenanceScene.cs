/*
 * On start, closes every network link: the game server, if its spawned object carries a
 * GameServerModule, then the party, then the social server. It then shows any text the servers
 * supplied.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.syvefen.fra.model;
using com.syvefen.core.log;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.network.partyserver;

namespace com.syvefen.fra.scenes
{
	public class MaintenanceScene : MonoBehaviour {

		public Text InfoText;

		/// <summary>
		/// These fields are static, so they can be set before this scene loads. A null or empty
		/// value leaves the Text's scene content in place.
		/// </summary>
		public static string textFromServers = null;
		public static long timeFromServers = 0;
		public static int BannedTimeLeft = 0;

		void Start()
		{
			GameObject gameServerNetworking = GameObject.Find("GameServerNetworking(Clone)");
			if (gameServerNetworking != null) {
				GameServerModule gameServer = gameServerNetworking.GetComponent<GameServerModule>();
				if (gameServer != null) {
					gameServer.Disconnect();
				}
			}
			PartyModule.Instance.LeaveParty();
			// Reconnect is switched off before disconnecting, so the social server stays down.
			SocialServer.Instance.SetShouldReconnect(false);
			SocialServer.Instance.Disconnect();

			if (!String.IsNullOrEmpty(textFromServers))
			{
				InfoText.text = textFromServers;
			}

			if (timeFromServers > 0)
			{
			}
		}
	}
}
