/*
 * Keeps the main menu's four player slots and their pending-invite placeholders in step with the
 * party. Awake caches the slot object, info handler and Spine controller of each of the first four
 * children, plus the Sawblade image and Info child of each pending object, and hides all pending
 * objects. UpdatePlayers rebuilds which slots and placeholders are shown from PartyModule; it runs
 * on Start, on the listed party-server message types and on disconnect. Update runs every frame
 * and keeps the placeholders current: it spins one sawblade per pending invite and hides
 * placeholders that the player count or game mode no longer allows.
 */
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using com.syvefen.fra.spine;

namespace com.syvefen.fra.ui
{
    public class MainMenuPlayerAreaHandler : PartyNetworkListener
    {
        private PartyModule _partyModule;
        public GameObject PartyLeaderIcon;
        /// <summary>
        /// The placeholder for seat i is PendingPlayerObjects[i-1], because seat 0 is the local
        /// player and has none. In a four-seat mode the loops reach index 2, so the array needs at
        /// least three entries.
        /// </summary>
        public GameObject[] PendingPlayerObjects;
        private GameObject[] _pendingPlayerInfoObjects;  //Containing the player info and "Add friend" button etc.
        private Image[] _pendingPlayerSawblades;

        /// <summary>
        /// These three lists run in parallel and are indexed by seat 0 to 3 in child order.
        /// </summary>
        private readonly System.Collections.Generic.List<GameObject> _playerAreas = new System.Collections.Generic.List<GameObject>();
        private readonly System.Collections.Generic.List<PlayerInfoPartyHandler> _handlers = new System.Collections.Generic.List<PlayerInfoPartyHandler>();
        private readonly System.Collections.Generic.List<SpineSetupController> _spineControllers = new System.Collections.Generic.List<SpineSetupController>();

        protected override void Awake()
        {
            base.Awake();

            // The first four children are taken as the seats in order. GetChild throws if there
            // are fewer than four children.
            for (int i = 0; i < 4; i++)
            {
                var playerAreaGameObject = transform.GetChild(i).gameObject;
                
                _playerAreas.Add(playerAreaGameObject);
                _handlers.Add(playerAreaGameObject.GetComponentInChildren<PlayerInfoPartyHandler>());

                _spineControllers.Add(playerAreaGameObject.GetComponentInChildren<SpineSetupController>());
            }
            
            _pendingPlayerSawblades = new Image[PendingPlayerObjects.Length];
            _pendingPlayerInfoObjects = new GameObject[PendingPlayerObjects.Length];

            for (int i = 0; i < PendingPlayerObjects.Length; i++)
            {
                // Find returns null for a missing child, so each pending object needs direct
                // children named Sawblade and Info or Awake fails here.
                _pendingPlayerSawblades[i] = PendingPlayerObjects[i].transform.Find("Sawblade").GetComponent<Image>();
                _pendingPlayerInfoObjects[i] = PendingPlayerObjects[i].transform.Find("Info").gameObject;
                PendingPlayerObjects[i].SetActive(false);
            }
        }

        protected override void Start()
        {
            base.Start();
            
            // UpdatePlayers reads the party through this cached field, so it must run after this
            // assignment. Update does not use the field and reads PartyModule.Instance each frame.
            _partyModule = PartyModule.Instance;
        
            UpdatePlayers();
        }

