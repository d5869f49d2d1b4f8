/*
 * Maps integer keys to daily challenge entries and serializes the whole map as compact JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class DailyChallenges : Dictionary<int, DailyChallengeInfo>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }
    }
}
