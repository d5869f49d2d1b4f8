using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Sends one chat line to the clan; it returns as a clan message.
    /// </summary>
    public class SendClanChatRequest : Request
    {
        [JsonProperty("a")] public string Message;

        public SendClanChatRequest(string message) : base(FraRequestTypes
            .Normal.SendClanChat)
        {
            Message = message;
        }
    }
}
