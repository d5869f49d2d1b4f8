/*
 * Equip slot buttons for the shop: each button adds itself to a static registry on Awake and
 * leaves it on OnDestroy, and static SetPowerup uses that registry to show a product's icon on the
 * button whose PowerupListIndex matches a slot. OnClick works in two modes that share state
 * through ShopItem. If an item is waiting to be placed, it equips that item into this slot. If
 * not, it records this slot as EquippingPrime and hands the click to the overlay. SetActive then
 * shows the frame on the matching button and plays a one-off scale-in.
 */
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class EquipButton : MonoBehaviour
    {
        /// <summary>
        /// Shared by all buttons: the first active button with a Frame clears it in SetActive, so
        /// each time it is set only one scale-in plays.
        /// </summary>
        public static bool            FlagScaleAniation = false;
        /// <summary>
        /// Registry of live buttons, filled in Awake and emptied in OnDestroy; static SetPowerup
        /// searches it.
        /// </summary>
        public static List<EquipButton> EquipButtons     = new List<EquipButton>();


        /// <summary>
        /// The slot this button stands for: matched against the slot argument of static SetPowerup,
        /// passed to Equip, and stored as EquippingPrime.
        /// </summary>
        public int         PowerupListIndex = 0;
        private Image      _icon;
        private Text       _text;
        public GameObject  Frame;
        public ShopOverlay ShopOverlay;

        /// <summary>
        /// Slot numbers this button accepts; IsValidPowerup compares a product's GetSlot against
        /// them.
        /// </summary>
        public List<int> Groups = new List<int>();

        /// <summary>
        /// Final scale passed to the scale-in coroutine in SetActive.
        /// </summary>
        Vector3 _startSize = new Vector3(0.8f, 0.8f, 0.8f);

        public void Awake()
        {
            EquipButtons.Add(this);

            // Needs a child named "Icon" carrying an Image; without it, Find returns null and the
            // GetComponent call throws.
            _icon = this.transform.Find("Icon").GetComponent<Image>();
            _text = this.GetComponentInChildren<Text>();
            SetIconColour();
        }

        private void SetIconColour()
        {
            float red = 0;
            float green = 0;
            float blue = 0;
            for (int i = 0; i < Groups.Count; ++i) {
                if (Groups[i] == 1) {
                    red += 0.25f;
                }
                if (Groups[i] == 2) {
                    green += 0.25f;
                }
                if (Groups[i] == 3) {
                    blue += 0.25f;
                }
                if (Groups[i] == 4) {
                    red += 0.5f;
                }
                if (Groups[i] == 5) {
                    green += 0.5f;
                }
                if (Groups[i] == 6) {
                    blue += 0.5f;
                }
            }

            if(_icon)
            {
            }

        }

        public void Start()
        {
        }

        private void OnDestroy()
        {
            EquipButtons.Remove(this);
        }

        public void Update()
        {
        }

        /// <summary>
        /// Linear scan over Groups, so a button with an empty Groups list accepts no product.
        /// </summary>
        private bool IsValidPowerup(ShopProduct p)
        {
            for(int i = 0; i< Groups.Count; ++i)
            {
                if(p.GetSlot() == Groups[i])
                {
                    return true;
                }
            }
            return false;
        }

        public void SetPowerup(ShopProduct product)
        {
            if (_text && product.GetText() != null)
            {
                _text.text = string.Empty;
            }

            // The sprite is replaced only when the product has an icon, so a null icon leaves the
            // previous one showing.
            if (_icon && product.GetIcon(-1) != null)
            {
                _icon.sprite = product.GetIcon(-1);
            }
        }

        public static void SetPowerup(int slot, ShopProduct product)
        {
            if (EquipButtons.Count == 0)
            {
                return;
            }

            EquipButton target = null;
            // The first match wins; other buttons sharing the same PowerupListIndex are left
            // unchanged.
            for (int i = 0; i < EquipButtons.Count; ++i)
            {
                if (EquipButtons[i].PowerupListIndex == slot)
                {
                    target = EquipButtons[i];
                    break;
                }
            }

            // If no button has that index, an error is logged and nothing changes; an empty
            // registry has already returned silently above.
            if (!target)
            {
                Debug.LogError("PowerupListIndex not configured for EquipButton");
                return;
            }

            target.SetPowerup(product);
        }

        public void OnClick()
        {
            // A positive Equipping is the id looked up through Shop.GetPowerup for the item
            // waiting to be placed.
            if (ShopItem.Equipping > 0)
            {
                ShopProduct product;

                Shop.GetPowerup(ShopItem.Equipping, out product);

                if (product != null && IsValidPowerup(product))
                {
                    scenes.Shop.Instance.Equip(product.ItemId, PowerupListIndex, true, true);
                    // Cleared only after a successful equip, so a product whose slot doesn't fit
                    // this button stays pending for another button.
                    ShopItem.Equipping = 0;

                    if (Storage.Instance.OnboardingState != null)
                    {
                        Storage.Instance.OnboardingState.ChangedOutfit(false, true);
                    }
                }
            }
            else
            {
                ShopItem.EquippingPrime = PowerupListIndex;
                ShopOverlay.OnClick(this);
            }
        }

        public void SetActive()
        {
            bool active = false;
            if(Frame)
            {
                // Only the button whose index equals EquippingPrime shows its frame; buttons
                // without a Frame never animate.
                active = ShopItem.EquippingPrime == PowerupListIndex;
                Frame.SetActive(active);

                if (active && FlagScaleAniation)
                {
                    FlagScaleAniation = false;
                    StartCoroutine(CoroutineUtils.ScaleInCoroutine(this.gameObject, 0f, 1f, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), true, _startSize));
                    }
            }
        }
    }
}
