/*
 * Drives the arena lobby overlay for a party. It fills up to four player panels from the party's
 * lobby state and picks which of the ready, claim or pay buttons the local player sees. It closes
 * itself when everyone is ready, when a player cancels or when the close flag is set. Party server
 * messages reach it through ArenaEnterPartyNetworkListener, which calls SetStatusIcon,
 * SetPlayerArenaStatus, PlayerCancelledArenaLobby or SetAllPlayerData, and request responses
 * arrive in SuccessCallback and refresh the local panel. Closing is gated by _canCloseAfterThis,
 * set one second after Awake; Update shows the close button once that time passes and closes the
 * overlay once AutoCloseOverlayTimestamp passes.
 */
using System;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.model.party;
using com.syvefen.fra.network;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.arena;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using com.syvefen.fra.scenes;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.config;

namespace com.syvefen.fra.scenes.arena
{
    public class ArenaEnter : BaseScene
    {
        /// <summary>
        /// Delay between a player cancelling and Update closing the overlay.
        /// </summary>
        public const float SecondsToAutoClose = 1f;
        /// <summary>
        /// Close and Cancel ignore input for this long after Awake, and the close button stays
        /// hidden until it passes.
        /// </summary>
        private const float SecondsToBlockInputAtStart = 1f;

        public GameObject ReadyToPlayButton;
        public GameObject PayForRunButton;
        public GameObject FreeRunButton;
        public GameObject ClaimRunButton;
        public Text HeaderText;
        public Text SubHeaderText;
        public HorizontalLayoutGroup LayoutGroup;

        /// <summary>
        /// Indexed by party position; SetAllPlayerData reads entries 0 to 3 when hiding unused
        /// slots.
        /// </summary>
        public ArenaEnterPanel[] _arenaPanels;

        /// <summary>
        /// Parallel to _arenaPanels: the same index receives that player's outfit.
        /// </summary>
        public SpineSetupController[] _spineControllers;

        public Sprite ProgressGoldImage;
        public Sprite ProgressSilverImage;
        public Sprite ProgressBronzeImage;

        public Color DefaultColor;
        public Color RedColor;

        public Sprite WaitingForPlayerSawblade;
        public Sprite PlayerInLobbySawblade;
        public Sprite PlayerReadySawblade;
        public Sprite PlayerRejectedSawblade;

        public GameObject CloseButton = null;
        /// <summary>
        /// Earliest time Close proceeds; set in Awake, and reset to MinValue wherever a close must
        /// go through at once.
        /// </summary>
        private DateTime _canCloseAfterThis = DateTime.MinValue;
        /// <summary>
        /// MaxValue means no auto-close is pending; PlayerCancelledArenaLobby sets it one second
        /// ahead and Update closes once it passes.
        /// </summary>
        public DateTime AutoCloseOverlayTimestamp = DateTime.MaxValue;

        protected override void Awake()
        {
            base.Awake();

            // Hidden at start; Update shows it once the input block expires.
            CloseButton.gameObject.SetActive(false);
            _canCloseAfterThis = DateTime.UtcNow.AddSeconds(SecondsToBlockInputAtStart);
        }

        public void Close()
        {
            if (DateTime.UtcNow < _canCloseAfterThis)
            {
                return;
            }

            // The enum value is parsed from the loaded scene's name, ignoring case, so the scene
            // name must match a LoadableScene member or Enum.Parse throws.
            ChangeScene.LoadableScene thisLevel = (ChangeScene.LoadableScene)Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
            ChangeScene.UnloadScene(thisLevel);
        }

        protected override void Start()
        {
            base.Start();

            // A pending close flag means the overlay should not stay open: the flag is cleared so
            // the next opening behaves normally, and the input block is lifted so Close is not
            // ignored.
            if (PartyModule.Instance.CloseArenaVote)
            {
                PartyModule.Instance.CloseArenaVote = false;
                _canCloseAfterThis = DateTime.MinValue;
                Close();
                return;

            }

            SetAllPlayerData();
            SetPanelTextAndButton();

            // Search for this players account, search for its place in the party and then set arena state to IN LOBBY
            if (PartyModule.Instance.GetParty() != null)
            {
                // The local player's party index decides which panel shows the in-lobby sawblade;
                // an out-of-range index is logged and skipped by SetStatusIcon.
                SetStatusIcon(PartyModule.Instance.GetParty().GetPlayerIndex(Storage.Instance.PlayerAccount.PlayerId), SetArenaLobbyState.ArenaLobbyState.PLAYER_IN_LOBBY);
            }
        }

