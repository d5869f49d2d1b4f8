/*
 * Immutable triple of party server address, port and party id, fixed at construction.
 */
namespace com.syvefen.fra.model.party
{
	public class PartyServerTarget
	{
		public readonly string address;
		public readonly int port;
		public readonly string partyId;

		public PartyServerTarget(string address, int port, string partyId) {
			this.address = address;
			this.port = port;
			this.partyId = partyId;
		}
	}
}
