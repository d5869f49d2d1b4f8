/*
 * Groups the live data of one game session: the server target, the latest lobby state and when it
 * arrived, queued disconnection messages, settings, and the countdown start and length.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.network.gameserver;

namespace com.syvefen.fra.model
{
    public class GameStateData
    {
        public GameServerTarget GameServerTarget;
        
        public LobbyState LobbyState;
        public DateTime LobbyStateReceived;

        public List<DisconnectionMessage> AccumulatedDisconnectionMessages;

        public GameSettings Settings = new GameSettings();

        public long CountdownTime;
        public DateTime CountdownStartTime;
    }
}