        public void SetAllPlayerData()
        {
            PartyModule partyModule = PartyModule.Instance;

            Party party = null;

            if (partyModule != null)
                party = partyModule.GetParty();

            if (partyModule != null && party != null && _arenaPanels != null)
            {
                int playerCount = party.Count();

                for (int i = 0; i < playerCount; ++i)
                {
                    SetPlayerArenaStatus(i);
                }

                // Slots beyond the party size are hidden through the panel's parent, e.g. a party
                // of 2 hides slots 2 and 3.
                for (int i = playerCount; i < 4; ++i)
                {
                    ArenaEnterPanel panel = _arenaPanels[i];
                    if (panel != null && panel.transform.parent != null)
                    {
                        panel.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        Debug.LogWarning("SetAllPlayerData() ArenaEnterPanel == null");
                    }
                }

                // Padding recenters the visible panels after the unused slots are hidden.
                SetLayoutGroupPaddingLeftRight(playerCount);
            }
            else
            {
                Debug.LogWarning("SetAllPlayerData() PartyModule.Instance == null || PartyModule.Instance.GetParty() == null || _arenaPanel == null");
            }
        }

        private void SetLayoutGroupPaddingLeftRight(int numberOfPlayers)
        {
            int leftPad = 0;
            int rightPad = 0;

            // E.g. 1 player gets 200 on each side, 2 players get 100, and 3 or 4 get 0; a count of
            // 0 is treated like 1.
            if (numberOfPlayers <= 1)
            {
                leftPad = 200;
                rightPad = 200;
            }
            else if (numberOfPlayers <= 2)
            {
                leftPad = 100;
                rightPad = 100;
            }
            LayoutGroup.padding.left = leftPad;
            LayoutGroup.padding.right = rightPad;
        }

        public void SetWaiting(int index)
        {
            // Only the panel text changes, and it is skipped if the panel has no TextInfo.
            Text positionText = _arenaPanels[index].TextInfo;
            if (positionText)
            {
                positionText.text = "Waiting for player";
            }
        }

        public void SetStatusIcon(SetArenaLobbyState newStateContainer)
        {
            string playerId = newStateContainer.playerId;
            // Maps the message's player id to a panel position; an index outside the four slots
            // only skips the icon update, and the ready and cancel handling below still runs.
            int index = PartyModule.Instance.GetParty().GetPlayerIndex(playerId);
            SetArenaLobbyState.ArenaLobbyState newState = newStateContainer.arenaLobbyState;

            if (index >= 0 && index < 4)
            {
                SetStatusIcon(index, newState);
            }

            if (newState == SetArenaLobbyState.ArenaLobbyState.PLAYER_READY)
            {
                // Any PLAYER_READY message, local or remote, can be the last one needed, so the
                // everyone-ready check runs here and unloads the overlay.
                if (PartyModule.Instance.IsEveryoneReadyToStartArena())
                {
                    ChangeScene.UnloadScene(ChangeScene.LoadableScene.ArenaEnter);
                }
            }
            else if (newState == SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED)
            {
                PlayerCancelledArenaLobby();
            }
        }

        public void PlayerCancelledArenaLobby()
        {
            // Shows the cancellation in red, removes every action button so no one can ready up,
            // and schedules Update to close the overlay SecondsToAutoClose later.
            SubHeaderText.text = "PLAYER CANCELLED";
            SubHeaderText.color = RedColor;
            DisableButtons();
            AutoCloseOverlayTimestamp = DateTime.UtcNow.AddSeconds(SecondsToAutoClose);
        }

