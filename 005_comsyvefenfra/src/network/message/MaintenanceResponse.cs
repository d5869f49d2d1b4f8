/*
 * Shows the maintenance screen. The server's message and remaining seconds are written to static
 * fields on MaintenanceScene before the scene load starts, so the values are already set when the
 * load begins.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class MaintenanceResponse : Response
	{
		[JsonProperty("a")] public string message;
		[JsonProperty("b")] public long secondsRemaining;

		public MaintenanceResponse()
		{
		}

		public override void Execute()
		{
            MaintenanceScene.textFromServers = message;
            MaintenanceScene.timeFromServers = secondsRemaining;
			ChangeScene.LoadScene (ChangeScene.LoadableScene.maintenance, false);
		}
	}
}
