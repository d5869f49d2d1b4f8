/*
 * A game-server listener for the post-game scene that only passes Unity lifecycle calls to its
 * base class and ignores every game-server message it receives.
 */
using com.syvefen.fra.network.gameserver;

namespace com.syvefen.fra.scenes.postGame
{
    public class PostGameNetworkListener : GameNetworkListener
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void Update()
        {
        }


        public override void GameServerCallback(GameServerMessage message)
        {

        }
    }
}
