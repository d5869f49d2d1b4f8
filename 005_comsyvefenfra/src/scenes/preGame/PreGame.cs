/*
 * Runs the lobby before a match. On Start it reports the player as playing to the social server
 * and as in game to the party module, counts a quick-play game, and shows a clan banner for each
 * player slot whose player has a clan name and is a clan supporter. Banners for other players and
 * unused slots are hidden.
 */
using System;
using com.syvefen.fra.analytics;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.scenes.preGame
{
    public class PreGame : PreGameBase
    {
        public ClanEmblem[] ClanBanners;
        
        protected override void Start()
        {
            base.Start();

            SocialServer.Instance.SendPlayerStateRequest(model.PlayerState.Playing);
            PartyModule.Instance.PlayerChangedBubbleState(network.partyserver.PlayerState.IN_GAME);
            
            Storage.Instance.PlayerAccount.QuickPlayGamesPlayed++;
            
            // Banner i belongs to _players[i]. A banner is shown and animated in only for a player
            // with a non-empty clan name who is a clan supporter.
            for (int i = 0; i < ClanBanners.Length; i++)
            {
                if (i < _players.Count)
                {
                    if (!string.IsNullOrEmpty(_players[i].clanName) && _players[i].isClanSupporter)
                    {
                        ClanBanners[i].SetEmblem(_players[i].clanBadge);
                        ClanBanners[i].StartMoveIn();
                    }
                    else
                    {
                        ClanBanners[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    ClanBanners[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The list is emptied before the base refresh runs, so the areas show only the players it
        /// adds. Area i is filled from player i, and areas beyond the player count are hidden.
        /// </summary>
        protected override void RefreshLobby()
        {
            _players.Clear();
            base.RefreshLobby();

            for (int i = 0, size = PlayerAreas.Count; i < size; i++)
            {
                if (i >= _players.Count)
                {
                    PlayerAreas[i].SetActive(false);
                }
                else
                {
                    PlayerInfoLiteHandler playerInfo = PlayerAreas[i].GetComponentInChildren<PlayerInfoLiteHandler>();

                    var player = _players[i];
                    playerInfo.SetInfo(player.username, player.clanName, player.clanBadge,
                        player.level, player.league, player.icon, player.prestige);
                }
            }
        }
    }
}
