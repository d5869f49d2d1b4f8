/*
 * Carries a crate type and a string-keyed count map, but Execute has an empty body, so receiving
 * this reply does nothing here.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.scenes;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class GetCrateStatusResponse : Response
	{
		[JsonProperty ("a")] public int CrateType;
		[JsonProperty ("b")] public Dictionary<string, int> CrateItemsOwned;

		public GetCrateStatusResponse ()
		{
			
		}

		public override void Execute ()
		{
		}
	}
}
