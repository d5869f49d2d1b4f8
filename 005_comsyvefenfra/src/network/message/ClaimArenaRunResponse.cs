/*
 * Handles the arena claim reply. The active run is cleared and each reward item id is added to the
 * owned items. A failed claim with ArenaNotClaimable is logged as an error.
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.core.log;

namespace com.syvefen.fra.network.message
{
    public class ClaimArenaRunResponse : com.syvefen.core.network.json.Response
    {
        [JsonProperty("a")]
        public RewardContainer Rewards;

        public override void Execute()
        {
            // Cleared before the null checks, so the run ends locally even when no rewards arrive.
            Storage.Instance.ArenaState.ActiveArenaRun = null;

            if (Rewards != null && Rewards.Items != null)
            {
                foreach (var item in Rewards.Items)
                {
                    Storage.Instance.PlayerAccount.ItemsOwned.Add(item);
                }
            }
        }

        public override void ExecuteFailed()
        {
            if (ErrorCode == ErrorCodes.ArenaNotClaimable)
            {
                Loggers.Game.Error("Could not claim Arena Run");
            }
        }
    }
}
