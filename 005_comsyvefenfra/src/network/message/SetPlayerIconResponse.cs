/*
 * An empty response to SetPlayerIcon that adds no fields and no Execute override.
 */
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message
{
	public class SetPlayerIconResponse : Response
	{
		public SetPlayerIconResponse() : base()
		{
			//  De-serialised
		}
	}
}
