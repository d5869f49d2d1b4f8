/*
 * Logs the received party server address and passes it directly to PartyModule.CreateParty on the
 * shared party module.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.partyserver;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class GetPartyServerResponse : Response
	{
		[JsonProperty("a")] public string serverAddress;

		public GetPartyServerResponse()
		{
		}

		public override void Execute()
		{
			Loggers.Party.Debug("Received Party server address: {0}", serverAddress);

			PartyModule.Instance.CreateParty(serverAddress);
		}
	}
}
