using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Replaces the stored clan details; a null value clears them.
    /// </summary>
    public class GetClanDetailsResponse : Response
    {
        [JsonProperty("a")]
        public ClanDetails Details;

        public GetClanDetailsResponse()
        {
            
        }

        public override void Execute()
        {
            base.Execute();
            Storage.Instance.PlayerAccount.ClanDetails = Details;
        }
    }
}
