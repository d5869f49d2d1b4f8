/*
 * Holds an immutable game server address, port and game mode, plus an optional party request that
 * can be changed after construction.
 */
using com.syvefen.fra.network.gameserver;

namespace com.syvefen.fra.model
{
    public class GameServerTarget
    {
        public readonly string address;
        public readonly int port;
        public readonly GameMode GameMode;

        public ConnectionRequest.PartyRequest PartyRequest;

        public GameServerTarget(string address, int port, GameMode gameMode, ConnectionRequest.PartyRequest partyRequest = null)
        {
            this.address = address;
            this.port = port;
            GameMode = gameMode;
            PartyRequest = partyRequest;
        }
    }
}
