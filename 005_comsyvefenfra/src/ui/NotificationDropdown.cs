/*
 * Shows one short notice at a time, created from the NotificationDropdown prefab. Each static
 * Create...Dropdown method goes through CreateNotificaitonDropdown. That method returns null while
 * another notice is up, or during gameplay when dropdowns are turned off there; otherwise it
 * instantiates the prefab. A Set... method then turns on one icon and writes the text. The
 * instance nudges ScrollElement on its first frame, counts down its duration, and destroys Parent
 * when time runs out or it is pressed. A game invite that arrives while notices are blocked is
 * kept in static fields and shown when the current notice removes itself.
 */
using com.syvefen.fra.gamePlay;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.ui
{
    public class NotificationDropdown : MonoBehaviour
    {
        [Header("Referance images")]
        public GameObject GameInviteIcon;
        public GameObject GameInviteJoinIcon;
        public GameObject FriendRequestIcon;
        public GameObject ClanRequestIcon;
        public GameObject FriendOnlineIcon;
        public GameObject GiftIcon;
        public GameObject JoinPartyIcon;
        public GameObject LeftPartyIcon;

        public GameObject Parent;

        [Header("Info")]
        public Text     InfoText;
        public Image    IconImage;
        public Button   Button;
        
        
        /// <summary>
        /// _flagForMove is set in Awake so that the first Update triggers the scroll exactly once.
        /// _removed is set by RemoveSelf so that OnDestroy knows the static flag has already been
        /// handled.
        /// </summary>
        private bool            _flagForMove;
        private bool            _removed;
        /// <summary>
        /// Static, so it blocks new notices across all instances until RemoveSelf, or the shown
        /// notice's destruction, clears it.
        /// </summary>
        private static bool     _notificationActive;

        /// <summary>
        /// Only the latest blocked invite is kept, so a second one overwrites the first. It is
        /// replayed from RemoveSelf only, so a notice destroyed any other way leaves the invite
        /// waiting for a later RemoveSelf.
        /// </summary>
        private static ReceivePartyInviteResponse _gameInviteData;
        private static bool _showGameInvite;

        /// <summary>
        /// Only game invites and friend requests set a type. Every other notice keeps the default
        /// value 0, which matches neither, so pressing it takes the Friends-scene branch.
        /// </summary>
        enum NotificationType
        {
            GameInvite = 1, 
            FriendRequest = 2
        }
        
        private NotificationType _notificationType;
        private ReceivePartyInviteResponse _invite;
        
        /// <summary>
        /// The timer starts from _duration (4 s), or from 5 s for a clickable game invite. Once it
        /// reaches 0 the notice removes itself.
        /// </summary>
        private float _durationTimer = 0;
        private float _duration = 4;
        private static GameObject _notificationDropdownGameObject = null;

                
                
        private void Awake()
        {
            _flagForMove = true;
            _durationTimer = _duration;
            // The slot is claimed as soon as the prefab is instantiated. That is what makes
            // CreateNotificaitonDropdown refuse the next notice.
            _notificationActive = true;
            
            // Every icon starts hidden, and each Set... method turns on only the one it needs.
            GameInviteIcon.SetActive(false);
            GameInviteJoinIcon.SetActive(false);
            FriendRequestIcon.SetActive(false);
            ClanRequestIcon.SetActive(false);
            FriendOnlineIcon.SetActive(false);
            GiftIcon.SetActive(false);
            JoinPartyIcon.SetActive(false);
            LeftPartyIcon.SetActive(false);
        }

        // Use this for initialization
        private void Start()
        {
	    }

        private void OnDestroy()
        {
            // Destroyed without RemoveSelf (e.g. scene change), so free the slot for new notices.
            if (!_removed)
            {
                _notificationActive = false;
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if (_flagForMove)
            {
                _flagForMove = false;
                // Passes minus 80% of the duration, which is -3.2 for the default 4 s.
                ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.NOTIFICATION, -_duration*0.8f);
            }
	        
            // The countdown runs only while the timer is non-negative, and crossing 0 calls
            // RemoveSelf. Destroy takes effect at the end of the frame.
            if (_durationTimer >= 0)
            {
                _durationTimer -= Time.deltaTime;
                if (_durationTimer <= 0)
                {
                    RemoveSelf();
                }
            }
        }
        
        /// <summary>
        /// Clears the static block before CreateGameInviteDropdown is called, so the waiting invite
        /// can take the slot. The new instance's Awake sets the block again, and because _removed
        /// is true, this object's OnDestroy does not clear it afterwards.
        /// </summary>
        private void RemoveSelf()
        {
            _removed = true;
            _notificationActive = false;
            Destroy(Parent);
            
            //We use this to wait until the first animation is clear before showing game invite. 
            if (_showGameInvite)
            {
                _showGameInvite = false;
                CreateGameInviteDropdown(_gameInviteData);
            }
        }
        
        /// <summary>
        /// Removes every stored invite from the inviter, leaves any current party, joins the
        /// invited party by the invite's server address and party id, then closes the notice.
        /// </summary>
        private void JoinParty()
        {
            Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(_invite.playerId);
            
            var party = PartyModule.Instance;
            party.LeaveParty();
            party.JoinParty(_invite.serverAddress, _invite.partyId);

            RemoveSelf();
        }
        

        /// <summary>
        /// Game invites are joined only from the main menu or the post-game scene; from post-game,
        /// the main menu load is requested first and then the join. In any other scene the press
        /// only recalculates friend notifications and the notice stays until it times out. Other
        /// notice types open the Friends scene from the main menu, unless that scene is already
        /// loaded.
        /// </summary>
        public void OnNotificationPress()
        {
            if (_notificationType == NotificationType.GameInvite)
            {
                if (SceneIsLoaded.MainMenu())
                {//We are in the main menu and can join party
                    JoinParty();
                }
                else if (SceneIsLoaded.PostGame())
                {
                    ChangeScene.LoadMainMenu();
                    JoinParty();
                }
                
                FriendsState.RecalculateFriendNotifications();
                
            }
            else if (SceneIsLoaded.MainMenu())
            {
                if (!SceneIsLoaded.Friends())
                {
                    ChangeScene.LoadScene(ChangeScene.LoadableScene.Friends, true, true);
                    RemoveSelf();
                }
            }
        }

        /// <summary>
        /// Enables the Button component only in the main menu, post-game or asset loading, and
        /// returns whether it did. In other scenes the Button is left as the prefab set it.
        /// </summary>
        private bool ShowClickableNotification()
        {
            if (SceneIsLoaded.MainMenu() || SceneIsLoaded.PostGame() || SceneIsLoaded.LoadingAssets())
            {
                Button.enabled = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A clickable invite reads JOIN and stays 5 s instead of 4. A non-clickable one only
        /// announces the inviter.
        /// </summary>
        public void SetGameInviteData(ReceivePartyInviteResponse invite)
        {
            _notificationType = NotificationType.GameInvite;
            
            _invite = invite;
            if (ShowClickableNotification())
            {
                _durationTimer = 5;
                GameInviteJoinIcon.SetActive(true);
                InfoText.text = "JOIN " + invite.inviterUsername.ToUpper();
            }
            else
            {
                GameInviteIcon.SetActive(true);
                InfoText.text = invite.inviterUsername.ToUpper() + " WANTS TO PLAY";
            }
        }

        public void SetFriendRequestData(Friend friendRequest)
        {
            ShowClickableNotification();
            
            _notificationType = NotificationType.FriendRequest;
            
            FriendRequestIcon.SetActive(true);
            InfoText.text = friendRequest.Username.ToUpper() + " ADDED YOU";
        }

        public void SetFriendOnline(Friend friend)
        {
            ShowClickableNotification();
            
            FriendOnlineIcon.SetActive(true);
            InfoText.text = friend.Username.ToUpper() + " IS ONLINE";
        }
        
        public void SetGiftInfo(string friendName)
        {
            ShowClickableNotification();
            
            GiftIcon.SetActive(true);
            InfoText.text = " GOT GIFT FROM " + friendName;
        }

        /// <summary>
        /// Party join and leave notices skip ShowClickableNotification, so their Button stays as
        /// the prefab set it.
        /// </summary>
        public void SetPartyChangeInfo(bool join, string friendName)
        {
            if (join)
            {
                JoinPartyIcon.SetActive(true);
                InfoText.text = friendName + " JOINED PARTY";
            }
            else
            {
                LeftPartyIcon.SetActive(true);
                InfoText.text = friendName + " LEFT PARTY";
            }
        }

        public void SetMultipleFriendsOnline(int numberOfFriends)
        {
            ShowClickableNotification();

            FriendOnlineIcon.SetActive(true);
            InfoText.text = numberOfFriends + " FRIENDS ONLINE";
        }

        public void SetClanData(ClanInviteDetails inviteDetails)
        {
            ShowClickableNotification();
            
            ClanRequestIcon.SetActive(true);
            InfoText.text = "CLAN INVITE: " + inviteDetails.ClanState.Name.ToUpper();
        }
        
        
        
        

        /// <summary>
        /// Every notice passes through this gate, which returns null while another notice is active
        /// or during gameplay with DropdownDuringGameplay off. The prefab is loaded once and cached
        /// in a static field. The component is looked up in the new object's children, so the
        /// script may sit below the prefab root.
        /// </summary>
        private static NotificationDropdown CreateNotificaitonDropdown()
        {
            if (_notificationActive)
            {
                return null;
            }
            
            //If we are in game and has option not to show dropdown in game, abort
            if (!Storage.Instance.Settings.DropdownDuringGameplay && SceneIsLoaded.InGame())
            {
                return null;
            }
            
            if (_notificationDropdownGameObject == null)
            {
                _notificationDropdownGameObject = Resources.Load<GameObject>("Prefab/UI/NotificationDropdown");
            }
            
            var newGameObject = Instantiate(_notificationDropdownGameObject);

            var dropScript = newGameObject.GetComponentInChildren<NotificationDropdown>();
            
            return dropScript;
        }

        /// <summary>
        /// This and every other Create method except CreateGameInviteDropdown drop the notice when
        /// the gate refuses it.
        /// </summary>
        public static void CreateFriendRequestDropdown(Friend friendRequest)
        {
            var dropdown = CreateNotificaitonDropdown();
            
            if (dropdown != null)
            {
                dropdown.SetFriendRequestData(friendRequest);
            }
           
        }

        /// <summary>
        /// A refused invite, whether blocked by another notice or by the gameplay setting, is
        /// stored and replayed by the next notice's RemoveSelf.
        /// </summary>
        public static void CreateGameInviteDropdown(ReceivePartyInviteResponse invite)
        {
            var dropdown = CreateNotificaitonDropdown();

            if (dropdown != null)
            {
                dropdown.SetGameInviteData(invite);   
            }
            else
            {
                _gameInviteData = invite;
                _showGameInvite = true;
            }
        }
        
        public static void CreateFriendOnlineDropdown(Friend friend)
        {
            var dropdown = CreateNotificaitonDropdown();
            
            if (dropdown != null)
            {
                dropdown.SetFriendOnline(friend);   
            }
        }

        public static void CreateGiftDropdown(string friendName)
        {
            var dropdown = CreateNotificaitonDropdown();
            
            if (dropdown != null)
            {
                dropdown.SetGiftInfo(friendName);   
            }
        }

        public static void CreateMultipleFriendsOnlineDropdown(int numberOfFriends)
        {
            var dropdown = CreateNotificaitonDropdown();

            if (dropdown != null)
            {
                dropdown.SetMultipleFriendsOnline(numberOfFriends);   
            }
        }

        public static void CreateClanInviteDropdown(ClanInviteDetails inviteDetails)
        {
            var dropdown = CreateNotificaitonDropdown();
            
            if (dropdown != null)
            {
                dropdown.SetClanData(inviteDetails);
            }
        }

        public static void CreatePlayerJoinPartyDropdown(string name)
        {
            var dropdown = CreateNotificaitonDropdown();
            
            if (dropdown != null)
            {
                dropdown.SetPartyChangeInfo(true, name);
            }
        }
        
        public static void CreatePlayerLeftPartyDropdown(string name)
        {
            var dropdown = CreateNotificaitonDropdown();
            
            if (dropdown != null)
            {
                dropdown.SetPartyChangeInfo(false, name);
            }
        }
    }
}
