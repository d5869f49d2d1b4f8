using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    /// <summary>
    /// Consecutive-login claim state stored as JSON under the key "c".
    /// </summary>
    public class ConsecutiveLogin
    {
        [JsonProperty(PropertyName = "c")]
        public int Claimed;

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

    }
}
