/*
 * Handles game server messages while the arena pre-game scene is shown, and starts that scene's
 * countdown from its own Start. On a countdown state change it records the countdown timing and
 * session seed. It then checks that the arena scene and its two module scenes can be loaded and
 * records the modules in ArenaState. Only after those checks pass does it load the arena and the
 * in-game scene. Disconnect messages are collected in GameStateData, and any exception is logged
 * with the serialized message and arena map before being rethrown.
 */
using System;
using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.map;
using com.syvefen.fra.model;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.scenes.preGame;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.scenes.preGame
{
    public class PreGameArenaNetworkListener : GameNetworkListener
    {
        PreGameArena _preGameArena;
        
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // PreGameArena must sit on the same GameObject; StartCountdown reads LobbyState and
            // LobbyStateReceived, so those must already be stored when this runs.
            _preGameArena = GetComponent<PreGameArena>();
            _preGameArena.StartCountdown();
        }

        public override void GameServerCallback(GameServerMessage message)
        {
            try
            {
                if (message.type == MessageType.LOBBY_STATE)
                {

                }
                else if (message.type == MessageType.GAME_STATE_CHANGE)
                {
                    if (message.gameStateUpdate.state == GameStateUpdate.GameState.COUNTDOWN)
                    {
                        // Stores the server's countdown value together with the local UTC time it
                        // was received.
                        Storage.Instance.GameStateData.CountdownTime = message.gameStateUpdate.time;
                        Storage.Instance.GameStateData.CountdownStartTime = DateTime.UtcNow;
                        
                        LobbyState.ArenaMap arenaMap = Storage.Instance.GameStateData.LobbyState.arenaMap;
                        int arenaMapId = arenaMap.arenaMapId;
                        Theme arenaTheme = (Theme)arenaMap.arenaTheme;
                        // Only the first two module ids are read; a list with fewer than two
                        // entries throws here and ends up in the catch block.
                        string arenaModule1 = ChangeScene.GetArenaModule(arenaMap.moduleIds[0]);
                        string arenaModule2 = ChangeScene.GetArenaModule(arenaMap.moduleIds[1]);
                        
                        // The server's session seed becomes the gameplay random seed, so all
                        // clients in the session start from the same value.
                        GameController.RandomSeed = message.gameStateUpdate.sessionSeed;

                        // The map scene is looked up by the map id as text, so map id 12 is
                        // checked as a scene named 12.
                        bool canLoadArenaScene = Application.CanStreamedLevelBeLoaded(arenaMapId.ToString());
                        bool canLoadArenaModule1 = Application.CanStreamedLevelBeLoaded(arenaModule1);
                        bool canLoadArenaModule2 = Application.CanStreamedLevelBeLoaded(arenaModule2);

                        // If any of the three scenes is missing from the build, nothing is loaded
                        // and the player is sent to the main menu with an update prompt.
                        if (!canLoadArenaScene || !canLoadArenaModule1 || !canLoadArenaModule2)
                        {
                            ModalDialogue.CreateForceYes("Map not found", "Please update app to get the latest maps", ChangeScene.LoadMainMenu);
                            return;
                        }

                        if (Storage.Instance.ArenaState != null)
                        {
                            //add modules that will be used in game, this to make sure we only unload the modules that we loaded
                            Storage.Instance.ArenaState.ArenaSet.Clear();
                            Storage.Instance.ArenaState.ArenaSet.Add(arenaModule1);
                            Storage.Instance.ArenaState.ArenaSet.Add(arenaModule2);
                        }
                        else
                        {
                            // Without an arena run state the modules cannot be recorded, so
                            // nothing is loaded and the player returns to the main menu.
                            ModalDialogue.CreateForceYes("Invalid Arena", "Invalid Arena run state, please restart the app and try again", ChangeScene.LoadMainMenu);
                            return;
                        }
                        
                        Loggers.NetworkGame.Debug("Map stats {0} {1} {2}", arenaTheme, arenaMapId, GameController.RandomSeed);
                        
                        FraAnalytics.ActiveMapID = -1;
                        
                        // The arena map is requested before the in-game scene.
                        ChangeScene.LoadArena(arenaMapId);
                        ChangeScene.LoadScene(ChangeScene.LoadableScene.inGame, true);
                        
                        if (Storage.Instance.OnboardingState != null)
                        {
                            Storage.Instance.OnboardingState.StartedAGame(false, true);
                        }
                    }
                }
                else if (message.type == MessageType.DISCONNECTED)
                {
                    // If the list is null the message is dropped instead of throwing.
                    if (Storage.Instance.GameStateData.AccumulatedDisconnectionMessages != null)
                    {
                        Storage.Instance.GameStateData.AccumulatedDisconnectionMessages.Add(message.disconnectedMessage);
                    }
                }
            }
            catch (Exception e)
            {
                // The arena map is logged along with the message, so a failure in the countdown
                // branch can be matched to its map data.
                Debug.LogError("PreGameArenaNetworkListener GameServerCallback error " + JsonConvert.SerializeObject(message, Formatting.None, com.syvefen.core.log.Logger.Settings) + " arenaMap " + Storage.Instance.GameStateData.LobbyState.arenaMap);
                throw e;
            }
        }
    }
}
