/*
 * Runs the pre-game map vote: it shows two candidate maps and a revote option, tallies one vote
 * per player identity, sends the local player's votes and the votes of bots this client manages to
 * the game server, and then loads the chosen map. Start reads the lobby state from Storage and
 * either fills the two map slots or switches to a single, non-votable custom map.
 * GameServerCallback only records what arrives (remote votes, a new map pair, the map id and seed
 * from the countdown) and passes every message on to PreGameBase. Update then loads the map scene
 * once and paces the bot votes.
 */
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.utils;
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using UnityEngine.UI;
using System.Linq;
using System;
using MessageType = com.syvefen.fra.network.gameserver.MessageType;

namespace com.syvefen.fra.scenes.preGame
{
    public class PreGameNetworkListener : GameNetworkListener
    {
        public Button Map1Button;
        public Button Map2Button;
        public Button RevoteButton;
        public GameObject VotingContainer;

        public Image Map1Icon;
        public Image Map2Icon;
        public Text Map1NameLabel;
        public Text Map2NameLabel;
        
        public Image Map1VoteBackground;
        public Image Map2VoteBackground;
        public Image RevoteBackground;
        Text _vote1Label;
        Text _vote2Label;
        public Text RevoteLabel;
        
        public Sprite VoteBackgroundUnselected;
        public Sprite VoteBackgroundSelected;
        public Sprite MapSelectedButton;
        
        /// <summary>
        /// Voter identity to chosen option: 1 is the first map, 2 the second, 3 a revote. A changed
        /// vote overwrites the earlier one, so each identity counts once.
        /// </summary>
        readonly Dictionary<int, int> _votes = new Dictionary<int, int>();
        /// <summary>
        /// Map ids shown in the two slots; in custom-game mode _map2 is -1.
        /// </summary>
        int _map1 = 0;
        int _map2 = 0;
        /// <summary>
        /// Stays -1 until a COUNTDOWN message supplies the map id; Update only reacts once it is
        /// above zero.
        /// </summary>
        int _mapToLoad = -1;
        GameServerModule _gameServerModule;
        PreGameBase _preGame;
        bool _voted;
        bool noMapVoting;
        bool _revoted;
        bool _loadMapNextUpdate;
        /// <summary>
        /// Set in Start and cleared at the first load attempt, so the scene load or the error
        /// dialog happens at most once.
        /// </summary>
        bool _onlyRunOnce;
        /// <summary>
        /// Static, so the fallback sprite is loaded once and shared by every instance.
        /// </summary>
        static Sprite _defaultMapSprite;
        string _votedFor = string.Empty;
        string _votedNotFor = string.Empty;
        string _map1Name = string.Empty;
        string _map2Name = string.Empty;
        /// <summary>
        /// Identities of bots owned by this client that still have to vote, consumed front first by
        /// Update.
        /// </summary>
        List<int> _botIdsToVoteFor;
        float _timeToVoteForBot;

        protected override void Awake()
        {
            base.Awake();
            _preGame = GetComponent<PreGameBase>();

          // The vote count labels are the Text children of the two vote backgrounds.
          _vote1Label = Map1VoteBackground.GetComponentInChildren<Text>();
          _vote2Label = Map2VoteBackground.GetComponentInChildren<Text>();
          
          if (_defaultMapSprite == null)
                _defaultMapSprite = Resources.Load<Sprite>("Images/maps/default");
        
            }

