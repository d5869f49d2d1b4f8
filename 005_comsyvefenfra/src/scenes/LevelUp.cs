/*
 * Shows the level-up screen after the stored level has already increased. Start displays the old
 * level and fills the reward panel through SetUpRewardInfo. It then gives the animation event a
 * callback that switches to the new level and plays the sound, scales in the buttons and may load
 * the shop scene. SetUpRewardInfo chooses between fixed feature announcements, a newly unlocked
 * powerup or a generic message. The powerup it keeps in _powerupUnlock decides whether the shop
 * button appears and what ButtonClickGotoStore opens. Closing the screen at level 2 continues to
 * the createUser scene.
 */
using System.Collections.Generic;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
#pragma warning disable 0649

    public class LevelUp : UpBase
    {
        public Text LevelText;
        public Text YouUnlocketText;
        public Text UnlockedInfo;
        public GameObject ShareGameObject;

        public Image Icon;
        public Text Text;

        public SpriteMapper SpriteMapper;
        public SetSprite AnimationEvent;

        public GameObject ButtonOk;
        public GameObject ButtonGotoShop;
        public Image PrestigeImage;

        /// <summary>
        /// Powerup announced on this screen; null means no shop shortcut, and ButtonClickGotoStore
        /// reads its ItemId.
        /// </summary>
        ShopProduct _powerupUnlock;
        public AudioSource LevelUpSound;

        /// <summary>
        /// The feature announcements for levels 4, 6 and 15 apply only at prestige 0 and leave
        /// _powerupUnlock null; every other case, including any prestige above 0, scans the powerup
        /// list.
        /// </summary>
        void SetUpRewardInfo(int lvl)
        {
            if(Storage.Instance.PlayerAccount.Prestige == 0 && lvl == 10) {
                AppsFlyer.trackRichEvent("af_reched_lvl_10", new Dictionary<string, string>());
            }
              
           if(Storage.Instance.PlayerAccount.Prestige == 0 && lvl == 2)
            {
                // At prestige 0 and level 2, stores how many powerups the shop currently offers
                // under the SHOP_POWERUPS key.
                PlayerPrefs.SetInt("SHOP_POWERUPS", ShopOverlay.GetAvailablePowerupsCount());
            } 

            if(Storage.Instance.PlayerAccount.Prestige == 0 && lvl == 4)
            {
                YouUnlocketText.text = "The Arena"; 
                Text.text = "This is a new game mode with 8 players. The 3 best players in a race wins and you get rewards after losing 3 times or winning 12. The more wins, the bigger the rewards.";
            } else if(Storage.Instance.PlayerAccount.Prestige == 0 && lvl == 6) {
                YouUnlocketText.text = "Clans";
                Text.text = "Join a clan and complete challenges together and play Clan Battles versus other clans to decide who is the best";
                // Sets up the clan state on a Clan component only if one is present in the loaded
                // scenes; otherwise nothing happens.
                Clan clan = FindObjectOfType<Clan>();
                if(clan != null) {
                  clan.SetUpClanState();
                }
            } else if(Storage.Instance.PlayerAccount.Prestige == 0 && lvl == 15) {
                YouUnlocketText.text = "Outfits";
                Text.text = "You can now store up to 3 different outfits, check it out in the shop!";
            } else { 
            foreach (int powerupKey in Shop.Powerups.Keys)
            {
                ShopProduct product;

                if (Shop.GetPowerup(powerupKey, out product))
                {
                    // A powerup qualifies when its unlock level and prestige match the player's
                    // and both of its version numbers are no higher than the minimum build. If
                    // several qualify, each overwrites the panel, so the last one enumerated is
                    // shown.
                    if (product.GetLvl() == lvl &&
                        product.GetPrestige() == Storage.Instance.PlayerAccount.Prestige &&
                        product.GetVersion() <= ApplicationConfig.Instance.GetMinBuild() &&
                        product.GetStoreVersion() <= ApplicationConfig.Instance.GetMinBuild())
                    {
                        Icon.sprite = product.GetIcon();
                        YouUnlocketText.text = product.GetName();

                        Text.text = product.GetText();
                        _powerupUnlock = product;

                        // Unhides the unlocked product and, when the main menu instance exists,
                        // has it recheck notifications.
                        product.Hide(false);

                        if (MainMenu.Instance())
                        {
                            MainMenu.Instance().CheckForNotification();
                        }
                    }
                }
            }

            // No qualifying powerup: clears the unlock info and falls back to the generic
            // congratulation texts.
            if (_powerupUnlock == null)
            {
                UnlockedInfo.text = string.Empty;
                YouUnlocketText.text = "Congratulations";
                Text.text = "You are making great progress";
            }
  
            }

            // At level 2 any found powerup is dropped again, so the shop button stays hidden even
            // though the product was unhidden above.
            if (lvl == 2)
            {
                _powerupUnlock = null;
            }

            ButtonGotoShop.SetActive(_powerupUnlock != null);

            // With the shop button hidden, the OK button is moved to x = 0 so it sits alone in the
            // center.
            if (_powerupUnlock == null)
            {
                var v = ButtonOk.transform.localPosition;
                v.x = 0;
                ButtonOk.transform.localPosition = v;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            int level = Storage.Instance.PlayerAccount.GetLevel();
            // GetLevel already returns the new level, so reaching level 3 first shows 2, and the
            // animation callback later shows 3.
            LevelText.text = (level - 1).ToString();

            if (Storage.Instance.OnboardingState != null)
            {
                ForceClickOverlay.ForceCloseOverlay();
            }

            // Runs before base.Start, so the reward texts and _powerupUnlock are set before the
            // base setup.
            SetUpRewardInfo(level);

            FraAnalytics.LogPlayerStats();

            base.Start();

            // Animate the text using the call from the animation
            AnimationEvent.ActionToCall = () =>
            {
                LevelText.text = level.ToString();
                LevelUpSound.Play();
            };

            PrestigeImage.sprite = SpriteMapper.GetPrestigeIcon(Storage.Instance.PlayerAccount.Prestige);

            // Both buttons start at zero scale and grow through identical coroutines; a shop
            // button deactivated by SetUpRewardInfo stays hidden regardless.
            ButtonOk.transform.localScale = Vector3.zero;
            ButtonGotoShop.transform.localScale = Vector3.zero;

            StartCoroutine(CoroutineUtils.ScaleInCoroutine(ButtonOk, 1.75f, 1.5f, Vector3.zero, Vector3.one));
            StartCoroutine(CoroutineUtils.ScaleInCoroutine(ButtonGotoShop, 1.75f, 1.5f, Vector3.zero, Vector3.one));

            // The shop scene is loaded only when the main menu is loaded and the shop is not, so
            // no second copy is loaded.
            if (SceneIsLoaded.MainMenu() && !SceneIsLoaded.Shop())
            {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.shop, true);
            }

            if (PartyModule.Instance.InParty())
            {
                PartyModule.Instance.NewPlayerLobbyState();
            }

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Reaching level 2 sends the player on to the createUser scene once this screen is
            // destroyed.
            if (Storage.Instance.PlayerAccount.GetLevel() == 2)
            {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.createUser, true);
            }
        }

        /// <summary>
        /// Expects _powerupUnlock to be set; ButtonGotoShop is deactivated whenever it is null.
        /// </summary>
        public void ButtonClickGotoStore()
        {
            ShopOverlay.AutoGoto = _powerupUnlock.ItemId;

            // Inside the main menu, this scene is unloaded and the scroll view is moved to
            // position 1. From anywhere else, the GoToShop flag is set before the main menu loads.
            if (SceneIsLoaded.MainMenu())
            {
                ChangeScene.UnloadScene(ChangeScene.LoadableScene.LevelUp);
                SceneController.Instance.SetScrollRectScroll(1f, true);
            }
            else
            {
                MainMenu.GoToShop = true;
                ChangeScene.LoadMainMenu();
            }
        }
    }

#pragma warning restore 0649
}
