/*
 * Shared base for pre-game lobby scenes. It mirrors the server's lobby state into a player list
 * and draws each player's outfit into the PlayerAreas slots. It also runs the lobby countdown, a
 * disconnect timer and delayed XP potion animations. Awake takes the stored LobbyState, Start
 * draws it, and HandleGameServerMessage replaces it with each new lobby message and redraws.
 * Update advances the three timers every frame. When the disconnect timer runs out, OnDisconnected
 * shows a dialogue chosen by the last server error code; subclasses override RefreshLobby and
 * OnDisconnected for mode-specific behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.fra.analytics;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.model;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.scenes.preGame
{
    public class PreGameBase : BaseScene
    {
        /// <summary>
        /// Null until StartCountdown runs; UpdateCountdown does nothing while it is null.
        /// </summary>
        PreGameCountdown          _countdown;
        float                     _timer;
        /// <summary>
        /// Counted down from scene start; it is set to 0 when it expires, so OnDisconnected fires
        /// once at most.
        /// </summary>
        float                     _disconnectedTimer = 20; //should be higher than the matchmaker timeout
        protected LobbyState      _lobbyState;
        public List<GameObject>   PlayerAreas;
        /// <summary>
        /// Players followed by bots, in lobby order; index i is drawn in slot i, except where the
        /// local player is swapped into slot 0.
        /// </summary>
        protected List<LobbyState.PlayerLobbyState> _players;
        /// <summary>
        /// Per-slot delays in seconds before the potion animation plays; null while no delay is
        /// running.
        /// </summary>
        private float[]           _drinkPotionAnimationTimers;
        
        /// <summary>
        /// Last error code from a SERVER_CLOSES_CONNECTION message; it stays 0 until one arrives,
        /// which gives the generic Disconnected dialogue.
        /// </summary>
        int _errorCode;

        protected override void Awake()
        {
            KillingLevelObject.ClearKillingLevelObjectList();
            _lobbyState = Storage.Instance.GameStateData.LobbyState;
            _players = new List<LobbyState.PlayerLobbyState>();
            base.Awake();
            
            //reset moments when schene starts auser has changed nickname might be ulinked adn relinked results in chnaged nickname. 
            CoolMoments.Get().ResetAllMoments();
        }

        protected override void Start()
        {
            base.Start();
            // Draws the lobby that was stored before this scene loaded; later lobby updates arrive
            // through HandleGameServerMessage.
            RefreshLobby();
            FraAnalytics.LogEquipedPowerups();
            
            //run garbage collection after entering prematch to clear allocated assets from the previous map
            GC.Collect();

            if (Storage.Instance.OnboardingState != null)
            {
                Storage.Instance.OnboardingState.IncrementGamesPlayedWithoutClaiming();
            }
        }

        public void StartCountdown()
        {
            _countdown = GameObject.Find("CountdownBackground").GetComponent<PreGameCountdown>();
            // Remaining time is the server's lobbyTime in milliseconds minus the time since the
            // lobby state arrived, converted to seconds: a lobbyTime of 10000 received 3000 ms ago
            // gives a _timer of 7.
            float remaining = Storage.Instance.GameStateData.LobbyState.lobbyTime -
                              (float) (DateTime.UtcNow - Storage.Instance.GameStateData.LobbyStateReceived)
                              .TotalMilliseconds;
            _timer = remaining / 1000;
        }

        public void StartCountdownAfterRevote()
        {
            // Restarts the countdown at a fixed 5 seconds; it only shows if StartCountdown has
            // already found the countdown widget.
            _timer = 5;
        }

        public virtual void Update()
        {
            UpdateCountdown();

            CheckForDisconnected();

            if (_drinkPotionAnimationTimers != null)
            {
                bool isRunning = false;
                //this needs to go backwards so that it stops the mystery box running animation 
                //before it triggers the drinking potion animation
                for (var i = _drinkPotionAnimationTimers.Length - 1; i >= 0 ; i--)
                {
                    float f = _drinkPotionAnimationTimers[i];
                    // Only timers still above zero count as running; the frame a timer crosses
                    // zero, the animation fires once for that slot.
                    if (f > 0)
                    {
                        isRunning = true;
                        
                        _drinkPotionAnimationTimers[i] -= Time.deltaTime;

                        // Truthiness on a Unity object skips destroyed or missing slots; i indexes
                        // slots here because RefreshLobby swaps the timers along with the drawn
                        // players.
                        if (_drinkPotionAnimationTimers[i] <= 0 && PlayerAreas[i])
                        {
                            SpineAnimationHandler animationHandler = PlayerAreas[i].GetComponentInChildren<SpineAnimationHandler>();
                            if (animationHandler)
                            {
                                animationHandler.PlayDrinkXpPotionAnimation();
                            }
                        }
                    }
                }
                
                // Once every timer has reached zero the array is dropped, so this block is skipped
                // until RefreshLobby assigns new delays.
                if (!isRunning)
                {
                    _drinkPotionAnimationTimers = null;
                }
            }
        }

        void CheckForDisconnected()
        {
            if (_disconnectedTimer > 0)
            {
                _disconnectedTimer -= Time.deltaTime;
                if (_disconnectedTimer <= 0)
                {
                    _disconnectedTimer = 0;
                    OnDisconnected();
                }
            }
        }

        protected virtual void OnDisconnected()
        {
            ShowErrorDialogue(_errorCode, ChangeScene.LoadMainMenu);
        }

        /// <summary>
        /// Maps a server error code to a dialogue title and message; any code other than 2 to 7
        /// gets the generic Disconnected text, and the dialogue's confirm callback is
        /// ChangeScene.LoadMainMenu.
        /// </summary>
        public static void ShowErrorDialogue(int errorCode, Action action = null)
        {
            string title = "Disconnected";
            string message = "Network error, check your Internet and try again";
            if (errorCode == 2)
            {
                title   = "UPDATE REQUIRED";
                string lbl1   = "App Store";
                // The store name follows the running platform: Play Store on Android and App Store
                // on every other platform.
                if(Application.platform == RuntimePlatform.Android)
                    lbl1 = "Play Store";
                message = $"You must update Fun Run Arena to play, please go to the {lbl1} and download the latest version";
            }
            else if (errorCode == 3)
            {
                title   = "BANNED";
                message = "You are banned and cannot play until the ban is lifted. Restart the app to see when that is";
            }
            else if (errorCode == 4)
            {
                title   = "NO ARENA RUN";
                message = "You do not have an active Arena run, please restart the app and try again";
            }
            else if (errorCode == 5)
            {
                title   = "2v2 REQUIRES CLAN";
                message = "You must be in a clan to play 2v2";
            }
            else if (errorCode == 6)
            {
                title   = "RESTART GAME";
                message = "Something went wrong, please restart the game and try again";
            }
            else if (errorCode == 7)
            {
                //In these cases the player who joins the game 
                //doesn't have a Slim loaded and because of that he can't be rendered. 
                //Because of the missing avatar he slows down the game for all the players 
                //Just show a restart dialogue and let the user enter the game again, game 
                //will repair it self when it enters in another map. 
                title   = "RESTART GAME";
                message = "Something went wrong, please restart Fun Run Arena and try again";
            }
        
            ModalDialogue.CreateForceYes(title, message, ChangeScene.LoadMainMenu);
        }

        void UpdateCountdown()
        {
            if (_countdown)
            {
                // Counts down only while positive; on the frame it crosses zero, SetTime can
                // receive a slightly negative value.
                if (_timer > 0)
                {
                    _timer -= Time.deltaTime;
                    
                    if (_timer <= 0)
                    {
                        CountdownDone();
                    }

                    _countdown.SetTime(_timer);
                }
            }
        }

        void CountdownDone()
        {
        }

        public virtual void HandleGameServerMessage(GameServerMessage message)
        {
            if (message.type == MessageType.LOBBY_STATE)
            {
                if (message.lobbyState != null)
                {
                    // The receive time is stored with the lobby state because StartCountdown
                    // subtracts it from lobbyTime.
                    Storage.Instance.GameStateData.LobbyState = message.lobbyState;
                    Storage.Instance.GameStateData.LobbyStateReceived = DateTime.UtcNow;

                    _lobbyState = message.lobbyState;
                    RefreshLobby();
                }
            }
            else if (message.type == MessageType.DISCONNECTED)
            {
                Storage.Instance.GameStateData.AccumulatedDisconnectionMessages.Add(message.disconnectedMessage);
            }
            else if (message.type == MessageType.SERVER_CLOSES_CONNECTION)
            {
                if (message.errorMessage != null)
                {
                    // Kept for OnDisconnected, which shows the matching dialogue when the
                    // disconnect timer runs out.
                    _errorCode = message.errorMessage.errorCode;
                }
            }
        }

        protected virtual void RefreshLobby()
        {
            _players.Clear();
            for (int i = 0; i < _lobbyState.players.Count; i++)
            {
                _players.Add(_lobbyState.players[i]);
            }

            for (int i = 0; i < _lobbyState.bots.Count; i++)
            {
                _players.Add(_lobbyState.bots[i]);
            }
            
            //handle xp potion drink animations
            for (var i = _players.Count - 1; i >= 0; i--)
            { 
                // Each potion holder gets a random delay between 0.5 and 1.5 seconds; two holders
                // might get 0.8 and 1.3, so their animations start at different moments.
                if (_players[i].hasXpPotion)
                {
                    if (_drinkPotionAnimationTimers == null || _drinkPotionAnimationTimers.Length < _players.Count)
                    {
                        // Sized to the player count; a later larger lobby grows it and keeps the
                        // running delays.
                        Array.Resize(ref _drinkPotionAnimationTimers, _players.Count);
                    }
                    _drinkPotionAnimationTimers[i] = UnityEngine.Random.Range(0.5f, 1.5f);
                }
            }
            
            // Only eight-slot layouts move the local player to slot 0; other layouts draw players
            // in lobby order.
            bool sortPlayers = PlayerAreas.Count == 8;
            // Players beyond the number of slots are not drawn, and slots beyond the player count
            // are not touched here.
            int max = Mathf.Min(PlayerAreas.Count, _players.Count);
            for (int i = 0; i < max; ++i)
            {
                // Example: a local player at index 3 is drawn in slot 0, player 0 in slot 3, and
                // their timers are swapped; every later index is still drawn in its own slot.
                if (sortPlayers && _players[i].playerId == Storage.Instance.PlayerAccount.PlayerId && i != 0)
                {
                    //put your player first if you are not there already and in an 8 player match
                    DrawPlayerAtSlot(i, 0);
                    DrawPlayerAtSlot(0, i);

                    if (_drinkPotionAnimationTimers != null)
                    {
                        //also swap the timers so that we don't need to keep any extra state
                        float tmp = _drinkPotionAnimationTimers[0];
                        _drinkPotionAnimationTimers[0] = _drinkPotionAnimationTimers[i];
                        _drinkPotionAnimationTimers[i] = tmp;
                    }
                    
                    
                }
                else
                {
                    DrawPlayerAtSlot(i, i);
                }
            }
            
        }

        private void DrawPlayerAtSlot(int slot, int playerIndex)
        {
            //this is a bit confusing but PlayerAreas is sorted from left to right, 
            //so we need to add one here
            SpineSetupController spineSetupController = PlayerAreas[slot]
                                                       .GetComponentInChildren<SpineSetupController>();
            // Slot 0 gets order 1 and slot 7 gets order 8, so each slot draws above the ones to
            // its left.
            spineSetupController.SetOrderInSortingLayer(slot+1);

            LobbyState.PlayerLobbyState playerLobbyState = _players[playerIndex];
            // A new Outfit is built from the lobby entry's outfit data on every draw.
            Outfit outfit = new Outfit();
            outfit.SetAvatarComponents(playerLobbyState.outfit);
            spineSetupController.SetOutfit(outfit);
        }
    }
}
