using System;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui.container;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
    /// <summary>
    /// The chat screen, opening on its party tab. PartyModule adds the party's lines and system notices
    /// to it while it is open; the clan's lines reach it as ClanMessageResponse.
    /// </summary>
    public class Chat : BaseScene
    {
        public GameObject PartySystemCellPrefab;
        public GameObject ChatCellPrefab;
        public Transform PartyChatContent;
        public Transform ClanChatContent;
        public InputField MessageInput;

        private ChatTab _activeTab = ChatTab.Party;

        /// <summary>
        /// True while the party chat (when in a party) or the clan chat (when in a clan) holds
        /// messages the player has not seen, counted as MainMenu counts its chat badge.
        /// </summary>
        public static bool UnreadMessages
        {
            get
            {
                int unread = 0;
                if (PartyModule.Instance.InParty())
                {
                    unread += PartyModule.Instance.GetUnreadChatMessagesCount();
                }
                if (Storage.Instance.PlayerAccount.IsInClan())
                {
                    unread += Storage.Instance.PlayerAccount.GetUnreadChatMessageCount();
                }
                return unread > 0;
            }
        }

        protected override void Start()
        {
            base.Start();
            ShowPartyTab();
        }

        public ChatTab GetActiveTab()
        {
            return _activeTab;
        }

        /// <summary>
        /// Redraws the party's backlog, as lines that came while the clan tab was shown were not drawn.
        /// </summary>
        public void ShowPartyTab()
        {
            ShowTab(ChatTab.Party);
            ClearCells(PartyChatContent);
            foreach (ChatMessageBacklog line in PartyModule.Instance.GetChatMessages())
            {
                if (line.Message.playerId == "SYSTEM")
                    CreatePartySystemCell(line.Message.messageText);
                else
                    CreatePartyChatCell(line.Message, line.Timestamp);
            }
            MarkSeen();
        }

        /// <summary>
        /// The clan's lines are drawn when the backlog arrives; it replaces the stored one, which
        /// ClanMessageResponse then keeps adding to.
        /// </summary>
        public void ShowClanTab()
        {
            ShowTab(ChatTab.Clan);
            SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.GetClanMessageBacklog));
        }

        /// <summary>
        /// Sends the typed line on the active tab. The party server passes it to the others only, so
        /// it is drawn here; the clan's line comes back to the whole clan, the sender included.
        /// </summary>
        public void SendChat()
        {
            string text = MessageInput.text;
            if (string.IsNullOrEmpty(text)) return;
            MessageInput.text = string.Empty;
            if (_activeTab == ChatTab.Clan)
            {
                SocialServer.Instance.SendRequest(new SendClanChatRequest(text));
            }
            else if (PartyModule.Instance.InParty())
            {
                PartyModule.Instance.SendChatMessage(text);
                ChatMessageBacklog sent = PartyModule.Instance.GetChatMessages().Last();
                CreatePartyChatCell(sent.Message, sent.Timestamp);
            }
        }

        public override void SuccessCallback(Response response)
        {
            if (response is GetChatBacklogResponse)
            {
                ClearCells(ClanChatContent);
                foreach (ClanMessage message in Storage.Instance.PlayerAccount.ClanMessageBacklog)
                    CreateClanChatCell(message);
                MarkSeen();
            }
            else if (response is ClanMessageResponse)
            {
                CreateClanChatCell(((ClanMessageResponse) response).Message);
                if (_activeTab == ChatTab.Clan) MarkSeen();
            }
        }

        public void CreatePartySystemCell(string message)
        {
            var cell = (GameObject)Instantiate(PartySystemCellPrefab, PartyChatContent, false);
            cell.GetComponent<ChatCellContainer>().PrimaryText.text = message;
        }

        /// <summary>
        /// The header is the sender's name while he is in the party, else his player id.
        /// </summary>
        public void CreatePartyChatCell(ChatMessage message, DateTime timestamp)
        {
            PlayerLobbyState player = PartyModule.Instance.GetParty().GetPlayer(message.playerId);
            CreateChatCell(PartyChatContent, player != null ? player.username : message.playerId, message.messageText, timestamp);
        }

        /// <summary>
        /// Only chat lines are drawn, not events; a line's arguments are the sender's id, name and text.
        /// </summary>
        private void CreateClanChatCell(ClanMessage message)
        {
            if (message.Type != ClanMessageType.Chat) return;
            DateTime timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(message.Timestamp);
            CreateChatCell(ClanChatContent, message.Arguments[1], message.Arguments[2], timestamp);
        }

        private void CreateChatCell(Transform content, string header, string text, DateTime timestamp)
        {
            var cell = ((GameObject)Instantiate(ChatCellPrefab, content, false)).GetComponent<ChatCellContainer>();
            cell.HeaderText.text = header;
            cell.PrimaryText.text = text;
            cell.TimestampText.text = timestamp.ToLocalTime().ToString("HH:mm");
        }

        private void ShowTab(ChatTab tab)
        {
            _activeTab = tab;
            PartyChatContent.gameObject.SetActive(tab == ChatTab.Party);
            ClanChatContent.gameObject.SetActive(tab == ChatTab.Clan);
        }

        private static void ClearCells(Transform content)
        {
            // Destroy is deferred to the end of the frame; the new cells are added alongside meanwhile.
            for (int i = content.childCount - 1; i >= 0; i--)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// The active tab's lines count as seen, and the menu's chat badge follows.
        /// </summary>
        private void MarkSeen()
        {
            if (_activeTab == ChatTab.Party)
                PartyModule.Instance.ClearUnreadChatMessages();
            else
                Storage.Instance.PlayerAccount.ClanMessageUnreadBacklog = new List<ClanMessage>();

            var mainMenu = MainMenu.Instance();
            if (mainMenu)
            {
                mainMenu.CreateChatNotification();
            }
        }
    }
}
