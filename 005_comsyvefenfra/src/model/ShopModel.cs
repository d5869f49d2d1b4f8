/*
 * Empty shop model with only a parameterless constructor and no state.
 */
namespace com.syvefen.fra.model
{
	public class ShopModel
	{
		public ShopModel()
		{

		}
	}
}
