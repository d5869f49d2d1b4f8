/*
 * Requests a game server for a given mode. The two factory methods fix the mode to quick play or
 * arena. PartyMembers is not assigned anywhere in this class, so it keeps its default of zero
 * unless a caller sets it after construction.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class GetGameServerRequest : Request
    {
        [JsonProperty("a")] public GameMode GameMode;
        [JsonProperty("d")] public int PartyMembers;

        public GetGameServerRequest(GameMode gameMode) : base(FraRequestTypes.Normal.RequestGame)
        {
            GameMode = gameMode;
        }

        public static GetGameServerRequest RequestQuickPlayGame()
        {
            var request = new GetGameServerRequest(GameMode.QuickPlay);
            return request;
        }

        public static GetGameServerRequest RequestArenaGame()
        {
            var request = new GetGameServerRequest(GameMode.Arena);
            return request;
        }
    }
}
