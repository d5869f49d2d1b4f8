/*
 * Builds the ReportPlayer request. It names the reported player, the game id, the reason and the
 * game mode, and sends the ReportReasons enum as its integer value under key "r".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class ReportPlayerRequest : Request
    {
        [JsonProperty("t")]
        public string TargetPlayerId;
        
        [JsonProperty("g")]
        public int GameId;
        
        [JsonProperty("r")]
        public int Reason;

        [JsonProperty("a")]
        public GameMode GameMode;

        public ReportPlayerRequest(string playerId, int gameId, ReportReasons reason, GameMode gameMode) : base(
            FraRequestTypes.Normal.ReportPlayer)
        {
            // The constructor's playerId is the player being reported, not the sender. It is
            // written under key "t".
            TargetPlayerId = playerId;
            GameId = gameId;
            Reason = (int)reason;
            GameMode = gameMode;
        }
    }
}
