using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Carries one clan chat or event message pushed by the server.
    /// </summary>
    public class ClanMessageResponse : Response
    {
        [JsonProperty("a")] public ClanMessage Message;

        public ClanMessageResponse()
        {
        }

        /// <summary>
        /// Arguments are the player id, username and username code in that order; a non-numeric
        /// code makes int.Parse throw.
        /// </summary>
        private void Event_Join()
        {
            var friend = new Friend
            {
                PlayerId = Message.Arguments[0],
                Username = Message.Arguments[1],
                UsernameCode = int.Parse(Message.Arguments[2])
            };

            Storage.Instance.PlayerAccount.AddClanMember(friend);
        }

        private void Event_Leave()
        {
            var playerId = Message.Arguments[0];
            Storage.Instance.PlayerAccount.RemoveClanMember(playerId);
        }

        /// <summary>
        /// Argument 1 is the kicked player and argument 2 the kicker's name; argument 0 is not
        /// read.
        /// </summary>
        private void Event_Kick()
        {
            var kickedId = Message.Arguments[1];
            var kickerName = Message.Arguments[2];
            if (kickedId != null && kickedId.Equals(Storage.Instance.PlayerAccount.PlayerId))
                CreateWasKickedMessageAndResetAccount(kickerName);
            else
                Storage.Instance.PlayerAccount?.RemoveClanMember(kickedId);
        }

        /// <summary>
        /// Public and static so other code can apply the same kicked reset. Unlike leaving,
        /// ClanDetails is kept.
        /// </summary>
        public static void CreateWasKickedMessageAndResetAccount(string kickerName)
        {
            var account = Storage.Instance.PlayerAccount;
            if (account != null)
            {
                account.ClanState = null;
                account.SetClanMembers(null);
                account.ClanRank = ClanRank.Member;
                account.ClanLatestMembersUpdate = null;
                account.ClanMessageUnreadBacklog = null;
                account.ClanMessageBacklog = null;
                // MinValue makes the next members and details loads due at once.
                account.ClanNextMembersLoad = DateTime.MinValue;
                account.ClanNextDetailLoad = DateTime.MinValue;
                account.ClanOtherXpBoostTimeLeft = 0;
            }

            // Unity's overloaded bool check, so a destroyed handler is skipped.
            if (PlayerInfoHandler.Instance) PlayerInfoHandler.Instance.Refresh();

            ModalDialogue.CreateForceYes("Kicked", $"You were kicked from the clan by {kickerName}");
            if (PartyModule.Instance.InParty())
            {
                PartyModule.Instance.NewPlayerLobbyState();
            }
        }

        /// <summary>
        /// Argument 2 holds the new rank as its integer enum value; argument 1 is not read.
        /// </summary>
        private void Event_Promote()
        {
            var playerId = Message.Arguments[0];
            var newRank = (ClanRank) int.Parse(Message.Arguments[2]);
            Storage.Instance.PlayerAccount.SetNewClanMemberRank(playerId, newRank);

            // The local rank follows only when the promoted player is this account.
            if (playerId == Storage.Instance.PlayerAccount.PlayerId)
                Storage.Instance.PlayerAccount.ClanRank = newRank;
        }

        /// <summary>
        /// Same argument layout and handling as promote.
        /// </summary>
        private void Event_Demote()
        {
            var playerId = Message.Arguments[0];
            var newRank = (ClanRank) int.Parse(Message.Arguments[2]);
            Storage.Instance.PlayerAccount.SetNewClanMemberRank(playerId, newRank);

            if (playerId == Storage.Instance.PlayerAccount.PlayerId)
                Storage.Instance.PlayerAccount.ClanRank = newRank;
        }

        private void Event_LevelUp()
        {
            // Levelling up resets experience to zero for the new level.
            if (Message.Arguments != null && Message.Arguments.Count > 0)
            {
                var level = int.Parse(Message.Arguments[0]);
                if (Storage.Instance.PlayerAccount.ClanDetails != null)
                {
                    Storage.Instance.PlayerAccount.ClanDetails.Level = level;
                    Storage.Instance.PlayerAccount.ClanDetails.Experience = 0;
                }
                else
                {
                    Loggers.Clan.Error("No clan details to set level & xp on");
                }
            }
        }

        private void Event_motd()
        {
            if (Message.Arguments != null && Message.Arguments.Count > 0)
            {
                var motd = Message.Arguments[0];

                if (Storage.Instance.PlayerAccount.ClanDetails != null)
                {
                    // Assumes Motd is non-null whenever details exist.
                    Storage.Instance.PlayerAccount.ClanDetails.Motd.Text = motd;
                }
                else
                {
                    Loggers.Clan.Error("No clan details to set motd on");
                }
            }
        }

        public override void Execute()
        {
            try
            {
                // Messages arriving outside a clan are dropped and never reach the backlogs.
                if (!Storage.Instance.PlayerAccount.IsInClan()) return;

                if (Message.Type == ClanMessageType.Event)
                    switch (Message.EventType)
                    {
                        // These events need no state change but still get added to the backlogs
                        // below.
                        case ClanEvent.Create:
                        case ClanEvent.ChangeState:
                        case ClanEvent.Prize:
                            break;
                        case ClanEvent.Join:
                            Event_Join();
                            break;
                        case ClanEvent.Leave:
                            Event_Leave();
                            break;
                        case ClanEvent.Kick:
                            Event_Kick();
                            break;
                        case ClanEvent.Promote:
                            Event_Promote();
                            break;
                        case ClanEvent.Demote:
                            Event_Demote();
                            break;
                        case ClanEvent.Levelup:
                            Event_LevelUp();
                            break;

                        case ClanEvent.Motd:
                            Event_motd();
                            break;

                        case ClanEvent.Challenge:
                            Loggers.Clan.Info("Got Clan challenge update {0}", Message.Arguments);
                            break;

                        // Only members already in the local list are marked; unknown ids are
                        // ignored.
                        case ClanEvent.SupporterChange:
                        {
                            var memberId = Message.Arguments[0];
                            var member = Storage.Instance.PlayerAccount.GetClanFriend(memberId);
                            if (member != null) member.SetNowIsSupporter();
                        }
                            break;
                    }

                //Add message to backlogs
                if (Storage.Instance.PlayerAccount.ClanMessageBacklog != null)
                    Storage.Instance.PlayerAccount.ClanMessageBacklog.Add(Message);

                // The full backlog is appended only once loaded, while the unread list is created
                // on demand.
                if (Storage.Instance.PlayerAccount.ClanMessageUnreadBacklog == null)
                    Storage.Instance.PlayerAccount.ClanMessageUnreadBacklog = new List<ClanMessage>();
                Storage.Instance.PlayerAccount.ClanMessageUnreadBacklog.Add(Message);
            }
            catch (Exception e)
            {
                // Logs as much of the message as exists, then rethrows for the caller to handle.
                if (Message == null)
                {
                    Loggers.Clan.Error("Got clan message that failed Message is null");
                }
                else
                {
                    Loggers.Clan.Error("Got clan message that failed {0} at {1} event {2}, args: {3}",
                        Message.Type,
                        Message.Timestamp,
                        Message.EventType, Message.Arguments);
                }

                throw e;
            }
        }
    }
}
