/*
 * Holds the local friend data: friends and friend requests from authentication, the full friend
 * list, per-state lists, queued presence changes and received party invites.
 * ApplyFriendStateChanges drains the queued changes and moves each affected friend or clan member
 * between state lists. It drops party invites from players who went offline or into a game, shows
 * a single or multiple online notification, and refreshes the main menu counter. Party invites
 * expire one minute after they arrive and are pruned whenever GetPartyInvites is read. The static
 * notification count sums pending requests, clan invites and received gifts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;

namespace com.syvefen.fra.model
{
    public class FriendsState
    {
        /// <summary>
        /// Each entry gets a receive time when added; GetPartyInvites uses it to expire entries
        /// after one minute.
        /// </summary>
        private readonly List<ReceivePartyInviteResponse> _partyInvites = new List<ReceivePartyInviteResponse>();

        public static int FriendNotificationRaces;
        /// <summary>
        /// These lists may be null; the methods that touch them check for that first.
        /// </summary>
        public List<Friend> FriendsFromAuthentication;
        public List<Friend> FriendRequestsFromAuthentication;

        /// <summary>
        /// Buckets are created on first request, so a state with no bucket means nobody has been
        /// moved into it yet.
        /// </summary>
        private readonly Dictionary<PlayerState, List<Friend>> _friendsByState = new Dictionary<PlayerState, List<Friend>>();
        public List<Friend> AllFriends = new List<Friend>();
        public List<FriendStateChange> FriendStateChanges = new List<FriendStateChange>();

        public static int FriendNotifications = 0;

        /// <summary>
        /// Reads the shared Storage instance rather than this object. For example, 2 friend
        /// requests, 1 clan invite and 3 received gifts give 6. The three gift containers must be
        /// non-null, because only the request and invite lists are null-checked.
        /// </summary>
        public static void RecalculateFriendNotifications()
        {
            var friendsState = Storage.Instance.FriendsState;
            var playerAccount = Storage.Instance.PlayerAccount;
            var n = 0;
            if (friendsState.FriendRequestsFromAuthentication != null)
            {
                n += friendsState.FriendRequestsFromAuthentication.Count;
            }
            if (playerAccount.ClanInvites != null)
            {
                n += playerAccount.ClanInvites.Count;
            }
            n += playerAccount.AccessoryGifts.GiftsReceived.Count;
            n += playerAccount.AvatarGifts.GiftsReceived.Count;
            n += playerAccount.CratesReceived.GiftsReceived.Count;
            FriendNotifications = n;
        }

        /// <summary>
        /// Returns the stored list itself, so callers that add to or remove from it change the
        /// bucket.
        /// </summary>
        public List<Friend> GetFriendsByState(PlayerState state)
        {
            if (!_friendsByState.ContainsKey(state))
            {
                _friendsByState[state] = new List<Friend>();
            }
            return _friendsByState[state];
        }

        /// <summary>
        /// Duplicates are detected by PlayerId, so a different Friend object with the same id is
        /// not added. A null list is ignored.
        /// </summary>
        public void AddToFriendListIfNotAlreadyAdded(List<Friend> listToAddTo, Friend friendToAdd)
        {
            if (listToAddTo == null) return;

            foreach (var friend in listToAddTo)
            {
                if (friend.PlayerId.Equals(friendToAdd.PlayerId))
                {
                    return;
                }
            }

            listToAddTo.Add(friendToAdd);
        }

        /// <summary>
        /// Removes every entry with this id from each state bucket and from the three main lists;
        /// null lists are skipped.
        /// </summary>
        public void RemoveFriendFromAllLists(string friendIdToRemove)
        {
            foreach (var state in _friendsByState.Keys)
            {
                RemoveFriendFromList(_friendsByState[state], friendIdToRemove);
            }
            RemoveFriendFromList(AllFriends, friendIdToRemove);
            RemoveFriendFromList(FriendsFromAuthentication, friendIdToRemove);
            RemoveFriendFromList(FriendRequestsFromAuthentication, friendIdToRemove);
        }

        public static void RemoveFriendFromList(List<Friend> listToRemoveFrom, Friend friendToRemove)
        {
            if (listToRemoveFrom == null || friendToRemove == null) return;
            RemoveFriendFromList(listToRemoveFrom, friendToRemove.PlayerId);
        }

        public static void RemoveFriendFromList(List<Friend> listToRemoveFrom, string friendToRemove)
        {
            if (listToRemoveFrom == null || friendToRemove == null) return;

            // The loop runs backward so RemoveAt does not shift unvisited entries and skip a
            // match. Every matching entry is removed.
            for (var i = listToRemoveFrom.Count - 1; i >= 0; i--)
            {
                if (listToRemoveFrom[i].PlayerId.Equals(friendToRemove))
                {
                    listToRemoveFrom.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The changes are processed in queue order and the queue is cleared afterwards, so each
        /// change is applied only once.
        /// </summary>
        public void ApplyFriendStateChanges()
        {
            if (FriendStateChanges != null && FriendStateChanges.Count > 0)
            {
                var onlineFriends = 0;
                Friend newcomer = null;
                for (int i = 0; i < FriendStateChanges.Count; i++)
                {
                    var change = FriendStateChanges[i];
                    var newState = change.State;
                    // Only AllFriends is searched here; clan members are looked up separately
                    // below.
                    var friend = GetFriendForId(change.PlayerId, false);
                    var countBefore = onlineFriends;
                    if (friend != null)
                    {
                        ApplyState(friend, newState, ref onlineFriends, false);
                    }
                    var clanFriend = Storage.Instance.PlayerAccount.GetClanFriend(change.PlayerId);
                    if (clanFriend != null)
                    {
                        // Passing whether a friend was found stops a player who is both a friend
                        // and a clan member from being counted twice.
                        ApplyState(clanFriend, newState, ref onlineFriends, friend != null);
                    }
                    // If the count went up, this change brought someone online. With several
                    // newcomers, the last one is kept, but it is shown only when the total is 1.
                    if (onlineFriends > countBefore)
                    {
                        newcomer = friend ?? clanFriend;
                    }
                }
                if (onlineFriends > 1)
                {
                    NotificationDropdown.CreateMultipleFriendsOnlineDropdown(onlineFriends);
                }
                else if (onlineFriends == 1)
                {
                    // With exactly one newcomer, this names the friend or clan member who came
                    // online.
                    if (newcomer != null)
                    {
                        NotificationDropdown.CreateFriendOnlineDropdown(newcomer);
                    }
                }

                FriendStateChanges.Clear();
                var mainMenu = MainMenu.Instance();
                if (mainMenu != null)
                {
                    mainMenu.UpdateFriendCounter();
                }
            }
        }

        /// <summary>
        /// The online count rises only on a move from Offline to any other state, never for the
        /// local player, and not when the player was already handled as a friend.
        /// </summary>
        private void ApplyState(Friend friend, PlayerState newState, ref int onlineFriends, bool alsoFriend)
        {
            var oldState = friend.State;
            var friendIsMe = friend.PlayerId == Storage.Instance.PlayerAccount.PlayerId;

            if (oldState == PlayerState.Offline && newState != PlayerState.Offline && !friendIsMe && !alsoFriend)
            {
                onlineFriends++;
            }

            friend.State = newState;
            friend.LastOnline = 0;

            // The friend is moved from the old state bucket to the new one, and the add skips a
            // duplicate id.
            RemoveFriendFromList(GetFriendsByState(oldState), friend);
            AddToFriendListIfNotAlreadyAdded(GetFriendsByState(newState), friend);

            // Offline, Playing and Arena all drop any pending party invites from this player.
            // Other states keep them.
            var playerIsInGame = (newState == PlayerState.Offline) || (newState == PlayerState.Playing) || (newState == PlayerState.Arena);

            if (playerIsInGame)
            {
                // Remove invites for this user, since they are playing/offline
                Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(friend.PlayerId);
            }
        }

        /// <summary>
        /// Searches AllFriends from the end, so with duplicate ids the last entry wins. Clan
        /// members who are not friends are searched only when asked for.
        /// </summary>
        public Friend GetFriendForId(string id, bool includeClanMembers = false)
        {
            for (var i = AllFriends.Count - 1; i >= 0; i--)
            {
                if (AllFriends[i].PlayerId == id)
                {
                    return AllFriends[i];
                }
            }
            if (!includeClanMembers) return null;
            var clanMembers = Storage.Instance.PlayerAccount.GetClanMembersNotFriends();
            if (clanMembers != null)
            {
                for (var i = clanMembers.Count - 1; i >= 0; i--)
                {
                    if (clanMembers[i].PlayerId == id)
                    {
                        return clanMembers[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false for a null or empty list; otherwise matches by PlayerId.
        /// </summary>
        public static bool FriendInList(List<Friend> friendList, string playerId)
        {
            if (friendList == null || friendList.Count <= 0) return false;

            for (var i = friendList.Count - 1; i >= 0; i--)
            {
                if (friendList[i].PlayerId.Equals(playerId))
                {
                    return true;
                }
            }

            return false;
        }

        public void RemoveAllGameInvites()
        {
            if (_partyInvites != null)
            {
                _partyInvites.Clear();
            }
        }

        public void RemoveAllFriendRequests()
        {
            if (FriendRequestsFromAuthentication != null)
            {
                FriendRequestsFromAuthentication.Clear();
            }
        }

        /// <summary>
        /// Removes every request from this player, going backward so removals do not skip entries.
        /// </summary>
        public void RemoveAllFriendRequestsFrom(string playerId)
        {
            if (FriendRequestsFromAuthentication != null)
            {
                for (int i = FriendRequestsFromAuthentication.Count - 1; i >= 0; i--)
                {
                    if (FriendRequestsFromAuthentication[i].PlayerId.Equals(playerId))
                    {
                        FriendRequestsFromAuthentication.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Matches any stored invite from this player, expired or not, because no pruning runs
        /// here.
        /// </summary>
        public bool HasGameInviteFrom(string playerId)
        {
            for (var i = _partyInvites.Count - 1; i >= 0; i--)
            {
                if (_partyInvites[i].playerId.Equals(playerId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Goes backward so all invites from the player are removed without skipping.
        /// </summary>
        public void RemoveAllGameInvitesFrom(string playerId)
        {
            for (var i = _partyInvites.Count - 1; i >= 0; i--)
            {
                if (_partyInvites[i].playerId.Equals(playerId))
                {
                    _partyInvites.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Expired invites are pruned first. The returned list is the live internal one.
        /// </summary>
        public List<ReceivePartyInviteResponse> GetPartyInvites()
        {
            RemoveTimedOutPartyInvites();
            return _partyInvites;
        }

        /// <summary>
        /// Overwrites any earlier timestamp, so the one-minute expiry runs from the moment the
        /// invite is added.
        /// </summary>
        internal void AddPartyInvite(ReceivePartyInviteResponse receivePartyInviteResponse)
        {
            receivePartyInviteResponse.ReceivedAtTimestamp = DateTime.UtcNow;
            _partyInvites.Add(receivePartyInviteResponse);
        }

        /// <summary>
        /// An invite received 61 seconds ago is removed, while one received 59 seconds ago stays.
        /// </summary>
        private void RemoveTimedOutPartyInvites()
        {
            var now = DateTime.UtcNow;
            for (int i = _partyInvites.Count - 1; i >= 0; i--)
            {
                if ((now - _partyInvites[i].ReceivedAtTimestamp).TotalMinutes >= 1)
                {
                    _partyInvites.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes one entry by object equality, not by player id.
        /// </summary>
        public void RemovePartyInvite(ReceivePartyInviteResponse invite)
        {
            _partyInvites.Remove(invite);
        }
    }
}
