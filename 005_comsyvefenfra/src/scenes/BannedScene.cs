/*
 * On start, disconnects the game server object if one is found by name, leaves the party, stops
 * the social server reconnecting and disconnects it, then shows how long the account stays banned.
 */
using UnityEngine;
using UnityEngine.UI;

using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.utils;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.network.gameserver;

namespace com.syvefen.fra.scenes
{
	public class BannedScene : MonoBehaviour
	{
		#region PUBLIC
		public Text InfoText;
		#endregion

		#region PUBLIC STATIC
		/// <summary>
		/// Read only in Start, so it must hold the remaining time before this scene starts.
		/// </summary>
		public static int BannedTimeLeft;
		#endregion

		#region Unity Methods
		void Start ()
		{
			// Force leaving game
			GameObject goGSN = GameObject.Find("GameServerNetworking(Clone)");
			if (goGSN)
			{
				GameServerModule gameServer = goGSN.GetComponent<GameServerModule>();

				if (gameServer != null)
				{
					gameServer.Disconnect();
				}
			}

			PartyModule.Instance.LeaveParty();

			SocialServer.Instance.SetShouldReconnect(false);
			SocialServer.Instance.Disconnect ();

			InfoText.text = "YOUR ACCOUNT IS BANNED FOR " + StringUtils.FormatTime(BannedTimeLeft);
		}
		void Update () 
		{
		}
		#endregion 
	}
}
