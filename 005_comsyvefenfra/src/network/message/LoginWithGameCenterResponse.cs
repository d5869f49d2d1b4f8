/*
 * After a platform login, copies the returned player id and auth token into the shared player
 * account and touches nothing else in it.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class LoginWithGameCenterResponse : Response
	{
		[JsonProperty("p")] public string PlayerId;
		[JsonProperty("a")] public string AuthToken;

		public LoginWithGameCenterResponse()
		{
		}

		public override void Execute()
		{
			var playerAccount = Storage.Instance.PlayerAccount;
			playerAccount.PlayerId = PlayerId;
			playerAccount.AuthToken = AuthToken;
		}
	}
}
