/*
 * After registration, stores the new account's player id, username, numeric username code and auth
 * token in the shared player account. The username and code together make up the name#code tag
 * shown elsewhere in these messages.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message
{
	public class RegisterResponse : Response
	{
		[JsonProperty("p")] public string playerId;
		[JsonProperty("u")] public string username;
		[JsonProperty("t")] public int usernameCode;
		[JsonProperty("a")] public string authToken;

		public RegisterResponse()
		{
		}

		public override void Execute()
		{
			var playerAccount = Storage.Instance.PlayerAccount;
			playerAccount.PlayerId = playerId;
            playerAccount.Username = username;
            playerAccount.AuthToken = authToken;
		    playerAccount.UsernameCode = usernameCode;

		}
	}
}
