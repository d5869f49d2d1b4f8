/*
 * Drives the gift recipient picker shown over the crate info screen. ActivateOverlay records the
 * crate, shows or hides the overlay, resets both collapsible sections and rebuilds them, and
 * refreshes a single self cell. ToggleHeader switches a section between two states. When expanded,
 * one cell per friend or clan member is instantiated from the GiftFriendCell prefab. When
 * collapsed, those cells are destroyed, and the section's arrow icon is rotated to match. Each
 * cell gets a back reference to the overlay and the current Crate, so Crate must be assigned
 * before any section is built, and ActivateOverlay does this.
 */
using System.Collections.Generic;
using com.syvefen.fra.model;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
    public class GiftFriendOverlay : MonoBehaviour
    {
        public GameObject GiftFriendCell;
        public Transform CellParent;

        /// <summary>
        /// Set from the giftId argument at the end of every ActivateOverlay call, so TurnOff resets
        /// it to -1.
        /// </summary>
        public int GiftId = 0;
        public ShopCrateInfo Crate { get; set; }

        /// <summary>
        /// The self cell is created once and reused; later activations only hand it the new Crate
        /// and refresh its crate status.
        /// </summary>
        private GiftCell _mecell;

        // --- Categories

        public Transform FriendListContainer;
        public Image FriendListExpandedIcon;
        public Text FriendListCount;

        public Transform ClanMemberListContainer;
        public Image ClanMemberExpandedIcon;
        public Text ClanMemberCount;

        public GameObject MeContainer;
        public GameObject FriendContainer;
        public GameObject ClanMemberContainer;

        public GameObject BackButton;

        /// <summary>
        /// Expanded state per section: key 0 is the friend list and any other key the clan list.
        /// ToggleHeader ignores keys not present here, and only ActivateOverlay(true) adds keys 0
        /// and 1.
        /// </summary>
        private Dictionary<int, bool> _categoriesToggled = new Dictionary<int, bool>();

        internal void Start()
        {
            GetComponent<Canvas>().sortingLayerName = "UI";
        }

        public void ToggleHeader(int headerId)
        {
            if (_categoriesToggled.ContainsKey(headerId)) {
                _categoriesToggled[headerId] = !_categoriesToggled[headerId];
                if (_categoriesToggled[headerId]) {
                    if (headerId == 0) {
                        CreateFriendList();
                    }
                    else {
                        CreateClanList();
                    }
                }
                else {
                    if (headerId == 0) {
                        DestroyElementsInList(FriendListContainer);
                    }
                    else {
                        DestroyElementsInList(ClanMemberListContainer);
                    }
                }

                // The arrow sits at 0 degrees when expanded and is turned 90 degrees when
                // collapsed.
                float goalZRotation = 90;
                if (_categoriesToggled[headerId]) {
                    goalZRotation = 0;
                }
                var iconTransform = (headerId == 0) ? FriendListExpandedIcon : ClanMemberExpandedIcon;
                iconTransform.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, goalZRotation));
            }
        }

        public void TurnOff()
        {
            ActivateOverlay(false, Crate);
        }

        public void OnCrateStatus()
        {
            // Forwarded from ShopCrateInfo once crate status arrives; the call goes to the
            // GiftCell type as a whole, not to one cell.
            GiftCell.OnCrateStatus();
        }

        public void ActivateOverlay(bool newValue, ShopCrateInfo crate = null, int giftId = -1)
        {
            // Notifying the crate hides its preview avatars while the overlay is open and shows
            // them again on close; without a crate the back button is hidden.
            if (crate) {
                BackButton.SetActive(true);
                crate.OnGiftOverlayActivate(newValue);
            }
            else {
                BackButton.SetActive(false);
            }


            // Assigned before the lists are rebuilt so that new cells pick up this crate.
            Crate = crate;

            gameObject.SetActive(newValue);

            // Both sections are seeded collapsed and their old cells cleared, then toggled once
            // each, so every opening shows both lists expanded and freshly built.
            if (newValue) {
                _categoriesToggled[0] = false;
                _categoriesToggled[1] = false;

                DestroyElementsInList(FriendListContainer);
                DestroyElementsInList(ClanMemberListContainer);

                ToggleHeader(0);
                ToggleHeader(1);
            }

            // Runs on close as well as on open, so the self cell is still updated with whatever
            // crate was passed in.
            CreateMeList();

            GiftId = giftId;
        }

        private void CreateMeList()
        {
            if (MeContainer) {
                // The self row is visible only while a crate is set.
                MeContainer.SetActive(Crate);
                SetUpMeCell(MeContainer.transform);
            }
        }

        private void CreateFriendList()
        {
            var count = 0;
            if (Storage.Instance.FriendsState.FriendsFromAuthentication != null) {
                count = Storage.Instance.FriendsState.FriendsFromAuthentication.Count;
                CreateElementsFromList(Storage.Instance.FriendsState.FriendsFromAuthentication, FriendListContainer);
            }

            // The label reads, for example, (3) for three friends. With none, or a null list, it
            // reads (0) and the whole friend block is hidden.
            FriendListCount.text = string.Format("({0})", count);
            FriendContainer.SetActive(count > 0);
        }

        private void CreateClanList()
        {
            var count = 0;
            // The clan list is fetched up to three times here: once for the null check, once for
            // the count and once to build the cells.
            if (Storage.Instance.PlayerAccount.GetClanMembersNotFriends() != null) {
                count = Storage.Instance.PlayerAccount.GetClanMembersNotFriends().Count;
                CreateElementsFromList(Storage.Instance.PlayerAccount.GetClanMembersNotFriends(), ClanMemberListContainer);
            }

            ClanMemberCount.text = string.Format("({0})", count);
            ClanMemberContainer.SetActive(count > 0);
        }

        private void CreateElementsFromList(List<Friend> friends, Transform parent)
        {
            // Sorting a copy keeps the stored friend list in its original order; Sort uses the
            // default comparer of Friend.
            var friendsList = new List<Friend>();
            friendsList.AddRange(friends);
            friendsList.Sort();
            for (var i = 0; i < friendsList.Count; i++) {
                SetUpCell(friendsList[i], parent);
            }
        }

        private void DestroyElementsInList(Transform listParent)
        {
            // Walks the children from last to first. Destroy takes effect at the end of the frame,
            // so old cells remain under the parent until then.
            for (var i = listParent.childCount - 1; i >= 0; i--) {
                Destroy(listParent.GetChild(i).gameObject);
            }
        }

        private void SetUpCell(Friend friend, Transform parent)
        {
            // Passing worldPositionStays false lets the cell take its layout from the list
            // container.
            var giftCell = (GameObject)Instantiate(GiftFriendCell, parent, false);
            var giftCellComponent = giftCell.GetComponent<GiftCell>();
            giftCellComponent.Overlay = this;
            giftCellComponent.Crate = Crate;
            giftCellComponent.SetData(friend, gameObject);
        }

        private void SetUpMeCell(Transform parent)
        {
            if (_mecell) {
                _mecell.Crate = Crate;
                _mecell.UpdateCrateStatus();
            }
            else {
                var giftCell = (GameObject)Instantiate(GiftFriendCell, parent, false);
                _mecell = giftCell.GetComponent<GiftCell>();
                _mecell.Overlay = this;
                _mecell.SetMeData(gameObject);
                _mecell.Crate = Crate;
            }
        }
    }
}
