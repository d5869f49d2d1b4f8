/*
 * Extends the pre-game network listener so that, after the base handling, a clan 2v2 stats message
 * is stored in PreGame2v2.LatestTwoVsTwoState, where PreGame2v2.Update reads it to fill in the win
 * labels.
 */
using com.syvefen.core.log;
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
    public class PreGame2v2NetworkListener : PreGameNetworkListener
    {
        public override void GameServerCallback(GameServerMessage message)
        {
            base.GameServerCallback(message);
            if (message.type == MessageType.CLAN_TWO_VS_TO_STATS)
            {
                PreGame2v2.LatestTwoVsTwoState = message.clanTwoVsTwoState;
            }
        }
    }
}