        protected override void Start()
        {
            base.Start();
            _onlyRunOnce = true;
            // If the networking object is missing, the player is sent back to the main menu and
            // the rest of Start is skipped, leaving _gameServerModule null; SendMapVote checks for
            // that.
            var gameServer = GameObject.Find("GameServerNetworking(Clone)");
            if (gameServer == null)
            {
                ModalDialogue.CreateForceYes("Failed to connect", "Please try again", () =>
                {
                    ChangeScene.LoadMainMenu();
                });
                return;
            }
            _gameServerModule = gameServer.GetComponent<GameServerModule>();

            RefreshVoteLabels();

            var lobbyState = Storage.Instance.GameStateData.LobbyState;
            if (lobbyState != null)
            {
                // Voting is off when either lobby map id is zero or less; for example mapA 5 and
                // mapB 0 gives custom mode.
                noMapVoting = lobbyState.mapA <= 0 || lobbyState.mapB <= 0;
                if (noMapVoting)
                {
                    // The custom map comes from the current level setting, unless the player is in
                    // a party, in which case the party's custom settings take precedence.
                    int customMapId = Storage.Instance.GameStateData.Settings.CurrentLevel;
                    if (PartyModule.Instance.InParty())
                        customMapId = PartyModule.Instance.GetParty().CustomGameSettings.CustomMapId;
                    SetCustomMapName(customMapId);
                }
                else
                    SetMapNames(Storage.Instance.GameStateData.LobbyState.mapA, Storage.Instance.GameStateData.LobbyState.mapB);

                _preGame.StartCountdown();
                SetupBotVoting();
            }
        }
        
        /// <summary>
        /// Rebuilds the bot vote queue, both at start and after a revote. Only QuickPlay queues
        /// bots, and QuickPlay is assumed when there is no server target. The timer is reset for
        /// every owned bot found, so the last random value of 0.2 to 1 seconds is the one that
        /// applies.
        /// </summary>
        void SetupBotVoting()
        {
            if (_botIdsToVoteFor != null)
                _botIdsToVoteFor.Clear();
            
            GameMode gameMode = GameMode.QuickPlay;
            if (Storage.Instance.GameStateData.GameServerTarget != null)
                gameMode = Storage.Instance.GameStateData.GameServerTarget.GameMode;
            
            if (gameMode != GameMode.QuickPlay)
                return;

            LobbyState lobbyState = Storage.Instance.GameStateData.LobbyState;
          
            if (lobbyState.bots != null)
            {
                for (int i=0; i<lobbyState.bots.Count; i++) 
                {
                    LobbyState.PlayerLobbyState state = lobbyState.bots[i];
                    if (state.managingPlayerIdentity == GameServerModule.Identity) // bot is owned by me
                    {
                        if (_botIdsToVoteFor == null)
                            _botIdsToVoteFor = new List<int>();
                        _botIdsToVoteFor.Add(state.identity);
                        _timeToVoteForBot = UnityEngine.Random.Range(0.2f, 1f);
                    }
                }

                if (_botIdsToVoteFor != null && _botIdsToVoteFor.Count > 0)
                {
                    System.Random r = new System.Random();
                    // Sorting on random keys shuffles the queue, so the owned bots vote in a
                    // random order.
                    _botIdsToVoteFor = _botIdsToVoteFor.OrderBy(x => r.Next()).ToList();
                }
            }
        }

        /// <summary>
        /// Counts the votes for each option; any value other than 1, 2 or 3 is ignored. It then
        /// highlights only the background of the local player's current choice.
        /// </summary>
        void RefreshVoteLabels()
        {
            int vote1 = 0;
            int vote2 = 0;
            int vote3 = 0;
            foreach (int key in _votes.Keys)
            {
                if (_votes[key] == 1)
                    vote1++;
                else if (_votes[key] == 2)
                    vote2++;
                else if (_votes[key] == 3)
                    vote3++;
            }

			Loggers.NetworkGame.Debug("VOTE TOTAL : " + vote1 + "  " + vote2 + "  " + vote3);

            _vote1Label.text = string.Empty + vote1;
            _vote2Label.text = string.Empty + vote2;
            RevoteLabel.text = string.Empty + vote3;

            //Update Local player vote visual feedback
            if (!_votes.ContainsKey(GameServerModule.Identity))
            {
                Map1VoteBackground.sprite = VoteBackgroundUnselected;
                Map2VoteBackground.sprite = VoteBackgroundUnselected;
                RevoteBackground.sprite = VoteBackgroundUnselected;
            }
            else if (_votes[GameServerModule.Identity] == 1)
            {
                Map1VoteBackground.sprite = VoteBackgroundSelected;
                Map2VoteBackground.sprite = VoteBackgroundUnselected;
                RevoteBackground.sprite = VoteBackgroundUnselected;
            }
            else if (_votes[GameServerModule.Identity] == 2)
            {
                Map1VoteBackground.sprite = VoteBackgroundUnselected;
                Map2VoteBackground.sprite = VoteBackgroundSelected;
                RevoteBackground.sprite = VoteBackgroundUnselected;
            }
            else if (_votes[GameServerModule.Identity] == 3)
            {
                Map1VoteBackground.sprite = VoteBackgroundUnselected;
                Map2VoteBackground.sprite = VoteBackgroundUnselected;
                RevoteBackground.sprite = VoteBackgroundSelected;
            }
            else
            {
                Map1VoteBackground.sprite = VoteBackgroundUnselected;
                Map2VoteBackground.sprite = VoteBackgroundUnselected;
                RevoteBackground.sprite = VoteBackgroundUnselected;
            }
        }

