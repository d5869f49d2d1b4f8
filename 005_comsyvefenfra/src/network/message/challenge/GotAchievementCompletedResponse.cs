/*
 * Handles a server notice that an achievement was completed. For AchievementType 1, Execute
 * records an icon for that achievement and layer, and shows a player icon notification when a main
 * menu instance exists. Other types are logged as errors.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
	public class GotAchievementCompletedResponse : Response
	{
		[JsonProperty("i")]
		public int AchievementId;

		[JsonProperty("t")]
		public int AchievementType;

		[JsonProperty("s")]
		public int LayerIndex;
		
		public GotAchievementCompletedResponse() : base()
		{
			//  De-serialised
		}

		public override void Execute()
		{
			if (AchievementType == 1)
			{
				// Only positive indexes shift down: 3 becomes 2, while 0 stays 0 rather than
				// becoming -1.
				if(LayerIndex > 0)
				{
					LayerIndex--; //server index is off by one.
				}

				Storage.Instance.PlayerAccount.AddManuallyAddedIconForAchievement(AchievementId, LayerIndex);
					
				scenes.MainMenu mainMenu = scenes.MainMenu.Instance();
				// When Instance returns null, the notification is skipped, but the icon has
				// already been recorded.
				if (mainMenu != null)
				{
					mainMenu.CreatePlayerIconNotification();
				}
				
				Loggers.NetworkSocial.Debug("Got Achievement Completed {0}", AchievementId);
			}
			else
			{
				Loggers.NetworkSocial.Error("Got invalid AchievementType {0} in GotAchievementCompletedResponse", AchievementType);
			}
		}
	}
}
