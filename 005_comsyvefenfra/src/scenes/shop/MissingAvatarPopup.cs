/*
 * Popup built from a Resources prefab that shows an icon and a name. OK opens the shop on the
 * animals page, Cancel resets ShopOverlay.AutoGoto to 0, and both then destroy the popup.
 */
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
    public class MissingAvatarPopup : MonoBehaviour
    {
        public Image Icon;
        public Text Name;

        public static void Create(Sprite iconSprite, string nameString)
        {
            // Each call creates a fresh instance, and the prefab must carry a MissingAvatarPopup
            // component for Setup to run.
            var obj = (GameObject) Instantiate(Resources.Load("Prefab/Store/MissingAvatarPopup"));
            obj.GetComponent<MissingAvatarPopup>().Setup(iconSprite, nameString);
        }

        public void OnClickOk()
        {
            Shop.Instance.OpenShopOverlay(ChangeScene.LoadableScene.shop_animals);
            DestoyPopup();
        }

        public void OnClickCancel()
        {
            ShopOverlay.AutoGoto = 0;
            DestoyPopup();
        }

        public void Setup(Sprite iconSprite, string nameString)
        {
            Icon.sprite = iconSprite;
            Name.text = nameString;
        }

        private void DestoyPopup()
        {
            Destroy(gameObject);
        }
    }
}
