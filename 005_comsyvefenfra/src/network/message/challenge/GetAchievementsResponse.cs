/*
 * Applies the server's achievement list. Execute replaces the stored achievement map, runs the
 * completion check that updates the game service, and then opens the service's achievements view
 * when the platform service is valid.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class GetAchievementsResponse : Response
    {
        [JsonProperty("a")]
        public AchievementMap Achievements;
        
        public GetAchievementsResponse() : base()
        {
            //  De-serialised
        }

        public override void Execute()
        {
            Loggers.System.Debug("Got achievements {0}", Achievements);
            Storage.Instance.AchievementState.Achievements = Achievements;
            // This runs after the map is replaced, so the check sees the server's data rather than
            // the previous map.
            Storage.Instance.AchievementState.CheckForCompletedAchievementsAndUpdateGameServices();

            GameService gameService = GameServicesSingleton.Get().Service();
            bool gameServiceValid = gameService.IsValid();
            // With an invalid service the achievements are still stored, but no view is opened.
            if (gameServiceValid)
            {
                //  This is needed to show Achievement window for Android
                //  Set it here as this fires slightly later than iOS version
                Storage.Instance.PlayerAccount.CurrentlyWatchingAchievements = true;
                gameService.ShowAchievements();
            }
        }
    }
}
