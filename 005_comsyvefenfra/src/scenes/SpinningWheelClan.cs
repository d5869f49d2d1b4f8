/*
 * Clan-challenge version of the spinning wheel. On Awake it reads the tier waiting to be claimed
 * and shows that tier's piece and number. It also resizes the wheel's last outer slot to the
 * piece's size and scales every slot value and payout by 1.25 for each tier above 1. Start then
 * clears the pending tier. A spin queues a clan-spin request when the social server is connected;
 * the success or error callback applies the result or shows a dialogue, and both leave zero spins.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.core.log;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Response = com.syvefen.core.network.json.Response;
using Random = UnityEngine.Random;

namespace com.syvefen.fra.scenes
{
    public class SpinningWheelClan : SpinningWheel
    {
        public GameObject ClanPiece;
        public Text TierText;

        /// <summary>
        /// Indexed by tier minus one, like ClanPieceSizes, so both need at least as many entries as
        /// the highest tier that can be claimed.
        /// </summary>
        public List<Sprite> ClanPieces = new List<Sprite>();
        public List<float> ClanPieceSizes = new List<float>();
        /// <summary>
        /// Reported to the base wheel through GetNumSpins, and set to 0 after any reply to the
        /// clan-spin request and when offline.
        /// </summary>
        public int ClanSpins = 1;

        protected override void Awake()
        {
            // Runs before base.Awake so the tier-adjusted slot sizes, values and payouts are
            // already in the inherited lists when the base setup runs.
            ApplyClanPiece();
            base.Awake();
        }

        protected override void Start()
        {
            if (Storage.Instance.PlayerAccount.ClanDetails != null) {
                // Cleared only after Awake has read it, so the pending tier is used once by
                // opening this wheel.
                Storage.Instance.PlayerAccount.ClanDetails.ClanChallengeTierToClaim = 0;
            }
            base.Start();
        }

        protected override int GetNumSpins()
        {
            return ClanSpins;
        }

        private void ApplyClanPiece()
        {
            int tier = 0;
            if (Storage.Instance.PlayerAccount.ClanDetails != null) {
                tier = Storage.Instance.PlayerAccount.ClanDetails.ClanChallengeTierToClaim;
            }
            // Both invalid cases log an error and fall back to tier 1 rather than failing, so
            // ClanPieces needs at least one entry.
            if (tier <= 0) {
                Debug.LogError("Invalid Clan Tier for SpinningWheelClan  TIER:" + tier);
                tier = 1;
            }
            if (tier > ClanPieces.Count) {
                // Trying to claim higher than previously seen or processed tier
                Debug.LogError("Not enough Tier Clan Pieces set SpinningWheelClan  TIER:" + tier);
                tier = 1;
            }
            ClanPiece.GetComponent<Image>().sprite = ClanPieces[tier-1];
            AdjustTierSlotSizes(tier);
            ApplyTierText(tier);
            ApplyPrizeMultiply(tier);

        }

        private void ApplyPrizeMultiply(int tier)
        {
            float multiply = (float)System.Math.Pow(1.25f, tier-1);

            for (int i = 0; i < SlotsValues.Count; i++) {
                float v = float.Parse(SlotsValues[i]);
                v = v * multiply;

                // Dividing by 10, casting to int and multiplying back truncates to a multiple of
                // ten. With tier 3 the factor is 1.25^2 = 1.5625, so 100 becomes 156.25 and is
                // stored as 150.
                SlotsValues[i] = ((int)(v/10) * 10).ToString();
            }

            for (int i = 0; i < SlotPayout.Count; i++) {
                float v = float.Parse(SlotPayout[i]);
                v = v * multiply;

                // Payouts get the same scaling and truncation, but the result goes through the
                // large-number formatter instead of plain ToString.
                SlotPayout[i] = LargeNumberFormatter.FormatLargeNumberSpinningWheel((int)(v / 10) * 10);
            }
        }

        private void ApplyTierText(int tier)
        {
            if (TierText) {
                TierText.text = tier.ToString();
            }
        }

        private void AdjustTierSlotSizes(int tier)
        {
            // The last outer slot becomes the tier's piece and takes its configured size, and the
            // second-to-last slot absorbs the difference so all outer slots still add up to 360.
            // For example, [90, 90, 90, 90] with a piece size of 60 leaves 30, giving [90, 90,
            // 120, 60]. This needs at least two outer slots.
            OuterSlotSizes[OuterSlotSizes.Count - 1] = ClanPieceSizes[tier - 1];

            float sum = 360;
            for (int i = 0; i < OuterSlotSizes.Count; i++) {
                sum -= OuterSlotSizes[i];
            }

            OuterSlotSizes[OuterSlotSizes.Count - 2] += sum;
        }

        public override bool SendUseSpinRequest()
        {
            if (SocialServer.Instance.IsConnected())
            {
                // The reply comes back later through SuccessCallback or ErrorCallback, and until
                // then the wheel waits in WAITSERVERRESPONSE.
                SocialServer.Instance.QueueRequest(new Request(FraRequestTypes.Normal.UseClanSpin));
                SetSpinState(ESpinState.WAITSERVERRESPONSE);
                return true;
            }
            else
            {
                // Without a connection no request is sent: spins drop to zero, the wheel gets a
                // null result, and false tells the caller nothing was queued.
                ClanSpins = 0;
                ApplySpinResult(null);
                return false;
            }
        }

        public override void SuccessCallback(Response response)
        {
            // Other response types reaching this callback are ignored.
            if (response is UseClanSpinResponse) {
                var castedResponse = (UseClanSpinResponse)response;

                // _reward and _rewardContainer are inherited fields, stored here before
                // ApplySpinResult and UpdateSpinsNumber run.
                _reward = castedResponse.SpinResult;
                _rewardContainer = castedResponse.Reward;

                ApplySpinResult(_reward);
                UpdateSpinsNumber();
                
                ClanSpins = 0;
            }
        }

        public override void ErrorCallback(Response response) {
            if (response is UseClanSpinResponse) {
                int error = response.ErrorCode;
                // Codes 1 to 3 get their own messages, and any other code is shown by number.
                if (error == 1) {
                    ModalDialogue.CreateForceYes("Error", "You are not in a Clan!?", null);
                } else if (error == 2) {
                    ModalDialogue.CreateForceYes("Error", "Nothing to Claim!", null);
                } else if (error == 3) {
                    ModalDialogue.CreateForceYes("Error", "Nothing to Claim.", null);
                } else {
                    ModalDialogue.CreateForceYes("Error", "Something went wront, error code: "+error, null);
                }
                
                SpinError();
                ClanSpins = 0;
            }
        }

    }
}
