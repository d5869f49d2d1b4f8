/*
 * Drives the 2v2 clan pre-game screen on top of the shared lobby logic in PreGameBase. On start it
 * reports the player as playing to the social and party servers and blanks both win labels. Each
 * frame it waits half a second, then writes each clan's win count once. It can do that only after
 * PreGame2v2NetworkListener has stored a clan stats message in the static LatestTwoVsTwoState. On
 * each lobby refresh, slots beyond the number of lobby entries are hidden, the rest get player
 * info, and the two clan emblems come from entries 0 and 2.
 */
using System;
using System.Linq;
using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.map;
using com.syvefen.fra.model;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.preGame
{
    public class PreGame2v2 : PreGameBase
    {
        /// <summary>
        /// Static so the network listener can set it without a reference to this scene; it is null
        /// until a stats message arrives, and nothing in this class clears it.
        /// </summary>
        public static ClanTwoVsTwoState LatestTwoVsTwoState;
        
        public GameObject             TwoVsTwoHeader;
        public ClanEmblem             ClanA;
        public Text                   ClanAWinLabel;
        public ClanEmblem             ClanB;
        public Text                   ClanBWinLabel;

        /// <summary>
        /// Delay in seconds before the win labels are filled in, counted down by Update; Start sets
        /// it to 0.5.
        /// </summary>
        public float SecondsToShow;
        /// <summary>
        /// Set once the labels are written, so Update stops touching them for the rest of the
        /// scene.
        /// </summary>
        bool ShownHeader;

        protected override void Start()
        {
            base.Start();
            
            // despite of whoever you are in the game this _always_ need to set your own game state when entering this screen
            network.entrypoint.SocialServer.Instance.SendPlayerStateRequest(PlayerState.Playing);
            network.partyserver.PartyModule.Instance.PlayerChangedBubbleState(network.partyserver.PlayerState.IN_GAME);

            SecondsToShow    = 0.5f;
            ClanAWinLabel.text = string.Empty;
            ClanBWinLabel.text = string.Empty;
            
        }
        
        public override void Update() 
        {
            base.Update();
            if (!ShownHeader)
            {
                if (SecondsToShow > 0)
                {
                    SecondsToShow -= Time.deltaTime;
                }

                // Both conditions must hold, so the check repeats every frame until the stats
                // arrive; for example, stats that arrive 2 seconds after start show at 2 seconds,
                // not at 0.5.
                if (SecondsToShow <= 0 && LatestTwoVsTwoState != null)
                {
                    ClanAWinLabel.text  = $"{LatestTwoVsTwoState.clanAWins} WINS"; 
                    ClanBWinLabel.text  = $"{LatestTwoVsTwoState.clanBWins} WINS";
                    ShownHeader = true;
                }
            }
        }

        protected override void RefreshLobby()
        {
            _players.Clear();
            base.RefreshLobby();
            for (int i = 0; i < PlayerAreas.Count; ++i)
            {
                if (i >= _players.Count)
                {
                    PlayerAreas[i].SetActive(false);
                }
                else
                {
                    PlayerInfoLiteHandler playerInfo = PlayerAreas[i].GetComponentInChildren<PlayerInfoLiteHandler>();
                    LobbyState.PlayerLobbyState playerLobbyState = _players[i];
                    playerInfo.SetInfo(
                        playerLobbyState.username, 
                        playerLobbyState.clanName,
                        playerLobbyState.clanBadge,
                        playerLobbyState.level,
                        playerLobbyState.league,
                        playerLobbyState.icon,
                        playerLobbyState.prestige);
                }
            }

            // Entries 0 and 2 supply clan A and clan B, which relies on the lobby listing the two
            // players of each clan together; with fewer than three entries the emblems keep
            // whatever they showed before.
            if (_players.Count >= 3)
            {
                LobbyState.PlayerLobbyState clanA = _players[0];
                ClanA.SetClanName(clanA.clanName);
                ClanA.SetEmblem(clanA.clanBadge);
                
                LobbyState.PlayerLobbyState clanB = _players[2];
                ClanB.SetClanName(clanB.clanName);
                ClanB.SetEmblem(clanB.clanBadge);
            }
            
        }
    }
}