        public override void GameServerCallback(GameServerMessage message)
        {
            if (message.type == MessageType.MAP_VOTING)
            {
                int identity = message.mapVoteMessage.senderIdentity;
                int mapVote = message.mapVoteMessage.mapVote;
                // Local votes are already recorded by Vote before they are sent, so an echo with
                // the local identity is skipped.
                if (GameServerModule.Identity != identity)
                {
                    Vote(identity, mapVote);
                }
            }
            else if (message.type == MessageType.LOBBY_STATE)
            {
                // A lobby state with a different map pair means a revote has taken place, so the
                // vote is reset with the new maps.
                if (message.lobbyState.mapA != _map1 || message.lobbyState.mapB != _map2)
                    ReVote(message);
            }
            else if (message.type == MessageType.GAME_STATE_CHANGE)
            {
                if(message.gameStateUpdate.state == GameStateUpdate.GameState.COUNTDOWN)
                {
                    // Stores the countdown duration together with the UTC moment it was received.
                    Storage.Instance.GameStateData.CountdownTime = message.gameStateUpdate.time;
                    Storage.Instance.GameStateData.CountdownStartTime = DateTime.UtcNow;
                    _mapToLoad = message.gameStateUpdate.mapId;

                    // The session seed from the server becomes the gameplay random seed.
                    GameController.RandomSeed = message.gameStateUpdate.sessionSeed;

                    Loggers.NetworkGame.Debug("Map stats " + _mapToLoad + " " + GameController.RandomSeed);
                }
            }

            // Every message, including those handled above, is also passed to PreGameBase.
            _preGame.HandleGameServerMessage(message);
        }

