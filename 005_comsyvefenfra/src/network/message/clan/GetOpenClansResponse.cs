using System.Collections.Generic;
using Newtonsoft.Json;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Only logs the open clans it receives; no account state changes.
    /// </summary>
    public class GetOpenClansResponse : Response
    {
        [JsonProperty("a")] public List<OpenClanState> OpenClans;

        public GetOpenClansResponse()
        {}

        public override void Execute()
        {
            Loggers.Clan.Info("Got open clans {0}", OpenClans);
        }
    }
}
