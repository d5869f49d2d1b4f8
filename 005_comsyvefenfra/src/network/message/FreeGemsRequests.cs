/*
 * Holds the earn-currency messages: a status request with no fields, a response that stores the
 * server's list of already-claimed ids on the account, and a claim request that sends one id under
 * key "a".
 */
using Newtonsoft.Json;
using com.syvefen.fra.network.entrypoint;
using System.Collections.Generic;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message
{
    public class GetEarnCurrencyStatusRequest : com.syvefen.core.network.json.Request
    {
        public GetEarnCurrencyStatusRequest() : base(FraRequestTypes.Normal.GetEarnCoinsStatus)
        {

        }
    }

    public class GetEarnCurrencyStatusResponse : com.syvefen.core.network.json.Response
    {

        [JsonProperty("a")]
        public List<int> CurrentlyClaimedIds;

        public override void Execute()
        {
            // The base handler runs first. A null list then leaves the account's FreeGemsComplete
            // as it was instead of clearing it.
            base.Execute();
            if (CurrentlyClaimedIds != null) {
                Storage.Instance.PlayerAccount.FreeGemsComplete = CurrentlyClaimedIds;
            }           
        }
        
    }

    public class ClaimEarnCurrencyRequest : com.syvefen.core.network.json.Request
    {
        [JsonProperty("a")]
        public int Id;

        public ClaimEarnCurrencyRequest(int id) : base(FraRequestTypes.Normal.ClaimEarnCoins)
        {
            this.Id = id;
        }
    }

}
