/*
 * Applies a claimed consecutive-login reward. Execute sets the login count to the server's day,
 * marks the current login as claimed, and grants the soft currency, spin and gem amounts through
 * GiveReward. Failures are logged together with their error code.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class ClaimConsecutiveLoginResponse : Response
    {
        [JsonProperty("d")]
        public int Day;
        
        [JsonProperty("c")]
        public int SoftCurrencyReward;
        
        [JsonProperty("s")]
        public int SpinReward;
        
        [JsonProperty("g")]
        public int GiftReward;
        
        [JsonProperty("h")]
        public int GemReward;
        
        public ClaimConsecutiveLoginResponse() : base()
        {
            //  De-serialised
        }

        public override void Execute()
        {
            // The count is set to the claimed day rather than incremented, so a Day of 5 sets it
            // to 5 whatever it was before.
            Storage.Instance.PlayerAccount.ConsecutiveLoginCount = Day;
            if (Storage.Instance.PlayerAccount.CurrentConsecutiveLogin != null)
            {
                Storage.Instance.PlayerAccount.CurrentConsecutiveLogin.Claimed = 1;
            }
            else
            {
                // When no current login record exists, a new one is created so that the claimed
                // state is still stored.
                Storage.Instance.PlayerAccount.CurrentConsecutiveLogin = new ConsecutiveLogin
                {
                    Claimed = 1
                };
            }
            
            // The three amounts are bundled into one RewardContainer and handed to GiveReward in a
            // single call.
            RewardContainer reward = new RewardContainer()
            {
                SoftCurrencyReward = SoftCurrencyReward,
                SpinReward = SpinReward,
                HardCurrencyReward = GemReward
            };
            Storage.Instance.PlayerAccount.GiveReward(reward);
        }

        public override void ExecuteFailed()
        {
            Loggers.Game.Error("Could not claim Consecutive login " +ErrorCode);
        }
    }
}
