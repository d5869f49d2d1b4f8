/*
 * Holds one shared PartyNetworkingSerializer used to encode party-server messages.
 */
namespace com.syvefen.fra.network.partyserver
{
	public class PartySerializer
	{
		public static readonly PartyNetworkingSerializer Instance = new PartyNetworkingSerializer();
	}
}
