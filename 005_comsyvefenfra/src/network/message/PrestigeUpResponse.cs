/*
 * Applies a prestige increase returned by the server. The new prestige, level and experience are
 * written to the player account in that order.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class PrestigeUpResponse : Response
    {
        [JsonProperty("a")] public int NewPrestige;
        [JsonProperty("b")] public int NewLevel;
        [JsonProperty("c")] public int NewExperience;

		public PrestigeUpResponse()
		{

		}

        public override void Execute()
        {
            Storage fraStorage = Storage.Instance;
            fraStorage.PlayerAccount.Prestige = NewPrestige;
            fraStorage.PlayerAccount.SetLevel(NewLevel);
            fraStorage.PlayerAccount.SetExperience(NewExperience);

            Loggers.NetworkSocial.Info("Got Prestige up success! TODO: animation");

            // The refresh runs last so the player info display reads all three updated values.
            PlayerInfoHandler.Instance.Refresh();
        }
    }
}
