/*
 * Models received gifts with JSON-mapped ids, and a container that counts gifts left to give and
 * keeps the received ones. Gifts are found and removed by their string Id.
 */
using System.Collections.Generic;
using
    Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class GiftModel
    {
        [JsonProperty(PropertyName = "_id")]
        public string Id;
        [JsonProperty(PropertyName = "i")]
        public int GiftId;
        [JsonProperty(PropertyName = "f")]
        public string FriendId;
        [JsonProperty(PropertyName = "v")]
        public string FriendUsername;
        /// <summary>
        /// A local flag with no explicit JSON key, set false for new gifts.
        /// </summary>
        public bool RequestedToClaim = false;
    }

    public class GiftContainer
    {
        public int GiftsToGive;
        public List<GiftModel> GiftsReceived = new List<GiftModel>();

        /// <summary>
        /// Searches from the end, so with duplicate ids the last one is returned. Returns null when
        /// there is no match.
        /// </summary>
        public GiftModel GetGiftWithId(string id)
        {
            for (var i = GiftsReceived.Count - 1; i >= 0; i--)
            {
                if (GiftsReceived[i].Id == id)
                {
                    return GiftsReceived[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Every gift with this id is removed, going backward so removals do not skip entries.
        /// </summary>
        public void RemoveGiftWithId(string id)
        {
            for (var i = GiftsReceived.Count - 1; i >= 0; i--)
            {
                if (GiftsReceived[i].Id == id)
                {
                    GiftsReceived.RemoveAt(i);
                }
            }
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

    }
}
