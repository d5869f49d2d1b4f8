/*
 * Outfit selection screen that shows one Spine character per outfit slot, with matching buttons
 * and rows of powerup icons. Start runs LoadOutfit, which pads the account's outfit list to the
 * number of models, dresses each model and then selects the stored slot through OnClick. OnClick
 * saves a new choice, tells the shop, the social server and the party module, tints the chosen
 * model and button, and refreshes the powerup icons. On destroy, the equipped flags of owned
 * products are synced with the active outfit. The screenshot hooks temporarily drop the tinting
 * and hide the spotlight and shadow images.
 */
using System.Collections.Generic;
using System.Linq;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
    public class OutfitsPanel : BaseScene
    {
        public List<SkeletonAnimation> SpineModels = new List<SkeletonAnimation>();
        public List<GameObject> PowerupInspectors = new List<GameObject>();
        public List<Button> Buttons = new List<Button>();

        public Toggle Toggle;
        public Image SpotlightImage;
        public Image ShadowImage;

        public Color ButtonColor;
        public Color ButtonSelectedColour;

        private bool _random;

        /// <summary>
        /// Set by every OnClick, including the one LoadOutfit makes in Start, so after Start the
        /// destroy-time sync runs whenever Shop.Instance exists.
        /// </summary>
        private bool _didChangeOutfit;

        protected override void Awake()
        {
            if (Toggle) {
                // Any ToggleRandom call triggered by this assignment finds the value unchanged and
                // sends nothing.
                Toggle.isOn = Storage.Instance.PlayerAccount.RandomOutfit;
            }

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            LoadOutfit();
        }

        /// <summary>
        /// Resolves each shop item id as a powerup, or failing that as a product. For owned or
        /// equipped items, it sets Equip(true) only when the id appears in the active outfit:
        /// powerups are matched against PowerUpsList and all other types against
        /// AvatarComponentList. For example, an owned hat whose id is not in AvatarComponentList
        /// gets Equip(false). Items in other states are left alone.
        /// </summary>
        private void ToggleOffOldOutfit()
        {
            var outfit = Storage.Instance.PlayerAccount.GetActiveOutfit();
            foreach (int itemId in Shop.Products.Keys)
            {
                ShopProduct product;
                if (Shop.GetPowerup(itemId, out product) || Shop.GetProduct(itemId, out product, false))
                {
                    if (product != null)
                    {
                        if (product.GetProductState() == ShopProduct.EProductState.OWNED || product.GetProductState() == ShopProduct.EProductState.EQUIPPED)
                        {
                            bool b = false;
                            if (product.GetProductType() == ShopProduct.EProductType.POWERUP)
                            {
                                for (int i = 0; i < outfit.PowerUpsList.Count; i++)
                                {
                                    if (product.ItemId == outfit.PowerUpsList[i])
                                    {
                                        b = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < outfit.AvatarComponentList.Count; i++)
                                {
                                    if (product.ItemId == outfit.AvatarComponentList[i])
                                    {
                                        b = true;
                                        break;
                                    }
                                }

                            }
                            product.Equip(b);
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if(Shop.Instance && _didChangeOutfit)
            {
                ToggleOffOldOutfit();
                Shop.Instance.FlagRefresh(-1);
            }
        }


        public void ToggleRandom(bool b)
        {
            // Only a real change is stored and sent to the server, so repeated calls with the
            // current value do nothing.
            if (b != Storage.Instance.PlayerAccount.RandomOutfit)
            {
                _random = b;
                Storage.Instance.PlayerAccount.RandomOutfit = _random;
                SocialServer.Instance.SendRequest(new ToggleRandomOutfitRequest(_random));
            }
        }

        public void LoadOutfit()
        {
            // Adds one default outfit per missing slot, each given a copy of the selected outfit's
            // powerups. For example, three models and one saved outfit add two outfits. This keeps
            // Outfits[i] valid for every model index used below.
            while (SpineModels.Count > Storage.Instance.PlayerAccount.Outfits.Count)
            {
                Outfit outfit = Outfit.GetDefaultOutfit();
                outfit.PowerUpsList.AddRange(Storage.Instance.PlayerAccount.Outfits[Storage.Instance.PlayerAccount.SelectedOutfitIndex].PowerUpsList);
                Storage.Instance.PlayerAccount.Outfits.Add(outfit);
            }
            for (int i = 0; i < SpineModels.Count; i++)
            {
                SpineSetupController spineCont = SpineModels[i].gameObject.GetComponent<SpineSetupController>();
                // Models whose Spine setup is not yet initialized are skipped and keep their
                // previous look.
                if (spineCont.IsInitialized())
                {
                    spineCont.SetOutfit(Storage.Instance.PlayerAccount.Outfits[i]);
                }
            }
            // Re-selecting the stored slot makes OnClick skip saving and the network calls, but it
            // still applies the tinting and the powerup icons.
            OnClick(Storage.Instance.PlayerAccount.SelectedOutfitIndex);


            // Needs a button at the selected index, while the MoveToButton component is optional.
            MoveToButton moveToButton = Buttons[Storage.Instance.PlayerAccount.SelectedOutfitIndex].gameObject.GetComponent<MoveToButton>();
            if (moveToButton)
            {
                moveToButton.OnClick();
            }
        }

        /// <summary>
        /// A slot of -1 highlights every model and button without changing the selection.
        /// </summary>
        public void OnClick(int slot)
        {
            _didChangeOutfit = true;
            // Negative slots and the already selected slot skip saving, the shop reload, the
            // ChooseOutfitRequest and the party notification.
            if (slot >= 0 && Storage.Instance.PlayerAccount.SelectedOutfitIndex != slot)
            {
                Storage.Instance.PlayerAccount.SelectedOutfitIndex = slot;
                Shop.Instance.LoadOutfit();

                SocialServer.Instance.SendRequest(new ChooseOutfitRequest(slot));
                PartyModule.Instance.PlayerChangedOutfit();
            }

            for (int i = 0; i < SpineModels.Count; i++)
            {
                var skeleton = SpineModels[i].Skeleton;
                foreach (Slot slotList in skeleton.Slots)
                {
                    // The selected model is drawn white and the others grey; with slot 1 of three
                    // models, models 0 and 2 turn grey.
                    if (slot == i || slot == -1)
                    {
                        slotList.SetColor(Color.white);
                    }
                    else
                    {
                        slotList.SetColor(Color.grey);
                    }
                }
            }
            for (int i = 0; i < Buttons.Count; i++)
            {
                Button button = Buttons[i];
                Text text = button.GetComponentInChildren<Text>();
                // The selected button swaps its colours, with background ButtonSelectedColour and
                // text ButtonColor, while the other buttons use the reverse.
                if (slot == i || slot == -1)
                {
                    button.GetComponent<Image>().color = ButtonSelectedColour;
                    if (text)
                    {
                        text.color = ButtonColor;
                    }
                }
                else
                {
                    button.GetComponent<Image>().color = ButtonColor;
                    if (text)
                    {
                        text.color = ButtonSelectedColour;
                    }
                }
            }

            ApplyPowerups();
        }

        private void ApplyPowerups()
        {
            for (int i = 0; i < PowerupInspectors.Count; i++)
            {
                // Inspectors without a matching outfit only log a warning and keep their icons.
                if (Storage.Instance.PlayerAccount.Outfits != null && Storage.Instance.PlayerAccount.Outfits.Count > i)
                {
                    var outfit = Storage.Instance.PlayerAccount.Outfits[i];
                    if (outfit != null)
                    {
                        // The j-th Image found under the inspector shows the j-th powerup of that
                        // outfit. Image order must therefore follow PowerUpsList order, and
                        // PowerUpsList needs at least as many entries as there are images. Ids
                        // that don't resolve as powerups leave that image unchanged.
                        var ims = PowerupInspectors[i].GetComponentsInChildren<Image>();
                        for (int j = 0; j < ims.Length; j++)
                        {
                            ShopProduct product;
                            if (Shop.GetPowerup(outfit.PowerUpsList[j], out product))
                            {
                                ims[j].sprite = product.GetIcon(-1);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("1.7 outfit is null");
                    }
                }
                else
                {
                    Debug.LogWarning("1.7 Storage.Instance.PlayerAccount.Outfits bad " + Storage.Instance.PlayerAccount.Outfits);
                }
            }
        }

        /// <summary>
        /// Shows every model at full colour and hides the spotlight and shadow for the capture;
        /// RevertAfterScreenshot restores both.
        /// </summary>
        protected override void ReadyForScreenshot()
        {
            base.ReadyForScreenshot();
            foreach (SkeletonAnimation spineModel in SpineModels)
            {
                var skeleton = spineModel.Skeleton;
                foreach (Slot slotList in skeleton.Slots)
                {
                    slotList.SetColor(Color.white);
                }
            }

            SpotlightImage.enabled = false;
            ShadowImage.enabled = false;
        }

        protected override void RevertAfterScreenshot()
        {
            base.RevertAfterScreenshot();
            // Reads the stored selection rather than the last clicked slot and applies the same
            // white and grey rule as OnClick.
            int slot = Storage.Instance.PlayerAccount.SelectedOutfitIndex;
            for (int i = 0; i < SpineModels.Count; i++)
            {
                var skeleton = SpineModels[i].Skeleton;
                foreach (Slot slotList in skeleton.Slots)
                {
                    if (slot == i || slot == -1)
                    {
                        slotList.SetColor(Color.white);
                    }
                    else
                    {
                        slotList.SetColor(Color.grey);
                    }
                }
            }

            SpotlightImage.enabled = true;
            ShadowImage.enabled = true;
        }
    }
}