        /// <summary>
        ///     Set the small sawblade icon based on whether the player is
        /// waiting, in lobby, ready to play or rejected
        /// </summary>
        private void SetStatusIcon(int index, SetArenaLobbyState.ArenaLobbyState newState)
        {
            if (index < 0 || index >= _arenaPanels.Length)
            {
                Debug.LogErrorFormat("SetStatusIcon: no arena panel for index {0}", index);
                return;
            }
            Image icon = _arenaPanels[index].SawbladeIcon;

            // States other than these four leave the sprite unchanged.
            if (newState == SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER)
            {
                icon.sprite = WaitingForPlayerSawblade;
            }
            else if (newState == SetArenaLobbyState.ArenaLobbyState.PLAYER_IN_LOBBY)
            {
                icon.sprite = PlayerInLobbySawblade;
            }
            else if (newState == SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED)
            {
                icon.sprite = PlayerRejectedSawblade;
            }
            else if (newState == SetArenaLobbyState.ArenaLobbyState.PLAYER_READY)
            {
                icon.sprite = PlayerReadySawblade;
            }
        }

        /// <summary>
        ///     Take a players server-stored Arena Data and set the big panels that show the player's
        /// Name, Spine avatar, arena-win, arena-loss and currently active run
        /// 
        /// Check this.SetStatusIcon as well for the sawblade icons
        /// </summary>
        public void SetPlayerArenaStatus(int index)
        {
            if (index < 0 || index >= _arenaPanels.Length)
            {
                Debug.LogErrorFormat("SetPlayerArenaStatus: no arena panel for index {0}", index);
                return;
            }

            // The player is looked up by position, so index must follow the same party order that
            // GetPlayerIndex uses.
            var player = PartyModule.Instance.GetParty().GetPlayer(index);

            // Reactivates the slot, which SetAllPlayerData may have hidden for a smaller party.
            _arenaPanels[index].transform.parent.gameObject.SetActive(true);
            _arenaPanels[index].Canvas.sortingLayerName = "UI";

            this.SetPlayerData(index, player);

            // A run counts as active if the server flags it or if any win or loss is recorded,
            // e.g. a run ended with 3 losses still shows its record.
            bool activeRun = player.activeArena || (player.arenaLosses > 0 || player.arenaWins > 0);
            SetIfActiveRun(_arenaPanels[index].ArenaStatus, _arenaPanels[index].Wins, activeRun);

            // Only the ready state is set here; the other sawblade states come from SetStatusIcon
            // calls.
            if (player.arenaReadyToPlay)
            {
                SetStatusIcon(index, SetArenaLobbyState.ArenaLobbyState.PLAYER_READY);
            }
            _arenaPanels[index].TextInfo.gameObject.SetActive(false);
            if (activeRun)
            {
                var wins = _arenaPanels[index].Wins;
                int arenaWins = player.arenaWins;
                Sprite arenaWinSprite = this.ProgressBronzeImage;

                // Badge tier by wins: 0 to 4 is bronze, 5 to 9 is silver, 10 or more is gold; 7
                // wins shows silver.
                if (arenaWins >= 10)
                {
                    arenaWinSprite = this.ProgressGoldImage;
                }
                else if (arenaWins >= 5)
                {
                    arenaWinSprite = this.ProgressSilverImage;
                }

                wins.GetComponentInChildren<Text>().text = "Wins " + arenaWins;
                wins.GetComponent<Image>().sprite = arenaWinSprite;
                GameObject arenaStatus = _arenaPanels[index].ArenaStatus;


                int playerLosses = player.arenaLosses;
                // Losses are capped at three markers, one for each of children 1 to 3 of
                // ArenaStatus; child 0 is only toggled by SetIfActiveRun.
                if (playerLosses > 3)
                {
                    playerLosses = 3;
                }

                for (int i = 0; i < playerLosses; i++)
                {
                    arenaStatus.transform.GetChild(i + 1).GetChild(0).gameObject.SetActive(true);
                }

                // Turns off the remaining markers, e.g. 1 loss leaves children 2 and 3 off, so a
                // reused panel keeps no stale markers.
                for (int i = playerLosses; i < 3; i++)
                {
                    arenaStatus.transform.GetChild(i + 1).GetChild(0).gameObject.SetActive(false);
                }
            }

            _arenaPanels[index].NameText.text = player.username.ToUpper();
        }

