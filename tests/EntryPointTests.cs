using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.syvefen.core.network.json;
using com.syvefen.core.network.socket;
using com.syvefen.fra.ads;
using com.syvefen.fra.config;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using Servers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The client's SocialServer (pumped by its SocialServerModule), with its EntryPointSocket and DirtyHTTPSocket, against the entry-point
    /// stand-in on 127.0.0.1: register over HTTPS, authenticate over TCP, then requests through the socket.
    /// </summary>
    [Collection("Client")]
    public class EntryPointTests : SocialTestBase
    {
        [Fact]
        public void RegisterThenAuthenticateFillsThePlayerAccount()
        {
            _store.Accounts["other"] = new Account { PlayerId = "other", AuthToken = "t", Username = "Racer", UsernameCode = 1000 };

            Account account = SignIn("Racer");

            PlayerAccount player = Storage.Instance.PlayerAccount;
            Assert.Equal("Racer", player.Username);
            Assert.Equal(1001, player.UsernameCode);
            Assert.Equal(account.AuthToken, player.AuthToken);
            Assert.Equal(account.Coins, player.SoftCurrency);
            // The pre-owned items of the bundled store config, and one outfit wearing its avatar.
            Assert.Contains(1006, player.ItemsOwned);
            Assert.Contains(10008, player.ItemsOwned);
            Assert.Equal(1006, player.Outfits.Single().Avatar);
        }

        [Fact]
        public void WrongTokenIsRefusedWith43()
        {
            Account account = SignIn("Racer");
            SocialServer.Instance.Disconnect();
            Storage.Instance.PlayerAccount.AuthToken = "stolen";
            // As after the first "Logged Out" prompt, so the reply reaches the scenes without another dialog.
            PlayerPrefs.SetInt("MarkPlayerPrefsForDeletion", 1);
            SocialServer.Instance.Connect();

            Assert.Equal(43, Reply<AuthenticationResponse>().ErrorCode);
            PlayerPrefs.DeleteKey("MarkPlayerPrefsForDeletion");
            Assert.NotEqual("stolen", account.AuthToken);
        }

        [Fact]
        public void PurchaseTakesThePriceOrIsRefused()
        {
            Account account = SignIn("Shopper");
            int price = Config.Instance.StoreConfig.GetProduct(3001).GetPrice();
            lock (_store.Lock) account.Coins = price + 100;

            SocialServer.Instance.SendRequest(new PurchaseItemRequest(3001));
            PurchaseItemResponse bought = Reply<PurchaseItemResponse>();
            Assert.Equal(0, bought.ErrorCode);
            Assert.Equal(price, bought.CurrencySpent[Product.ECurrency.COINS]);
            Assert.Equal(100, Storage.Instance.PlayerAccount.SoftCurrency);
            Assert.Contains(3001, Storage.Instance.PlayerAccount.ItemsOwned);

            SocialServer.Instance.SendRequest(new PurchaseItemRequest(3002));
            Assert.Equal(61, Reply<PurchaseItemResponse>().ErrorCode);
            Assert.Equal(100, account.Coins);
            Assert.DoesNotContain(3002, account.Items);
        }
    }
}
