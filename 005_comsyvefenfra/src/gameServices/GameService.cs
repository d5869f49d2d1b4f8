/*
 * Base for platform game services. Subclasses share the two flags behind validity and a stored
 * back-end player id. The Android implementation compares that id with the signed-in id during
 * authentication.
 */
namespace com.syvefen.fra.gameServices {
  using System;

  public abstract class GameService {
    // Variables
    protected bool _invalidated;
    protected bool _successfullyAuthenticated;
    protected string _storedBackEndValue;

    // Abstract Methods
    public abstract void Initiate();
    public abstract void Authenticate(System.Action onSuccessCallback, System.Action onFailureCallback);
    public abstract void UnlockAchievement(String achievementId);
    public abstract void SetAchievementProgression(String achievementId, float progression);
    public abstract void ShowAchievements();
    public abstract void Invalidate();
    public abstract void Logout();
    public abstract bool IsValid();
    public abstract String GetPlayerId();
    public abstract String GetUsername();

    /// <summary>
    /// Read inside the authentication callback, so set it before authenticating for the check to
    /// apply. Null turns the check off.
    /// </summary>
    public void SetStoredBackEndPlayerId(string newId) {
      this._storedBackEndValue = newId;
    }

    public bool IsInvalidated() {
      return this._invalidated;
    }

    public virtual void OnResumed() {}
  }
}
