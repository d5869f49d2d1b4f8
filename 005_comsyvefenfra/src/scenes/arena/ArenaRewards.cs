/*
 * Shows the reward chest for a finished arena run and plays its reveal. Awake picks the closed
 * chest sprite from the run's wins and queues a claim request. SuccessCallback stores the rewards,
 * then either starts the reveal through StartClaim or shows the OK button at once. Update steps
 * UpdateClaim through one stage per second: open the chest, show the reward boxes, apply XP, add
 * gems, show OK. OnDestroy removes the sub-canvas added during the XP stage, refreshes any open
 * ArenaEnter overlay and shows the first item reward.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.scenes.arena
{
    public class ArenaRewards : BaseScene
    {
        [Header("Linking")]
        public GameObject RewardBox1;
        public GameObject RewardBox2;
        public GameObject OkButton;
        public Image ChestImage;

        private Canvas _playerInfoSubCanvas;
        private RewardContainer _rewards;

        public Sprite[] ChestSprites;
        public Sprite[] ChestOpenSprites;

        /// <summary>
        /// Win count of the active run, clamped to 0 to 12 wherever it selects a chest sprite.
        /// </summary>
        private int _chestIndex = 0;

        private int _claimGemReward;
        private int _claimExperienceReward;
        /// <summary>
        /// -1 means no claim is running; StartClaim sets 0 and UpdateClaim adds one per elapsed
        /// second.
        /// </summary>
        private int _claimState = -1;
        private float _claimTimer;

        protected override void Awake()
        {
            base.Awake();

            _chestIndex = 0;
            if (Storage.Instance.ArenaState != null && Storage.Instance.ArenaState.ActiveArenaRun != null)
            {
                _chestIndex = Storage.Instance.ArenaState.ActiveArenaRun.GetWins();
            }

            // Wins above 12 reuse sprite 12, e.g. 15 wins shows ChestSprites[12]; runs of 12 or
            // more wins need arrays of at least 13 entries.
            ChestImage.sprite = ChestSprites[Mathf.Clamp(_chestIndex, 0, 12)];
            // Queued in Awake, so the reveal waits for the ClaimArenaRunResponse handled in
            // SuccessCallback.
            SocialServer.Instance.QueueRequest(new ClaimArenaRunRequest());


            if (OkButton)
            {
                // OK stays hidden until the reveal finishes or the response carries no reward.
                OkButton.SetActive(false);
            }
        }

        /// <summary>
        /// Activates the box, its child 0 and the icon child at childIconIndex.
        /// </summary>
        static private void EnableRewardBoxWithText(GameObject obj, int childIconIndex)
        {
            obj.SetActive(true);

            obj.transform.GetChild(0).gameObject.SetActive(true);
            obj.transform.GetChild(childIconIndex).gameObject.SetActive(true);
        }

        private void DisplayPrizes(int gemReward, int experienceReward)
        {
            StartClaim(gemReward, experienceReward);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected void Update()
        {
            UpdateClaim();

        }

        private Canvas AttachSubCanvasToGameObject(GameObject toAttach)
        {
            if (!toAttach)
            {
                return null;
            }

            // The added canvas overrides sorting on UIOverlay at order 102, so the object draws by
            // its own order rather than its parent canvas; OnDestroy removes it.
            Canvas playerInfoCanvas = toAttach.AddComponent<Canvas>();

            playerInfoCanvas.overrideSorting = true;
            playerInfoCanvas.sortingLayerName = "UIOverlay";
            playerInfoCanvas.sortingOrder = 102;

            return playerInfoCanvas;
        }

        private void UpdateClaim()
        {
            // While idle the timer is held at 1, so the first stage fires one second after
            // StartClaim.
            if (_claimState == -1)
            {
                _claimTimer = 1.0f;
                return;
            }

            _claimTimer -= Time.deltaTime;
            if (_claimTimer > 0)
            {
                return;
            }

            // Each elapsed second advances one stage, so stage 1 comes at about one second and
            // stage 5 at about five; after 5 the state keeps rising but matches no stage.
            _claimState++;
            _claimTimer = 1.0f;

            // All reward animations fly toward a child named Anchor of the scene canvas.
            Transform anchorPosition = Canvas.transform.Find("Anchor"); //All things fly towards a CanvasChildRectangle called "Anchor"

            // CHEST open animation
            if (_claimState == 1)
            {
                // Swaps to the open chest with the same clamped index and records the claim for
                // analytics.
                ChestImage.sprite = ChestOpenSprites[Mathf.Clamp(_chestIndex, 0, 12)];
                FraAnalytics.ArenaRewardClaimed(_claimGemReward, _claimExperienceReward, _chestIndex);
            }


            // Scale in reward text
            if (_claimState == 2)
            {
                RewardBox1.SetActive(true);
                // Box 2 starts 0.5 later than box 1, so the two rewards appear one after the
                // other.
                StartCoroutine(CoroutineUtils.ScaleInCoroutine(RewardBox1, 0.0f, 3.0f, Vector3.zero, Vector3.one, true, new Vector3(0, 15, 0)));
                Text xpRewardText = RewardBox1.GetComponentInChildren<Text>();
                xpRewardText.text = _claimExperienceReward.ToString();

                RewardBox2.SetActive(true);
                StartCoroutine(CoroutineUtils.ScaleInCoroutine(RewardBox2, 0.5f, 3.0f, Vector3.zero, Vector3.one, true, new Vector3(0, 15, 0)));
                Text gemRewardText = RewardBox2.GetComponentInChildren<Text>();
                gemRewardText.text = _claimGemReward.ToString();

                // Pull the chest up
                StartCoroutine(CoroutineUtils.ScaleInCoroutine(ChestImage.gameObject, 1f, 3f, Vector3.one, new Vector3(0.7f, 0.7f, 1.0f), false));
                StartCoroutine(CoroutineUtils.MoveFromTo(ChestImage.transform, ChestImage.transform.position, ChestImage.transform.position + Vector3.up, 5f, 1.0f));
            }


            // Launch XP orbs and XP animation
            if (_claimState == 3)
            {
                // The whole XP stage, including saving experience and level, is skipped when no
                // PlayerInfoHandler exists.
                PlayerInfoHandler playerInfoHandler = PlayerInfoHandler.Instance;
                if (playerInfoHandler)
                {
                    Vector3 targetPosition = playerInfoHandler.GetExperienceTargetPosition();
                    CurrencyJuiceAnimation.CreateXpAnimation(anchorPosition, RewardBox1.transform.position, targetPosition, _claimExperienceReward, -2.5f);
                    PopupText popupText = PopupText.CreateTextPopupInScreenSpace(anchorPosition, targetPosition - new Vector3(0, 0.2f, 0), "+" + _claimExperienceReward, Color.blue, Color.black);
                    popupText.SetDeltaPosition(new Vector3(0, -0.15f, 0));

                    // Experience and level take the totals from the response instead of adding to
                    // the stored values; the level is only written when LevelReward is positive.
                    Storage.Instance.PlayerAccount.SetExperience(_rewards.TotalExperience);

                    // Display player level up (if a players level has gone up it's the case)
                    if (_rewards.LevelReward > 0)
                    {
                        Storage.Instance.PlayerAccount.SetLevel(_rewards.TotalLevel);
                    }

                    PlayerInfoHandler.Instance.RefreshWithAnimation();
                    _playerInfoSubCanvas = AttachSubCanvasToGameObject(PlayerInfoHandler.Instance.gameObject);
                }
            }

            // Launch gems orbs
            if (_claimState == 4)
            {
                // Gems are added to the local balance at this stage, then orbs fly from box 2 to
                // the gem counter's target position.
                Storage.Instance.PlayerAccount.HardCurrency += _claimGemReward;

                GameObject gemElement = PlayerAccount.GetCurrencyElement(Product.ECurrency.GEMS);
                ScrollElement scrollElement = gemElement.GetComponent<ScrollElement>();
                CurrencyJuiceAnimation.CreateCoinAnimation(anchorPosition, RewardBox2.transform.position, scrollElement.TargetPosition(), _claimGemReward, Product.ECurrency.GEMS);

            }

            // Display "OK" button
            if (_claimState == 5)
            {
                OkButton.SetActive(true);
            }
        }

        private void StartClaim(int gemReward, int experienceReward)
        {
            _claimGemReward = gemReward;
            _claimExperienceReward = experienceReward;
            _claimState = 0;
        }

        //################# RESPONSE #################
        public override void SuccessCallback(Response response)
        {
            if (response is ClaimArenaRunResponse)
            {
                ClaimArenaRunResponse claimResponse = (ClaimArenaRunResponse)response;

                // Rewards are stored even when empty, so OnDestroy can still check them for items.
                _rewards = claimResponse.Rewards;
                if (_rewards != null && _rewards.ContainsReward())
                {
                    DisplayPrizes(_rewards.HardCurrencyReward, _rewards.ExperienceReward);
                }
                else
                {
                    // With no reward the chest stays closed and no claim analytics is sent.
                    OkButton.SetActive(true);
                }

            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes the sub-canvas attached during the XP stage.
            GameObject.Destroy(this._playerInfoSubCanvas);
            // If ArenaEnter is still loaded, its text and buttons are rebuilt to reflect the state
            // after the claim.
            ArenaEnter arenaEnter = GameObject.FindObjectOfType<ArenaEnter>();
            if (arenaEnter)
            {
                arenaEnter.SetPanelTextAndButton();
            }

            // Only the first item is shown and tracked.
            if (_rewards != null && _rewards.Items != null && _rewards.Items.Count > 0)
            {
                // Grant it locally too for display
                ItemRewards.ShowItemReward(_rewards.Items[0], -1, "Arena Prize");
                FraAnalytics.ArenaItemClaimed(_rewards.Items[0],_chestIndex);
            }
        }
    }
}
