/*
 * Shows a recycled, scrolling list of friend-panel rows. CreateList copies the caller's list into
 * _data and builds a FriendElementAdapter over it. UpdateList rebuilds _data and hands it to that
 * same adapter, so CreateList must run first. When the adapter binds a row, it picks by the item's
 * type (Element by category, Header, HeaderDone, DeleteFriends, CleanCategory) which parts of the
 * one shared prefab to show and which click handlers to attach. The outer component holds the
 * sprites, colors, the DeleteMode flag and the set of player ids invited this session, which the
 * adapter reads and writes through its back reference.
 */
using com.syvefen.fra.model;
using com.syvefen.fra.model.party;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui.container
{
    public class FraScrollRect : MonoBehaviour
    {
        /// <summary>
        /// A private copy of the caller's list, rebuilt on each CreateList or UpdateList, so
        /// changes to the caller's list are not seen until the next of those calls.
        /// </summary>
        private List<object> _data;
        /// <summary>
        /// Set only by CreateList; UpdateList expects it to exist already, and OnDestroy disposes
        /// it.
        /// </summary>
        private FriendElementAdapter _scrollRectItemsAdapter;

        public FriendElementParams Parameters;
        public SpriteMapper SpriteMapper;
        public Sprite ButtonGreyIcon, ButtonSelectedIcon, RequestSentIcon, ButtonNormalIcon, RequestReadyIcon, RequestDeleteIcon, CancelIcon, GiftIcon, AcceptIcon, DeclineIcon, CleanSprite;
        /// <summary>
        /// When true, Friends rows show a delete button that calls the element's OnNoClick instead
        /// of the invite button; the DeleteFriends row flips it.
        /// </summary>
        public bool DeleteMode;
        [Header("Colors Friend Subtext")]
        public Color OnlineTextColor, OfflineTextColor, IngameTextColor, ShopTextColor, ArenaTextColor, InPartyTextColor, WatchingAdColor;
        /// <summary>
        /// Player ids invited from a Friends or ClanMembers row; once an id is here, that row's
        /// invite button is drawn disabled for as long as this component lives.
        /// </summary>
        public HashSet<string> FriendGameInvitesSentThisSession = new HashSet<string>();

        /// <summary>
        /// Copies megaList into a fresh _data, builds the adapter over that list, then sets the
        /// item count so rows get laid out; for example a list of 5 items ends in
        /// ChangeItemCountTo(5).
        /// </summary>
        public void CreateList(System.Collections.IList megaList)
        {
            _data = new List<object>();
            PopulateList(megaList);
            // The adapter keeps the same List instance as _data, so both refer to one list until
            // UpdateList replaces it.
            _scrollRectItemsAdapter = new FriendElementAdapter(this, Parameters, _data, SpriteMapper);
            _scrollRectItemsAdapter.ChangeItemCountTo(_data.Count);
        }

        /// <summary>
        /// Swaps in new row data without recreating the adapter: a new list is built, given to the
        /// adapter, and the count is reset so the visible rows are bound again from it.
        /// </summary>
        public void UpdateList(System.Collections.IList megaList)
        {
            _data = new List<object>();
            PopulateList(megaList);
            // Assigned before ChangeItemCountTo because binding indexes Data, and the old list may
            // be shorter than the new count.
            _scrollRectItemsAdapter.Data = _data;
            _scrollRectItemsAdapter.ChangeItemCountTo(_data.Count);
        }

        /// <summary>
        /// Copies entry by entry; an empty source gives an empty list and zero rows, and null
        /// entries are copied as they are.
        /// </summary>
        private void PopulateList(System.Collections.IList source)
        {
            for (var i = 0; i < source.Count; i++)
            {
                _data.Add(source[i]);
            }
        }

        /// <summary>
        /// Returns ElementPrefab only for Friend objects and null for anything else, null included.
        /// </summary>
        public GameObject GetPrefabForElement(object element)
        {
            if (element is Friend)
            {
                return Parameters.ElementPrefab;
            }
            return null;
        }

        /// <summary>
        /// Unity calls this when the object is destroyed; the null check covers a component whose
        /// CreateList never ran.
        /// </summary>
        private void OnDestroy()
        {
            if (_scrollRectItemsAdapter != null)
                _scrollRectItemsAdapter.Dispose();
        }
        /// <summary>
        /// Per-row holder; CollectViews caches the FriendListContainer from the row root, and every
        /// bind reads the row's parts through Container.
        /// </summary>
        public sealed class FriendViewHolder : BaseItemViewsHolder
        {
            public FriendListContainer Container;

            public override void CollectViews()
            {
                base.CollectViews();
                // The prefab root must carry a FriendListContainer, or Container stays null and
                // the next bind throws.
                Container = root.GetComponent<FriendListContainer>();
            }
        }

        /// <summary>
        /// Serializable so its prefab fields can be set in the Unity inspector through
        /// FraScrollRect.Parameters.
        /// </summary>
        [Serializable]
        public class FriendElementParams : BaseParams
        {
            public GameObject HeaderPrefab, HeaderDonePrefab, ElementPrefab;

            public object Data;

            public int Type = 0;
        }

        /// <summary>
        /// Binds entries of Data to rows built from ElementPrefab, and uses the owning
        /// FraScrollRect for sprites, DeleteMode and the set of sent invites.
        /// </summary>
        public sealed class FriendElementAdapter : ScrollRectItemsAdapter8<FriendElementParams, FriendViewHolder>
        {
            public List<object> Data;
            public GameObject ElementPrefab, HeaderPrefab, HeaderDonePrefab;
            public SpriteMapper SpriteMapper;

            /// <summary>
            /// Cached once so GetItemWidth can give every row the prefab's width.
            /// </summary>
            private readonly RectTransform _prefabScrollRect;
            private readonly FraScrollRect _rect;
            /// <summary>
            /// Captured once in the constructor and read on each Friends or ClanMembers bind to
            /// find players already in the party.
            /// </summary>
            private readonly PartyModule _partyModule;

            /// <summary>
            /// settings.ElementPrefab must not be null, since its RectTransform is read here; Init
            /// is called only after Data and the prefab transform are assigned.
            /// </summary>
            public FriendElementAdapter(FraScrollRect rect, FriendElementParams settings, List<object> data, SpriteMapper mapper)
            {
                _partyModule = PartyModule.Instance;

                _rect = rect;
                ElementPrefab = settings.ElementPrefab;
                HeaderPrefab = settings.ElementPrefab;
                HeaderDonePrefab = settings.ElementPrefab;
                _prefabScrollRect = ElementPrefab.GetComponent<RectTransform>();
                Data = data;
                SpriteMapper = mapper;
                Init(settings);
            }

            /// <summary>
            /// HeaderDone rows are 20 units tall and everything else, headers and elements alike,
            /// 70; for example [Header, Element, Element, HeaderDone] totals 70 + 70 + 70 + 20 =
            /// 230.
            /// </summary>
            protected override float GetItemHeight(int index)
            {
                var data = Data[index];
                if (data is HeaderDone)
                {
                    return 20f;
                } else
                {
                    return 70;
                }
            }

            /// <summary>
            /// The width ignores the index, so all rows share the prefab's rect width.
            /// </summary>
            protected override float GetItemWidth(int index)
            {
                return _prefabScrollRect.rect.width;
            }

            #region ViewsHolder

            /// <summary>
            /// Runs for each row the adapter shows, with a holder that may be new or may have shown
            /// another index before; it builds the view on first use, then works out every
            /// visibility flag from scratch so parts from the previous item do not stay visible.
            /// </summary>
            protected override void InitOrUpdateItemViewHolder(FriendViewHolder newOrRecycled)
            {
                // itemIndex indexes Data, so Data must hold at least as many entries as the count
                // last passed to ChangeItemCountTo.
                var data = Data[newOrRecycled.itemIndex];
                // Only a holder that has never had a view gets one; a recycled holder keeps its
                // instance and its cached Container.
                if (newOrRecycled.root == null)
                {
                    newOrRecycled.root = Instantiate(ElementPrefab).GetComponent<RectTransform>(); // instantiate the prefab
                    newOrRecycled.CollectViews(); // collect child component
                }

                bool headerIsActive = data is Header;
                bool expandedHeaderIsActive = data is HeaderDone;

                // Only headers make the whole row clickable; every other type sets it
                // non-interactive, whatever listener the row's button still has.
                newOrRecycled.Container.ElementButton.interactable = headerIsActive; // header click open category

                // All flags start false and each branch turns on only its own parts, so an item of
                // no known type shows none of them.
                bool isElement = false;
                bool isExpanded = false;
                bool isHighlightVisible = false;
                bool isNameVisible = false;
                bool isSubText = false;
                bool isPortraitVisible = false;
                bool isLeftAdjustedTextVisible = false;
                bool isButtonYesVisible = false;
                bool isButtonNoVisible = false;
                bool isHeaderVisible = false;
                bool isHeaderImageVisible = false;
                bool isFooterImageVisible = false;

                // Element rows start from the friend layout (name, subtext, portrait, one button);
                // the request and game-invite categories swap name and subtext for the
                // left-aligned text and add the second button.
                if (data is Element)
                {
                    isElement = true;
                    isHighlightVisible = true;
                    isNameVisible = true;
                    isSubText = true;
                    isPortraitVisible = true;
                    isButtonYesVisible = true;

                    var element = (Element)data;
                    var dataModel = element.Data;

                    var category = element.Category;
                    if (category == FriendListCategory.Friends)
                    {
                        SetFriendElement(newOrRecycled, dataModel, element);
                    }
                    else if (category == FriendListCategory.FriendRequests)
                    {
                        isButtonNoVisible = true; // enable third bnt
                        isSubText = false;
                        isLeftAdjustedTextVisible = true;
                        isNameVisible = false;
                        SetFriendRequestElement(newOrRecycled, dataModel, element);
                    }
                    else if (category == FriendListCategory.GameInvites)
                    {
                        isButtonNoVisible = true; // enable third bnt
                        isNameVisible = false;
                        isLeftAdjustedTextVisible = true;
                        isSubText = false;
                        // GameInvites expects Data to be a ReceivePartyInviteResponse; any other
                        // type throws InvalidCastException here.
                        SetGameInviteElement(newOrRecycled, (ReceivePartyInviteResponse)dataModel, element);
                    }
                    else if (category == FriendListCategory.ClanMembers)
                    {
                        SetClanMemberElement(newOrRecycled, dataModel, element);
                    }
                    else if (category == FriendListCategory.Gifts)
                    {
                        SetGiftElement(newOrRecycled, dataModel, element);
                    }
                    else if (category == FriendListCategory.ClanInvites)
                    {
                        isButtonNoVisible = true; // enable third bnt
                        // ClanInvites keeps the friend layout but adds the second button, and Data
                        // must be a ClanInviteDetails or the cast throws.
                        ClanInviteDetails clanInviteDetails = (ClanInviteDetails)dataModel;
                        SetClanInviteElement(newOrRecycled, clanInviteDetails, element);
                    }
                }
                else if (headerIsActive) // is header
                {
                    // Headers show the title, the expand icon and the header image.
                    isHeaderVisible = true;
                    isExpanded = true;
                    isHeaderImageVisible = true;
                    SetHeader(newOrRecycled, data);
                }
                else if (expandedHeaderIsActive) // is expanded header
                {
                    // HeaderDone shows only the footer image, in the 20-unit row that
                    // GetItemHeight gives it.
                    isFooterImageVisible = true;
                }
                else if (data is DeleteFriends)
                {
                    // DeleteFriends and CleanCategory are action rows: a single button next to a
                    // left-aligned label, with no portrait or name.
                    isElement = true;
                    isHighlightVisible = true;
                    isButtonYesVisible = true;
                    isLeftAdjustedTextVisible = true;
                    SetDeleteFriendElement(newOrRecycled);
                }
                else if (data is CleanCategory)
                {
                    isElement = true;
                    isHighlightVisible = true;
                    isButtonYesVisible = true;
                    isLeftAdjustedTextVisible = true;
                    SetCleanCategoryElement(newOrRecycled, (CleanCategory)data);
                }

                // Set UI to active or not 
                newOrRecycled.Container.CellBackground.enabled = isElement;
                newOrRecycled.Container.ExpandIcon.enabled = isExpanded;
                newOrRecycled.Container.CellHighlight.enabled = isHighlightVisible;
                newOrRecycled.Container.FriendName.enabled = isNameVisible;
                newOrRecycled.Container.FriendSubText.enabled = isSubText;
                newOrRecycled.Container.FriendPortrait.enabled = isPortraitVisible;
                newOrRecycled.Container.HeaderText.enabled = isHeaderVisible;
                // The two buttons are switched on and off as whole GameObjects, while the other
                // parts only enable or disable their component.
                newOrRecycled.Container.ButtonYes.gameObject.SetActive(isButtonYesVisible);
                newOrRecycled.Container.ButtonNo.gameObject.SetActive(isButtonNoVisible);
                newOrRecycled.Container.LeftAdjustedText.enabled = isLeftAdjustedTextVisible;
                newOrRecycled.Container.HeaderImage.enabled = isHeaderImageVisible;
                newOrRecycled.Container.FooterImage.enabled = isFooterImageVisible;
            }

            /// <summary>
            /// Points the row button at this header's OnClick and turns the expand icon: 0 degrees
            /// when Expanded, 90 degrees about Z when collapsed.
            /// </summary>
            private void SetHeader(FriendViewHolder newOrRecycled, object dataModel)
            {
                var header = (Header)dataModel;

                // Cleared before adding because the same button is reused across indices and would
                // otherwise call several headers' handlers.
                newOrRecycled.Container.ElementButton.onClick.RemoveAllListeners();
                newOrRecycled.Container.ElementButton.onClick.AddListener(() =>
                {
                    header.OnClick();
                });

                if (header.Expanded)
                {
                    newOrRecycled.Container.ExpandIcon.transform.localRotation = Quaternion.identity;
                }
                else
                {
                    newOrRecycled.Container.ExpandIcon.transform.localRotation = Quaternion.Euler(0, 0, 90f);
                }

                newOrRecycled.Container.HeaderText.text = header.Title;
            }

            /// <summary>
            /// The one button has three states: disabled if the player was invited this session or
            /// is already in the party; otherwise, in DeleteMode, a delete button calling
            /// OnNoClick; otherwise an invite button calling OnYesClick.
            /// </summary>
            private void SetFriendElement(FriendViewHolder newOrRecycled, object data, Element element)
            {
                var friendModel = (Friend)data;
                var id = friendModel.PlayerId;
                var cont = newOrRecycled.Container;

                newOrRecycled.Container.FriendName.text = friendModel.Username;

                newOrRecycled.Container.FriendSubText.text = element.Text;
                newOrRecycled.Container.FriendSubText.color = element.Color;

                newOrRecycled.Container.FriendPortrait.sprite = SpriteMapper.GetPlayerIcon(friendModel.Picture);

                cont.ButtonYes.onClick.RemoveAllListeners();
                // The party is looked up only when the id is not in the set and InParty is true;
                // for example, if GetPlayer returns a player the button is disabled, and if it
                // returns null or the party is null the button stays enabled.
                var disableButton = _rect.FriendGameInvitesSentThisSession.Contains(id);
                if (!disableButton && _partyModule.InParty())
                {
                    var party = _partyModule.GetParty();
                    var playerInThisParty = party != null && null != party.GetPlayer(friendModel.PlayerId);
                    disableButton = playerInThisParty;
                }

                if (disableButton)
                {
                    
                    SetDisabledFriendInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);
                }
                else if (_rect.DeleteMode)
                {
                    SetEnabledFriendDeleteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);

                    // In DeleteMode the Yes button runs the element's OnNoClick, so removal goes
                    // through the No callback.
                    if (element.OnNoClick != null)
                    {
                        cont.ButtonYes.onClick.AddListener(() =>
                        {
                            element.OnNoClick();
                        });
                    }
                }
                else
                {
                    SetEnabledFriendInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);

                    if (element.OnYesClick != null)
                    {
                        // On click the id is recorded first and the button disabled at once, so a
                        // second tap cannot run OnYesClick again, and a later rebind reads the set
                        // and draws the button disabled.
                        cont.ButtonYes.onClick.AddListener(() =>
                        {
                            if (!_rect.FriendGameInvitesSentThisSession.Contains(id))
                            {
                                _rect.FriendGameInvitesSentThisSession.Add(id);
                            }

                            SetDisabledFriendInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);

                            element.OnYesClick();
                        });
                    }
                }


            }

            /// <summary>
            /// Puts the requester's name in the left-aligned text and wires Yes to OnYesClick and
            /// No to OnNoClick; both buttons are then styled as enabled accept and decline buttons.
            /// </summary>
            private void SetFriendRequestElement(FriendViewHolder newOrRecycled, object data, Element element)
            {
                var requestModel = (Friend)data;
                var cont = newOrRecycled.Container;
                cont.LeftAdjustedText.text = requestModel.Username;

                cont.FriendPortrait.sprite = SpriteMapper.GetPlayerIcon(requestModel.Picture);

                // Listeners are cleared even when the callback is null, so a row with no callback
                // ends up with no action rather than one left by the row's earlier item.
                cont.ButtonYes.onClick.RemoveAllListeners();
                if (element.OnYesClick != null)
                {
                    cont.ButtonYes.onClick.AddListener(() =>
                    {
                        element.OnYesClick();
                    });
                }

                cont.ButtonNo.onClick.RemoveAllListeners();
                if (element.OnNoClick != null)
                {
                    cont.ButtonNo.onClick.AddListener(() =>
                    {
                        element.OnNoClick();
                    });
                }
                SetAcceptInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);
                SetDeclineInviteButton(cont.ButtonNo, cont.ButtonNoButtonImage, cont.ButtonNoIconImage);
            }
            /// <summary>
            /// Uses the same invite logic as SetFriendElement but ignores DeleteMode, so clan rows
            /// only ever show the invite button, enabled or disabled.
            /// </summary>
            private void SetClanMemberElement(FriendViewHolder newOrRecycled, object data, Element element)
            {
                var friendModel = (Friend)data;
                var id = friendModel.PlayerId;

                var cont = newOrRecycled.Container;

                cont.FriendName.text = friendModel.Username;
                cont.FriendSubText.text = element.Text;
                cont.FriendSubText.color = element.Color;
                cont.FriendPortrait.sprite = SpriteMapper.GetPlayerIcon(friendModel.Picture);

                cont.ButtonYes.onClick.RemoveAllListeners();
                var disableButton = _rect.FriendGameInvitesSentThisSession.Contains(id);
                if (!disableButton && _partyModule.InParty())
                {
                    var party = _partyModule.GetParty();
                    var playerInThisParty = party != null && null != party.GetPlayer(friendModel.PlayerId);
                    disableButton = playerInThisParty;
                }

                if (disableButton)
                {
                    SetDisabledFriendInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);
                }
                else
                {
                    SetEnabledFriendInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);

                    if (element.OnYesClick != null)
                    {
                        cont.ButtonYes.onClick.AddListener(() =>
                        {
                            if (!_rect.FriendGameInvitesSentThisSession.Contains(id))
                            {
                                _rect.FriendGameInvitesSentThisSession.Add(id);
                            }

                            SetDisabledFriendInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);

                            element.OnYesClick();
                        });
                    }
                }
            }

            /// <summary>
            /// Finds the sender's name and picture in order: the stored friend record for FriendId,
            /// then the gift's own FriendUsername, and otherwise UNKNOWN with picture 0. One fixed
            /// username gets picture 20, and other usernames with no friend record keep picture 0.
            /// </summary>
            private void SetGiftElement(FriendViewHolder newOrRecycled, object data, Element element)
            {
                var giftModel = (GiftModel)data;
                var friendId = giftModel.FriendId;

                var friendModel = Storage.Instance.FriendsState.GetFriendForId(friendId, true);

                string friendName = "UNKNOWN";
                int friendPicture = 0;
                if (friendModel != null)
                {
                    friendName = friendModel.Username;
                    friendPicture = friendModel.Picture;
                } else if (giftModel.FriendUsername != null)
                {
                    if (giftModel.FriendUsername == "FunRunArena")
                    {
                        friendPicture = 20;
                    }
                    friendName = giftModel.FriendUsername;
                }

                var cont = newOrRecycled.Container;

                cont.FriendName.text = friendName;
                cont.FriendSubText.text = element.Text;
                cont.FriendSubText.color = element.Color;
                cont.FriendPortrait.sprite = SpriteMapper.GetPlayerIcon(friendPicture);

                cont.ButtonYes.onClick.RemoveAllListeners();

                // The gift button starts enabled on every bind and is disabled only inside the
                // click handler, so the disabled look lasts only until this row is bound again.
                SetEnabledGiftButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);

                if (element.OnYesClick != null)
                {
                    cont.ButtonYes.onClick.AddListener(() =>
                    {
                        // Disabled before OnYesClick runs, so a quick second tap cannot run it
                        // again while the row stays bound.
                        SetDisabledGiftButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);

                        element.OnYesClick();
                    });
                }
            }

            /// <summary>
            /// The button flips DeleteMode; the label and icon show the current mode, CANCEL with
            /// CancelIcon in DeleteMode and REMOVE FRIENDS with RequestDeleteIcon otherwise.
            /// </summary>
            private void SetDeleteFriendElement(FriendViewHolder newOrRecycled)
            {
                var cont = newOrRecycled.Container;
                cont.ButtonYes.onClick.RemoveAllListeners();

                cont.ButtonYes.onClick.AddListener(() =>
                {
                    _rect.DeleteMode = !_rect.DeleteMode;
                    // Calling with the unchanged count binds the visible rows again, so friend
                    // rows redraw their button for the new mode.
                    ChangeItemCountTo(Data.Count); // force refresh
                });

                cont.ButtonYesIconImage.sprite = _rect.DeleteMode ? _rect.CancelIcon : _rect.RequestDeleteIcon;
                cont.LeftAdjustedText.text = _rect.DeleteMode ? "CANCEL" : "REMOVE FRIENDS";
            }

            /// <summary>
            /// Wires the button to the CleanCategory's own OnYesClick rather than an Element's, and
            /// labels the row REMOVE ALL INVITES with CleanSprite.
            /// </summary>
            private void SetCleanCategoryElement(FriendViewHolder newOrRecycled, CleanCategory categoryElement)
            {
                var cont = newOrRecycled.Container;
                cont.ButtonYes.onClick.RemoveAllListeners();
                if (categoryElement.OnYesClick != null)
                {
                    cont.ButtonYes.onClick.AddListener(() =>
                    {
                        categoryElement.OnYesClick();
                    });
                }

                cont.ButtonYesIconImage.sprite = _rect.CleanSprite;
                cont.LeftAdjustedText.text = "REMOVE ALL INVITES";
            }
            /// <summary>
            /// Shows the clan name as the title, with the inviting player's portrait and FROM plus
            /// their username in OfflineTextColor; data.ClanState and data.Player must be non-null
            /// or these reads throw.
            /// </summary>
            private void SetClanInviteElement(FriendViewHolder newOrRecycled, ClanInviteDetails data, Element element)
            {
                var cont = newOrRecycled.Container;

                var clanName = data.ClanState.Name;
                cont.FriendName.text = clanName;
                cont.FriendPortrait.sprite = SpriteMapper.GetPlayerIcon(data.Player.Picture);

                var fromName =  data.Player.Username;
                cont.FriendSubText.text = "FROM " + fromName;
                cont.FriendSubText.color = _rect.OfflineTextColor;

                cont.ButtonYes.onClick.RemoveAllListeners();
                if (element.OnYesClick != null)
                {
                    cont.ButtonYes.onClick.AddListener(() =>
                    {
                        element.OnYesClick();
                    });
                }

                cont.ButtonNo.onClick.RemoveAllListeners();
                if (element.OnNoClick != null)
                {
                    cont.ButtonNo.onClick.AddListener(() =>
                    {
                        element.OnNoClick();
                    });
                }
                SetAcceptInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);
                SetDeclineInviteButton(cont.ButtonNo, cont.ButtonNoButtonImage, cont.ButtonNoIconImage);
            }

            /// <summary>
            /// Looks up the inviter by playerId in the stored friend list; anyone not found is
            /// shown as UNKNOWN with picture 0.
            /// </summary>
            private void SetGameInviteElement(FriendViewHolder newOrRecycled, ReceivePartyInviteResponse data, Element element)
            {
                var cont = newOrRecycled.Container;

                var friend = Storage.Instance.FriendsState.GetFriendForId(data.playerId, true);
                string friendName = "UNKNOWN";
                int friendPicture = 0;
                if (friend != null)
                {
                    friendName = friend.Username;
                    friendPicture = friend.Picture;
                }

                cont.LeftAdjustedText.text = friendName;
                cont.FriendPortrait.sprite = SpriteMapper.GetPlayerIcon(friendPicture);
               
                cont.ButtonYes.onClick.RemoveAllListeners();
                if (element.OnYesClick != null)
                {
                    cont.ButtonYes.onClick.AddListener(() =>
                    {
                        element.OnYesClick();
                    });
                }

                cont.ButtonNo.onClick.RemoveAllListeners();
                if (element.OnNoClick != null)
                {
                    cont.ButtonNo.onClick.AddListener(() =>
                    {
                        element.OnNoClick();
                    });
                }
                SetAcceptInviteButton(cont.ButtonYes, cont.ButtonYesButtonImage, cont.ButtonYesIconImage);
                SetDeclineInviteButton(cont.ButtonNo, cont.ButtonNoButtonImage, cont.ButtonNoIconImage);
            }

            public void OnExpandedStateChanged(RectTransform rt, bool expanded)
            {
                Debug.LogError("Not handling OnExpandedStateChanged");
            }

            /// <summary>
            /// Each button helper sets background, icon and interactable together; enabled looks
            /// use ButtonNormalIcon as background and disabled looks ButtonSelectedIcon.
            /// </summary>
            private void SetEnabledFriendInviteButton(Button button, Image buttonImage, Image buttonIcon)
            {
                buttonImage.sprite = _rect.ButtonNormalIcon;
                buttonIcon.sprite = _rect.RequestReadyIcon;
                button.interactable = true;
            }

            private void SetEnabledFriendDeleteButton(Button button, Image buttonImage, Image buttonIcon)
            {
                buttonImage.sprite = _rect.ButtonNormalIcon;
                buttonIcon.sprite = _rect.RequestDeleteIcon;
                button.interactable = true;
            }

            /// <summary>
            /// Used both for players already invited or already in the party and for the look right
            /// after an invite click.
            /// </summary>
            private void SetDisabledFriendInviteButton(Button button, Image buttonImage, Image buttonIcon)
            {
                buttonImage.sprite = _rect.ButtonSelectedIcon;
                buttonIcon.sprite = _rect.RequestSentIcon;
                button.interactable = false;
            }

            private void SetEnabledGiftButton(Button button, Image buttonImage, Image buttonIcon)
            {
                buttonImage.sprite = _rect.ButtonNormalIcon;
                buttonIcon.sprite = _rect.GiftIcon;
                button.interactable = true;
            }

            /// <summary>
            /// Keeps GiftIcon and changes only the background and interactable, so a used gift
            /// button still shows the gift icon.
            /// </summary>
            private void SetDisabledGiftButton(Button button, Image buttonImage, Image buttonIcon)
            {
                buttonImage.sprite = _rect.ButtonSelectedIcon;
                buttonIcon.sprite = _rect.GiftIcon;
                button.interactable = false;
            }

            private void SetAcceptInviteButton(Button button, Image buttonImage, Image buttonIcon)
            {
                buttonImage.sprite = _rect.ButtonNormalIcon;
                buttonIcon.sprite = _rect.AcceptIcon;
                button.interactable = true;
            }

            private void SetDeclineInviteButton(Button button, Image buttonImage, Image buttonIcon)
            {
                buttonImage.sprite = _rect.ButtonNormalIcon;
                buttonIcon.sprite = _rect.DeclineIcon;
                button.interactable = true;
            }

            #endregion
        }
    }
}
