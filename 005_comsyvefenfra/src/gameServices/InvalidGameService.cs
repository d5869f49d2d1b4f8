/*
 * A GameService that does nothing. It logs calls, is never valid, returns empty names and ids, and
 * answers Authenticate with the failure callback, so callers take their sign-in failure path.
 */
namespace com.syvefen.fra.gameServices {
  using System;

  public class InvalidGameService : GameService {

      public override void Initiate() {
      com.syvefen.core.log.Loggers.GameServices.Info("Invalid Game Service: Initiate()");
      }

      /// <summary>
      /// The failure callback runs synchronously, before this method returns.
      /// </summary>
      public override void Authenticate(Action onSuccessCallback, Action onFailureCallback) {
      com.syvefen.core.log.Loggers.GameServices.Info("Invalid Game Service: Authenticate(), call failure callback");
      if (onFailureCallback != null) {
        onFailureCallback();
      }
      }

      public override void UnlockAchievement(String achievementId) {
      com.syvefen.core.log.Loggers.GameServices.Info("Invalid Game Service: UnlockAchievement(int achievementId)");
      }

      public override void SetAchievementProgression(String achievementId, float progression) {
      com.syvefen.core.log.Loggers.GameServices.Info("Invalid Game Service: SetAchievementProgression(int achievementId, float progression)");
      }

      public override void ShowAchievements() {
      com.syvefen.core.log.Loggers.GameServices.Info("Invalid Game Service: ShowAchievements()");
      }

      /// <summary>
      /// Does not set _invalidated, so IsInvalidated stays false even though IsValid is always
      /// false.
      /// </summary>
      public override void Invalidate() {
      com.syvefen.core.log.Loggers.GameServices.Info("Invalid Game Service: Invalidate()");
      }

      public override void Logout() {
      this.Invalidate();
      }
      
      public override String GetUsername() {
      return string.Empty;
      }
      
      public override String GetPlayerId() {
      return string.Empty;
      }
      
      public override bool IsValid() {
      return false;
      }
  }
}
