/*
 * Base type for configuration documents: subclasses override Init for setup and IsValid, which
 * defaults to true.
 */
namespace com.syvefen.fra.config
{
	public abstract class ConfigFile
	{
		protected ConfigFile( ) { }
		
		public virtual void Init( ) { }

		public virtual bool IsValid( )
		{
			return true;
		}
	}
}
