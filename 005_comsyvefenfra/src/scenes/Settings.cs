/*
 * A scene type derived from BaseScene with only an empty constructor.
 */
namespace com.syvefen.fra.scenes
{
	public class Settings : BaseScene 
	{
		public Settings()
		{
		}
	}
}
