using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Sets the clan message of the day text.
    /// </summary>
    public class SetClanMotdRequest : Request
    {
        [JsonProperty("a")] public string NewMotd;

        public SetClanMotdRequest(string newMotd) : base(FraRequestTypes.Normal.SetClanMotd)
        {
            NewMotd = newMotd;
        }
    }
}
