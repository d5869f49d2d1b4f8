/*
 * Shows a chest that opens to reveal an item reward and grants the item when it opens.
 * ShowItemReward stores the item, crate and sender name in static fields and loads the scene.
 * Awake picks closed and open chest sprites from the crate's shop product, and Start arms a
 * ten-second timer. The chest opens when the player clicks it or when the timer runs out.
 * DisplayPrize grants the item once, then animates the reveal before enabling the OK and shop
 * buttons, and OnDestroy resets the item id so that Start catches a load made without
 * ShowItemReward.
 */
using System.Collections;
using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.globals;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.arena
{
    public class ItemRewards : BaseScene
	{
	    [Header("Chest sprites")]
        public Sprite AnimalChestImage;
        public Sprite AnimalChestImageOpen;

        public Sprite ItemChestImage;
        public Sprite ItemChestImageOpen;

        public Sprite SpinChestImage;
        public Sprite SpinChestImageOpen;

        [Header("Linking")]
	    public GameObject OkButton;
	    public GameObject GoToShopButton;
	    public GameObject RewardBox;
	    public Image ItemIcon;
	    public Text ItemText;
	    public Image ChestImage;
	    public Text ErrorText;

	    private Sprite _chestUsed;
	    private Sprite _chestOpenUsed;
	    /// <summary>
	    /// These are static because ShowItemReward sets them before the scene instance exists; -1
	    /// means unset.
	    /// </summary>
	    private static int _itemId = -1;
	    private static int _crateId = -1;
	    /// <summary>
	    /// Seconds left before the chest opens by itself; 0 means the countdown has finished or
	    /// never started.
	    /// </summary>
	    private float _openChestTimer;
	    /// <summary>
	    /// Set on the first DisplayPrize call so that a click and the timer cannot both grant the
	    /// reward.
	    /// </summary>
	    private bool _claimed;
	    private	static string FromText;
	    public Button ShareButton;
	    public Text FromTextLabel;
        private string _oldHeaderText;

        //------------------------------------------------------------------------------
        protected override void Awake()
		{
			base.Awake();

            // Runs in Awake, so it reads the crate id that ShowItemReward stored before loading
            // the scene.
            _chestUsed = GetChest();
            _chestOpenUsed = GetOpenChest();
			ChestImage.sprite = _chestUsed;
			OkButton.SetActive(false);
			GoToShopButton.SetActive(false);
			ShareButton.gameObject.SetActive(false);
		}

        private Sprite GetChest()
        {
            ShopProduct shopProduct;
            // Falls back to the animal chest sprite when the crate id matches no shop product.
            if (Shop.GetProduct(_crateId, out shopProduct, false))
            {
                return shopProduct.GetIcon(-1);
            }

            return AnimalChestImage;
        }

        private Sprite GetOpenChest()
        {
            ShopProduct shopProduct;
            if (Shop.GetProduct(_crateId, out shopProduct, false))
            {
                // The open sprite falls back to the animal chest when the product is missing or
                // has no open sprite for this crate.
                var crateSpriteChest = shopProduct.GetChestOpen(_crateId);
                if (crateSpriteChest != null)
                {
                    return crateSpriteChest;
                }
            }

            return AnimalChestImageOpen;
        }

        //------------------------------------------------------------------------------
        protected override void Start()
        {
            base.Start();
            // _itemId is constructed as != -1 in ShowItemReward()
            if (_itemId == -1)
            {
                Debug.LogError("Only start ItemsReward through the ShowItemReward() function!");
                return;
            }

            // Ten seconds until Update opens the chest on its own.
            _openChestTimer = 10;
        }

	    //------------------------------------------------------------------------------
	    private void DisplayPrize(int itemId)
	    {
	        // Nothing happens for an unset id or after the first claim. The share button and win
	        // sound appear even if the item then fails to load.
	        if (itemId == -1) return;
	        if (_claimed) return;
	        if (FromText != null)
	        {
	            FromTextLabel.text = "FROM: " + FromText;
	        }
            ShareButton.gameObject.SetActive(true);
            CurrencyJuiceSounds.PlayYouWinSound();
            _claimed = true;
            ShopProduct product = Config.Instance.StoreConfig.GetProduct(itemId);
            // When the product is missing or needs a newer build than the app's minimum build, no
            // item is granted. The OK button is centered at x = 0 as the only way out, because the
            // shop button stays hidden.
            if (product == null)
            {
                ErrorText.text = "Failed to find item";
                OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, OkButton.GetComponent<RectTransform>().anchoredPosition.y);
                OkButton.SetActive(true);
            }
            else if (product.GetVersion() > ApplicationConfig.Instance.GetMinBuild())
            {
                ErrorText.text = "Update the app to see your new item";
                OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, OkButton.GetComponent<RectTransform>().anchoredPosition.y);
                OkButton.SetActive(true);
            }
            else
            {
                ErrorText.text = string.Empty;
                // The item is granted before the reveal animation starts.
                product.Purchase();
                StartCoroutine(StartClaimCoroutine(product));
            }
        }
	    
	    
	    
		//------------------------------------------------------------------------------
		public void ClickChestButton()
		{
		    DisplayPrize(_itemId);
		}



		//------------------------------------------------------------------------------
		public static void ShowItemReward(int itemId, int crateId = -1, string fromName = null)
		{
			_itemId = itemId;
            _crateId = crateId; //NB: We're cheating for gifts and bundles, as we're not sending a gift id, but we don't need it anwys
			FromText = fromName;
			ChangeScene.LoadScene(ChangeScene.LoadableScene.ItemReward, true);
		}



	    //------------------------------------------------------------------------------
	    public void LookAtItemInShop()
	    {
            // Set before the unload below, because OnDestroy resets _itemId to -1.
            ShopOverlay.AutoGoto = _itemId;
	        // With the main menu already loaded, the friends and reward overlays are unloaded and
	        // the menu is scrolled to position 1. Otherwise the main menu is loaded with a flag
	        // asking it to open the shop.
	        if (SceneIsLoaded.MainMenu())
	        {
	            if (SceneManager.GetSceneByName("friends").isLoaded)
	            {
	                ChangeScene.UnloadScene(ChangeScene.LoadableScene.Friends);
	            }
	            ChangeScene.UnloadScene(ChangeScene.LoadableScene.ItemReward);
                SceneController.Instance.SetScrollRectScroll(1);
            }
	        else
	        {
	            MainMenu.GoToShop = true;
	            ChangeScene.LoadMainMenu();	            
	        }
	    }



	    //------------------------------------------------------------------------------
	    protected void Update()
	    {
	        if (_openChestTimer > 0)
	        {
	            _openChestTimer -= Time.deltaTime;
                // Clamped to 0 so this block runs only once; DisplayPrize still ignores it if the
                // chest was clicked first.
                if (_openChestTimer <= 0)
	            {
	                _openChestTimer = 0;
	                DisplayPrize(_itemId);
	            }
	        }
	    }
	    
	    

	    //------------------------------------------------------------------------------
	    private IEnumerator StartClaimCoroutine(ShopProduct product)
	    {
	        ChestImage.sprite = _chestOpenUsed;
	        RewardBox.SetActive(true);
            // These animations run side by side as separate coroutines, and only the one-second
            // wait below delays the buttons.
            StartCoroutine(CoroutineUtils.ScaleInCoroutine(RewardBox, 0f, 3, Vector3.zero, Vector3.one, true));
            ItemText.text = product.GetName();
	        ItemIcon.sprite = product.GetIcon();
            StartCoroutine(CoroutineUtils.ScaleInCoroutine(ChestImage.gameObject, 1f,3, Vector3.one, new Vector3(0.7f, 0.7f, 1f), false));
            StartCoroutine(CoroutineUtils.MoveFromTo(ChestImage.transform, ChestImage.transform.position, ChestImage.transform.position + Vector3.up, 5f, 1f));
            yield return new WaitForSeconds(1);
            OkButton.SetActive(true);
            GoToShopButton.SetActive(true);
        }

	    protected override void OnDestroy()
	    {
	        base.OnDestroy();
	        // Resetting the shared id makes Start log an error if the scene is loaded again
	        // without ShowItemReward. The crate id and sender name keep their values.
	        _itemId = -1;
	        // Whenever this scene closes, an open shop is flagged to refresh and resort.
	        if (SceneIsLoaded.Shop() && Shop.Instance)
            {
                Shop.Instance.FlagRefreshAndResort();
            }
        }
	}
}