        // Required for loading of level since its a unity requirement to load level from main thread. Callback performs in network thread.
        internal void Update()
        {
            // Runs on the first frame after the map id arrives. It marks the chosen map's button
            // and sets the flag, so the load block below also runs in that same frame.
            if (!_loadMapNextUpdate && _mapToLoad > 0)
            {
                _loadMapNextUpdate = true;
                if (_map1 == _mapToLoad)
                    Map1Button.image.sprite = MapSelectedButton;
                else if (_map2 == _mapToLoad)
                    Map2Button.image.sprite = MapSelectedButton;
            }
            
            if (_loadMapNextUpdate && _onlyRunOnce)
            {
                _onlyRunOnce = false;

                // The scene name is the map id in decimal, for example 12 gives "12".
                string levelName = _mapToLoad.ToString().ToLower();

                // If that scene is not in the build, the player gets a dialog that returns to the
                // main menu instead.
                bool ok = Application.CanStreamedLevelBeLoaded(levelName);
                if (!ok)
                {
                    ModalDialogue.CreateForceYes("Map not found", "Please update app to get the latest maps", () =>
                    {
                        ChangeScene.LoadMainMenu();
                    });
                }
                else
                {
                    FraAnalytics.ActiveMapID = _mapToLoad;
                    GameController.LastQuickplayMap = _mapToLoad;
                    
                    ChangeScene.LoadMap(_mapToLoad);
                    ChangeScene.LoadScene(ChangeScene.LoadableScene.inGame, true);
                }
            }

            // Vote for bot maps
            if (_botIdsToVoteFor != null && _botIdsToVoteFor.Count > 0)
            {
                // One bot votes each time the timer expires, and the next bot then waits a further
                // 0.2 to 0.7 seconds.
                _timeToVoteForBot -= Time.deltaTime;
                if (_timeToVoteForBot <= 0)
                {
                    int botIdentity = _botIdsToVoteFor[0];
                    _botIdsToVoteFor.RemoveAt(0);

                    float rand = UnityEngine.Random.Range(0f, 1f);
                    _timeToVoteForBot = UnityEngine.Random.Range(0.2f, 0.7f);

                    // After a revote, or for players with four or fewer QuickPlay games, bots
                    // split evenly between the two maps. Otherwise the split is 40% map 1, 40% map
                    // 2 and 20% revote; for example, rand 0.85 votes revote.
                    if (_revoted || Storage.Instance.PlayerAccount.QuickPlayGamesPlayed <= 4)
                    {
                        if (rand <= 0.5f)
                            BotVote(botIdentity, 1);
                        else
                            BotVote(botIdentity, 2);
                    }
                    else
                    {
                        if (rand <= 0.4f)
                            BotVote(botIdentity, 1);
                        else if (rand <= 0.8f)
                            BotVote(botIdentity, 2);
                        else
                            BotVote(botIdentity, 3);
                    }
                }
            }
        }

        /// <summary>
        /// Stores both map ids and keeps their display names in _map1Name and _map2Name for the
        /// vote analytics.
        /// </summary>
        public void SetMapNames(int mapAId, int mapBId)
        {
            _map1 = mapAId;
            _map2 = mapBId;

            Map1NameLabel.text = LoadMapName(mapAId);
            Map1Icon.sprite = LoadMapSprite(mapAId);

            Map2NameLabel.text = LoadMapName(mapBId);
            Map2Icon.sprite = LoadMapSprite(mapBId);

            _map1Name = Map1NameLabel.text;
            _map2Name = Map2NameLabel.text;
        }

         /// <summary>
         /// Shows a single map without voting. When the id is -1 the icon is hidden and its "Text"
         /// child is shown instead; the vote count, the second map button and the revote button are
         /// all removed.
         /// </summary>
         public void SetCustomMapName(int mapAId)
        {
            _map1 = mapAId;
            _map2 = -1;

            Map1NameLabel.text = LoadMapName(mapAId);
            Map1Icon.sprite = LoadMapSprite(mapAId);

            if (_map1 == -1)
            {
                Map1Icon.enabled = false;
                Map1Icon.transform.Find("Text").gameObject.SetActive(true);
            }

            Map1Button.transform.Find("VoteNumberBackground").gameObject.SetActive(false);
            Map1Button.interactable = false;
        
            Map2Button.gameObject.SetActive(false);
            RevoteButton.gameObject.SetActive(false);

            VotingContainer.transform.Find("Text").GetComponent<Text>().text = "CUSTOM GAME";
        }

        /// <summary>
        /// Falls back to "RANDOM" when the map configuration has no entry for the id, as happens
        /// for -1.
        /// </summary>
        string LoadMapName(int mapindex)
        {
            MapConfiguration.MapData mapData = MapInfo.FindMapData(mapindex.ToString());
            if (mapData != null)
                return mapData.title;
            return "RANDOM";
        }

        /// <summary>
        /// Looks for a sprite under Resources at Images/maps/&lt;id&gt; and uses the shared default
        /// sprite when none exists.
        /// </summary>
        Sprite LoadMapSprite(int mapindex)
        {
            Sprite sprite = Resources.Load<Sprite>("Images/maps/" + mapindex);
            if (sprite != null)
                return sprite;
            else
                return _defaultMapSprite;
        }

