/*
 * Carries one player's new presence state from JSON, with optional progression and zone values. It
 * also holds the priority table that Friend.CompareTo uses to rank presence states.
 */
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class FriendStateChange
    {
        [JsonProperty(PropertyName = "p")]
        public string PlayerId;

        [JsonProperty(PropertyName = "s")]
        public PlayerState State;

        [JsonProperty(PropertyName = "g")]
        public int? Progression;

        [JsonProperty(PropertyName = "z")]
        public int? Zone;

        /// <summary>
        /// Lower values sort first. Values 2 and 7 to 9 are unused. Offline and any state not
        /// listed get 10, so they sort after all listed states.
        /// </summary>
        public static int GetPlayerStateSortingPriority(PlayerState state)
        {
            switch (state)
            {
                case PlayerState.Arena:
                    return 0;
                case PlayerState.InFriendParty:
                    return 1;
                case PlayerState.Playing:
                    return 3;
                case PlayerState.Shop:
                    return 4;
                case PlayerState.WatchingAd:
                    return 5;
                case PlayerState.Online:
                    return 6;
                default:
                    return 10;
            }
        }

    }
}
