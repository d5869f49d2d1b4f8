/*
 * Tests the shop, economy and arena-entry flows. Each test signs a player in, then either sends a
 * request directly or calls the screen method the client would call, and waits for the typed reply
 * with Reply<T>. Assertions usually look at both sides: the client's
 * Storage.Instance.PlayerAccount and the server's Account record, whose fields the tests change
 * only inside _store.Lock. Screen<T> builds components on inactive objects, Settle waits out
 * earlier replies with a heartbeat, and JoinClan and AdsHere set up the clan and the ads handler
 * that some tests need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.syvefen.core.network.json;
using com.syvefen.fra.ads;
using com.syvefen.fra.config;
using com.syvefen.fra.iap;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.arena;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.network.message.iap;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using com.syvefen.fra.scenes.arena;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.ui;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Clan = Servers.Clan;
using Currency = com.syvefen.fra.config.Product.ECurrency;
using StandInStore = UnityEngine.Purchasing.StandInStore;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The shop, economy and arena-entry jobs through the client's request and response classes and the methods
    /// its screens call, against the entry-point stand-in.
    /// </summary>
    public class ShopJobsTests : SocialTestBase
    {
        /// <summary>A screen's component on an inactive object, so none of its scene messages run.</summary>
        T Screen<T>() where T : Component
        {
            // The object is deactivated before AddComponent, so the new component's Awake,
            // OnEnable and Start do not run. Parenting it under _globals means destroying _globals
            // destroys it too.
            var screen = new GameObject(typeof(T).Name);
            screen.SetActive(false);
            screen.transform.SetParent(_globals.transform);
            return screen.AddComponent<T>();
        }

        /// <summary>Waits until every earlier reply is handled: the server answers a connection in order.</summary>
        void Settle()
        {
            // Clearing first discards replies already collected, so the wait below ends on this
            // heartbeat's own answer. Because replies arrive in order, every request sent earlier
            // has been answered by then.
            _replies.Clear();
            SocialServer.Instance.SendRequest(new HeartbeatRequest());
            Reply<HeartbeatResponse>();
        }

        void JoinClan(Account a)
        {
            // The clan id is built from the player id, so each account gets its own clan. Both
            // callers already hold _store.Lock when they call this.
            var clan = new Clan { Id = "clan-" + a.PlayerId, Name = "Wheelers", Tag = "WHEE", Emblem = new Emblem() };
            clan.Members[a.PlayerId] = ClanRank.Leader;
            _store.Clans[clan.Id] = clan;
            a.ClanId = clan.Id;
        }

        [Fact]
        public void BuyingAnOutfitSlotAddsAnOutfitOnBothSides()
        {
            Account account = SignIn("Dresser");
            // Picks the first outfit slot that is neither pre-owned nor gated by prestige, so only
            // level and price decide whether it can be bought.
            ShopProduct slot = Config.Instance.StoreConfig.outfitSlots.Values.First(p => !p.IsPreOwned() && p.GetPrestige() == 0);
            // Level and gems are set to exactly the slot's level and price, so a successful
            // purchase leaves 0 gems, which the hard-currency check below confirms.
            lock (_store.Lock) { account.Level = slot.GetLvl(); account.Gems = slot.GetPrice(); }
            // As LoadingAssets fills it once the player is logged in.
            Shop.OutfitSlots = Config.Instance.StoreConfig.outfitSlots;

            SocialServer.Instance.SendRequest(new PurchaseItemRequest(slot.ItemId));
            Assert.Equal(0, Reply<PurchaseItemResponse>().ErrorCode);
            // The outfit count reaches 2 both in the client's list and in the server's outfit
            // parts.
            Assert.Equal(2, Storage.Instance.PlayerAccount.Outfits.Count);
            Assert.Equal(2, account.OutfitParts.Count);
            Assert.Equal(0, Storage.Instance.PlayerAccount.HardCurrency);

            // Every slot holds an outfit now, so no other can be made.
            SocialServer.Instance.SendRequest(new CreateOutfitRequest(Storage.Instance.PlayerAccount.Outfits[0]));
            // Creating another outfit once every slot is filled is refused with error 73.
            Assert.Equal(73, Reply<CreateOutfitResponse>().ErrorCode);
        }

        [Fact]
        public void OutfitIsChangedChosenAndRandomized()
        {
            Account account = SignIn("Stylist");
            lock (_store.Lock)
            {
                // Item 3001 is made owned so the hat change can succeed. The second outfit gets
                // new list copies, so editing one outfit's parts does not change the other's.
                account.Items.Add(3001);
                account.OutfitParts.Add(new List<int>(account.OutfitParts[0]));
                account.OutfitPowerups.Add(new List<int>(account.OutfitPowerups[0]));
            }
            Outfit outfit = Storage.Instance.PlayerAccount.Outfits[0];
            // The client's outfit object is changed and then sent. The server's copy is checked
            // separately at the Hat index of its part list.
            outfit.Hat = 3001;
            SocialServer.Instance.SendRequest(new ChangeOutfitRequest(0, outfit));
            Assert.Equal(3001, Reply<ChangeOutfitResponse>().NewOutfit.Hat);
            Assert.Equal(3001, account.OutfitParts[0][(int)AccessoriesIndecies.Hat]);

            // A glasses item the account does not own: the change is refused with 73, and the
            // server's Glasses part stays 0.
            outfit.Glasses = 4001;
            SocialServer.Instance.SendRequest(new ChangeOutfitRequest(0, outfit));
            Assert.Equal(73, Reply<ChangeOutfitResponse>().ErrorCode);
            Assert.Equal(0, account.OutfitParts[0][(int)AccessoriesIndecies.Glasses]);

            SocialServer.Instance.SendRequest(new ChooseOutfitRequest(1));
            Assert.Equal(1, Reply<ChooseOutfitResponse>().IndexChoosed);
            Assert.Equal(1, account.SelectedOutfit);

            // ToggleRandom sets the client flag at once, but the server's flag changes only after
            // its request is handled, hence the Until.
            Screen<OutfitsPanel>().ToggleRandom(true);
            Assert.True(Storage.Instance.PlayerAccount.RandomOutfit);
            Until(() => account.RandomOutfit);
        }

        [Theory]
        [InlineData(3001, 0, 0)]   // a hat, priced in coins
        [InlineData(2001, 0, 0)]   // a skin, priced in gems
        [InlineData(3002, -1, 61)] // a coin short
        [InlineData(2001, -1, 24)] // a gem short
        [InlineData(2002, 0, 73)]  // a skin whose avatar is not owned
        [InlineData(1002, 0, 73)]  // an avatar above the player's level
        [InlineData(1006, 0, 25)]  // owned already
        public void PurchaseTakesThePriceOrIsRefused(int itemId, int overPrice, int error)
        {
            Account account = SignIn("Shopper");
            // Coins and gems both receive the same amount. Whichever currency the item is priced
            // in, a -1 row leaves exactly one short.
            int money = Config.Instance.StoreConfig.GetProduct(itemId).GetPrice() + overPrice;
            lock (_store.Lock) account.Coins = account.Gems = money;

            SocialServer.Instance.SendRequest(new PurchaseItemRequest(itemId));
            Assert.Equal(error, Reply<PurchaseItemResponse>().ErrorCode);
            // The price is taken once, in the item's own currency.
            Assert.Equal(error == 0 ? money : 2 * money, account.Coins + account.Gems);
            // The row for an already-owned item still finds the item owned, since it was owned
            // before the request.
            Assert.Equal(error == 0 || error == 25, Storage.Instance.PlayerAccount.ItemsOwned.Contains(itemId));
        }

        [Fact]
        public void TopUpPaysTheMissingCoinsWithGems()
        {
            Account account = SignIn("Topper");
            ShopProduct hat = Config.Instance.StoreConfig.GetProduct(3001);
            PlayerAccount player = Storage.Instance.PlayerAccount;
            // Client and server balances get the same values: coins 150 below the hat's price, and
            // 5 gems.
            lock (_store.Lock) { player.SoftCurrency = account.Coins = hat.GetPrice() - 150; player.HardCurrency = account.Gems = 5; }

            // The buy button's check opens the top-up with the shortfall; agreeing buys with coins and gems.
            Assert.False(Screen<Shop>().HandleTopup(hat));
            Screen<ShopTopup>().ClickAgree();
            PurchaseItemResponse bought = Reply<PurchaseItemResponse>();
            // The 150 missing coins cost 2 gems here, leaving 3 of the 5 and no coins at all.
            Assert.Equal(2, bought.CurrencySpent[Currency.GEMS]);
            Assert.Equal(0, player.SoftCurrency);
            Assert.Equal(3, player.HardCurrency);
            Assert.Contains(3001, account.Items);
        }

        [Fact]
        public void CrateBoughtForSelfIsCountedAndClaimed()
        {
            Account account = SignIn("Opener");
            ShopProduct crate = Config.Instance.StoreConfig.crates.Values.First();
            GiftContainer crates = Storage.Instance.PlayerAccount.CratesReceived;
            lock (_store.Lock) account.Gems = crate.GetPrice();
            // The buyer's own player id is the recipient, so the crate lands in this player's
            // received crates.
            SocialServer.Instance.SendRequest(new PurchaseCrateRequest(crate.ItemId, account.PlayerId));
            Assert.Equal(0, Reply<PurchaseCrateResponse>().ErrorCode);
            Assert.Equal(0, Storage.Instance.PlayerAccount.HardCurrency);

            // Single also checks that exactly one crate arrived, and its id is what the claim
            // refers to.
            SocialServer.Instance.SendRequest(new ClaimCrateRequest(crates.GiftsReceived.Single().Id));
            int item = Reply<ClaimCrateResponse>().RewardItemId;
            // The reward must be one of the crate's configured contents.
            Assert.Contains(item, crate.GetCrate().contents);
            Assert.Contains(item, Storage.Instance.PlayerAccount.ItemsOwned);
            Assert.Empty(crates.GiftsReceived);
            Assert.Empty(account.Gifts);

            // The crate's info button opens the crate screen, which asks how much of it each player owns.
            Shop.Products = Config.Instance.StoreConfig.All;
            Shop.Instance = Screen<Shop>();
            Shop.Instance.GiftOverlay = Shop.Instance.gameObject.AddComponent<GiftFriendOverlay>();
            InfoButton button = Fill(Screen<InfoButton>());
            button.ApplyName(crate.ItemId);
            button.ButtonOnClick();
            // The crate screen is built inactive and filled, then activated, so its start-up runs
            // with its references already set.
            var screen = new GameObject("CrateInfo");
            screen.SetActive(false);
            ShopCrateInfo info = Fill(screen.AddComponent<ShopCrateInfo>());
            screen.SetActive(true);
            // The ownership counts arrive in a reply after activation, so the test waits for them
            // rather than reading them at once.
            Until(() => info.CrateItemsOwned != null);
            Assert.Equal(crate.GetText().ToUpper(), info.Info.text);
            // The player owns 1 item from this crate: the one just claimed.
            Assert.Equal(1, info.CrateItemsOwned[account.PlayerId]);
            Object.Destroy(screen);
            Shop.Instance = null;
        }

        [Fact]
        public void CrateOfOwnedItemsRefundsItsGems()
        {
            Account account = SignIn("Collector");
            ShopProduct crate = Config.Instance.StoreConfig.crates.Values.First();
            // The account already owns every item the crate can hold and has exactly its price in
            // gems.
            lock (_store.Lock) { account.Items.UnionWith(crate.GetCrate().contents); account.Gems = crate.GetPrice(); }
            SocialServer.Instance.SendRequest(new PurchaseCrateRequest(crate.ItemId, account.PlayerId));
            Reply<PurchaseCrateResponse>();

            SocialServer.Instance.SendRequest(new ClaimCrateRequest(Storage.Instance.PlayerAccount.CratesReceived.GiftsReceived.Single().Id));
            // The client adds the refund itself (then tells the player in a dialog).
            Until(() => Storage.Instance.PlayerAccount.HardCurrency == crate.GetPrice());
            Assert.Equal(crate.GetPrice(), account.Gems);
            Assert.Empty(Storage.Instance.PlayerAccount.CratesReceived.GiftsReceived);
        }

        [Fact]
        public void GiftBoughtAndSentByAFriendArrivesAndIsClaimed()
        {
            Account me = SignIn("Taker");
            // A second account with 100 gems, so its balance after buying can be checked against
            // the gift's price.
            var friend = new Account { PlayerId = "giver", AuthToken = "token", Username = "Giver", UsernameCode = 1000, Gems = 100 };
            int giftId = Config.Instance.StoreConfig.boosts.Keys.First(Config.Instance.StoreConfig.IsAccessoryGift);
            // The friendship is set in both directions before the friend sends the gift.
            lock (_store.Lock) { _store.Accounts[friend.PlayerId] = friend; friend.Friends.Add(me.PlayerId); me.Friends.Add(friend.PlayerId); }

            // The friend's client logs in, buys the gift and sends it.
            using (var peer = new RawSocial(_settings, friend))
            {
                // RawSocial signs in on a separate connection as the friend. The
                // YouGotGiftResponse read next arrives on this test's own client.
                peer.Send(new PurchaseGiftRequest(giftId));
                peer.Send(new SendGiftRequest(me.PlayerId, giftId));
                Assert.Equal("Giver", Reply<YouGotGiftResponse>().Username);
            }
            // The friend's gems drop by exactly one gift price. Its count of gifts to send is back
            // to 0 because it bought one and sent one.
            Assert.Equal(100 - Config.Instance.StoreConfig.GetProduct(giftId).GetPrice(), friend.Gems);
            Assert.Equal(0, friend.AccessoryGiftsToSend);

            // Single checks that exactly one accessory gift arrived and gives its ids for the
            // claim.
            GiftModel gift = Storage.Instance.PlayerAccount.AccessoryGifts.GiftsReceived.Single();
            SocialServer.Instance.SendRequest(new ClaimGiftRequest(gift.Id, gift.GiftId));
            int item = Reply<ClaimGiftResponse>().ItemId;
            Assert.Contains(item, Storage.Instance.PlayerAccount.ItemsOwned);
            Assert.Contains(item, me.Items);
            Assert.Empty(Storage.Instance.PlayerAccount.AccessoryGifts.GiftsReceived);
            Assert.Empty(me.Gifts);
        }

        [Fact]
        public void BoughtGiftsAreCountedDownAsTheyAreSent()
        {
            Account me = SignIn("Giver");
            var friend = new Account { PlayerId = "taker", AuthToken = "token", Username = "Taker", UsernameCode = 1000 };
            int giftId = Config.Instance.StoreConfig.boosts.Keys.First(Config.Instance.StoreConfig.IsAccessoryGift);
            ShopProduct gift = Config.Instance.StoreConfig.GetProduct(giftId);
            // Enough gems for exactly two gifts, one for each purchase below.
            lock (_store.Lock) { _store.Accounts[friend.PlayerId] = friend; friend.Friends.Add(me.PlayerId); me.Friends.Add(friend.PlayerId); me.Gems = 2 * gift.GetPrice(); }
            Shop.Products = Config.Instance.StoreConfig.All;
            Shop shop = Screen<Shop>();
            GiftContainer gifts = Storage.Instance.PlayerAccount.AccessoryGifts;
            for (int bought = 1; bought <= 2; bought++)
            {
                // As Shop.PurchaseRequest queues it; its reply marks the product bought.
                SocialServer.Instance.QueueRequest(new PurchaseGiftRequest(giftId));
                Reply<PurchaseGiftResponse>();
                // Purchase marks the product bought on the client, as the shop does when the
                // purchase reply comes in.
                gift.Purchase();
                // Gifts to give count up with each purchase: 1, then 2.
                Assert.Equal(bought, gifts.GiftsToGive);
            }
            // What a gift cell sends; the shop counts each reply down and frees the product with the last.
            for (int left = 1; left >= 0; left--)
            {
                SocialServer.Instance.SendRequest(new SendGiftRequest(friend.PlayerId, giftId));
                // SuccessCallback is the shop's handler for the send reply, and it decrements the
                // count of gifts to give.
                shop.SuccessCallback(Reply<SendGiftResponse>());
                Assert.Equal(left, gifts.GiftsToGive);
                // The product stays OWNED while a gift is left to send and returns to AVAILABLE
                // after the last one.
                Assert.Equal(left > 0 ? ShopProduct.EProductState.OWNED : ShopProduct.EProductState.AVAILABLE, gift.GetProductState());
            }
            // On the server, nothing is left to send and the friend holds both gifts.
            Assert.Equal((0, 2), (me.AccessoryGiftsToSend, friend.Gifts.Count));
        }

        [Fact]
        public void UnpaidPurchaseFailsAndCreditsNothing()
        {
            Account account = SignIn("Payer");
            InAppPurchase.GetInstance().InitializePurchasing();
            // BuyProductId starts a purchase that the store never completes, so no payment is
            // reported.
            InAppPurchase.GetInstance().BuyProductId(InAppPurchase.BaseProductPath + "2");

            Assert.False(Storage.Instance.PlayerAccount.CurrentlyDoingIAP);
            Assert.False(Storage.Instance.InAppPurchaseRecovery.HasPendingReceipts());
            Assert.Empty(StandInStore.Current.PendingPurchases);
            // Settle makes sure any request the purchase may have sent has been answered before
            // balances are compared.
            Settle();
            Assert.Equal(0, Storage.Instance.PlayerAccount.HardCurrency);
            Assert.Equal(0, account.Gems);
        }

        /// <summary>The recovery screen, started: it sends the stored receipts one by one.</summary>
        void RecoverPurchases()
        {
            // Filled and then activated so its start-up begins sending the stored receipts.
            RecoverIap screen = Fill(Screen<RecoverIap>());
            screen.gameObject.SetActive(true);
        }

        [Fact]
        public void PaidAndroidPurchaseIsCreditedAndAStoredReceiptIsRecovered()
        {
            Account account = SignIn("Buyer");
            InAppPurchase.GetInstance().InitializePurchasing();
            // The gem count of config entry 2 is what completing product "2" must credit on both
            // sides.
            int gems = Config.Instance.StoreConfig.gems[2].GetGems();

            // CompletePurchase makes the store report a paid purchase, which the client sends on
            // as an Android gem purchase.
            StandInStore.Current.CompletePurchase(InAppPurchase.BaseProductPath + "2");
            Assert.Equal(gems, Reply<BuyGemsAndroidResponse>().CurrentHardCurrency);
            Assert.Equal(gems, Storage.Instance.PlayerAccount.HardCurrency);

            // Bought while an old log-in was stored: the server asks for a retry, so the receipt stays stored.
            Storage.Instance.PlayerAccount.AuthToken = "old-token";
            StandInStore.Current.CompletePurchase(InAppPurchase.BaseProductPath + "2");
            Assert.Equal(3, Reply<BuyGemsAndroidResponse>().ErrorCode);
            Assert.True(Storage.Instance.InAppPurchaseRecovery.HasPendingReceipts());
            // The real token is restored before recovery, so the retried receipt succeeds.
            Storage.Instance.PlayerAccount.AuthToken = account.AuthToken;
            RecoverPurchases();
            Assert.Equal(0, Reply<BuyGemsAndroidResponse>().ErrorCode);
            // The retry credits the same pack again: gems after the first purchase plus gems from
            // the recovered one make 2 * gems on both sides.
            Assert.Equal(2 * gems, Storage.Instance.PlayerAccount.HardCurrency);
            Assert.Equal(2 * gems, account.Gems);
            Assert.False(Storage.Instance.InAppPurchaseRecovery.HasPendingReceipts());
            Assert.Empty(StandInStore.Current.PendingPurchases);
        }

        [Fact]
        public void RecoveredReceiptTheStoreDidNotSignIsRefusedForGoodAndDropped()
        {
            Account account = SignIn("Restorer");
            InAppPurchaseRecovery recovery = Storage.Instance.InAppPurchaseRecovery;
            // A receipt whose order id is the player's id, carrying a signature the store did not
            // produce.
            recovery.AddReceipt(ReceiptToRecover.CreateGemReceipt("{\"orderId\":\"" + account.PlayerId + "\",\"productId\":\"com.syvefen.fra.t6\"}", "c2lnbmVk"));

            RecoverPurchases();
            // Unlike the 3 seen for a stale token, error 4 removes the receipt for good, and
            // nothing is credited.
            Assert.Equal(4, Reply<BuyGemsAndroidResponse>().ErrorCode);
            Assert.False(recovery.HasPendingReceipts());
            Assert.Equal(0, Storage.Instance.PlayerAccount.HardCurrency);
            Assert.Equal(0, account.Gems);
        }

        [Fact]
        public void FreeGemsOfferPaysOnce()
        {
            Account account = SignIn("Follower");
            FreeGemsConfig offer = Config.Instance.AwardConfig.FreeGems.Values.First();
            Screen<Vault>().OnClickFreeGems();
            // OnClickFreeGems loads the freegems scene additively, and the test waits until it
            // reports loaded.
            Until(() => SceneManager.GetSceneByName("freegems").isLoaded);
            // What the free-gems popup asks when it opens.
            SocialServer.Instance.SendRequest(new GetEarnCurrencyStatusRequest());
            Assert.Empty(Reply<GetEarnCurrencyStatusResponse>().CurrentlyClaimedIds);

            // The element takes its id and link from the config offer, the same values a popup
            // element would hold.
            FreeGemsElement element = Screen<FreeGemsElement>();
            element.Id = offer.Id;
            element.Link = offer.Link;
            element.OnClick();
            Assert.Equal(offer.Reward, Reply<ClaimEarnCurrencyResponse>().RewardContainer.HardCurrencyReward);
            Assert.Equal(offer.Reward, Storage.Instance.PlayerAccount.HardCurrency);
            Assert.Contains(offer.Id, Storage.Instance.PlayerAccount.FreeGemsComplete);

            // Claiming the same offer again must leave the server's gems at a single reward, which
            // Settle makes safe to read.
            SocialServer.Instance.SendRequest(new ClaimEarnCurrencyRequest(offer.Id));
            Settle();
            Assert.Equal(offer.Reward, account.Gems);
        }

        [Fact]
        public void SpinPaysWhatTheWheelShowsUntilNoneAreLeft()
        {
            Account account = SignIn("Spinner");
            // One spin, so the second request below has none left and is refused with 74.
            lock (_store.Lock) account.Spins = 1;
            Screen<SpinningWheel>().SendUseSpinRequest();
            UseSpinResponse spin = Reply<UseSpinResponse>();
            // The coins paid equal the coin reward of the wheel result in the reply, and the
            // server account holds exactly that.
            Assert.Equal(spin.SpinResult.CoinReward, spin.Reward.SoftCurrencyReward);
            Assert.Equal(spin.SpinResult.CoinReward, account.Coins);
            Assert.Equal(0, Storage.Instance.PlayerAccount.Spins);

            Screen<SpinningWheel>().SendUseSpinRequest();
            Assert.Equal(74, Reply<UseSpinResponse>().ErrorCode);
        }

        [Theory]
        [InlineData(true, 1, 0)]
        [InlineData(true, 0, 2)]  // nothing to claim
        [InlineData(false, 0, 1)] // not in a clan
        public void ClanSpinPaysOrTellsWhyNot(bool inClan, int spins, int error)
        {
            Account account = SignIn("ClanSpinner");
            // JoinClan runs inside the lock, as it requires.
            lock (_store.Lock) { account.ClanSpins = spins; if (inClan) JoinClan(account); }
            Screen<SpinningWheelClan>().SendUseSpinRequest();
            UseClanSpinResponse spin = Reply<UseClanSpinResponse>();
            Assert.Equal(error, spin.ErrorCode);
            // Coins are paid only on success. Both refusal rows leave the account at 0 coins.
            Assert.Equal(error == 0 ? spin.SpinResult.CoinReward : 0, account.Coins);
        }

        [Theory]
        [InlineData(11003)]
        [InlineData(11004)]
        public void XpBoostRunsForItsTimeAndIsNotSoldTwice(int productId)
        {
            Account account = SignIn("Booster");
            // Whether the product is a clan boost decides both the request type and whether the
            // account must be in a clan.
            bool clanBoost = Config.Instance.StoreConfig.IsClanBoost(productId);
            int price = Config.Instance.StoreConfig.GetProduct(productId).GetPrice();
            // Gems for two purchases: one success leaves one price, which a refused second
            // purchase must not touch.
            lock (_store.Lock) { account.Gems = price * 2; if (clanBoost) JoinClan(account); }
            PlayerAccount player = Storage.Instance.PlayerAccount;

            // As Shop.PurchaseRequest queues it; the reply also redraws the player bar, which no scene here holds.
            SocialServer.Instance.QueueRequest(clanBoost ? new PurchaseClanXpBoostRequest() : (Request)new PurchasePotionXpBoostRequest());
            // The reply is handled through the shop's queue, so the test waits for the boost time
            // to become positive.
            Until(() => (clanBoost ? player.ClanSelfXpBoostTimeLeft : player.XpPotionBoostTimeLeft) > 0);
            Assert.Equal(price, player.HardCurrency);

            SocialServer.Instance.QueueRequest(clanBoost ? new PurchaseClanXpBoostRequest() : (Request)new PurchasePotionXpBoostRequest());
            // Settle waits out the second, refused purchase before the server's gems are compared.
            Settle();
            Assert.Equal(price, account.Gems);
        }

        /// <summary>The ads handler of this Globals, with the party module it tells of the video.</summary>
        void AdsHere()
        {
            // Adds the party module that the ads handler tells about the video.
            _globals.AddComponent<PartyModule>();
            // AdInterface keeps the FyberHandler of the first Globals it finds; the program has only one Globals.
            typeof(AdInterface).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The wait screen's prefab, a blank placeholder here, with the one component the handler sets up.
            GameObject overlay = Resources.Load<GameObject>("Prefab/UI/AdOverlay");
            // The loaded prefab is shared by every test that calls this, so the check adds at most
            // one Canvas to it.
            if (overlay.GetComponent<Canvas>() == null) overlay.AddComponent<Canvas>();
        }

        [Fact]
        public void BonusXpVideoIsGrantedOnlyWhileVideosAreLeft()
        {
            Account account = SignIn("Viewer");
            AdsHere();
            // One bonus video left, so the second press below is refused with 66.
            lock (_store.Lock) account.DailyRewards.RemainingDailyXpBonusVideos = 1;

            // The video is watched to its end, so the held claim goes out.
            Screen<MainMenu>().OnBonusExpButtonPressed();
            // Error 0, plus bonus time on both sides, shows the claim went out after the video.
            Assert.Equal(0, Reply<ClaimXpBonusVideoResponse>().ErrorCode);
            Assert.True(Storage.Instance.PlayerAccount.BonusXpTimeLeft > 0);
            Assert.True(account.XpBonusEnd > DateTime.UtcNow);

            Screen<MainMenu>().OnBonusExpButtonPressed();
            Assert.Equal(66, Reply<ClaimXpBonusVideoResponse>().ErrorCode);
        }

        [Fact]
        public void LoginStreakVideoPaysTheDoubledReward()
        {
            Account account = SignIn("Streaker");
            AdsHere();
            // Day 2 claimed yesterday, so the next sign-in continues the streak to day 3.
            lock (_store.Lock) (account.LoginDay, account.LoginClaimedDay) = (2, DateTime.UtcNow.Date.AddDays(-1));
            // Reconnecting makes the server compute the login streak again during authentication.
            SocialServer.Instance.Disconnect();
            SocialServer.Instance.Connect();
            Reply<AuthenticationResponse>();
            Assert.Equal(3, Storage.Instance.PlayerAccount.ConsecutiveLoginCount);
            DailyLogin screen = OpenDailyLogin();

            screen.WatchAdAndClaimDailyChallenge();
            Assert.Equal(0, Reply<ClaimConsecutiveLoginResponse>().ErrorCode);
            // The doubled reward is twice the spin reward configured for day 3.
            int spins = 2 * Config.Instance.AwardConfig.ConsecutiveLoginConfigs[3].SpinReward;
            Assert.Equal(spins, Storage.Instance.PlayerAccount.Spins);
            Assert.Equal(spins, account.Spins);
        }

        /// <summary>The daily-login overlay as its scene holds it (five day slots and today's marker, the offers), started.</summary>
        DailyLogin OpenDailyLogin()
        {
            DailyLogin screen = Fill(Screen<DailyLogin>());
            var parts = new List<string> { "ComeBack", "OfferBackground/Text", "BasicOfferBackground/RewardImage/RewardText" };
            // Each of the days 1 to NumberOfDays needs its own four children under its Day slot.
            for (int day = 1; day <= DailyLogin.NumberOfDays; day++)
                parts.AddRange(new[] { "InProgress", "CheckImage", "RewardText", "CurrencyImage" }.Select(p => "DaysBackground/Day" + day + "/" + p));
            parts.AddRange(new[] { "DaysBackground/Today/DayText", "DaysBackground/Today/CheckImage" });
            foreach (string offer in new[] { "RewardImage", "RewardDoubleImage" })
                parts.AddRange(new[] { "RewardText", "Icon", "SpinImage" }.Select(p => "OfferBackground/" + offer + "/" + p));
            foreach (string path in parts)
            {
                Transform at = screen.Canvas.transform;
                // Walks each path one name at a time. Find reuses a child that already exists, so
                // shared prefixes such as Anchor/Background are created only once.
                foreach (string name in ("Anchor/Background/" + path).Split('/'))
                {
                    // New objects carry RectTransform, Image and Text, so a lookup for any of
                    // those components on them finds one.
                    Transform next = at.Find(name) ?? new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Text)).transform;
                    // Passing false keeps the new child's local position and scale instead of
                    // adjusting them to the parent.
                    next.SetParent(at, false);
                    at = next;
                }
            }
            screen.gameObject.SetActive(true);
            // Runs one frame so the activated screen's start-up code runs before it is used.
            UnityHost.RunFrame();
            return screen;
        }

        [Fact]
        public void FirstArenaRunIsFreeAndItsWinsAreClaimed()
        {
            Account account = SignIn("Gladiator");
            ArenaStateData arena = Storage.Instance.ArenaState;
            int freeRuns = arena.RemainingFreeRunsThisCycle;
            // On the intro with one slide, started as its scene starts it, a refused start (the last run
            // is not claimed) leaves the start button working.
            SlideshowArena slides = Fill(Screen<SlideshowArena>());
            (slides.ArenaImages, slides.ArenaTexts) = (new List<Sprite> { null }, new List<string> { "Arena" });
            // One indicator dot to match the single slide.
            slides.ArenaIndicator.Add(new GameObject("Dot"));
            slides.gameObject.SetActive(true);
            UnityHost.RunFrame();
            // An unclaimed last run makes the server refuse the start with 1004.
            lock (_store.Lock) { account.HasArenaRun = true; }
            // The second tap must still send a request and get the same refusal, which shows the
            // first refusal left the button working.
            for (int tap = 0; tap < 2; tap++)
            {
                slides.StartArenaButton();
                Assert.Equal(1004, Reply<PayForArenaRunResponse>().ErrorCode);
            }
            Object.DestroyImmediate(slides.gameObject);
            lock (_store.Lock) { account.HasArenaRun = false; }

            // A new, never-started screen is enough to send the start request.
            Screen<SlideshowArena>().StartArenaButton();
            Assert.Equal(0, Reply<PayForArenaRunResponse>().ErrorCode);
            Assert.NotNull(arena.ActiveArenaRun);
            // The first run costs nothing and does not use a free run: both counts keep their
            // starting value.
            Assert.Equal(freeRuns, arena.RemainingFreeRunsThisCycle);
            Assert.Equal(freeRuns, account.FreeArenaRuns);

            SocialServer.Instance.SendRequest(new ClaimArenaRunRequest());
            // Claiming with no recorded wins is refused with 1005.
            Assert.Equal(1005, Reply<ClaimArenaRunResponse>().ErrorCode);
            lock (_store.Lock) { account.ArenaWins = 5; account.ArenaLosses = 3; }
            SocialServer.Instance.SendRequest(new ClaimArenaRunRequest());
            // With 5 wins, the claim pays 5 gems and ends the active run.
            Assert.Equal(5, Reply<ClaimArenaRunResponse>().Rewards.HardCurrencyReward);
            Assert.Null(arena.ActiveArenaRun);
            Assert.Equal(5, account.Gems);
        }

        [Fact]
        public void ArenaRunTopUpPaysTheMissingCoinsWithGems()
        {
            Account account = SignIn("Challenger");
            Product run = Config.Instance.StoreConfig.ArenaRun;
            PlayerAccount player = Storage.Instance.PlayerAccount;
            // Coins are 250 below the run's price and gems are 5, on both sides.
            lock (_store.Lock) { player.SoftCurrency = account.Coins = run.GetPrice() - 250; player.HardCurrency = account.Gems = 5; }

            // True means the top-up screen was opened for the shortfall.
            Assert.True(BuyArenaScene.OpenArenaGemTopOf(run));
            Screen<ShopTopup>().ClickAgree();
            // The 250 missing coins cost 3 gems here, leaving 2 and no coins.
            Assert.Equal(3, Reply<PayForArenaRunResponse>().CurrencySpent[Currency.GEMS]);
            Assert.Equal(0, player.SoftCurrency);
            Assert.Equal(2, player.HardCurrency);
            Assert.True(account.HasArenaRun);
        }

        [Theory]
        [InlineData(true, 1, true, 1004)]   // the last run is not claimed yet
        [InlineData(false, 0, true, 1003)]  // no free (video) run left this cycle
        [InlineData(false, 0, false, 1001)] // too few coins
        public void ArenaEntryIsRefused(bool hasRun, int freeRuns, bool video, int error)
        {
            Account account = SignIn("Turnedaway");
            // Runs started is set to 1, so an unchanged count after the request shows that no run
            // was begun.
            lock (_store.Lock) { account.HasArenaRun = hasRun; account.FreeArenaRuns = freeRuns; account.ArenaRunsStarted = 1; }
            SocialServer.Instance.SendRequest(video ? new PayForArenaRunRequest(true) : new PayForArenaRunRequest());
            Assert.Equal(error, Reply<PayForArenaRunResponse>().ErrorCode);
            // A refusal changes neither the runs-started count nor the free runs.
            Assert.Equal(1, account.ArenaRunsStarted);
            Assert.Equal(freeRuns, account.FreeArenaRuns);
        }
    }
}
