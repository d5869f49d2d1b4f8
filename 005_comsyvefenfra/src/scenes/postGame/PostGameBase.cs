/*
 * Runs the post-game podium scene. Awake sorts the players by finishing position, spaces out
 * near-identical finish times, builds the 2v2 clan banners, bumps the account's game counters and
 * works out where the camera should stop beside the podium. Start places the players on the
 * podium, sets up their info panels and the home button slide-in, and records the load time. Each
 * frame the camera eases toward the podium. Only after it arrives do the info panels follow their
 * players, subclass transitions run, and the one-time hook set up the cool-moments button and
 * screenshot. Touches on the chest, presses on a player and smack talk are handled alongside, and
 * subclasses extend the scene through the virtual hooks.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.preGame;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using Random = System.Random;

#endregion

namespace com.syvefen.fra.scenes.postGame
{
    public class PostGameBase : BaseScene
    {
        /// <summary>
        /// Time scale for the UI slide-ins: UpdateUiElements divides the seconds elapsed since
        /// Start by this value.
        /// </summary>
        public float TransitionInTime = 1.0f;

        private float _cameraMovementTime = 0.5f;
        /// <summary>
        /// Added to the podium position to get the camera target. Create2v2Flags swaps in a smaller
        /// offset for 2v2, and that takes effect only because Awake computes the target after
        /// calling it.
        /// </summary>
        private Vector3 _cameraOffset = new Vector3(1.96f, 0.5f, 0.0f);

        /// <summary>
        /// Seconds after Start before the home button begins sliding in, subtracted in the same
        /// scaled units as TransitionInTime.
        /// </summary>
        private float _homeButtonDelay = 2.0f;

        private Transform _mainCamera;
        protected Podium _podium;
        protected List<Player> _players;
        protected DateTime _onSceneLoadedTimestamp;
        private float _cameraMovementTimer;
        private Vector3 _cameraStartPosition;
        private Vector3 _cameraTargetPosition;
        private PostGameTransition _homeButtonPostGameTransition;
        private Transform _parantFromSmackTalk;

        /// <summary>
        /// One slot per podium index 0 to 3, holding the bubble currently shown above that player
        /// so that a new one can replace it.
        /// </summary>
        private GameObject[] _playerSmackBubbleReferences = new GameObject[4];
        public GameObject SmackTalkBubble;

        public GameObject StatGainedGroup;
        public float StatGainedGroupXPosWithoutChat;

        public GameObject PlayerInfos;
        public PlayerInfoPostGame[] InfoHandlers;
        /// <summary>
        /// The info panel that is currently expanded, or null. Pressing the same player twice uses
        /// it to toggle the panel shut.
        /// </summary>
        private PlayerInfoPostGame _lastClicked;

        /// <summary>
        /// Spine renderer of the player whose panel is open, lifted above the overlay while open
        /// and put back to the Player layer when closed.
        /// </summary>
        private SpineSetupController _previousSpineController;

        private ClanEmblem WinnerFlag;
        private GameObject WinnerFlagWorldPos;
        private ClanEmblem LoserFlag;
        private GameObject LoserFlagWorldPos;

        /// <summary>
        /// Ensures OnCompletedCameraTransition fires once, even though the arrived branch of
        /// UpdateCamera runs every frame.
        /// </summary>
        private bool _completedCameraTransition;

        public SetSprite CoolMomentsAnimationBig;
        public SetSprite CoolMomentsAnimationSmall;
        /// <summary>
        /// Counts the animation callbacks; only the first three produce a red notification.
        /// </summary>
        private int _coolMomentsNotificationCounter;

        public Button CoolMomentsButton;
        
        /// <summary>
        /// The order matters. Players must be sorted before the time fix-up and the 2v2 flags,
        /// because both treat index 0 as the winner. The flags must also run before the camera
        /// target is computed, since they can change _cameraOffset.
        /// </summary>
        protected override void Awake()
        {
            GamePlayCamera.SetCameraState(GamePlayCamera.ECameraState.POSTGAME);

            base.Awake();
                
            CoolMomentsButton.interactable = false;

            // Index 0 is the winner from here on; ShowSmacktalkIcon and PressedPlayer also index
            // panels and bubbles by this order.
            _players = GameController.Players.OrderBy(player => player.FinishingPosition).ToList();

            CheckForIdenticalTimes();

            Create2v2Flags();

            GameObject podiumObj = GameObject.Find("Podium");
            if (podiumObj)
            {
                _podium = podiumObj.GetComponent<Podium>();
                if (_podium)
                {
                    // Camera target is the podium position plus the offset, e.g. podium at (10, 2,
                    // 0) with the default offset gives (11.96, 2.5, 0). UpdateCamera ignores the z
                    // part.
                    _cameraTargetPosition = new Vector3(_podium.transform.position.x + _cameraOffset.x,
                        _podium.transform.position.y + _cameraOffset.y,
                        _podium.transform.position.z + _cameraOffset.z);
                }
                else
                {
                    // A Podium object without a Podium component falls back to centring on the
                    // main player.
                    _cameraTargetPosition = GameController.MainPlayer.transform.position;

                    Debug.LogWarning("Podium Not Found!");
                }
            }
            else
            {
                // With no Podium object at all, _cameraTargetPosition keeps its default of the
                // zero vector, and the camera moves there.
                Debug.LogError("podium is missing");
            }

            ApplyStats();

            if (SmackTalkBubble == null)
            {
                Debug.LogWarning("SmackTalkBubble should be linked in the editor. Fix it in the post lobby scene");
            }
        }

        /// <summary>
        /// Only in 2v2 mode: it finds the banner objects, regroups the players so that both winners
        /// sit at indices 0 and 1 and the losers at 2 and 3, then fills in each banner's name,
        /// emblem and win count.
        /// </summary>
        private void Create2v2Flags()
        {
            if (GameController.GameMode == GameMode.TwoVersusTwo)
            {
                WinnerFlag = GameObject.Find("LevelCanvas/Anchor/2v2Banners/Winner").GetComponent<ClanEmblem>();
                LoserFlag = GameObject.Find("LevelCanvas/Anchor/2v2Banners/Loser").GetComponent<ClanEmblem>();
                WinnerFlagWorldPos = GameObject.Find("2v2Podium/WinnerFlagPos");
                LoserFlagWorldPos = GameObject.Find("2v2Podium/LoserFlagPos");

                string winningClanId = _players[0].ClanId;

                // Moves the winner's teammate to index 1. Example: clans [A, B, A, B] finds A at i
                // = 2 and reinserts it, giving [A, A, B, B]. If the teammate is already at index
                // 1, the loop stops at once.
                for (int i = 1; i < _players.Count; i++)
                {
                    if (winningClanId == _players[i].ClanId)
                    {
                        if (i == 1)
                        {
                            break;
                        }
                        Player savedPlayer = _players[i];
                        _players.RemoveAt(i);
                        _players.Insert(1, savedPlayer);
                    }
                }

                var clanAWins = 0;
                var clanBWins = 0;
                // clanAWins ends up as the winner's previous total and clanBWins as the loser's.
                // Example: stored clan A wins 2 and clan B wins 5, with B winning. The values are
                // swapped to 5 and 2, and the increment below makes it 6 to 2.
                if (PreGame2v2.LatestTwoVsTwoState != null)
                {
                    clanAWins = PreGame2v2.LatestTwoVsTwoState.clanAWins;
                    clanBWins = PreGame2v2.LatestTwoVsTwoState.clanBWins;

                    if (winningClanId != PreGame2v2.LatestTwoVsTwoState.clanAId)
                    {
                        clanAWins = PreGame2v2.LatestTwoVsTwoState.clanBWins;
                        clanBWins = PreGame2v2.LatestTwoVsTwoState.clanAWins;
                    }
                }
                //Increment the win
                clanAWins++;

                WinnerFlag.SetClanName(_players[0].ClanName);
                WinnerFlag.SetEmblem(_players[0].ClanEmblem);
                // Pluralised except for exactly one, so 1 gives "1 WIN" and 0 or 6 gives "0 WINS"
                // or "6 WINS".
                WinnerFlag.transform.Find("Wins/Text").GetComponent<UnityEngine.UI.Text>().text = clanAWins + " WIN" + ((clanAWins != 1) ? "S" : string.Empty);
                // Reads _players[3] as the losing side, so this path expects four players after
                // the regrouping above.
                LoserFlag.SetClanName(_players[3].ClanName);
                LoserFlag.SetEmblem(_players[3].ClanEmblem);
                LoserFlag.transform.Find("Wins/Text").GetComponent<UnityEngine.UI.Text>().text = clanBWins + " WIN" + ((clanBWins != 1) ? "S" : string.Empty);
                _cameraOffset = new Vector3(0.96f, 0.4f, 0.0f);

                Update2v2FlagPositions();
            }
        }

        /// <summary>
        /// Counts this finished game once per scene load, and only when the account and its
        /// daily-reward data exist.
        /// </summary>
        private void ApplyStats()
        {
            if (Storage.Instance != null && Storage.Instance.PlayerAccount != null
                                         && Storage.Instance.PlayerAccount.RemainingDailyRewards != null)
            {
                Storage.Instance.PlayerAccount.RemainingDailyRewards.GamesPlayedToday++;
                Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameAd++;
                Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameChest++;
                Storage.Instance.PlayerAccount.GamesPlayedThisSession++;
            }
        }

        /// <summary>
        /// Example with sorted times 1000, 1008, 1015: 1008 is within 10 of 1000 and becomes 1010.
        /// 1015 is then within 10 of 1010 and becomes 1020, so bumps cascade down the list. The
        /// change is written into ServerFinishTime itself.
        /// </summary>
        private void CheckForIdenticalTimes()
        {//Hardcoded check to see the time difference of two players are so close that it rounds down to the same time in minsec format. Fix here for visual purposes only.
            if (_players.Count < 1)
            {
                return;
            }
            long lastTime = _players[0].ServerFinishTime;

            for (int i = 1; i < _players.Count; i++)
            {
                if (_players[i].ServerFinishTime - 10 <= lastTime)//10ms 
                {
                    lastTime = _players[i].ServerFinishTime = lastTime + 10;
                }
            }
        }

        /// <summary>
        /// Runs after Awake, so _podium and the sorted _players are ready when SetupPodium places
        /// players and fills the info panels.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            SetupPodium();
            Create2v2Flags();
            _mainCamera = Camera.main.transform;

            // The camera's position at this moment is where the half-second pan in UpdateCamera
            // starts.
            _cameraStartPosition = _mainCamera.transform.position;


            RectTransform homeButton = GameObject.Find("Canvas/Anchor/HomeButton").GetComponent<RectTransform>();
            _parantFromSmackTalk = GameObject.Find("Canvas/Anchor").GetComponent<Transform>();
            _homeButtonPostGameTransition = new PostGameTransition();
            _homeButtonPostGameTransition.ToMove = homeButton;
            // The home button starts 200 units to the right of its laid-out spot and is moved
            // there right away, so it stays off to the side until its transition begins.
            _homeButtonPostGameTransition.StartPosition = homeButton.anchoredPosition3D + new Vector3(200f, 0f, 0f);
            _homeButtonPostGameTransition.EndPosition = homeButton.anchoredPosition3D;
            homeButton.anchoredPosition3D = _homeButtonPostGameTransition.StartPosition;

            // UpdateUiElements measures elapsed time from here in wall-clock UTC rather than
            // Time.deltaTime.
            _onSceneLoadedTimestamp = DateTime.UtcNow;

            FraAnalytics.LogPlayerStats();
            FraAnalytics.PlayedGameType(GameController.GameMode, true);
        }

        /// <summary>
        /// Called each frame, but only once the camera has arrived. It advances the home-button
        /// slide and keeps each active info panel anchored to its player's on-screen position.
        /// </summary>
        protected virtual void UpdateUiElements()
        {
            double deltaTime = (DateTime.UtcNow - _onSceneLoadedTimestamp).TotalSeconds;
            float t = (float)(deltaTime / TransitionInTime);

            if (_homeButtonPostGameTransition != null)
            {
                // Example with TransitionInTime 1 and delay 2: at 2.5 s after Start, t = 2.5 and
                // Lerp receives 0.5.
                _homeButtonPostGameTransition.Lerp(t - _homeButtonDelay / TransitionInTime);
            }

            if (PlayerInfos != null)
            {
                // Child 0 of PlayerInfos is the dimming overlay, so panel i is child i + 1.
                // Children past the player count are skipped.
                for (int i = 0, size = PlayerInfos.transform.childCount - 1; i < size; i++)
                {
                    if (i >= _players.Count)
                    {
                        continue;
                    }

                    Transform t2 = PlayerInfos.transform.GetChild(i + 1);
                    if (t2)
                    {
                        if (t2.gameObject.activeSelf)
                        {
                            Player player = _players[i];
                            if (player)
                            {
                                Vector2 screenLocation;
                                // Converts the player's world position into the canvas's local
                                // coordinates, so the panel can be placed with anchoredPosition.
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                                    Canvas.transform as RectTransform,
                                    Camera.main.WorldToScreenPoint(player.transform.position), Camera.main,
                                    out screenLocation);

                                transform.position = Canvas.transform.TransformPoint(screenLocation);

                                t2.GetComponent<RectTransform>().anchoredPosition = screenLocation;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("UpdateUiElements() whos taken the child???    DO NOT USE GetChild() IRRESPONSIBLY");
                    }
                }
            }
        }

        protected virtual void UpdateTransitions()
        {

        }
        
        /// <summary>
        /// Places a bubble one unit above the matching player. A player not in the list, or beyond
        /// index 3, gets no bubble because the bubble slots hold only four.
        /// </summary>
        public void ShowSmacktalkIcon(string playerId, int smackTalkId)
        {
            if (SmackTalkBubble != null)
            {
                Vector3 playerPos = Vector3.zero;
                int playerIndex = -1;
                for (int i = 0; i < _players.Count; i++)
                {
                    if (_players[i].PlayerId == playerId)
                    {
                        playerPos = _players[i].transform.position + Vector3.up;
                        playerIndex = i;
                        break;
                    }
                }
                if (playerIndex < 0 || playerIndex > 3)
                {
                    Loggers.Game.Warn("Someone who should not be able to press smack bubble was able to press it!");
                    return;
                }

                GameObject bubble = Instantiate(SmackTalkBubble);
                bubble.transform.SetParent(_parantFromSmackTalk, false);
                // A second smack talk from the same player replaces their previous bubble instead
                // of stacking it.
                if (_playerSmackBubbleReferences[playerIndex] != null)
                {
                    Destroy(_playerSmackBubbleReferences[playerIndex]);
                }

                SmacktalkBubble component = bubble.GetComponent<SmacktalkBubble>();

                if (component)
                {
                    // SetSmackTalkId returns the bubble's own GameObject, which is what gets
                    // destroyed on the next replacement.
                    _playerSmackBubbleReferences[playerIndex] = component.SetSmackTalkId(smackTalkId, playerPos);
                }
                else
                {
                    Debug.LogWarning("1.7 Bubble not found");
                }
            }
        }

        /// <summary>
        /// Sends the smack talk to every other human player with an id, skipping bots and the main
        /// player. A request goes out only if at least one recipient remains. The sender's own
        /// bubble is shown locally either way.
        /// </summary>
        public void SendSmacktalk(SmacktalkIds smackTalkId)
        {
            List<string> players = new List<string>();
            string myPlayerId = Storage.Instance.PlayerAccount.PlayerId;
            for (int i = 0; i < _players.Count; i++)
            {
                if (!_players[i].IsBot && !_players[i].MainPlayer && !string.IsNullOrEmpty(_players[i].PlayerId))
                {
                    players.Add(_players[i].PlayerId);
                }
            }

            if (players.Count > 0)
            {
                SocialServer.Instance.SendRequest(new SmackTalkRequest(players, (int)smackTalkId));
            }
            ShowSmacktalkIcon(myPlayerId, (int) smackTalkId);
        }

        protected virtual void Update()
        {
            UpdateCamera();
            UpdateRay();
        }

        /// <summary>
        /// Tests a touch against the chest. The ray origin's x and y are used with the chest's z,
        /// so the box-bounds test works in the screen plane. The test is skipped while any overlay
        /// scene is open.
        /// </summary>
        private void UpdateRay()
        {
            if (SingleTouchInput.hasInput() && _podium && _podium.Chest && !SceneIsLoaded.AnyOverlay())
            {
                Vector3 inputPosition = SingleTouchInput.getInputPosition();
                Ray ray = Camera.main.ScreenPointToRay(inputPosition);
                Vector3 orgCast = ray.origin;
                orgCast.z = _podium.Chest.transform.position.z;

                if (_podium.Chest.BoxCollider.bounds.Contains(orgCast))
                {
                    PressChestButton();
                }
            }
        }

        /// <summary>
        /// Empty hook; subclasses react to a touch on the chest here.
        /// </summary>
        public virtual void PressChestButton()
        {
        }
        
        /// <summary>
        /// For the first 0.5 s it lerps the camera's x and y from the start to the target. After
        /// that it pins the camera to the target every frame, drives the UI updates and
        /// transitions, and fires the completion hook once. The camera's z is never changed.
        /// </summary>
        private void UpdateCamera()
        {
            if (_mainCamera)
            {
                if (_cameraMovementTimer > _cameraMovementTime)
                {
                    UpdateUiElements();

                    UpdateTransitions();

                    _mainCamera.position = new Vector3(_cameraTargetPosition.x, _cameraTargetPosition.y,
                        _mainCamera.position.z);

                    if (!_completedCameraTransition)
                    {
                        _completedCameraTransition = true;
                        OnCompletedCameraTransition();
                    }
                }
                else
                {
                    _cameraMovementTimer += Time.deltaTime;
                    // Example: a timer of 0.25 s gives t = 0.5, halfway along. Vector3.Lerp clamps
                    // t, so overshooting past 0.5 s lands exactly on the target.
                    float t = _cameraMovementTimer / _cameraMovementTime;
                    Vector3 newCameraPos = Vector3.Lerp(_cameraStartPosition, _cameraTargetPosition, t);
                    _mainCamera.position = new Vector3(newCameraPos.x, newCameraPos.y, _mainCamera.position.z);
                }
            }
        }

        /// <summary>
        /// Runs once, the first frame after the camera reaches the podium; subclasses that override
        /// it should call this base to keep the cool-moments setup.
        /// </summary>
        protected virtual void OnCompletedCameraTransition()
        {
            CoolMomentsPostGame();
    
        }

        /// <summary>
        /// Moves the two banners onto their marker objects in the 2v2 podium, doing nothing if any
        /// of the four objects was not found.
        /// </summary>
        private void Update2v2FlagPositions()
        {
            if (GameController.GameMode == GameMode.TwoVersusTwo)
            {
                if (WinnerFlag == null || LoserFlag == null || WinnerFlagWorldPos == null ||
                    LoserFlagWorldPos == null)
                {
                    return;
                }

                WinnerFlag.transform.position = WinnerFlagWorldPos.transform.position;
                LoserFlag.transform.position = LoserFlagWorldPos.transform.position;
            }
        }

        protected override void OnDestroy()
        {
            // Clears the POSTGAME camera state that Awake set.
            GamePlayCamera.SetCameraState(GamePlayCamera.ECameraState.POSTGAME, false);
            base.OnDestroy();
        }

        /// <summary>
        /// Places players on the podium by their sorted index and prepares the per-player info
        /// panels. Does nothing if Awake found no Podium component.
        /// </summary>
        private void SetupPodium()
        {
            if (!_podium)
            {
                Debug.LogWarning("Post Game Base : podium not found");
                return;
            }

            _podium.Activate();

            GamePlayCamera.Target = null;

            // Arena places at most three players, and only those who finished. Other modes place
            // every player. With no game result message, nobody is placed.
            int activeCount = (GameController.GameMode == GameMode.Arena ? 3 : _players.Count);
            
            activeCount = (GameController.GameResultMessage == null ? 0 : activeCount);

            for (int i = 0; i < activeCount; i++)
            {
                if (i >= _players.Count)
                {
                    break;
                }

                Player player = _players[i];
                if (GameController.GameMode == GameMode.Arena)
                {
                    if (player.FinishState == FinishState.Finished)
                    {
                        player.OnSetPodium(_podium, i);
                    }
                }
                else
                {
                    player.OnSetPodium(_podium, i);
                }

             
             }
            // Panel i belongs to player i. Panels for the main player and for indices past the
            // player count are hidden at their grandparent, so no panel exists for the local
            // player.
            if (PlayerInfos != null)
            {
                int playerCount = _players.Count;

                for (int i = 0, size = InfoHandlers.Length; i < size; i++)
                {
                    if (i < playerCount && i < _players.Count)
                    {
                        Player p = _players[i];
                        if (p.MainPlayer)
                        {
                            InfoHandlers[i].transform.parent.parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            // The handler is re-read from child i + 1 of PlayerInfos, the same
                            // child that UpdateUiElements positions. Its button is wired to
                            // HideAllPlayerInfos, and it stays hidden until PressedPlayer opens
                            // it.
                            InfoHandlers[i] =
                                PlayerInfos.transform.GetChild(i + 1).GetComponentInChildren<PlayerInfoPostGame>();
                            InfoHandlers[i].SetInfo(p.PlayerId, p.PlayerName, p.ClanName, p.Level, p.League,
                                p.Prestige,
                                p.Icon, p.PowerUps);

                            InfoHandlers[i].gameObject.SetActive(false);
                            InfoHandlers[i].OnPressedButton = HideAllPlayerInfos;
                        }
                    }
                    else
                    {
                        InfoHandlers[i].transform.parent.parent.gameObject.SetActive(false);
                    }
                }

                ShowPlayerInfoOverlay(false);
            }
        }

        /// <summary>
        /// Collapses and hides the open panel and puts its player's Spine renderer back to the
        /// Player layer at order 0. It leaves _lastClicked set; callers reset it.
        /// </summary>
        private void ClosePreviouslyOpenedPlayerInfo()
        {
            if (_lastClicked != null)
            {
                _lastClicked.SetExpanded(false);
                _lastClicked.gameObject.SetActive(false);
                SetSpineControllerSortingLayerAndIndex("Player", 0);
            }
        }

        /// <summary>
        /// Child 0 of PlayerInfos is the overlay shown behind an open panel.
        /// </summary>
        private void ShowPlayerInfoOverlay(bool show)
        {
            PlayerInfos.transform.GetChild(0).gameObject.SetActive(show);
        }

        public void HideAllPlayerInfos()
        {
            ClosePreviouslyOpenedPlayerInfo();
            SetSpineControllerSortingLayerAndIndex("Player", 0);
            ShowPlayerInfoOverlay(false);

        }

        private void SetSpineControllerSortingLayerAndIndex(string sortingLayer, int index)
        {
            if (_previousSpineController != null)
            {
                _previousSpineController.SetSortingLayer(sortingLayer);
                _previousSpineController.SetOrderInSortingLayer(index);
            }
        }

        /// <summary>
        /// Toggles a player's info panel: pressing the open player closes everything, and pressing
        /// another player swaps panels. Indices outside InfoHandlers and the local account's own
        /// player are ignored.
        /// </summary>
        public void PressedPlayer(int index)
        {
            if (index < 0 || index >= InfoHandlers.Length)
            {
                return;
            }

            if (_players[index].PlayerId == Storage.Instance.PlayerAccount.PlayerId)
            {
                return;
            }

            if (_lastClicked == InfoHandlers[index])
            {
                HideAllPlayerInfos();
                _lastClicked = null;
                _previousSpineController = null;
            }
            else
            {
                ClosePreviouslyOpenedPlayerInfo();

                if (PlayerInfos != null)
                {
                    ShowPlayerInfoOverlay(true);
                    _lastClicked = InfoHandlers[index];
                    _lastClicked.gameObject.SetActive(true);
                    _lastClicked.SetExpanded(true);
                    _previousSpineController = _players[index].GetComponentInChildren<SpineSetupController>();
                    // Puts this player's Spine renderer on the UIOverlay layer at order 51 while
                    // the panel is open. Closing restores Player at 0.
                    SetSpineControllerSortingLayerAndIndex("UIOverlay", 51);
                }
            }
        }

        /// <summary>
        /// With three or more cool moments, a podium screenshot is taken regardless of onboarding
        /// or the button. The button and its animation are set up only outside onboarding. The
        /// first time, the big animation plays and the account is marked as shown. Later times, or
        /// when an overlay is open, get the small one.
        /// </summary>
        protected virtual void CoolMomentsPostGame()
        {
            int coolMoments = CoolMoments.Get().GetNumberOfCoolMoments();
            bool hasNotBeenShown = Storage.Instance.PlayerAccount.HasShownCoolMoments == false;
            if (coolMoments >= 3)
            {
                StartCoroutine(TakeScreenshot(hasNotBeenShown));
            }

            if (Storage.Instance.OnboardingState != null)
            {
                return;
            }
            
            if (CoolMomentsButton == null)
            {
                return;
            }

            if (coolMoments < 3)
            {
                CoolMomentsButton.interactable = false;
                return;
            }
            
            CoolMomentsButton.interactable = true;

            if (hasNotBeenShown && SceneIsLoaded.AnyOverlay())
            {
                // With an overlay open, the small animation is used and HasShownCoolMoments stays
                // false, so the big one can still appear on a later game.
                hasNotBeenShown = false;
            }

            CoolMomentsAnimationSmall.gameObject.SetActive(!hasNotBeenShown);
            CoolMomentsAnimationBig.gameObject.SetActive(hasNotBeenShown);

            if (hasNotBeenShown)
            {
                CoolMomentsAnimationBig.ActionToCall = IncrementNotification;
                Storage.Instance.PlayerAccount.HasShownCoolMoments = true;
            }
            else
            {
                CoolMomentsAnimationSmall.ActionToCall = IncrementNotification;
            }
        }


        /// <summary>
        /// Waits for the end of the frame so the scene is fully rendered before the podium view is
        /// stored. It then fills the three preview images inside whichever animation is showing.
        /// </summary>
        private IEnumerator TakeScreenshot(bool showBigAnimation)
        {
            yield return new WaitForEndOfFrame();
            List<RawImage> toattach = new List<RawImage>();
            GetCoolMomentsPreviewImages(showBigAnimation ? CoolMomentsAnimationBig.gameObject : CoolMomentsAnimationSmall.gameObject, toattach);
            // The offset that shifts the stored podium view depends on the game mode: one value
            // each for Arena and 2v2, and a default for every other mode.
            Vector3 offset = GetPodiumScreenshotOffsetByGameMode(GameController.GameMode);

            CoolMoments.Get().StorePodium(Camera.main, _podium.transform.position + offset);

            CoolMoments.Get().AttachToRawImages(toattach, createGibBubblesWithText: false);
        }

        private Vector3 GetPodiumScreenshotOffsetByGameMode(GameMode mode)
        {
            if (mode == GameMode.Arena)
            {
                return new Vector3(0, 0.5f, 0f);
            }
            else if (mode == GameMode.TwoVersusTwo)
            {
                return new Vector3(0.85f, -0.2f, 0);
            }

            return new Vector3(0.4f, 0.5f, 0);
        }

        /// <summary>
        /// Takes the last three children of the container, last child first, so the container needs
        /// at least three children.
        /// </summary>
        private void GetCoolMomentsPreviewImages(GameObject container, List<RawImage> toAddTo)
        {
            for (int i = 0; i < 3; i++)
            {
                Transform t = container.transform.GetChild(container.transform.childCount - 1 - i);

                toAddTo.Add(t.GetComponentInChildren<RawImage>());
            }
        }

        /// <summary>
        /// Each animation callback raises the count. Calls 1 to 3 show a red notification with that
        /// number on the button, and the fourth hides both animations.
        /// </summary>
        private void IncrementNotification()
        {
            _coolMomentsNotificationCounter++;
            if (_coolMomentsNotificationCounter <= 3)
            {
                NotificationManager.CreateRedNotification("CoolMoments", CoolMomentsButton.transform,
                    _coolMomentsNotificationCounter);
            }
            else
            {
                CoolMomentsAnimationBig.gameObject.SetActive(false);
                CoolMomentsAnimationSmall.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides both animations before loading the cool-moments scene, so they are not shown again
        /// over it.
        /// </summary>
        public void ShowCoolMoments()
        {
            CoolMomentsAnimationBig.gameObject.SetActive(false);
            CoolMomentsAnimationSmall.gameObject.SetActive(false);
            ChangeScene.LoadScene(ChangeScene.LoadableScene.CoolMoments);
        }
    }
}
