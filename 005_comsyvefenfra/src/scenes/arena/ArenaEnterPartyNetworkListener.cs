/*
 * Routes party server messages to the ArenaEnter component on the same GameObject. It checks for
 * an arena lobby state first, then a player lobby state, then a player leaving, and otherwise
 * refreshes every panel.
 */
using com.syvefen.fra.network.partyserver;


namespace com.syvefen.fra.scenes.arena
{

    public class ArenaEnterPartyNetworkListener : PartyNetworkListener
    {

        ArenaEnter _arenaEnterScene;
        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();
            _arenaEnterScene = GetComponent<ArenaEnter>();
        }

        public override void PartyServerCallback(PartyServerMessage message)
        {
            // Messages are dropped outside a party, or when Awake found no ArenaEnter.
            if (!PartyModule.Instance.InParty() || _arenaEnterScene == null)
            {
                return;
            }

            if (message.setArenaLobbyState != null)
            {
                _arenaEnterScene.SetStatusIcon(message.setArenaLobbyState);
            }
            else if (message.setPlayerLobbyState != null)
            {
                // Rebuilds only the panel of the player whose state changed.
                int index = PartyModule.Instance.GetParty().GetPlayerIndex(message.setPlayerLobbyState.playerId);
                _arenaEnterScene.SetPlayerArenaStatus(index);
            }
            else if (message.playerLeftMessage != null)
            {
                _arenaEnterScene.PlayerCancelledArenaLobby();
            }
            else
            {
                _arenaEnterScene.SetAllPlayerData();
            }
        }
    }


}
