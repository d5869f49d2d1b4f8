/*
 * Applies a claimed gift. A positive item id is added to the owned items and the gift is removed
 * from both the avatar and accessory gift lists. The reward is shown with the sender's name when
 * the store config knows the item. A ClaimGiftNoItemAvailable failure shows a dialog.
 */
using Newtonsoft.Json;
using com.syvefen.core.network.entrypoint;
using com.syvefen.fra.model;
using com.syvefen.fra.config;
using com.syvefen.fra.scenes.arena;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;

namespace com.syvefen.fra.network.message
{
    public class ClaimGiftResponse : com.syvefen.core.network.json.Response
    {

        [JsonProperty("a")]
        public int ItemId;

        [JsonProperty("b")]
        public string GiftId;


        public override void Execute()
        {
            // A non-positive item id returns at once, which leaves the gift in its list and shows
            // nothing.
            if (ItemId <= 0)
            {
                return;
            }
            if (!Storage.Instance.PlayerAccount.IsItemBought(ItemId))
            {
                Storage.Instance.PlayerAccount.ItemsOwned.Add(ItemId);
            }
            // Looked up before removal so the sender's name is still available; a missing gift
            // leaves the name null.
            GiftModel gift = Storage.Instance.PlayerAccount.GetGiftById(this.GiftId);

            string friendsUsername = null;

            if (gift != null)
            {
                friendsUsername = gift.FriendUsername;
            }

            if (this.GiftId != null)
            {
                // The id is removed from both lists, so the gift is cleared from whichever list
                // holds it.
                Storage.Instance.PlayerAccount.AvatarGifts.RemoveGiftWithId(this.GiftId);
                Storage.Instance.PlayerAccount.AccessoryGifts.RemoveGiftWithId(this.GiftId);
            }

            ShopProduct product = Config.Instance.StoreConfig.GetProduct(this.ItemId);
            if (product != null)
            {
                // -1 is passed as the original gift id here, whereas the crate path passes the
                // crate's stored GiftId.
                ItemRewards.ShowItemReward(this.ItemId, -1, friendsUsername);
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

        public override void ExecuteFailed()
        {
            if (ErrorCode == SocialServerErrorCodes.ClaimGiftNoItemAvailable)
            {
                ModalDialogue.CreateForceYes("Cannot Open", "No items left to gift. Try again when there is new items available");
            }
        }
    }
}
