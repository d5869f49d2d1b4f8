/*
 * Applies a crate claim in one of two ways. If the player already owns the reward, refunded gems
 * are credited; otherwise the item is granted, the crate is removed and the reward is shown with
 * its sender. ExecuteFailed does nothing.
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.fra.config;
using com.syvefen.fra.scenes.arena;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;

namespace com.syvefen.fra.network.message
{
    public class ClaimCrateResponse : com.syvefen.core.network.json.Response
    {

        [JsonProperty("a")]
        public int RewardItemId;

        [JsonProperty("b")]
        public string CrateId;

        [JsonProperty("c")]
        public int GemsRefunded;

        public override void Execute()
        {
            int originalGiftId = -1;
            // The refund path needs no reward item and a positive refund; for example,
            // RewardItemId 0 with GemsRefunded 30 adds 30 gems. A zero item with a zero refund
            // falls through to the reward path.
            if (this.RewardItemId <= 0 && this.GemsRefunded > 0)
            {
                //the player already had this item. Gems have been refunded
                Storage.Instance.PlayerAccount.HardCurrency += this.GemsRefunded;
                Storage.Instance.PlayerAccount.CratesReceived.RemoveGiftWithId(this.CrateId);
                ModalDialogue.CreateForceYes("Gift", "You already have everything! You have been refunded " + this.GemsRefunded + " gems!");
            }
            else
            {
                // IsItemBought stops an id the account already owns from being added again.
                if (!Storage.Instance.PlayerAccount.IsItemBought(this.RewardItemId))
                {
                    Storage.Instance.PlayerAccount.ItemsOwned.Add(RewardItemId);
                }

                // The gift is read before it is removed because its GiftId and FriendUsername are
                // used afterwards, so the crate must still be in CratesReceived at this point.
                GiftModel gift = Storage.Instance.PlayerAccount.CratesReceived.GetGiftWithId(this.CrateId);
                originalGiftId = gift.GiftId;
                Storage.Instance.PlayerAccount.CratesReceived.RemoveGiftWithId(this.CrateId);

                // A null product means this client's store config does not know the item, so the
                // player is told to update instead of seeing the reward.
                ShopProduct product = Config.Instance.StoreConfig.GetProduct(this.RewardItemId);
                if (product != null)
                {
                    ItemRewards.ShowItemReward(this.RewardItemId, originalGiftId, gift.FriendUsername);
                    MainMenu mainMenu = MainMenu.Instance();
                    if (mainMenu != null)
                    {
                        mainMenu.CreatePlayerIconNotification();
                    }
                }
                else
                {
                    ModalDialogue.CreateForceYes("Gift", "Update the app to see what you got!");
                }
            }
        }

        public override void ExecuteFailed()
        {

        }
    }
}
