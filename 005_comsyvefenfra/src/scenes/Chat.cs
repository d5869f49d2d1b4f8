using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui.container;
using UnityEngine;

namespace com.syvefen.fra.scenes
{
    /// <summary>
    /// The chat screen, opening on its party tab. PartyModule adds the party's system notices to it
    /// while it is open.
    /// </summary>
    public class Chat : BaseScene
    {
        public GameObject PartySystemCellPrefab;
        public Transform PartyChatContent;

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

        public ChatTab GetActiveTab()
        {
            return _activeTab;
        }

        public void CreatePartySystemCell(string message)
        {
            var cell = (GameObject)Instantiate(PartySystemCellPrefab, PartyChatContent, false);
            cell.GetComponent<ChatCellContainer>().PrimaryText.text = message;
        }
    }
}
