/*
 * Asks the server for the status of one crate type, sending the crate number under JSON key "a".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class GetCrateStatusRequest : Request
	{
		[JsonProperty ("a")] public int CrateType;

		public GetCrateStatusRequest (int crateType) : base (FraRequestTypes.Normal.GetCrateStatus)
		{
			CrateType = crateType;
		}
	}
}
