using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

/**
 * 
 * Developer-only
 * 
 **/

namespace com.syvefen.fra.network.message.dev
{
    /// <summary>
    /// Developer request that grants level, prestige, currencies and an item and ends onboarding.
    /// </summary>
    public class SkipOnboardingRequest : Request
    {
        [JsonProperty("a")] public int DeltaLevel;

        [JsonProperty("b")] public int DeltaPrestige;

        [JsonProperty("c")] public int AddSoftCurrency;

        [JsonProperty("d")] public int AddHardCurrency;

        [JsonProperty("e")] public int ItemToGive;

        [JsonProperty("p")] public string PlayerId;

        [JsonProperty("t")] public string PlayerToken;

        /// <summary>
        /// Sent on the secure channel with the player id and auth token from the stored account,
        /// which must already exist.
        /// </summary>
        public SkipOnboardingRequest() : base(FraRequestTypes.Secure.SkipOnboarding)
        {
            PlayerId = Storage.Instance.PlayerAccount.PlayerId;
            PlayerToken = Storage.Instance.PlayerAccount.AuthToken;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the id and token are always set.
        /// </summary>
        public SkipOnboardingRequest(int addSoft, int addHard, int deltaLevel, int deltaPrestige, int itemToGive) : this()
        {
            DeltaLevel = deltaLevel;
            DeltaPrestige = deltaPrestige;
            AddSoftCurrency = addSoft;
            AddHardCurrency = addHard;
            ItemToGive = itemToGive;
        }
    }
}