        /// <summary>
        /// Logs the finished round to analytics before the vote fields are reset. All votes are
        /// cleared, _revoted limits later bot choices to the two maps, and the revote button is
        /// hidden; nothing here shows it again.
        /// </summary>
        void ReVote(GameServerMessage message)
        {
            FraAnalytics.LogMapVote(_votedFor, _votedNotFor, _voted);
            _votedFor = string.Empty;
            _votedNotFor = string.Empty;
            _voted = false;
            _revoted = true;
            RevoteButton.gameObject.SetActive(false);

            _votes.Clear();

            SetMapNames(message.lobbyState.mapA, message.lobbyState.mapB);
            _preGame.StartCountdownAfterRevote();
            RefreshVoteLabels();
            AnimateNewMapsAfterRevote();

            SetupBotVoting();
        }

        /// <summary>
        /// UI handler; the map names it records are what analytics reports as voted for and not
        /// voted for.
        /// </summary>
        public void VoteOption1()
        {
            Vote(GameServerModule.Identity, 1);
            _votedFor = _map1Name;
            _votedNotFor = _map2Name;
        }

        /// <summary>
        /// Vote only sends for the local identity, so a bot's vote has to be sent explicitly here
        /// after it is recorded.
        /// </summary>
        public void BotVote(int identity, int option)
        {
            Vote(identity, option);
            SendMapVote(identity, option);
        }

        public void VoteOption2()
        {
            Vote(GameServerModule.Identity, 2);
            _votedFor = _map2Name;
            _votedNotFor = _map1Name;
        }

        public void VoteRevote()
        {
            Vote(GameServerModule.Identity, 3);
            // _votedNotFor keeps whatever an earlier map vote set.
            _votedFor = "Revote";
        }

        /// <summary>
        /// A vote is sent only for the local identity, and only when it is new or different;
        /// tapping map 1 twice sends once. The tally and labels are updated in every case.
        /// </summary>
        private void Vote(int sender, int vote)
        {
            if (_votes.ContainsKey(sender))
            {
                if (GameServerModule.Identity == sender)
                {
                    if (_votes[sender] != vote) // Has changed vote
                    {
                        SendMapVote(GameServerModule.Identity, vote);
                    }
                }
                _votes[sender] = vote;
            }
            else
            {
                if (GameServerModule.Identity == sender)
                {
                    SendMapVote(GameServerModule.Identity, vote);
                }
                _votes.Add(sender, vote);
            }
            
            RefreshVoteLabels();
        }

        /// <summary>
        /// Sends over TCP when the module exists; _voted is set even without a module, and bot
        /// votes set it too.
        /// </summary>
        void SendMapVote(int senderIdentity, int vote)
        {
            GameServerMessage message = new GameServerMessage();
            message.type = MessageType.MAP_VOTING;
            message.mapVoteMessage = new MapVoteMessage();
            message.mapVoteMessage.senderIdentity = senderIdentity;
            message.mapVoteMessage.mapVote = vote;
            if (_gameServerModule)
            {
                _gameServerModule.SendWithTcp(message);
            }

            _voted = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Reports the final vote choice unless the scene ran in custom-map mode.
            if (!noMapVoting)
                FraAnalytics.LogMapVote(_votedFor, _votedNotFor, _voted);
        }

        void AnimateNewMapsAfterRevote()
        {
            AnimateButton(Map1Button.gameObject);
            AnimateButton(Map2Button.gameObject);
        }

        /// <summary>
        /// Starts two CoroutineUtils.ScaleInCoroutine runs on the button, one going from
        /// Vector3.one to zero and one from zero back to Vector3.one, each with different timing
        /// values.
        /// </summary>
        void AnimateButton(GameObject obj)
        {
            StartCoroutine(CoroutineUtils.ScaleInCoroutine(obj, 0f, 12.0f, Vector3.one, new Vector3 (0,0,0), false));
            StartCoroutine(CoroutineUtils.ScaleInCoroutine(obj, 0.3f, 2.0f, new Vector3 (0,0,0), Vector3.one));
        }
    }
}
