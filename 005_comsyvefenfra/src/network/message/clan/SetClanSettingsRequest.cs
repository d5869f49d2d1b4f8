using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Updates the clan's open flag and join requirement.
    /// </summary>
    public class SetClanSettingsRequest : Request
    {
        [JsonProperty("a")] public bool Open;

        /// <summary>
        /// Null leaves the requirement unset.
        /// </summary>
        [JsonProperty("b")] public int? Requirement;

        public SetClanSettingsRequest(bool open, int? requirement) : base(FraRequestTypes.Normal
            .SetClanSettings)
        {
            Open = open;
            Requirement = requirement;
        }
    }
}
