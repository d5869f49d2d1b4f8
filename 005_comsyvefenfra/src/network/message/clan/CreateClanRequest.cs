using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Asks the server to create a clan with the given name, emblem and join rules.
    /// </summary>
    public class CreateClanRequest : Request
    {
        [JsonProperty("n")] public string Name;

        [JsonProperty("e")] public Emblem Emblem;

        [JsonProperty("o")] public bool Open;

        /// <summary>
        /// Null leaves the league requirement unset.
        /// </summary>
        [JsonProperty("p")] public int? LeagueRequiredToJoin;

        public CreateClanRequest(string name, Emblem emblem, bool open, int? leagueRequiredToJoin) : base(FraRequestTypes
            .Normal.CreateClan)
        {
            Name = name;
            Emblem = emblem;
            Open = open;
            LeagueRequiredToJoin = leagueRequiredToJoin;
        }
    }
}