        private void SetIfActiveRun(GameObject arenaStatus, GameObject wins, bool activeRun)
        {
            // Shows or hides children 0 to 3 of ArenaStatus together with the wins badge; the loss
            // markers inside them are set separately.
            for (int i = 0; i < 4; i++)
            {
                arenaStatus.transform.GetChild(i).gameObject.SetActive(activeRun);
            }

            wins.gameObject.SetActive(activeRun);

        }

        private void SetPlayerData(int index, PlayerLobbyState data)
        {
            // Builds a fresh Outfit from the player's outfit data and passes it to the spine
            // controller at the same index.
            Outfit outfit = new Outfit();
            outfit.SetAvatarComponents(data.outfit);
            _spineControllers[index].SetOutfit(outfit);
        }

        private void DisableButtons()
        {
            ReadyToPlayButton.SetActive(false);
            ClaimRunButton.SetActive(false);
            PayForRunButton.SetActive(false);
            FreeRunButton.SetActive(false);
        }

        public void SetPanelTextAndButton()
        {
            if (!PartyModule.Instance)
            {
                Debug.LogWarning("SetPanelTextAndButton() PartyModule missing!!");
                return;
            }
            if (SubHeaderText == null)
            {
                Debug.LogWarning("SubHeaderText missing : If this is gone something is wrong (probably unloading level already) ");
                return;
            }

            // All four buttons are hidden first, so at most one is visible after the branches
            // below.
            DisableButtons();

            SubHeaderText.color = DefaultColor;

            Party party = PartyModule.Instance.GetParty();

            if (party != null)
            {
                PlayerLobbyState player = party.GetPlayer(Storage.Instance.PlayerAccount.PlayerId);
                if (player != null)
                {
                    bool activeRun = player.activeArena;
                    if (activeRun)
                    {
                        ReadyToPlayButton.SetActive(true);
                        HeaderText.text = "READY FOR ARENA?";
                        // No wins and no losses means the active run has not been played yet.
                        if (player.arenaWins == 0 && player.arenaLosses == 0)
                        {
                            SubHeaderText.text = "START YOUR RUN";
                        }
                        else
                        {
                            SubHeaderText.text = "CONTINUE YOUR RUN";
                        }
                    }
                    else
                    {
                        bool claimableRun = Storage.Instance.ArenaState.HasClaimableActiveArenaRun();
                        int freeRunsLeft = Storage.Instance.ArenaState.RemainingFreeRunsThisCycle;
                        bool haveFreeRuns = freeRunsLeft > 0;

                        // A claimable previous run has to be claimed before a new run is offered.
                        if (claimableRun)
                        {
                            // show claim button
                            HeaderText.text = "READY FOR ARENA?";
                            SubHeaderText.text = "CLAIM PREVIOUS RUN FIRST";
                            ClaimRunButton.SetActive(true);
                        }
                        else
                        {
                            // Price label and currency icon both come from the store config's
                            // arena run product.
                            Product arenaRunProduct = Config.Instance.StoreConfig.ArenaRun;

                            // Big header
                            // Small text
                            HeaderText.text = "READY FOR ARENA?";
                            SubHeaderText.text = "START A NEW RUN";


                            PayForRunButton.SetActive(true);
                            Product.ECurrency payCurrency = arenaRunProduct.GetCurrency();
                            PayForRunButton.GetComponentInChildren<Text>().text = arenaRunProduct.GetPrice().ToString();

                            // Trigger coin-animation
                            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.COINS, 999999f);
                            // The currency icon sits on child 1 of the pay button; a currency
                            // other than coins or gems hides the button.
                            Image purchaseImage = PayForRunButton.transform.GetChild(1).GetComponent<Image>();
                            if (payCurrency == Product.ECurrency.COINS)
                            {
                                purchaseImage.sprite = Resources.Load<Sprite>("Images/ui/global/icon_coin40");
                            }
                            else if (payCurrency == Product.ECurrency.GEMS)
                            {
                                purchaseImage.sprite = Resources.Load<Sprite>("Images/ui/global/icon_gem40");
                            }
                            else
                            {
                                PayForRunButton.SetActive(false);
                            }
                        }
                    }
                }
                else
                {
                    UnityEngine.Debug.LogWarning("ArenaEnter player was null");
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("ArenaEnter party was null");
            }
        }

