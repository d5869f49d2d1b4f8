/*
 * Asks the server to raise the player's prestige and carries no fields.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class PrestigeUpRequest : Request
    {
        public PrestigeUpRequest() : base(FraRequestTypes.Normal.PrestigeUp)
        {
        }
    }
}
