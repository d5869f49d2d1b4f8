/*
 * Applies the server's answer to claiming a free-currency offer. On success the offer id is
 * recorded as completed and any non-empty reward is granted to the account. On failure, only the
 * already-claimed error code shows a single-button dialogue.
 */
using com.syvefen.core.network.entrypoint;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;
using com.syvefen.fra.ui;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class ClaimEarnCurrencyResponse : Response
	{
		[JsonProperty("a")] public int EarnCurrencyId;
		[JsonProperty("b")] public RewardContainer RewardContainer;

        public ClaimEarnCurrencyResponse()
		{
		}

        public override void Execute()
        {
            base.Execute();
            // The id is recorded before the reward check, so it is marked complete even when the
            // container is null or holds no reward.
            Storage.Instance.PlayerAccount.FreeGemsComplete.Add(EarnCurrencyId);

            if (RewardContainer != null && RewardContainer.ContainsReward())
            {
                Storage.Instance.PlayerAccount.GiveReward(RewardContainer);
            }
        }

		public override void ExecuteFailed()
		{
			base.ExecuteFailed ();

			if (ErrorCode == SocialServerErrorCodes.EarnCoinsAlreadyClaimed) {

				ModalDialogue.CreateForceYes ("Already Claimed", "This action has already been performed and rewarded");
			}
		}
	}
}