        public void ReadyToStart()
        {
            // Hidden right away so the ready request is sent only once.
            ReadyToPlayButton.SetActive(false);
            if (PartyModule.Instance.InParty())
            {
                // The local icon is marked ready before ReadyArena is sent; the everyone-ready
                // check then covers the case where this player was the last to ready up.
                SetStatusIcon(PartyModule.Instance.GetParty().GetPlayerIndex(Storage.Instance.PlayerAccount.PlayerId), SetArenaLobbyState.ArenaLobbyState.PLAYER_READY);
                PartyModule.Instance.ReadyArena();
                if (PartyModule.Instance.IsEveryoneReadyToStartArena())
                {
                    ChangeScene.UnloadScene(ChangeScene.LoadableScene.ArenaEnter);
                }
            }
        }

        public void PayForArena()
        {
            // No request is sent while disconnected, or when OpenArenaGemTopOf takes over for the
            // arena run product.
            if (MainMenu.ShowDisconnectAlert())
            {
                return;
            }

            if (BuyArenaScene.OpenArenaGemTopOf(Config.Instance.StoreConfig.ArenaRun))
            {
                return;
            }

            // Disabled while the request is pending, so repeated taps send no further requests.
            PayForRunButton.GetComponent<Button>().interactable = false;

            PayForArenaRunRequest request = new PayForArenaRunRequest();
            SocialServer.Instance.SendRequest(request);
        }
        public void ClaimOldArenaRun()
        {
            ClaimRunButton.SetActive(false);
            // ArenaRewards sends the claim request itself and rebuilds this overlay's buttons when
            // it is destroyed.
            ChangeScene.LoadScene(ChangeScene.LoadableScene.ArenaRewards, true, true);
        }

        public void FreeArenaRun()
        {
            // Sends the same PayForArenaRunRequest as PayForArena, but without the disconnect and
            // top-up checks.
            FreeRunButton.GetComponent<Button>().interactable = false;
            PayForArenaRunRequest request = new PayForArenaRunRequest();
            SocialServer.Instance.SendRequest(request);
        }

        private void RefreshLocalPlayerTextButtonAndPanel()
        {
            if (PartyModule.Instance && PartyModule.Instance.GetParty() != null)
            {
                // Only the local player's panel is rebuilt; the other panels stay as they are.
                int index = PartyModule.Instance.GetParty().GetPlayerIndex(Storage.Instance.PlayerAccount.PlayerId);
                SetPlayerArenaStatus(index);
                SetPanelTextAndButton();
            }
        }

        public override void SuccessCallback(Response response)
        {
            // Both responses change the local player's lobby state, so both renew that state and
            // then refresh the local panel and buttons.
            if (response is ClaimArenaRunResponse)
            {
                PartyModule.Instance.NewPlayerLobbyState();
                RefreshLocalPlayerTextButtonAndPanel();
            }
            else if (response is PayForArenaRunResponse)
            {
                PartyModule.Instance.NewPlayerLobbyState();
                RefreshLocalPlayerTextButtonAndPanel();
            }
        }

        public void Cancel()
        {
            // Ignored only while the input block runs and the close button is still hidden; once
            // the button appears, the guard no longer applies.
            if (DateTime.UtcNow < _canCloseAfterThis && !CloseButton.activeSelf)
            {
                return;
            }

            // Tells the party the arena was cancelled and resets both currency specials before
            // closing.
            PartyModule.Instance.CancelArena();
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.GEMS, 0);
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.COINS, 0);
            Close();
        }

        public void Update()
        {
            DateTime now = DateTime.UtcNow;
            // Once an auto-close is due, the input block is cleared so that Close does not ignore
            // it.
            if (now > AutoCloseOverlayTimestamp)
            {
                _canCloseAfterThis = DateTime.MinValue;
                Close();
            }

            // Reveals the close button on the first frame after the block ends; the null check
            // covers an unassigned button.
            if (now > _canCloseAfterThis && CloseButton != null && !CloseButton.activeSelf)
            {
                CloseButton.SetActive(true);
            }
        }
    }
}
