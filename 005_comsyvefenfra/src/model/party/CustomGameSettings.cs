/*
 * Custom-match options: bots off, no map chosen (-1), power-ups allowed.
 */
namespace com.syvefen.fra.model.party
{
	public class CustomGameSettings
	{
		public bool BotsEnabled = false;
		public int CustomMapId = -1;
		public bool AllowPowerUps = true;

		public CustomGameSettings() {
		}
	}
}
