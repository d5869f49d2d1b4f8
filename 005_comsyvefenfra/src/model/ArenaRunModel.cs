/*
 * Tracks the wins and losses of one arena run; the private counters are still serialized, under
 * keys w and l, because of their JsonProperty attributes.
 */
using com.syvefen.fra.config;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class ArenaRunModel
    {
        [JsonProperty("w")]
        private int _wins;
        [JsonProperty("l")]
        private int _losses;

        public void IncrementWins(int increment = 1)
        {
            _wins += increment;
        }

        public void IncrementLosses(int increment = 1)
        {
            _losses += increment;
        }

        /// <summary>
        /// Overwrites both counters rather than adding to them, unlike the Increment methods.
        /// </summary>
        public void SetWinsAndLosses(int wins, int losses)
        {
            _wins = wins;
            _losses = losses;
        }

        public int GetWins()
        {
            return _wins;
        }

        public int GetLosses()
        {
            return _losses;
        }

        /// <summary>
        /// A run ends at 12 wins or 3 losses, whichever comes first: 11 wins and 2 losses still has
        /// races, while 5 wins and 3 losses does not.
        /// </summary>
        public bool HasRemainingRaces()
        {
            // Cap wins to at most 12 wins in case of client-server difference
            return _wins < 12 && _losses < 3;
        }
    }

}
