/*
 * Exposes one shared GameNetworkingSerializer instance for game-server messages.
 */
namespace com.syvefen.fra.network.gameserver
{
    public class GameSerializer
    {
        public static readonly global::GameNetworkingSerializer Instance = new global::GameNetworkingSerializer();
    }
}
