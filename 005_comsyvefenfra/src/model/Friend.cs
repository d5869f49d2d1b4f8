/*
 * Represents a friend or clan member with JSON-mapped profile fields and a local, unserialized
 * presence state. CompareTo orders friends for lists by the state priority in FriendStateChange,
 * then by last-online time and name. Supporter checks treat ClanSupporter as seconds left at the
 * moment the player account's LastClanMemberUpdate was recorded. They subtract the time elapsed
 * since then.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.model
{
    public class Friend : IComparable<Friend>
    {
        [JsonProperty(PropertyName = "p")]
        public string PlayerId;

        [JsonProperty(PropertyName = "n")]
        public string Username;

        [JsonProperty(PropertyName = "t")]
        public int UsernameCode;

        [JsonProperty(PropertyName = "i")]
        public int Picture;

        [JsonProperty(PropertyName = "u")]
        public bool Pushable;

        [JsonProperty(PropertyName = "f")]
        public long FacebookId;

        [JsonProperty(PropertyName = "l")]
        public long LastOnline;

        [JsonProperty(PropertyName = "fm")]
        public ClanState ClanState;

        [JsonProperty(PropertyName = "gj")]
        public long? ClanSupporter;


        /// <summary>
        /// Not mapped to a JSON key; it starts as Offline and is updated from state changes.
        /// </summary>
        public PlayerState State = PlayerState.Offline;

        /// <summary>
        /// Friends in different states are ordered by sorting priority, lower first, so Arena (0)
        /// comes before Online (6). Offline friends are ordered by LastOnline ascending, then by
        /// Username. Every other shared state goes straight to the name. Equal names fall back to
        /// UsernameCode.
        /// </summary>
        public int CompareTo(Friend other)
        {
            if (State == other.State)
            {
                if (State == PlayerState.Offline)
                {
                    if (LastOnline != other.LastOnline)
                    {
                        return LastOnline.CompareTo(other.LastOnline);
                    }

                    return Username.Equals(other.Username) ? UsernameCode.CompareTo(other.UsernameCode) : Username.CompareTo(other.Username);

                }
                else
                {
                    return Username.Equals(other.Username) ? UsernameCode.CompareTo(other.UsernameCode) : Username.CompareTo(other.Username);
                }

            }

            return FriendStateChange.GetPlayerStateSortingPriority(State).CompareTo(FriendStateChange.GetPlayerStateSortingPriority(other.State));
        }

        public bool IsSupporter()
        {
            // Elapsed time is counted from the account's last clan member update, not from when
            // this object was created.
            return IsSupporter((long) (DateTime.UtcNow - Storage.Instance.PlayerAccount.LastClanMemberUpdate).TotalSeconds);
        }

        /// <summary>
        /// A null value means not a supporter. With ClanSupporter 100 and 40 seconds elapsed, this
        /// returns true; at 100 seconds elapsed it returns false.
        /// </summary>
        public bool IsSupporter(long secondsPassedSinceSupporterStateWasReceived)
        {
            return ClanSupporter != null && (ClanSupporter > secondsPassedSinceSupporterStateWasReceived);
        }

        public long GetSupporterSecondsLeft()
        {
            return GetSupporterSecondsLeft((long) (DateTime.UtcNow - Storage.Instance.PlayerAccount.LastClanMemberUpdate).TotalSeconds);
        }
        
        public long GetSupporterSecondsLeft(long secondsPassedSinceSupporterStateWasReceived)
        {
            // Clamped between 0 and the stored value. With 100 stored and 40 elapsed the result is
            // 60, and with 150 elapsed it is 0.
            return ClanSupporter == null ? 0 : (long) Mathf.Clamp(((long) ClanSupporter) - secondsPassedSinceSupporterStateWasReceived, 0, (long) ClanSupporter);
        }

        /// <summary>
        /// Stores three days as 259200 seconds. The parameterless checks measure elapsed time from
        /// LastClanMemberUpdate, so the three days count from that update.
        /// </summary>
        public void SetNowIsSupporter()
        {
            const long threeDays = 3 * 24 * 60 * 60;
            ClanSupporter = threeDays;
        }

        /// <summary>
        /// States other than Online and Offline, such as Playing or Shop, all map to yellow.
        /// </summary>
        public Color GetOnlineStateColor()
        {
            switch (State)
            {
                case PlayerState.Online:
                    return Color.green;
                case PlayerState.Offline:
                    return Color.grey;
                default:
                    return Color.yellow;
            }
        }
    }
}
