/*
 * Drives a leaderboard screen with two lists: top players (global, local and friends) and top
 * clans (global and local). Each list is filled by a GenerateListOverTime that calls CreateList or
 * CreateClanList through OnComplete. Tab and button handlers choose which list is shown. They
 * rebind a cached list for that tab when one exists and the two-minute window is still open;
 * otherwise they send a request through SocialServer. SuccessCallback receives the replies, caches
 * them and hands them to the matching generator. Clicking a row expands it, uses details already
 * cached per player or clan id or requests them, and then dresses the shared Spine avatar. The
 * focused-id fields tie together clicks, late detail replies and the closing of the expanded row.
 */
namespace com.syvefen.fra.scenes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using com.syvefen.core.log;
    using com.syvefen.core.network.json;
    using com.syvefen.fra.analytics;
    using com.syvefen.fra.config;
    using com.syvefen.fra.model;
    using com.syvefen.fra.network.entrypoint;
    using com.syvefen.fra.network.message.clan;
    using com.syvefen.fra.network.message.ranking;
    using com.syvefen.fra.spine;
    using com.syvefen.fra.ui;
    using com.syvefen.fra.utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class Leaderboard : BaseScene
    {
        [Header("Top Players")]
        public GameObject LeaderboardElementPrefab;

        public Transform TopPlayersLeaderboardList;

        public GameObject TopPlayersLeaderboard;

        public Image TopPlayersLoadingIcon;

        public Image LocalLeaderboardsFlag;

        [Header("Top Clans")]
        public GameObject ClanElementPrefab;

        public Transform ClanLeaderboardList;
        
        public Image TopClansLoadingIcon;

        public GameObject DefaultEmblemPrefab;

        public Image LocalClanLeaderboardsFlag;
        
        /// <summary>
        /// Created once from DefaultEmblemPrefab by CreateClanList and reused for every clan row as
        /// the emblem each row starts from.
        /// </summary>
        private GameObject DefaultEmblem;

        /// <summary>
        /// Country whose flag is currently shown. OnEnterScene reloads the flags only when the
        /// account's country differs from this value.
        /// </summary>
        private int _lastCountry;
        
        /// <summary>
        /// Which of the two panels is visible. GetRequestBasedOnActiveType reads it, so it must be
        /// set before a request is built.
        /// </summary>
        private LeaderboardType _activeLeaderboard;

        private LeaderboardTopPlayersType _topPlayersInFocus;

        private LeaderboardTopClansType _topClansInFocus;

        /// <summary>
        /// Shared by all three player sub-tabs. It starts at DateTime.MinValue, so the first
        /// OnEnterScene always sends a request.
        /// </summary>
        private DateTime _lastRefreshTime = DateTime.MinValue;

        private DateTime _lastClanRefreshTime = DateTime.MinValue;

        /// <summary>
        /// Last list received for each player sub-tab. It is reused instead of a new request while
        /// the two-minute window is open.
        /// </summary>
        private Dictionary<LeaderboardTopPlayersType, IList> _cachedLists = new Dictionary<LeaderboardTopPlayersType, IList>();

        /// <summary>
        /// Keyed by player id. Each entry holds the row last bound to that player plus any details
        /// already fetched, so reopening a row needs no second details request. A player who
        /// appears in more than one sub-tab shares one entry.
        /// </summary>
        private Dictionary<string, CachedRankingResult> _cachedTopPlayerResults = new Dictionary<string, CachedRankingResult>();

        /// <summary>
        /// Id of the player whose row is expanded or whose details are awaited; string.Empty means
        /// none. Detail replies for any other id leave the avatar alone.
        /// </summary>
        private string _playerIdInFocus = string.Empty;

        private Dictionary<LeaderboardTopPlayersType, Image> _topPlayersRadioButtonImages;

        /// <summary>
        /// Last list received for each clan sub-tab. Its refresh window is _lastClanRefreshTime,
        /// separate from the player one.
        /// </summary>
        private Dictionary<LeaderboardTopClansType, IList> _cachedClanLists = new Dictionary<LeaderboardTopClansType, IList>();

        /// <summary>
        /// Keyed by clan id, with the same update-in-place rules as _cachedTopPlayerResults.
        /// </summary>
        private Dictionary<string, CachedRankingResult> _cachedClanResults = new Dictionary<string, CachedRankingResult>();

        /// <summary>
        /// Id of the clan whose row is expanded or whose details are awaited; string.Empty means
        /// none.
        /// </summary>
        private string _clanIdInFocus = string.Empty;

        private Dictionary<LeaderboardTopClansType, Image> _topClansRadioButtonImages;
        
        public GameObject TopClansLeaderboard;

        public Sprite RadioButtonOn;

        public Sprite RadioButtonOff;

        public GameObject Avatar;

        /// <summary>
        /// Found among the Avatar's children in Awake. SetOutFitOnAvatar is the only method that
        /// dresses it.
        /// </summary>
        private SpineSetupController _spineAvatarController;
        
        /// <summary>
        /// Advanced from this scene's Update and reports completion by calling CreateList with its
        /// source list and row parent.
        /// </summary>
        private GenerateListOverTime TopPlayersGenerator;
        
        private GenerateListOverTime TopClansGenerator;
        
        public GameObject PlayerDetailsPrefab;

        /// <summary>
        /// Static, so one instance outlives a single scene entry. OnEnterScene creates it on first
        /// use and OnDestroy clears it.
        /// </summary>
        public static ReusableDetails RankedPlayerDetails;
        
        public GameObject ClanDetailsPrefab;

        public static ReusableDetails ClanDetails;

        /// <summary>
        /// Order matters: Awake maps index 0, 1 and 2 to Global, Local and Friends, so at least
        /// three images are needed.
        /// </summary>
        public Image[] PlayersRadioButtonImages;

        /// <summary>
        /// Index 0 is the Global clan tab and index 1 the Local one; at least two images are
        /// needed.
        /// </summary>
        public Image[] ClansRadioButtonImages;

        // Unity method called when game object is created
        protected override void Awake()
        {
            base.Awake();

            // Both generators are wired to their row parent, row prefab, loading icon and
            // completion callback here, before any request can be answered, because
            // SuccessCallback hands them lists without further setup.
            this.TopPlayersGenerator = new GenerateListOverTime();
            this.TopPlayersGenerator.ToPopulateTo = this.TopPlayersLeaderboardList;
            this.TopPlayersGenerator.ElementPrefab = this.LeaderboardElementPrefab;
            this.TopPlayersGenerator.OnComplete = this.CreateList;
            this.TopPlayersGenerator.LoadingIcon = this.TopPlayersLoadingIcon;

            this.TopClansGenerator = new GenerateListOverTime();
            this.TopClansGenerator.ToPopulateTo = this.ClanLeaderboardList;
            this.TopClansGenerator.ElementPrefab = this.ClanElementPrefab;
            this.TopClansGenerator.OnComplete = this.CreateClanList;
            this.TopClansGenerator.LoadingIcon = this.TopClansLoadingIcon;

            // Lets the tab handlers swap sprites by tab type. Too few images in the inspector
            // arrays makes Awake throw an IndexOutOfRangeException.
            this._topPlayersRadioButtonImages = new Dictionary<LeaderboardTopPlayersType, Image>()
            {
                { LeaderboardTopPlayersType.Global, this.PlayersRadioButtonImages[0] },
                { LeaderboardTopPlayersType.Local, this.PlayersRadioButtonImages[1] },
                { LeaderboardTopPlayersType.Friends, this.PlayersRadioButtonImages[2] }
            };

            this._topClansRadioButtonImages = new Dictionary<LeaderboardTopClansType, Image>()
            {
                { LeaderboardTopClansType.Global, this.ClansRadioButtonImages[0] },
                { LeaderboardTopClansType.Local, this.ClansRadioButtonImages[1] }
            };
            
            this._spineAvatarController = this.Avatar.GetComponentInChildren<SpineSetupController>();
        }

        // Unity method called when game object is instantiated, before any Update calls
        protected override void Start()
        {
            base.Start();
            // When the account has any friends from authentication, the player list opens on the
            // Friends tab. The old tab's button is switched off first, then the focus moves, then
            // the new button is switched on.
            if (Storage.Instance.FriendsState.FriendsFromAuthentication != null
                && Storage.Instance.FriendsState.FriendsFromAuthentication.Count > 0)
            {
                this.SetTopPlayersRadioButton(this._topPlayersInFocus, false);
                this._topPlayersInFocus = LeaderboardTopPlayersType.Friends;
                this.SetTopPlayersRadioButton(this._topPlayersInFocus, true);
            }
            
            MainMenu.AllMainSceneLoaded = true;
        }

        // Game Object method getting fired every tick
        internal void Update()
        {
            // Each generator only advances on frames where it reports pending work, and both can
            // advance in the same frame.
            if (this.TopPlayersGenerator.NeedsToUpdate())
            {
                this.TopPlayersGenerator.Update();
            }

            if (this.TopClansGenerator.NeedsToUpdate())
            {
                this.TopClansGenerator.Update();
            }
        }

        /// <summary>
        /// Sets the displayed spine character to the given outfit.
        /// </summary>
        /// <param name="outfit">The outfit to set.</param>
        private void SetOutFitOnAvatar(Outfit outfit)
        {
            // Made visible here because the click handlers hide the avatar while details are being
            // fetched.
            this.Avatar.SetActive(true);

            // For the local player, the account's currently selected outfit replaces the outfit
            // passed in from the ranking data.
            if (this._playerIdInFocus == Storage.Instance.PlayerAccount.PlayerId)
            {
                outfit = Storage.Instance.PlayerAccount.Outfits[Storage.Instance.PlayerAccount.SelectedOutfitIndex];
            }

            this._spineAvatarController.SetOutfit(outfit);
        }
        
        private void HideList(GenerateListOverTime listGenerator, Transform ListParent)
        {
            // Clearing the source first leaves the generator nothing to bind. Each child row is
            // then hidden through whichever of the two row components it carries, so this one
            // helper serves both lists.
            listGenerator.ToPopulateFrom = null;
            for (int i = 0, length = ListParent.childCount; i < length; i++)
            {
                GameObject listElement = ListParent.GetChild(i).gameObject;

                RankedPlayerElement rankedPlayerElement = listElement.GetComponent<RankedPlayerElement>();
                if (rankedPlayerElement)
                {
                    rankedPlayerElement.HideCanvasGroup(); 
                }

                RankedClanElement rankedClanElement = listElement.GetComponent<RankedClanElement>();
                if (rankedClanElement)
                {
                    rankedClanElement.HideCanvasGroup();
                }
            }
        }

        public override void OnEnterScene()
        {
            base.OnEnterScene();

            // Detail helpers are made once and kept in static fields until OnDestroy.
            if (Leaderboard.RankedPlayerDetails == null)
            {
                Leaderboard.RankedPlayerDetails = new ReusableDetails() {PrefabToUse = this.PlayerDetailsPrefab};
            }

            if (Leaderboard.ClanDetails == null)
            {
                Leaderboard.ClanDetails = new ReusableDetails() {PrefabToUse = this.ClanDetailsPrefab};
            }

            // There is a possibility that the country may change
            if (DateTime.UtcNow > this._lastRefreshTime.AddMinutes(2))
            {
                // Refreshes are throttled to one per two minutes. The request matches whichever
                // panel and sub-tab were last active.
                this._lastRefreshTime = DateTime.UtcNow;
                this.SendRequest(this.GetRequestBasedOnActiveType());
            }

            // Only asks the generator to prepare its rows if it has not already started, so
            // re-entering the scene does not repeat this.
            if (!this.TopPlayersGenerator.StartedGenerateHiddenElements())
            {
                this.TopPlayersGenerator.GenerateElementsThenSetRankedData();
            }

            FraAnalytics.LookedAtScene("leaderboards");

            // Re-dresses the avatar when the local player's own row is in focus, because the
            // selected outfit may have changed while the scene was away.
            if (this._playerIdInFocus == Storage.Instance.PlayerAccount.PlayerId)
            {
                Outfit activeOutfit = Storage.Instance.PlayerAccount.Outfits[Storage.Instance.PlayerAccount.SelectedOutfitIndex];
                this.SetOutFitOnAvatar(activeOutfit);
            }

            // Example: the account's country goes from 3 to 7, and the flag named by country 7's
            // string code is loaded from Resources under Images/flags. If no sprite is found, both
            // flags keep their previous state. _lastCountry is still updated, so the load is not
            // retried until the country changes again.
            if (this._lastCountry != Storage.Instance.PlayerAccount.Country)
            {
                Sprite flag = Resources.Load<Sprite>("Images/flags/" + CountryConfiguration.GetCountry(Storage.Instance.PlayerAccount.Country).StringCode);

                if (flag != null)
                {
                    this.LocalClanLeaderboardsFlag.sprite = flag;
                    this.LocalClanLeaderboardsFlag.gameObject.SetActive(true);
                    this.LocalLeaderboardsFlag.sprite = flag;
                    this.LocalLeaderboardsFlag.gameObject.SetActive(true);
                }

                this._lastCountry = Storage.Instance.PlayerAccount.Country;
            }
        }

        // Unity onClick method for switching to the top player menu
        public void SetTopPlayersLeaderboard()
        {
            // No request is sent here. The list is rebound from the cache only if the focused
            // sub-tab has received a list before; otherwise the rows stay as HideList left them.
            this.SetNewLeaderboard(LeaderboardType.TopPlayers);
            if (this._cachedLists.ContainsKey(this._topPlayersInFocus))
            {
                this.TopPlayersGenerator.GenerateElementsThenSetRankedData();
                this.TopPlayersGenerator.ToPopulateFrom = this._cachedLists[this._topPlayersInFocus];
            }
        }

        // Unity onClick method for switching to the top clans menu
        public void SetTopClansLeaderboard()
        {
            // Clan rows are prepared on the first visit to this panel, while player rows are
            // prepared in OnEnterScene.
            if (!this.TopClansGenerator.StartedGenerateHiddenElements())
            {
                this.TopClansGenerator.GenerateElementsThenSetRankedData();
            }

            // Must run before GetRequestBasedOnActiveType below, so that the request built is a
            // clan request.
            this.SetNewLeaderboard(LeaderboardType.TopClans);

            // Clan lists use their own two-minute window, separate from the player one.
            if (DateTime.UtcNow > this._lastClanRefreshTime.AddMinutes(2))
            {
                this._lastClanRefreshTime = DateTime.UtcNow;
                this.SendRequest(this.GetRequestBasedOnActiveType());
            }

            // The cached list is bound even when a fresh request was just sent, so the old data
            // shows until SuccessCallback replaces it.
            if (this._cachedClanLists.ContainsKey(this._topClansInFocus))
            {
                this.TopClansGenerator.GenerateElementsThenSetRankedData();
                this.TopClansGenerator.ToPopulateFrom = this._cachedClanLists[this._topClansInFocus];
            }
        }

        // Logic for switching between top player/clan menu
        private void SetNewLeaderboard(LeaderboardType newLeaderboard)
        {
            // Re-selecting the open panel does nothing, which keeps its list and any expanded row
            // intact.
            if (this._activeLeaderboard == newLeaderboard)
            {
                return;
            }

            this._activeLeaderboard = newLeaderboard;

            this.TopPlayersLeaderboard.SetActive(this._activeLeaderboard == LeaderboardType.TopPlayers);
            this.TopClansLeaderboard.SetActive(this._activeLeaderboard == LeaderboardType.TopClans);

            // Any expanded player row is closed without animation. Only the panel being left is
            // cleared through HideList, which also drops its generator's source list.
            this.CloseSelectedPlayerDetails(true);

            if (this._activeLeaderboard == LeaderboardType.TopClans)
            {
                this.HideList(this.TopPlayersGenerator, this.TopPlayersLeaderboardList);
            }
            else
            {
                this.HideList(this.TopClansGenerator, this.ClanLeaderboardList);
            }
        }

        // Logic for switching between player menu sub-tabs (global/local/friends)
        private void TopPlayersTabButtonPressed(LeaderboardTopPlayersType toSet)
        {
            // Pressing the tab that already has focus is ignored.
            if (this._topPlayersInFocus != toSet)
            {
                this.SetTopPlayersRadioButton(this._topPlayersInFocus, false);

                this._topPlayersInFocus = toSet;

                this.SetTopPlayersRadioButton(this._topPlayersInFocus, true);

                this.CloseSelectedPlayerDetails(true);

                // Just check if 2 minutes has passed
                if (DateTime.UtcNow > this._lastRefreshTime.AddMinutes(2) || !this._cachedLists.ContainsKey(toSet))
                {
                    // A request is sent when the shared window has expired or this sub-tab has
                    // never received a list. Example: one minute after a Global load, pressing
                    // Local sends a request only if Local was never cached; otherwise the cached
                    // Local list is rebound. Sending resets the window for all three sub-tabs, and
                    // the request follows _topPlayersInFocus, which was already set above.
                    this._lastRefreshTime = DateTime.UtcNow;
                    this.SendRequest(this.GetRequestBasedOnActiveType());
                }
                else if (this._cachedLists.ContainsKey(toSet))
                {
                    this.TopPlayersGenerator.GenerateElementsThenSetRankedData();
                    this.TopPlayersGenerator.ToPopulateFrom = this._cachedLists[toSet];
                }
            }
        }

        public void TopPlayersGlobalButton()
        {
            this.TopPlayersTabButtonPressed(LeaderboardTopPlayersType.Global);
        }

        public void TopPlayersLocalButton()
        {
            this.TopPlayersTabButtonPressed(LeaderboardTopPlayersType.Local);
        }

        public void TopPlayersFriendsButton()
        {
            this.TopPlayersTabButtonPressed(LeaderboardTopPlayersType.Friends);
        }

        // Logic for switching between clan menu sub-tabs (global/local)
        private void TopClansTabButtonPressed(LeaderboardTopClansType toSet)
        {
            // Same flow as TopPlayersTabButtonPressed, but using the clan radio images, the clan
            // refresh window and the clan cache.
            if (this._topClansInFocus != toSet)
            {
                this.SetTopClansRadioButton(this._topClansInFocus, false);
                this._topClansInFocus = toSet;
                this.SetTopClansRadioButton(this._topClansInFocus, true);

                this.CloseSelectedClanDetails(true);

                // Just check if 2 minutes has passed
                if (DateTime.UtcNow > this._lastClanRefreshTime.AddMinutes(2) || !_cachedClanLists.ContainsKey(toSet))
                {
                    this._lastClanRefreshTime = DateTime.UtcNow;
                    this.SendRequest(this.GetRequestBasedOnActiveType());
                }
                else if (this._cachedClanLists.ContainsKey(toSet))
                {
                    this.TopClansGenerator.GenerateElementsThenSetRankedData();
                    this.TopClansGenerator.ToPopulateFrom = this._cachedClanLists[toSet];
                }
            }
        }

        public void TopGlobalClansButton()
        {
            this.TopClansTabButtonPressed(LeaderboardTopClansType.Global);
        }

        public void TopLocalClansButton()
        {
            this.TopClansTabButtonPressed(LeaderboardTopClansType.Local);
        }

        // Returns expected protocol based on what menu is open (player/clan) then within that menu (global/local/friends)
        private Request GetRequestBasedOnActiveType()
        {
            // Player requests use a dedicated request class per sub-tab, with Global as the
            // fallback. Clan requests use a plain Request that carries a request type, and also
            // fall back to Global.
            if (this._activeLeaderboard == LeaderboardType.TopPlayers)
            {
                if (this._topPlayersInFocus == LeaderboardTopPlayersType.Friends)
                {
                    return new GetFriendLeaderboardRequest();
                }
                else if (this._topPlayersInFocus == LeaderboardTopPlayersType.Local)
                {
                    return new GetLocalLeaderboardRequest();
                }
                else
                {
                    return new GetGlobalLeaderboardRequest();
                }
            }
            else
            {
                if (this._topClansInFocus == LeaderboardTopClansType.Global)
                {
                    return new Request(FraRequestTypes.Normal.GetGlobalClanLeaderboard);
                }
                else if (this._topClansInFocus == LeaderboardTopClansType.Local)
                {
                    return new Request(FraRequestTypes.Normal.GetLocalClanLeaderboard);
                }
                else
                {
                    return new Request(FraRequestTypes.Normal.GetGlobalClanLeaderboard);
                }
            }
        }
        
        private Request GetDetailsRequestBasedOnActiveType(string playerId)
        {
            // Passes playerId through; the active leaderboard type is not consulted.
            return new GetLeaderboardDetailsRequest(playerId);
        }

        private void SendRequest(Request request)
        {
            SocialServer.Instance.SendRequest(request);
        }

        // If the passed argument is true then make button submitted, else set it to normal
        private void SetTopPlayersRadioButton(LeaderboardTopPlayersType type, bool on)
        {
            // Throws KeyNotFoundException for a type not mapped in Awake; all three player types
            // are mapped there.
            this._topPlayersRadioButtonImages[type].sprite = on ? this.RadioButtonOn : this.RadioButtonOff;
        }

        // If the passed argument is true then make button submitted, else set it to normal
        private void SetTopClansRadioButton(LeaderboardTopClansType type, bool on)
        {
            this._topClansRadioButtonImages[type].sprite = on ? this.RadioButtonOn : this.RadioButtonOff;
        }

        // Updates or creates the cached ranking result for a given key
        private static void AddCachedRankingResult(Dictionary<string, CachedRankingResult> resultMap, string key, object rankedEntry, GameObject listElement, MonoBehaviour element)
        {
            // Updating in place keeps any RankedDetailsData already fetched, so regenerating a
            // list does not discard details. Only the basic data and the row binding are replaced.
            if (resultMap.ContainsKey(key))
            {
                resultMap[key].RankedData = rankedEntry;
                resultMap[key].ListElement = listElement;
                resultMap[key].Element = element;
            }
            else
            {
                // A new entry starts with no details set.
                resultMap[key] = new CachedRankingResult() { RankedData = rankedEntry, ListElement = listElement, Element = element };
            }
        }

        // Passed to GenerateList to get a callback when all elements have been generated and are visible
        private void CreateList(IList list, Transform listTransform)
        {
            // Always walks 50 rows, so the row parent must hold at least 50 children. Example:
            // with 12 entries, rows 0 to 11 get placements 1 to 12 and are shown, and rows 12 to
            // 49 are hidden. Entries past the fiftieth are never shown.
            for (int i = 0; i < 50; i++)
            {
            	if (i < list.Count)
                {
                    RankedPlayer rankedEntry = (RankedPlayer)list[i];
                    // Players without a clan get an empty clan label.
                    string clanName = rankedEntry.ClanName != null ? rankedEntry.ClanName : string.Empty;

                    GameObject listElement = listTransform.GetChild(i).gameObject;

                    RankedPlayerElement element = listElement.GetComponent<RankedPlayerElement>();
                    element.PlacementLabel.text = (i + 1).ToString();
                    element.UsernameLabel.text = rankedEntry.Username;
                    element.ClanLabel.text = clanName;
                    string rating = LargeNumberFormatter.FormatLargeNumber(rankedEntry.Rating);
                    element.RankingLabel.text = rating;
                    element.SetPlayerLevelAndPrestige(rankedEntry.Level, rankedEntry.Prestige);
                    element.RankedPlayerData = rankedEntry;
                    element.ResetLegendaryStats();

                    Button button = listElement.GetComponent<Button>();
                    // Rows are reused across lists and tabs, so earlier click handlers are removed
                    // before the new one is added. Without this, one click would fire once for
                    // every earlier binding.
                    button.onClick.RemoveAllListeners();
                    // listElement, element and rankedEntry are declared inside the loop, so each
                    // lambda captures its own row's values.
                    button.onClick.AddListener(() => this.ClickedOnRankedElement(listElement, element, rankedEntry.PlayerId));

                    int newPlayerIcon = rankedEntry.Icon;
                    element.SetPlayerIcon(newPlayerIcon);

                    // Points this player's cache entry at this row. Later clicks and detail
                    // replies find the row through this entry.
                    Leaderboard.AddCachedRankingResult(this._cachedTopPlayerResults, rankedEntry.PlayerId, rankedEntry, listElement, element);

                    element.ShowCanvasGroup();
                }
                else
                {
                    GameObject listElement = listTransform.GetChild(i).gameObject;
                    RankedPlayerElement element = listElement.GetComponent<RankedPlayerElement>();
                    element.HideCanvasGroup();
                }
            }
        }

        // Passed to GenerateList to get a callback when all elements have been generated and are visible
        private void CreateClanList(IList list, Transform listTransform)
        {
            // Instantiated on the first call and kept for every later call.
            if(this.DefaultEmblem == null)
            {
                this.DefaultEmblem = UnityEngine.Object.Instantiate(this.DefaultEmblemPrefab);
            }

            for (int i = 0; i < 50; i++)
            {
                if (i < list.Count)
                {
                    ClanLeaderboardHeader rankedEntry = (ClanLeaderboardHeader)list[i];

                    GameObject listElement = listTransform.GetChild(i).gameObject;

                    RankedClanElement element = listElement.GetComponent<RankedClanElement>();
                    element.PlacementLabel.text = (i + 1).ToString();
                    element.UsernameLabel.text = rankedEntry.ClanName;
                    string rating = LargeNumberFormatter.FormatLargeNumber(rankedEntry.Rating);
                    element.RankingLabel.text = rating;

                    // Each reused row is first reset to the default emblem and then given the
                    // clan's own emblem.
                    element.Emblem.SetEmblem(this.DefaultEmblem.GetComponent<ClanEmblem>());
                    element.Emblem.SetEmblem(rankedEntry.Emblem);

                    element.SetLevel(rankedEntry.Level); 

                    element.BasicData = rankedEntry;

                    Button button = listElement.GetComponent<Button>();
                    button.onClick.RemoveAllListeners();
                    // As in CreateList, the old handler is dropped and the lambda captures this
                    // row's own locals.
                    button.onClick.AddListener(() => this.ClickedOnClanRankedElement(listElement, element, rankedEntry.ClanId));

                    // Points this clan's cache entry at this row for later clicks and detail
                    // replies.
                    Leaderboard.AddCachedRankingResult(this._cachedClanResults, rankedEntry.ClanId, rankedEntry, listElement, element);

                    element.ShowCanvasGroup();
                }
                else
                {
                    GameObject listElement = listTransform.GetChild(i).gameObject;
                    RankedClanElement element = listElement.GetComponent<RankedClanElement>();
                    element.HideCanvasGroup();
                }
            }
        }

        private void ClickedOnRankedElement(GameObject element, RankedPlayerElement data, string playerId)
        {
            // Clicking a different row closes the previous one with its animation. Clicking the
            // same row skips this and leaves Toggle below to collapse or expand it.
            if (!playerId.Equals(this._playerIdInFocus))
            {
                this.CloseSelectedPlayerDetails(false);
            }

            this._playerIdInFocus = playerId;
         
            // Details count as cached only once a details reply has been stored for this id. An
            // entry created by list binding alone is not enough.
            bool inCache = this._cachedTopPlayerResults.ContainsKey(this._playerIdInFocus) && this._cachedTopPlayerResults[this._playerIdInFocus].RankedDetailsData != null;
            Loggers.Game.Debug("In cache " + inCache + " " + playerId, new object[0]);
            if (inCache)
            {
                data.DetailedData = (RankedPlayerDetails)this._cachedTopPlayerResults[this._playerIdInFocus].RankedDetailsData;   
            }
           
            // Toggle is told whether details are available and returns whether the row is now
            // expanded. Only an expansion dresses the avatar or sends a details request.
            bool expandedTile = data.Toggle(inCache);
            if (expandedTile)
            {
                if (inCache)
                {
                    Loggers.Game.Debug("Has cached version", new object[0]);
                    this.SetOutFitOnAvatar(data.DetailedData.ActiveOutfit);
                }
                else
                {
                    Loggers.Game.Debug("Must ask server for details", new object[0]);
                    // The avatar stays hidden until SuccessCallback receives the details and, if
                    // this player still has focus, dresses it.
                    this.Avatar.SetActive(false);
                    this.SendRequest(this.GetDetailsRequestBasedOnActiveType(data.RankedPlayerData.PlayerId));
                }
            }
        }

        private void ClickedOnClanRankedElement(GameObject element, RankedClanElement data, string clanId)
        {
            // Same flow as ClickedOnRankedElement, keyed by clan id and showing the clan leader's
            // outfit.
            if (!clanId.Equals(this._clanIdInFocus))
            {
                this.CloseSelectedClanDetails(false);
            }

            this._clanIdInFocus = clanId;

            bool inCache = this._cachedClanResults.ContainsKey(this._clanIdInFocus) && this._cachedClanResults[this._clanIdInFocus].RankedDetailsData != null;
            if (inCache)
            {
                data.DetailedData = (ClanLeaderboardDetails)this._cachedClanResults[this._clanIdInFocus].RankedDetailsData;
            }

            bool expandedTile = data.Toggle(inCache);
            if (expandedTile)
            {
                if (inCache)
                {
                    this.SetOutFitOnAvatar(data.DetailedData.LeaderOutfit);
                }
                else
                {
                    this.Avatar.SetActive(false);
                    this.SendRequest(new GetClanLeaderboardDetailsRequest(this._clanIdInFocus));
                }
            }
        }
        
        // Logic for closing ranked player details panel
        private void CloseSelectedPlayerDetails(bool closeWithoutAnimation)
        {
            // Finds the expanded row through the cache by the focused id, then clears the focus
            // before closing. A details reply still in flight for that player will then neither
            // call GotDetails nor dress the avatar. closeWithoutAnimation chooses HardClose over
            // an animated Toggle(true).
            RankedPlayerElement previouslySelectedElement = (RankedPlayerElement)(this._cachedTopPlayerResults.ContainsKey(this._playerIdInFocus) ? this._cachedTopPlayerResults[this._playerIdInFocus].Element : null);
            this._playerIdInFocus = string.Empty;
            if (previouslySelectedElement != null && previouslySelectedElement.Expanded)
            {
                if (closeWithoutAnimation)
                {
                    previouslySelectedElement.HardClose();
                }
                else
                {
                    previouslySelectedElement.Toggle(true);
                }
            }
        }

        // Logic for closing ranked clan details panel
        private void CloseSelectedClanDetails(bool closeWithoutAnimation)
        {
            // Clan counterpart of CloseSelectedPlayerDetails, with the same clearing of focus
            // before the close.
            RankedClanElement previouslySelectedElement = this._cachedClanResults.ContainsKey(this._clanIdInFocus) ? (RankedClanElement)this._cachedClanResults[this._clanIdInFocus].Element : null;
            this._clanIdInFocus = string.Empty;
            if (previouslySelectedElement != null && previouslySelectedElement.Expanded)
            {
                if (closeWithoutAnimation)
                {
                    previouslySelectedElement.HardClose();
                }
                else
                {
                    previouslySelectedElement.Toggle(true);
                }
            }
        }

        public override void SuccessCallback(Response response)
        {
            // Replies are matched by runtime type. Each list reply is handed to its generator and
            // cached under its own sub-tab, whichever sub-tab has focus now.
            if (response is GetGlobalLeaderboardResponse)
            {
                GetGlobalLeaderboardResponse leaderboardResponse = (GetGlobalLeaderboardResponse)response;
               
                // The generator call comes before ToPopulateFrom is set, the same order used
                // everywhere a list is bound.
                this.TopPlayersGenerator.GenerateElementsThenSetRankedData();
                this.TopPlayersGenerator.ToPopulateFrom = leaderboardResponse.List;
                this._cachedLists[LeaderboardTopPlayersType.Global] = leaderboardResponse.List;
            }
            else if (response is GetLeaderboardDetailsResponse)
            {
                GetLeaderboardDetailsResponse detailsResponse = (GetLeaderboardDetailsResponse)response;
                RankedPlayerDetails rankedEntry = detailsResponse.Player;

                Loggers.Game.Debug("Got player details: " + rankedEntry.PlayerId, new object[0]);

                string playerId = rankedEntry.PlayerId;

                // Details are stored only for ids that CreateList has bound to a row. That row may
                // since hold another player, so its own id is checked before the details are
                // attached. GotDetails runs only while that player still has focus.
                if (this._cachedTopPlayerResults.ContainsKey(playerId))
                {
                    this._cachedTopPlayerResults[playerId].RankedDetailsData = rankedEntry;
                    RankedPlayerElement element = (RankedPlayerElement)this._cachedTopPlayerResults[playerId].Element;
                    if (element.RankedPlayerData.PlayerId.Equals(playerId))
                    {
                        element.DetailedData = rankedEntry;
                        if (this._playerIdInFocus == playerId)
                        {
                            element.GotDetails();
                        }
                    }
                }

                // Its a possibility that we expandTile on one element, then quickly the expand another before the response from the first comes back
                if (this._playerIdInFocus != null && this._playerIdInFocus.Equals(playerId))
                {
                    // We have the data to populate
                    this.SetOutFitOnAvatar(rankedEntry.ActiveOutfit);
                }
            }
            else if (response is GetClanLeaderboardDetailsResponse)
            {
                GetClanLeaderboardDetailsResponse detailsResponse = (GetClanLeaderboardDetailsResponse)response;
                ClanLeaderboardDetails rankedEntry = detailsResponse.Details;

                Loggers.Clan.Debug("Got clan leaderboard details " + rankedEntry.State.Id, new object[0]);

                string clanId = rankedEntry.State.Id;

                // Same checks as for player details: store only for bound ids, attach only if the
                // row still shows this clan, and call GotDetails only while the clan has focus.
                if (this._cachedClanResults.ContainsKey(clanId))
                {
                    this._cachedClanResults[clanId].RankedDetailsData = rankedEntry;
                    RankedClanElement element = (RankedClanElement)this._cachedClanResults[clanId].Element;
                    if (element.BasicData.ClanId.Equals(clanId))
                    {
                        element.DetailedData = rankedEntry;
                        if (this._clanIdInFocus == clanId)
                        {
                            element.GotDetails();
                        }
                    }
                }

                // Its a possibility that we expandTile on one element, then quickly the expand another before the response from the first comes back
                if (this._clanIdInFocus != null && this._clanIdInFocus.Equals(clanId))
                {
                    // We have the data to populate
                    this.SetOutFitOnAvatar(rankedEntry.LeaderOutfit);
                }
            }
            else if (response is GetFriendLeaderboardResponse)
            {
                GetFriendLeaderboardResponse friendsResponse = (GetFriendLeaderboardResponse)response;

                // Friends and Local replies follow the same bind-then-cache pattern as the Global
                // reply.
                this.TopPlayersGenerator.GenerateElementsThenSetRankedData();
                this.TopPlayersGenerator.ToPopulateFrom = friendsResponse.List;
                this._cachedLists[LeaderboardTopPlayersType.Friends] = friendsResponse.List;
            }
            else if (response is GetLocalLeaderboardResponse)
            {
                GetLocalLeaderboardResponse localLeaderboardResponse = (GetLocalLeaderboardResponse)response;

                this.TopPlayersGenerator.GenerateElementsThenSetRankedData();
                this.TopPlayersGenerator.ToPopulateFrom = localLeaderboardResponse.List;
                this._cachedLists[LeaderboardTopPlayersType.Local] = localLeaderboardResponse.List;
            }
            else if (response is GetClanGlobalLeaderboardsResponse)
            {
                GetClanGlobalLeaderboardsResponse leaderboardResponse = (GetClanGlobalLeaderboardsResponse)response;
               
                // Clan list replies feed TopClansGenerator and the clan cache instead of the
                // player ones.
                this.TopClansGenerator.GenerateElementsThenSetRankedData();
                this.TopClansGenerator.ToPopulateFrom = leaderboardResponse.List;
                this._cachedClanLists[LeaderboardTopClansType.Global] = leaderboardResponse.List;
            }
            else if (response is GetClanLocalLeaderboardsResponse)
            {
                GetClanLocalLeaderboardsResponse leaderboardResponse = (GetClanLocalLeaderboardsResponse)response;

                this.TopClansGenerator.GenerateElementsThenSetRankedData();
                this.TopClansGenerator.ToPopulateFrom = leaderboardResponse.List;
                this._cachedClanLists[LeaderboardTopClansType.Local] = leaderboardResponse.List;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clearing the statics lets the next Leaderboard instance create fresh detail helpers
            // from its own prefabs in OnEnterScene.
            Leaderboard.RankedPlayerDetails = null;
            Leaderboard.ClanDetails = null;
        }
    }
}