        public void UpdatePlayers()
        {
            if (_partyModule.InParty())
            {
                // This is the number of usable seats: 2 for TwoVersusTwo and 4 otherwise. Seats at
                // or above this index never get a placeholder.
                int maxPosition = _partyModule.GetParty().GameMode == GameMode.TwoVersusTwo ? 2 : 4;

                PartyLeaderIcon.SetActive(true);
                var playerCount = _partyModule.GetParty().Count();
                // Each filled seat shows its member and hides its placeholder. For example, with 3
                // members slots 0 to 2 are shown and placeholders 0 and 1 are hidden.
                for (int i = 0; i < playerCount; i++)
                {
                    _playerAreas[i].SetActive(true);
                    SetPlayerData(i, _partyModule.GetParty().GetPlayer(i));
                    if (i > 0)
                    {
                        PendingPlayerObjects[i-1].SetActive(false);
                    }
                }
                
                //Hide spine for the rest
                for (int i = playerCount; i < 4; i++)
                {
                    // Each empty seat has its slot hidden.
                    _playerAreas[i].SetActive(false);
                    // Only seats 1 to maxPosition-1 get a placeholder, shown with its sawblade
                    // off. For example, 1 member in TwoVersusTwo gives seat 1 placeholder 0, and
                    // seats 2 and 3 get none. Placeholders above the limit are left as they are
                    // here, and Update hides them.
                    if (i > 0 && i < maxPosition)
                    {
                        PendingPlayerObjects[i-1].SetActive(true);
                        _pendingPlayerSawblades[i - 1].enabled = false;
                    }
                }
            }
            else
            {
                PartyLeaderIcon.SetActive(false);
                // Outside a party only slot 0 is shown, filled from local storage, and seats 1 to
                // 3 are hidden.
                for (int i = 1; i < 4; i++)
                {
                    _playerAreas[i].SetActive(false);
                }

                _playerAreas[0].SetActive(true);
                SetSelfDataNoParty(0);

                // Placeholder 0 becomes an invite spot when there is no onboarding state or
                // onboarding allows invites. Update's minPosition follows the same test, so it
                // keeps this placeholder rather than hiding it.
                if (Storage.Instance.OnboardingState == null ||
                    Storage.Instance.OnboardingState.ReadyToShowInviteFriends())
                {
                    PendingPlayerObjects[0].SetActive(true);
                    _pendingPlayerSawblades[0].enabled = false;
                    _pendingPlayerInfoObjects[0].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Shows the locally stored selected outfit and hides the info handler, so the solo slot
        /// has no party info panel.
        /// </summary>
        private void SetSelfDataNoParty(int index)
        {
            var outfit  = Storage.Instance.PlayerAccount.Outfits[Storage.Instance.PlayerAccount.SelectedOutfitIndex];
            _spineControllers[index].SetOutfit(outfit);
    
            //Set info: 
            _handlers[index].gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Builds a fresh Outfit from the member's outfit data, then pushes the member's info, id
        /// and state into the seat's handler before showing it.
        /// </summary>
        private void SetPlayerData(int index, PlayerLobbyState data)
        {
            var outfit = new Outfit();
            outfit.SetAvatarComponents(data.outfit);
            _spineControllers[index].SetOutfit(outfit);
            
            var handler = _handlers[index];
            handler.SetInfo(data);
            handler.RefreshWithPlayerState(data.playerId, data.state);
            handler.gameObject.SetActive(true);
        }

        /// <summary>
        /// Message types not listed are ignored. Each listed type rebuilds the whole area rather
        /// than a single slot.
        /// </summary>
        public override void PartyServerCallback(PartyServerMessage message)
        {
            switch (message.type)
            {
                case MessageType.PLAYER_JOINED:
                case MessageType.PLAYER_LEFT:
                case MessageType.UPDATE_STATE:
                case MessageType.SET_PLAYER_LOBBY_STATE:
                case MessageType.UPDATE_OUTFIT:
                case MessageType.PARTY_STATE:
                    UpdatePlayers();
                    break;
            }
        }

        public override void OnDisconnected()
        {
            UpdatePlayers();
        }

        /// <summary>
        /// pendingInvites is used up seat by seat, so invites fill the lowest free seats first. For
        /// example, 1 member in a four-seat mode with 2 pending invites spins sawblades on seats 1
        /// and 2 with their info hidden, and seat 3 shows its info.
        /// </summary>
        public void Update()
        {
            var partyModule = PartyModule.Instance;
            if (partyModule.InParty())
            {
                int maxPosition = partyModule.GetParty().GameMode == GameMode.TwoVersusTwo ? 2 : 4;
                int playerCount = partyModule.GetParty().Count();
                int pendingInvites = partyModule.GetNumberOfPendingInvites();
                
                //All other players are supposed to go here
                if (playerCount < maxPosition)
                {
                    for (int i = 0; i < playerCount; i++)
                    {
                        //Deactivate pending
                        if (i > 0 && PendingPlayerObjects[i-1].activeSelf)
                        {
                            // A member now holds this seat, so its placeholder is hidden and reset
                            // to the idle look of sawblade off and info on, ready for when it
                            // reappears.
                            PendingPlayerObjects[i-1].SetActive(false);
                            _pendingPlayerSawblades[i-1].enabled = false;
                            _pendingPlayerInfoObjects[i - 1].SetActive(true);
                        }
                    }

                    for (int i = playerCount; i < 4; i++)
                    {
                        if (i > 0)
                        {
                            if (i < maxPosition)
                            {
                                //Activate pending areas
                                if (!PendingPlayerObjects[i-1].activeSelf)
                                {
                                    PendingPlayerObjects[i-1].SetActive(true);
                                }

                                //There is x pending invites > activate that number of sawblades
                                var images = _pendingPlayerSawblades;
                                // Each spinning sawblade uses up one pending invite. Seats left
                                // over once the count reaches zero show their info object instead.
                                if (pendingInvites > 0)
                                {
                                    images[i-1].enabled = true;
                                    _pendingPlayerInfoObjects[i - 1].SetActive(false);
                                    // The rotation is scaled by frame time, so the spin speed does
                                    // not depend on frame rate.
                                    images[i-1].transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir * Time.deltaTime * -125);
                                    pendingInvites--;
                                }
                                else
                                {
                                    images[i-1].enabled = false;
                                    _pendingPlayerInfoObjects[i - 1].SetActive(true);
                                }
                            }
                            else
                            {
                                //Deactivate the rest
                                PendingPlayerObjects[i-1].SetActive(false);
                                // Seats beyond the mode's limit lose their placeholder, for
                                // example seats 2 and 3 in TwoVersusTwo.
                                _pendingPlayerInfoObjects[i - 1].SetActive(true);
                            }
                        }
                    }
                }
                //Max party
                else if (maxPosition < 4)
                {
                    // The party is full in a reduced mode. Starting at maxPosition-1 means that
                    // with maxPosition 2, placeholders 0 to 2 (seats 1 to 3) are hidden if still
                    // active. A full four-seat party needs no work here, because UpdatePlayers
                    // already hid every placeholder.
                    for (int i = maxPosition-1; i < 4; i++)
                    {
                        if (i > 0 && PendingPlayerObjects[i-1].activeSelf)
                        {
                            PendingPlayerObjects[i-1].SetActive(false);
                            _pendingPlayerSawblades[i-1].enabled = false;
                            _pendingPlayerInfoObjects[i - 1].SetActive(true);
                        }
                    }
                }
            }
            else
            {
                // Outside a party, placeholder 0 is kept when invites may be shown (minPosition
                // 1). Every placeholder from minPosition on is hidden and reset.
                int minPosition;
                if (Storage.Instance.OnboardingState == null || Storage.Instance.OnboardingState.ReadyToShowInviteFriends())
                {
                    minPosition = 1;
                }
                else
                {
                    minPosition = 0;
                }

                for (int i = minPosition; i < PendingPlayerObjects.Length; i++)
                {
                    if (PendingPlayerObjects[i].activeSelf)
                    {
                        PendingPlayerObjects[i].SetActive(false);
                        _pendingPlayerSawblades[i].enabled = false;
                        _pendingPlayerInfoObjects[i].SetActive(true);
                    }
                }
            }
        }
    }
}
