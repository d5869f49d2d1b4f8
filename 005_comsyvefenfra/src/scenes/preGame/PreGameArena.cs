/*
 * Arena variant of the pre-game scene: on start it reports the arena state to the social server,
 * marks the party bubble as in game and records an arena play for analytics.
 */
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using com.syvefen.fra.spine;

namespace com.syvefen.fra.scenes.preGame
{
    public class PreGameArena : PreGameBase
    {
        protected override void Start()
        {
            base.Start();
            SocialServer.Instance.SendPlayerStateRequest(model.PlayerState.Arena);
            PartyModule.Instance.PlayerChangedBubbleState(network.partyserver.PlayerState.IN_GAME);
            FraAnalytics.PlayedArena();
        }

        /// <summary>
        /// Runs when the disconnect timer in PreGameBase expires; the loss is recorded first, then
        /// the base shows the error dialogue and returns to the main menu.
        /// </summary>
        protected override void OnDisconnected()
        {
            //increment the loss count as disconnects count as a loss in Arena
            Storage.Instance.ArenaState.ActiveArenaRun.IncrementLosses();
            base.OnDisconnected();
        }
    }
}
