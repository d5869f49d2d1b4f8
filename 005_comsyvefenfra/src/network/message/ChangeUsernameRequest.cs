/*
 * Builds a ChangeUsername request that carries the requested name under JSON key "a".
 */
using Newtonsoft.Json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message
{
    public class ChangeUsernameRequest : com.syvefen.core.network.json.Request
    {
        [JsonProperty("a")]
        public string NewUsername;

        public ChangeUsernameRequest(string newUsername)
            : base(FraRequestTypes.Normal.ChangeUsername)
        {
            this.NewUsername = newUsername;
        }
    }
}
