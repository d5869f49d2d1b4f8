using System.Collections.Generic;
using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Replaces the whole stored chat backlog, so a null list clears it.
    /// </summary>
    public class GetChatBacklogResponse : Response
    {
        [JsonProperty("a")]
        public List<ClanMessage> Backlog;

        public GetChatBacklogResponse()
        {

        }

        public override void Execute()
        {
            base.Execute();
            Storage.Instance.PlayerAccount.ClanMessageBacklog = Backlog;
        }

        public override void ExecuteFailed()
        {
            base.ExecuteFailed();
        }
    }
}
