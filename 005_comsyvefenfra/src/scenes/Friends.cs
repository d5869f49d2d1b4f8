/*
 * Shows a friends screen with one scrolling list, grouped by category, and a separate panel for
 * searching players by name and an optional numeric code. RefreshMegaList goes through every
 * category in enum order and gets each list from Storage through GetCategoryList. It turns each
 * list into header, item, footer and HeaderDone rows, and the row callbacks change local storage,
 * send requests to SocialServer and rebuild the rows. Which categories are open is kept in
 * _expandedCategory: Awake starts them all closed, then ExpandAllLists opens some based on
 * per-category counts cached in PlayerPrefs. Server pushes arrive in SuccessCallback, which may
 * open a category and then rebuild. Start builds the list once with CreateList; later refreshes
 * use UpdateList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.model.party;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui;
using com.syvefen.fra.ui.container;
using com.syvefen.fra.utils;
using com.syvefen.fra.scenes.clan;

using com.syvefen.core.log;
using com.syvefen.core.network.json;
using PlayerState = com.syvefen.fra.model.PlayerState;

namespace com.syvefen.fra.scenes
{
    public class Friends : BaseScene
    {
        [Header("Button Icons")]

        public Sprite InviteIcon;
        public Sprite DeleteIcon;
        public Sprite ClearIcon;
        public Sprite CancelIcon;
        public Sprite OkIcon;

        public Sprite RequestSentIcon;
        public Sprite ButtonGreyIcon;
        public Sprite ButtonIcon;

        [Header("Colors Friend Subtext")]

        public Color OnlineTextColor;
        public Color OfflineTextColor;
        public Color IngameTextColor;

        public Color ShopTextColor;
        public Color ArenaTextColor;
        public Color InPartyTextColor;
        public Color WatchingAdColor;

        [Header("Prefabs")]

        public GameObject FriendPrefab;
        public GameObject ClanInvitePrefab;
        public GameObject DeleteFriendsPrefab;
        public GameObject FriendRequestPrefab;
        public GameObject SearchResultPrefab;
        public GameObject PartyInvitePrefab;
        public GameObject GiftPrefab;

        public SpriteMapper SpriteMapper;

        [Header("Info feedback")]

        public Text FeedbackOnSearchText;
        public GameObject InfoNoFriends;
        public GameObject LoadingSymbol;

        /// <summary>
        /// Matches any character that is not an ASCII letter or digit; Search replaces matches with
        /// nothing, so "ab_c!" becomes "abc".
        /// </summary>
        public static readonly Regex AlphanumericFinder = new Regex("[^a-zA-Z0-9]");

        /// <summary>
        /// Holds every value of the enum, Invalid included, in ascending order of value; this order
        /// sets the order of the category blocks in the list.
        /// </summary>
        public static readonly FriendListCategory[] AllFriendListCategories = (FriendListCategory[])Enum.GetValues(typeof(FriendListCategory));

        /// <summary>
        /// Static, so it outlives this scene object. It holds player ids: RefreshSearchResults
        /// greys out rows whose id is in it, and DeleteFriend removes ids from it.
        /// </summary>
        public static HashSet<string> FriendRequestsSentThisSession = new HashSet<string>();

        public static Color DisabledColor = Color.gray;
        public static Color AlreadyFriends = Color.green;

        /// <summary>
        /// Chooses which panel ToggleFriendView shows next: false means the friend list, true means
        /// the search panel.
        /// </summary>
        private bool _showFriendSearch = false;
        /// <summary>
        /// Open or closed flag for each category. Awake adds a key for every enum value, so lookups
        /// by any defined category never miss.
        /// </summary>
        private Dictionary<FriendListCategory, bool> _expandedCategory;

        //---------------------------------------Friend List------------------------------------------

        [Header("Info feedback")]

        public GameObject FriendsPanel;

        //----------------------------------Search for Firends---------------------------------------

        public GameObject AddFriendsPanel;
        public InputField InputField;
        public GameObject ResultContainer;
        /// <summary>
        /// Matches from the last search. It is null until the first search, and Search sets it to
        /// an empty list so the old rows disappear while a new request is pending.
        /// </summary>
        private List<Friend> _previousSearchResults;

        //-------------------------------------------------------------------------------------------

        public FraScrollRect MegaList;
        /// <summary>
        /// Set by the first RefreshMegaList(true). ShowDefaultFriendView checks it so that
        /// UpdateList never runs on a list that CreateList has not built yet.
        /// </summary>
        private bool _createdMegaList = false;

        protected override void Awake()
        {
            base.Awake();

            // Every category starts closed; ExpandAllLists below then toggles open the ones that
            // should show.
            _expandedCategory = new Dictionary<FriendListCategory, bool>();
            for (int i = 0; i < AllFriendListCategories.Length; i++)
            {
                FriendListCategory c = AllFriendListCategories[i];
                _expandedCategory.Add(c, false);
            }

            // Removes any rows left under ResultContainer, so the search panel starts empty.
            ClearSearchResults();
            // Makes FriendsPanel active. Because _createdMegaList is still false, no rows are
            // built here; Start builds them.
            ShowDefaultFriendView();
            // Invalid means no single category is targeted, so every non-empty category is checked
            // against IsPriorityCategory.
            ExpandAllLists(FriendListCategory.Invalid);
        }

        /// <summary>
        /// Rebuilds the whole flat row list from storage. create picks CreateList (first build) or
        /// UpdateList (later builds).
        /// </summary>
        private void RefreshMegaList(bool create)
        {
            // While the search panel is showing, nothing is rebuilt; ShowDefaultFriendView
            // refreshes again when the friend list comes back.
            if (!FriendsPanel.activeSelf)
            {
                return;
            }

            if (create)
            {
                _createdMegaList = true;
            }

            List<object> megaList = new List<object>();
            // Stays true only if every category returns zero items; in that case the InfoNoFriends
            // placeholder is shown.
            bool friendsClaimed = true;

            for (int i = 0; i < AllFriendListCategories.Length; i++)
            {
                FriendListCategory c = AllFriendListCategories[i];
                int itemsAdded = AddCategoryToMegaList(c, megaList);
                if (itemsAdded > 0)
                {
                    friendsClaimed = false;
                }
            }

            if (create)
            {
                MegaList.CreateList(megaList);
            }
            else
            {
                MegaList.UpdateList(megaList);
            }

            InfoNoFriends.SetActive(friendsClaimed);
        }

        /// <summary>
        /// Appends one category block and returns the size of the category's list. The block is a
        /// Header, then one Element per item if the category is open, then an optional footer
        /// button, then HeaderDone. Example: four friend requests, open, give a header "Friend
        /// Requests  (4)", four elements, a CleanCategory and a HeaderDone, which is seven rows.
        /// </summary>
        private int AddCategoryToMegaList(FriendListCategory category, List<object> megaList)
        {
            IList list = GetCategoryList(category);
            // Empty categories get no rows at all, except Friends, which always shows its header,
            // even with a count of 0.
            if (list.Count <= 0 && category != FriendListCategory.Friends)
            {
                return 0;
            }

            bool catIsExpanded = _expandedCategory[category];
            megaList.Add(new Header
            {
                Expanded = catIsExpanded,
                Category = category,
                Count = list.Count,
                Title = FriendListCategoryToHeaderText(category) + "  (" + list.Count + ")",
                OnClick = () => OnClickMegaListHeader(category),
            });

            if(catIsExpanded)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    System.Action onYesClick = null;
                    System.Action onNoClick = null;
                    string text = null;
                    Color color = Color.white;

                    // The lambdas below capture the per-item locals (friend, gift, invite)
                    // declared inside the loop, not the loop variable. A single for-loop variable
                    // is shared by every closure made in the loop.
                    int fi = i;
                    if (category == FriendListCategory.Friends)
                    {
                        Friend friend = (Friend)list[fi];
                        // Yes invites the friend to a party. No asks for confirmation in a dialog,
                        // and only the dialog's confirm action deletes the friend and rebuilds.
                        onYesClick = () =>
                        {
                            string playerId = friend.PlayerId;
                            InviteFriend(playerId);
                        };
                        onNoClick = () =>
                        {
                            ModalDialogue.Create(
                                "Remove Friend",
                                string.Format("Are you sure you want to remove your friend {0}?", friend.Username),
                                () => {
                                    DeleteFriend(friend);
                                    RefreshMegaList(false);
                                });
                        };
                        // Friends and clan members get a status line; friend requests get none, so
                        // their Text stays null and their Color stays white.
                        SetOnlineTextString(friend, FriendListCategory.Friends, out text, out color);
                    }
                    else if (category == FriendListCategory.FriendRequests)
                    {
                        Friend friend = (Friend)list[fi];
                        onYesClick = () =>
                        {
                            AcceptFriendRequest(friend);
                            RefreshMegaList(false);
                        };
                        onNoClick = () =>
                        {
                            DeclineFriendRequest(friend);
                            RefreshMegaList(false);
                        };
                    }
                    else if (category == FriendListCategory.Gifts)
                    {
                        GiftModel gift = (GiftModel)list[fi];

                        // Falls back to "GIFT" when Shop has no product for this GiftId.
                        string giftName = "GIFT";
                        if (Shop.GetProduct(gift.GiftId, out var shopProduct))
                        {
                            giftName = shopProduct.GetName();
                        }

                        text = giftName;
                        color = OfflineTextColor;
                        // Gifts only have a claim action; onNoClick stays null.
                        onYesClick = () =>
                        {
                            ClaimGiftRequest(gift);
                            RefreshMegaList(false);
                        };
                    }
                    else if (category == FriendListCategory.ClanMembers)
                    {
                        // Clan members can be invited to a party but not removed, so onNoClick
                        // stays null.
                        Friend friend = (Friend)list[fi];
                        onYesClick = () =>
                        {
                            string playerId = friend.PlayerId;
                            InviteFriend(playerId);
                        };
                        SetOnlineTextString(friend, FriendListCategory.ClanMembers, out text, out color);
                    }
                    else if (category == FriendListCategory.ClanInvites)
                    {
                        ClanInviteDetails invite = (ClanInviteDetails)list[i];
                        onYesClick = () =>
                        {
                            // Accepting does not happen here. The invite and a callback are stored
                            // in static InspectClan fields and that scene is loaded. If
                            // InspectClan calls the callback, it removes the invite from storage
                            // and rebuilds these rows.
                            InspectClan.ClanInviteInspect = invite;
                            InspectClan.OnAcceptClanInvite = () =>
                            {
                                Storage.Instance.PlayerAccount.ClanInvites.Remove(invite);
                                RefreshMegaList(false);
                            };
                            ChangeScene.LoadScene(ChangeScene.LoadableScene.InspectClan);
                        };
                        onNoClick = () =>
                        {
                            DeclineClanInvite(invite);
                            RefreshMegaList(false);
                        };
                    }
                    else if (category == FriendListCategory.GameInvites)
                    {
                        ReceivePartyInviteResponse invite = (ReceivePartyInviteResponse)list[i];
                        onYesClick = () =>
                        {
                            AcceptGameInvite(invite);
                            RefreshMegaList(false);
                        };
                        onNoClick = () =>
                        {
                            DeclineGameInvite(invite);
                            RefreshMegaList(false);
                        };
                    }

                    megaList.Add(new Element
                    {
                        Category = category,
                        Data = list[i],
                        OnYesClick = onYesClick,
                        OnNoClick = onNoClick,
                        Text = text,
                        Color = color,
                    });
                }
            }

            // At most one footer is added, because each branch tests a different category. Friends
            // gets a DeleteFriends row whenever it is open and not empty. The other three
            // categories get a clear-all button only when open with more than 3 items: 3 requests
            // give no button, 4 give one.
            if (category == FriendListCategory.Friends && list.Count > 0 && _expandedCategory[category])
            {
                //add a delete friends button at bottom
                megaList.Add(new DeleteFriends());
            }
            else if (category == FriendListCategory.FriendRequests && list.Count > 3 && _expandedCategory[category])
            {
                //add a clear all button at bottom
                megaList.Add(new CleanCategory
                {
                    OnYesClick = () => ShowDialogClearAllFriendRequests(),
                });
            }
            else if (category == FriendListCategory.ClanInvites && list.Count > 3 && _expandedCategory[category])
            {
                //add a clear all button at bottom
                megaList.Add(new CleanCategory
                {
                    OnYesClick = () => ShowDialogClearAllClanInvites(),
                });
            }
            else if (category == FriendListCategory.GameInvites && list.Count > 3 && _expandedCategory[category])
            {
                //add a clear all button at bottom
                megaList.Add(new CleanCategory
                {
                    OnYesClick = () => ClearAllGameInvites(),
                });
            }

            // Every block that passed the empty check ends with HeaderDone, whether it is open or
            // closed.
            megaList.Add(new HeaderDone());

            // Returns the list size whether the category is open or closed, so a closed category
            // with items still hides the no-friends placeholder.
            return list.Count;
        }

        /// <summary>
        /// Only Friends and ClanMembers change the default "OFFLINE" text and colour. partyCheck is
        /// true when the local player is in a party that contains this friend. Race, shop, ad and
        /// arena states each have an "IN YOUR PARTY" variant for that case. Any other state,
        /// offline included, shows the time since the friend was last online.
        /// </summary>
        public void SetOnlineTextString(Friend friend, FriendListCategory category, out string text, out Color color)
        {
            text = "OFFLINE";
            color = OfflineTextColor;

            if (category == FriendListCategory.Friends || category == FriendListCategory.ClanMembers)
            {
                PlayerState playerState = friend.State;
                bool partyCheck = false;
                if (PartyModule.Instance.InParty())
                {
                    Party party = PartyModule.Instance.GetParty();
                    partyCheck = (party != null && party.GetPlayer(friend.PlayerId) != null);
                }

                if (playerState == PlayerState.Online)
                {
                    text = "ONLINE";
                    color = OnlineTextColor;
                }
                else if (playerState == PlayerState.Playing)
                {
                    if (partyCheck)
                    {
                        text = "IN YOUR PARTY, IN A RACE";
                        color = InPartyTextColor;
                    }
                    else
                    {
                        text = "IN A RACE";
                        color = IngameTextColor;
                    }
                }
                else if (playerState == PlayerState.InFriendParty)
                {
                    if (PartyModule.Instance.InParty())
                    {
                        Party party = PartyModule.Instance.GetParty();
                        if (party != null && party.GetPlayer(friend.PlayerId) != null)
                        {
                            text = "IN YOUR PARTY";
                        }
                        else
                        {
                            text = "IN OTHER PARTY";
                        }
                    }
                    else
                    {
                        text = "IN PARTY";
                    }
                    color = InPartyTextColor;
                }
                else if (playerState == PlayerState.Shop)
                {
                    if (partyCheck)
                    {
                        text = "IN YOUR PARTY, IN SHOP";
                        color = InPartyTextColor;
                    }
                    else
                    {
                        text = "IN SHOP";
                        color = ShopTextColor;
                    }
                }
                else if (playerState == PlayerState.WatchingAd)
                {
                    if (partyCheck)
                    {
                        text = "IN YOUR PARTY, WATCHING AD";
                        color = InPartyTextColor;
                    }
                    else
                    {
                        text = "WATCHING AD";
                        color = WatchingAdColor;
                    }
                }
                else if (playerState == PlayerState.Arena)
                {
                    if (partyCheck)
                    {
                        text = "IN YOUR PARTY, IN ARENA";
                        color = InPartyTextColor;
                    }
                    else
                    {
                        text = "IN ARENA";
                        color = ArenaTextColor;
                    }
                }
                else
                {
                    // lastOnline is passed in minutes, which GetLastOnlineText expects.
                    text = GetLastOnlineText(friend.LastOnline);
                    color = OfflineTextColor;
                }
            }
        }

        /// <summary>
        /// Flips only this header's category, then rebuilds the rows in place.
        /// </summary>
        public void OnClickMegaListHeader(FriendListCategory category)
        {
            ToggleCategory((int)category);
            RefreshMegaList(false);
        }

        protected override void Start()
        {
            base.Start();

            // Runs after Awake has set the open flags, so the first build already shows the
            // priority categories open.
            RefreshMegaList(true);

            FraAnalytics.LookedAtScene("friends");
        }

        //Check if we need to expand the list with all data recorrect
        private bool CheckAndUpdateFriendCategoryCount(FriendListCategory c)
        {
            IList list = GetCategoryList(c);
            // The key is just the enum name, for example "FriendRequests", with no player id in
            // it.
            int cachedCount = PlayerPrefs.GetInt(c.ToString(), 0);
            PlayerPrefs.SetInt(c.ToString(), list.Count);

            if (list.Count > cachedCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether category c should be open. When a specific type is given, that type's
        /// stored count is updated and the answer is always true. With Invalid, Gifts, ClanInvites
        /// and FriendRequests open only if they grew since last saved, and every other category
        /// opens.
        /// </summary>
        private bool IsPriorityCategory(FriendListCategory c, FriendListCategory type)
        {
            //when someone call a exit type, it is going to expand all priority categories
            if (type != FriendListCategory.Invalid)
            {
                //update the cache count for the sent type category
                CheckAndUpdateFriendCategoryCount(type);
                return true;
            }

            switch (c)
            {
                case FriendListCategory.Gifts:
                case FriendListCategory.ClanInvites:
                case FriendListCategory.FriendRequests:
                    {
                        // This call also saves the new count, so asking again for the same
                        // category right after returns false.
                        return CheckAndUpdateFriendCategoryCount(c);
                    }

                default:
                    return true;
            }

        }

        /// <summary>
        /// Makes each non-empty category's open flag match IsPriorityCategory by toggling only when
        /// they differ. A targeted type that is already open stays open, and a closed one is
        /// opened. Example: a friend-request push calls this with FriendRequests, so only that
        /// block opens and the other categories keep their state.
        /// </summary>
        private void ExpandAllLists(FriendListCategory type = FriendListCategory.Invalid)
        {
            for (int i = 0; i < AllFriendListCategories.Length; i++)
            {
                FriendListCategory c = AllFriendListCategories[i];

                //we need to expand only the type category
                if (type != FriendListCategory.Invalid && c != type)
                {
                    continue;
                }

                // Empty categories are skipped, so their stored counts are not updated here.
                IList list = GetCategoryList(c);
                if (list != null && list.Count > 0)
                {
                    //when the state is the same in the cat code and view do not toggle, 
                    //it happen when we do something that update the cache code
                    //and we do not have activity that update the view
                    //example: a friend request new() -> close the game, the category code has been update (+1) the view is closed and do not update()
                    //this state is keep understanding which categories code needs to be the priority now
                    if (_expandedCategory[c] != IsPriorityCategory(c, type))
                    {
                        ToggleCategory((int)c);
                    }
                }
            }
        }

        public void ToggleFriendView()
        {
            // Clears the mobile keyboard controller before the panel switch.
            MobileKeyboardController.Instance().Clear();
            _showFriendSearch = !_showFriendSearch;

            if (_showFriendSearch)
            {
                ShowFriendSearchView();
            }
            else
            {
                ShowDefaultFriendView();
            }
        }

        /// <summary>
        /// Takes an int and casts it to the enum. A value that is not a defined category has no key
        /// in _expandedCategory, so the indexer throws KeyNotFoundException.
        /// </summary>
        public void ToggleCategory(int categoryInt)
        {
            var category = (FriendListCategory)categoryInt;
            _expandedCategory[category] = !_expandedCategory[category];
        }

        /// <summary>
        /// Unlike the other clear-all actions, this one asks for no confirmation and sends no
        /// server request; it only changes local state and rebuilds.
        /// </summary>
        private void ClearAllGameInvites()
        {
            Storage.Instance.FriendsState.RemoveAllGameInvites();
            RefreshMegaList(false);
        }

        #region Clear Requests

        private void ShowDialogClearAllFriendRequests()
        {
            ModalDialogue.Create(
                "Clear All",
                "Remove all Friend Requests?",
                ClearAllFriendRequests);
        }

        private void ClearAllFriendRequests()
        {
            //Remove locally
            Storage.Instance.FriendsState.RemoveAllFriendRequests();
            //Remove from server
            SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.RemoveAllFriendRequests));
            // Saves the new request count so that requests arriving later count as growth and open
            // the category again.
            CheckAndUpdateFriendCategoryCount(FriendListCategory.FriendRequests);
            RefreshMegaList(false);
        }

        #endregion

        #region Clear Invites

        private void ShowDialogClearAllClanInvites()
        {
            ModalDialogue.Create(
                "Clear All",
                "Remove all Clan Invites?",
                ClearAllClanInvites);
        }

        private void ClearAllClanInvites()
        {
            //Remove locally
            Storage.Instance.PlayerAccount.RemoveAllClanInvites();
            //Remove from server
            SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.RemoveAllClanInvites));
            // Saves the new clan-invite count, in the same way as for friend requests, so later
            // invites count as new.
            CheckAndUpdateFriendCategoryCount(FriendListCategory.ClanInvites);
            RefreshMegaList(false);
        }

        #endregion

        #region Invitations

        /// <summary>
        /// When the player is not in a party yet, a GetPartyServerRequest is sent first; the invite
        /// then goes through PartyModule in both cases.
        /// </summary>
        private void InviteFriend(string friendId)
        {
            if (!PartyModule.Instance.InParty())
            {
                SocialServer.Instance.SendRequest(new GetPartyServerRequest());
            }
            PartyModule.Instance.InviteFriendToParty(friendId);
        }

        #endregion

        #region Show Views

        private void ShowDefaultFriendView()
        {
            //Open Friend view
            FriendsPanel.SetActive(true);
            AddFriendsPanel.SetActive(false);

            // Skipped before Start, because UpdateList needs a list that CreateList has already
            // built.
            if(_createdMegaList)
            {
                RefreshMegaList(false);
            }
        }

        private void ShowFriendSearchView()
        {
            //Open Add friends view
            FriendsPanel.SetActive(false);
            AddFriendsPanel.SetActive(true);
        }

        #endregion

        #region Search

        /// <summary>
        /// Parses input of the form name or name#code. Example: " Bob_1 #42 " becomes "Bob_1#42"
        /// after sanitising, giving the name "Bob1" once non-alphanumerics are stripped and the
        /// code 42, so a code search is sent and the field is reset to "Bob1#42". Input "a#x"
        /// leaves the name "a", which is too short, and the code 0, so the not-found feedback shows
        /// and the field becomes "a". Matches come back in SuccessCallback.
        /// </summary>
        public void Search()
        {
            MobileKeyboardController.Instance().Clear();
            string originalText = InputField.text;

            string sanitizedText = SanitizeInput(originalText);
            string usernameComponent = GetUsernameComponent(sanitizedText);
            usernameComponent = AlphanumericFinder.Replace(usernameComponent, string.Empty); //Strip any nonalphanumeric from search text
            int usernameCodeComponent = GetUsernameCodeComponent(sanitizedText);

            //Clear search feedback
            FeedbackOnSearchText.text = string.Empty;
            LoadingSymbol.SetActive(false);

            // Empties the old rows at once, so stale matches are not shown while the new request
            // is pending.
            _previousSearchResults = new List<Friend>();
            RefreshSearchResults();

            if (ValidSearchText(usernameComponent))
            {
                //Show loading symbol
                LoadingSymbol.SetActive(true);

                //Search for player
                if (usernameCodeComponent > 0)
                {
                    SocialServer.Instance.SendRequest(new PlayerSearchRequest(usernameComponent, usernameCodeComponent));
                }
                else
                {
                    SocialServer.Instance.SendRequest(new PlayerSearchRequest(usernameComponent));
                }
            }
            else
            {
                FeedbackOnSearchText.text = "No player with that name found";
                Loggers.Game.Info("Not valid search text for username");
            }

            //Reset searchfield
            if (usernameCodeComponent > 0)
            {
                InputField.text = usernameComponent + "#" + usernameCodeComponent;
            }
            else
            {
                InputField.text = usernameComponent;
            }
        }

        /// <summary>
        /// Puts a space before each capital letter after the first, so "FriendRequests" becomes
        /// "Friend Requests". The extra i++ steps past the capital that the insert moved; without
        /// it, the same capital would be seen again at the next index and spaces would be inserted
        /// forever.
        /// </summary>
        private string FriendListCategoryToHeaderText(FriendListCategory category)
        {
            List<char> stringParts = new List<char>(category.ToString().ToCharArray());
            for (int i = 1; i < stringParts.Count; i++)
            {
                char partChar = stringParts[i];
                if (Char.IsUpper(partChar))
                {
                    stringParts.Insert(i, ' ');
                    i++;
                }
            }

            return new string(stringParts.ToArray());
        }

        public void PressedMobileKeyboardInputField()
        {
            // Each callback filters the text through InputChecker into the field; only the submit
            // callback also runs Search.
            MobileKeyboardController.OpenKeyboard(
                (string textInProgress) =>
                {
                    string checkedInput = InputChecker.CheckInputString(textInProgress, true, true, true, InputField.textComponent);
                    InputField.text = checkedInput;
                },
                (string textSubmitted) =>
                {
                    string checkedInput = InputChecker.CheckInputString(textSubmitted, true, true, true, InputField.textComponent);
                    InputField.text = checkedInput;
                    Search();
                },
                (string textOnCancelled) =>
                {
                    string checkedInput = InputChecker.CheckInputString(textOnCancelled, true, true, true, InputField.textComponent);
                    InputField.text = checkedInput;
                });
        }

        /// <summary>
        /// Returns the part before the first '#': "bob#12" gives "bob", "#5" gives an empty string,
        /// and text without '#' is returned unchanged.
        /// </summary>
        public static string GetUsernameComponent(string text)
        {
            if (text.Contains("#"))
            {
                string[] splitText = text.Split('#');
                if (splitText.Length >= 2)
                {
                    return splitText[0];
                }
            }
            return text;
        }

        /// <summary>
        /// Parses the part between the first and second '#': "bob#12#3" gives 12, "bob#" or
        /// "bob#abc" gives 0. int.TryParse also accepts a sign, so "bob#-5" gives -5, which Search
        /// treats as no code.
        /// </summary>
        public static int GetUsernameCodeComponent(string text)
        {
            if (text.Contains("#"))
            {
                string[] splitText = text.Split('#');
                if (splitText.Length >= 2)
                {
                    string strCode = splitText[1];
                    bool success = int.TryParse(strCode, out var parsedVal);
                    if (success)
                    {
                        return parsedVal;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Null gives an empty string. Otherwise the text is trimmed and every ASCII space is
        /// removed, so " a b " becomes "ab"; tabs inside the text are kept.
        /// </summary>
        public static string SanitizeInput(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }

            text = text.Trim();
            text = text.Replace(" ", string.Empty);

            return text;
        }

        /// <summary>
        /// Requires at least 2 characters; the argument must not be null, and Search only passes
        /// non-null text.
        /// </summary>
        public static bool ValidSearchText(string text)
        {
            if (text.Length < 2)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Get Lists

        private IList GetCategoryList(FriendListCategory category)
        {
            return GetFullCategoryList(category);
        }

        /// <summary>
        /// Builds a new list on each call, so changing the returned list does not change the
        /// collections in Storage. Unknown categories, Invalid included, return an empty list.
        /// </summary>
        private IList GetFullCategoryList(FriendListCategory category)
        {
            var storage = Storage.Instance;

            if (category == FriendListCategory.Gifts)
            {
                List<GiftModel> result = new List<GiftModel>();

                // Gifts are combined in a fixed order: avatar gifts, then accessory gifts, then
                // crates.
                result.AddRange(Storage.Instance.PlayerAccount.AvatarGifts.GiftsReceived);
                result.AddRange(Storage.Instance.PlayerAccount.AccessoryGifts.GiftsReceived);
                result.AddRange(Storage.Instance.PlayerAccount.CratesReceived.GiftsReceived);

                return result;
            }

            if (category == FriendListCategory.ClanInvites)
            {
                List<ClanInviteDetails> result = new List<ClanInviteDetails>();

                if (Storage.Instance.PlayerAccount.ClanInvites != null)
                {
                    result.AddRange(Storage.Instance.PlayerAccount.ClanInvites);
                }

                return result;
            }

            if (category == FriendListCategory.Friends)
            {
                List<Friend> result = new List<Friend>();
                result.AddRange(storage.FriendsState.FriendsFromAuthentication);
                // Uses the default comparer of Friend, so the display order depends on how Friend
                // compares.
                result.Sort();
                return result;
            }

            if (category == FriendListCategory.GameInvites)
            {
                List<ReceivePartyInviteResponse> result = new List<ReceivePartyInviteResponse>();
                result.AddRange(storage.FriendsState.GetPartyInvites());
                return result;
            }

            if (category == FriendListCategory.FriendRequests)
            {
                List<Friend> result = new List<Friend>();
                result.AddRange(storage.FriendsState.FriendRequestsFromAuthentication);
                return result;
            }

            if (category == FriendListCategory.ClanMembers)
            {
                var result = new List<Friend>();

                if (storage.PlayerAccount.GetClanMembers() != null)
                {
                    result.AddRange(storage.PlayerAccount.GetClanMembers());

                    string playerId = Storage.Instance.PlayerAccount.PlayerId;
                    // Removes the local player's own entry, walking backwards so that RemoveAt
                    // does not skip the next element.
                    for (int i = result.Count - 1; i >= 0; i--)
                    {
                        if (playerId == result[i].PlayerId)
                        {
                            result.RemoveAt(i);
                            continue;
                        }
                    }
                    result.Sort();
                }

                return result;
            }

            return new List<object>();
        }


        #endregion

        #region Last Online Text

        /// <summary>
        /// lastOnline is in minutes, and integer division truncates. Examples: 130 gives 2 hours;
        /// 2160 (1.5 days) gives daysOffline 1, which is not above 1, so it shows "36 HOURS"; 100
        /// gives hoursOffline 1, so it shows "100 MINUTES"; 0 or a negative value shows "1 MINUTE".
        /// The branches from 2 to 90 days all print the day count.
        /// </summary>
        public static string GetLastOnlineText(long lastOnline)
        {
            var daysOffline = lastOnline / 1440;
            var hoursOffline = lastOnline / 60;

            string result = "OFFLINE FOR ";

            if (daysOffline > 90)
            {
                result += "> 3 MONTHS";
            }
            else if (daysOffline > 60)
            {
                result += "> 2 MONTHS";
            }
            else if (daysOffline > 30)
            {
                result += (int)daysOffline + " DAYS";
            }
            else if (daysOffline > 14)
            {
                result += (int)daysOffline + " DAYS";
            }
            else if (daysOffline > 1)
            {
                result += (int)daysOffline + " DAYS";
            }
            else if (hoursOffline > 1)
            {
                result += (int)hoursOffline + " HOURS";
            }
            else if (lastOnline <= 1)
            {
                result += "1 MINUTE";
            }
            else
            {
                result += (int)lastOnline + " MINUTES";
            }

            return result;
        }

        #endregion

        #region Results of Search

        /// <summary>
        /// Rebuilds the search rows from _previousSearchResults. Each row shows the name in upper
        /// case with "#code", the portrait from SpriteMapper, and a button that sends a friend
        /// request through its FriendEntry, unless the id is in FriendRequestsSentThisSession, in
        /// which case the button is greyed out.
        /// </summary>
        private void RefreshSearchResults()
        {
            ClearSearchResults();
            FriendRequestsSentThisSession.Clear();

            if (_previousSearchResults != null && _previousSearchResults.Count > 0)
            {
                for (int i = 0; i < _previousSearchResults.Count; i++)
                {
                    var row = (GameObject)Instantiate(SearchResultPrefab, ResultContainer.transform, false);
                    FriendEntry result = row.GetComponent<FriendEntry>();
                    result.FriendResult = _previousSearchResults[i];

                    Text text = row.GetComponentInChildren<Text>();
                    text.text = _previousSearchResults[i].Username.ToUpper() + '#' + _previousSearchResults[i].UsernameCode;

                    Button friendButton = row.GetComponentInChildren<Button>();

                    // Needs a child named "Portrait" on the prefab, and the button needs a
                    // "PlusIcon" child.
                    Image portraitImage = row.transform.Find("Portrait").GetComponent<Image>();
                    portraitImage.sprite = SpriteMapper.GetPlayerIcon(_previousSearchResults[i].Picture);

                    if (FriendRequestsSentThisSession.Contains(_previousSearchResults[i].PlayerId))
                    {
                        friendButton.interactable = false;
                        friendButton.GetComponent<Image>().sprite = ButtonGreyIcon;
                        friendButton.transform.Find("PlusIcon").GetComponent<Image>().sprite = RequestSentIcon;
                        friendButton.interactable = false;
                    }
                    else
                    {
                        friendButton.onClick.RemoveAllListeners();
                        friendButton.onClick.AddListener(() =>
                        {
                            result.SendFriendRequest();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Goes backwards over the children and destroys each row's GameObject.
        /// </summary>
        private void ClearSearchResults()
        {
            for (int i = ResultContainer.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(ResultContainer.transform.GetChild(i).gameObject);
            }
        }

        #endregion

        /// <summary>
        /// Handles responses by type. Pushes that add items first call ExpandAllLists on the
        /// affected category and then rebuild, so the new rows show up open. Removals and claims
        /// only reset the stored count and rebuild.
        /// </summary>
        public override void SuccessCallback(Response response)
        {
            if (response is PlayerSearchResponse)
            {
                LoadingSymbol.SetActive(false);
                _previousSearchResults = ((PlayerSearchResponse)response).Matches;
                // An empty result shows the not-found text; the rows are still rebuilt, which
                // leaves the panel empty.
                if (_previousSearchResults.Count < 1)
                {
                    FeedbackOnSearchText.text = "No player with that name found";
                }
                RefreshSearchResults();
            }
            else if (response is GetOnlineFriendsResponse)
            {
                RefreshMegaList(false);
            }
            else if (response is SetPlayerStateResponse)
            {
                RefreshMegaList(false);
            }
            else if (response is GotFriendRequestResponse)
            {
                ExpandAllLists(FriendListCategory.FriendRequests);
                RefreshMegaList(false);
            }
            else if (response is GotFriendAcceptedResponse)
            {
                var r = (GotFriendAcceptedResponse)response;
                // After a friend request is accepted, any pending requests from the new friend are
                // removed.
                Storage.Instance.FriendsState.RemoveAllFriendRequestsFrom(r.NewFriend.PlayerId);

                ExpandAllLists(FriendListCategory.Friends);
                RefreshMegaList(false);
            }
            else if (response is GotFriendDeletedResponse)
            {
                var r = (GotFriendDeletedResponse)response;
                // When a friend is deleted, their pending requests and game invites are removed as
                // well.
                Storage.Instance.FriendsState.RemoveAllFriendRequestsFrom(r.FriendIdToDelete);
                Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(r.FriendIdToDelete);

                ExpandAllLists(FriendListCategory.Friends);
                RefreshMegaList(false);
            }
            else if (response is ReceivePartyInviteResponse)
            {
                ExpandAllLists(FriendListCategory.GameInvites);
                RefreshMegaList(false);
            }
            else if (response is AcceptFriendResponse)
            {
                ExpandAllLists(FriendListCategory.Friends);
                // The accepted request has left the list, so the stored request count is reset.
                CheckAndUpdateFriendCategoryCount(FriendListCategory.FriendRequests);
                RefreshMegaList(false);
            }
            else if (response is YouGotGiftResponse)
            {
                ExpandAllLists(FriendListCategory.Gifts);
                RefreshMegaList(false);
            }

            else if (response is ClaimGiftResponse)
            {
                // Claims only reset the stored gift count; no new gift should force the category
                // open.
                CheckAndUpdateFriendCategoryCount(FriendListCategory.Gifts);
                RefreshMegaList(false);
            }
            else if (response is ClaimCrateResponse)
            {
                CheckAndUpdateFriendCategoryCount(FriendListCategory.Gifts);
                RefreshMegaList(false);
            }
            else if (response is ClanMessageResponse)
            {
                var r = (ClanMessageResponse)response;
                ClanMessage clanMessage = r.Message;

                bool shouldRefresh = false;
                // Only join, leave and kick events change the list of clan members, so other clan
                // events cause no rebuild.
                if (clanMessage.EventType == ClanEvent.Join)
                {
                    shouldRefresh = true;
                }
                else if (clanMessage.EventType == ClanEvent.Leave)
                {
                    shouldRefresh = true;
                }
                else if (clanMessage.EventType == ClanEvent.Kick)
                {
                    shouldRefresh = true;
                }

                if (shouldRefresh)
                {
                    RefreshMegaList(false);
                }
            }
            else if (response is GotInviteToClanResponse)
            {
                ExpandAllLists(FriendListCategory.ClanInvites);
                RefreshMegaList(false);
            }
            else if (response is AcceptClanResponse)
            {
                CheckAndUpdateFriendCategoryCount(FriendListCategory.ClanInvites);
                RefreshMegaList(false);
            }
        }

        /// <summary>
        /// Error responses get no handling in this scene.
        /// </summary>
        public override void ErrorCallback(Response response)
        {
        }

        /// <summary>
        /// Sets RequestedToClaim before looking up the product, so it stays set even when the
        /// product is unknown and a dialog asks the user to update. Crates are claimed with only
        /// the gift's Id; other gifts send both Id and GiftId. No local list is edited here;
        /// rebuilding waits for ClaimGiftResponse or ClaimCrateResponse.
        /// </summary>
        private void ClaimGiftRequest(GiftModel gift)
        {
            gift.RequestedToClaim = true;

            var shopProduct = Config.Instance.StoreConfig.GetProduct(gift.GiftId);
            if (shopProduct == null)
            {
                ModalDialogue.CreateForceYes("New gift", "You need to update the app to open this gift!");
                return;
            }

            if (shopProduct.IsCrate())
            {
                SocialServer.Instance.SendRequest(new ClaimCrateRequest(gift.Id));
            }
            else
            {
                SocialServer.Instance.SendRequest(new ClaimGiftRequest(gift.Id, gift.GiftId));
            }
        }

        /// <summary>
        /// Moves the friend from requests to friends locally, removes any other requests from the
        /// same player, then tells the server. The stored request count is reset when
        /// AcceptFriendResponse arrives.
        /// </summary>
        private void AcceptFriendRequest(Friend friend)
        {
            Storage.Instance.FriendsState.FriendRequestsFromAuthentication.Remove(friend);
            Storage.Instance.FriendsState.FriendsFromAuthentication.Add(friend);
            Storage.Instance.FriendsState.RemoveAllFriendRequestsFrom(friend.PlayerId);

            SocialServer.Instance.SendRequest(new AcceptFriendInviteRequest(friend.PlayerId));
        }

        /// <summary>
        /// Removes the request, the player's game invites and their AllFriends entry locally, tells
        /// the server, then resets the stored request count.
        /// </summary>
        private void DeclineFriendRequest(Friend friend)
        {
            Storage.Instance.FriendsState.FriendRequestsFromAuthentication.Remove(friend);
            Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(friend.PlayerId);
            Storage.Instance.FriendsState.AllFriends.Remove(friend);
            SocialServer.Instance.SendRequest(new RemoveFriendInviteRequest(friend.PlayerId));
            CheckAndUpdateFriendCategoryCount(FriendListCategory.FriendRequests);
        }

        private void DeclineClanInvite(ClanInviteDetails invite)
        {
            // ClanInvites may be null here, which this check handles; the decline request is sent
            // either way.
            if (Storage.Instance.PlayerAccount.ClanInvites != null)
            {
                Storage.Instance.PlayerAccount.ClanInvites.Remove(invite);
            }
            SocialServer.Instance.SendRequest(new RemoveClanInviteRequest(invite));
            CheckAndUpdateFriendCategoryCount(FriendListCategory.ClanInvites);
        }

        /// <summary>
        /// Removes the friend from every local friend list and their game invites. The clan list of
        /// members who are not friends is rebuilt only if this player is in the clan. The server is
        /// told, and the sent-request flag is dropped so that search rows for this player are no
        /// longer greyed out.
        /// </summary>
        private void DeleteFriend(Friend friend)
        {
            Storage.Instance.FriendsState.RemoveFriendFromAllLists(friend.PlayerId);
            Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(friend.PlayerId);
            if (Storage.Instance.PlayerAccount.GetClanFriend(friend.PlayerId) != null)
            {
                Storage.Instance.PlayerAccount.CreateClanMembersNotFriendsList();
            }

            SocialServer.Instance.SendRequest(new RemoveFriendRequest(friend.PlayerId));

            if (FriendRequestsSentThisSession.Contains(friend.PlayerId))
            {
                FriendRequestsSentThisSession.Remove(friend.PlayerId);
            }
        }

        /// <summary>
        /// Removes all invites from the inviter, leaves the current party, then joins the invited
        /// party at the given server address.
        /// </summary>
        private void AcceptGameInvite(ReceivePartyInviteResponse invite)
        {
            Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(invite.playerId);

            PartyModule.Instance.LeaveParty();
            PartyModule.Instance.JoinParty(invite.serverAddress, invite.partyId);
        }

        /// <summary>
        /// Only removes the invites locally; the server is not told.
        /// </summary>
        private void DeclineGameInvite(ReceivePartyInviteResponse invite)
        {
            Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(invite.playerId);
        }

        public void OnPartyChanged()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Saves the notification counter to PlayerPrefs before setting it to zero; the counter
            // is static and so outlives this scene.
            PlayerPrefs.SetInt("FriendsState.FriendNotifications", FriendsState.FriendNotifications);
            FriendsState.FriendNotifications = 0;

            MobileKeyboardController.Instance().Clear();

            MainMenu mainMenu = MainMenu.Instance();
            // The Unity object bool check is false for both null and a destroyed MainMenu.
            if (mainMenu)
            {
                mainMenu.CreateFriendButtonNotification();
            }
        }
    }
}
