/*
 * Stores the server's remaining bonus XP time on the account, replacing the local value.
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.network.message
{
    public class ClaimXpBonusVideoResponse : com.syvefen.core.network.json.Response
    {

        [JsonProperty("a")]
        public int XpBonusTimeRemaining;

        public override void Execute()
        {
            Storage.Instance.PlayerAccount.BonusXpTimeLeft = this.XpBonusTimeRemaining;
        }
    }
}
