/*
 * Receives the address, port and mode of an assigned game server. The success and failure handlers
 * do the same thing: when the mode is Arena and a run is present, that run is stored in the shared
 * arena state. So an active arena run reaches the client even when the request fails, and the
 * address, port and party count are not applied here.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class GetGameServerResponse : Response
	{
		[JsonProperty("a")] public string Address;
		[JsonProperty("b")] public int Port;
		[JsonProperty("c")] public GameMode GameMode;
		[JsonProperty("d")] public ArenaRunModel ActiveArenaRun;
		[JsonProperty ("e")] public int PartyMembers;

		public GetGameServerResponse()
		{
		}

		public override void Execute()
		{
            if (GameMode == GameMode.Arena && ActiveArenaRun != null)
            {
                Storage.Instance.ArenaState.ActiveArenaRun = ActiveArenaRun;
            }
		}

		public override void ExecuteFailed()
		{
            if (GameMode == GameMode.Arena && ActiveArenaRun != null)
            {
                Storage.Instance.ArenaState.ActiveArenaRun = ActiveArenaRun;
            }
		}
	}
}
