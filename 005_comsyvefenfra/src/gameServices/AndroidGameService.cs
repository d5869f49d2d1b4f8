/*
 * Connects the game to Google Play Games for sign-in, achievements, player info and server auth
 * codes. Validity rests on two flags inherited from GameService. A successful sign-in sets the
 * authenticated flag. Invalidate, an id mismatch with the stored back-end id, or a lost session on
 * resume sets the invalidated flag. Most calls check IsValid first and only log an error when
 * invalid. Server auth code requests store the caller's callbacks in fields so that
 * OnGotServerAuthToken can report back to them.
 */
namespace com.syvefen.fra.gameServices {
  using System;
  using UnityEngine.SocialPlatforms;
  using UnityEngine;
  using com.syvefen.core.log;
  using GooglePlayGames;

  public class AndroidGameService : GameService {

    /// <summary>
    /// Set on a successful sign-in and cleared on a failed one. GetUsername and GetPlayerId read it
    /// only while IsValid holds.
    /// </summary>
    private PlayGamesLocalUser _localPlayer;

    /// <summary>
    /// Each request overwrites these, so only the latest caller hears the result. They are not
    /// cleared after use.
    /// </summary>
    private Action<string> _onGetServerAuthTokenSuccess;
    private Action _onGetServerAuthTokenFailure;

    public override void Initiate() {
      Loggers.GameServices.Info("Google Play Games: Initiate()");
      PlayGamesPlatform.DebugLogEnabled = false;
      PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// On success, a stored back-end id that differs from the signed-in id invalidates the service,
    /// yet the success callback still runs. IsValid is then false. A null stored id skips this
    /// check.
    /// </summary>
    public override void Authenticate(Action onSuccessCallback, Action onFailureCallback) {
      Social.localUser.Authenticate(success => {
        Loggers.GameServices.Info($"Google Play Games: Authenticate(), success: {success}");
        if (success) {
          this._localPlayer = (PlayGamesLocalUser) Social.localUser;
          if (this._storedBackEndValue != null && !this._storedBackEndValue.Equals(this._localPlayer.id)) {
            Loggers.GameServices.Info(
                $"Google Play Games: Back End id {this._storedBackEndValue} does not match local: {this._localPlayer.id}");
            this.Invalidate();
          }
          this._successfullyAuthenticated = true;
          if (onSuccessCallback != null) {
            onSuccessCallback();
          }
        } else {
          this._localPlayer = null;
          this._successfullyAuthenticated = false;
          if (onFailureCallback != null) {
            onFailureCallback();
          }
        }
      });
    }

    public override void UnlockAchievement(String achievementId) {
      if (this.IsValid()) {
        PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0, success => {
          Loggers.GameServices.Info($"Google Play Games: UnlockAchievement({achievementId}), success: {success}");
        });
      } else {
        Loggers.GameServices.Error("Google Play Games: Tried UnlockAchievement while invalid");
      }
    }

    public override void SetAchievementProgression(String achievementId, float progression) {
      if (this.IsValid()) {
        // The game passes a 0–1 fraction, and the platform gets a percentage: 0.25 is reported as
        // 25.
        PlayGamesPlatform.Instance.ReportProgress(achievementId, (progression * 100.0f), success => {
          Loggers.GameServices.Info($"Google Play Games: SetProgression({achievementId}), value: {progression * 100.0f}");
        });
      } else {
        Loggers.GameServices.Error("Google Play Games: Tried SetAchievementProgression while invalid");
      }
    }

    public override void ShowAchievements() {
      Loggers.GameServices.Info("Google Play Games: ShowAchievements()");
      if (this.IsValid()) {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
      } else {
        Loggers.GameServices.Error("Google Play Games: Tried ShowAchievements while invalid");
      }
    }

    /// <summary>
    /// Only sets the flag. The authenticated flag and _localPlayer keep their values. Authenticate
    /// never clears this flag, so IsValid stays false until GetServerAuthTokenWhenInvalid succeeds.
    /// </summary>
    public override void Invalidate() {
      Loggers.GameServices.Info("Google Play Games: Invalidate()");
      this._invalidated = true;
    }

    public override void Logout() {
      if (this.IsValid()) {
        PlayGamesPlatform.Instance.SignOut();
        this.Invalidate();
      }
    }

    public override String GetUsername() {
      if (this.IsValid()) {
        return this._localPlayer.userName;
      }

      Loggers.GameServices.Error("Google Play Games: Tried Getting Username while invalid");

      return string.Empty;
    }

    public override String GetPlayerId() {
      if (this.IsValid()) {
        return this._localPlayer.id;
      }

      Loggers.GameServices.Error("Google Play Games: Tried Getting GetPlayerId while invalid");

      return string.Empty;
    }

    public override bool IsValid() {
      return this._successfullyAuthenticated && !this._invalidated;
    }

    /// <summary>
    /// Signs in again. On success it clears the invalidated flag, which makes the service valid
    /// again, and then requests a server auth code that arrives in OnGotServerAuthToken.
    /// </summary>
    public void GetServerAuthTokenWhenInvalid(Action<String> onGetServerAuthTokenSuccess, Action onGetServerAuthTokenFailure) {
      Social.localUser.Authenticate(success => {
        Loggers.GameServices.Info($"Google Play Games: Authenticate(), success: {success}");
        if (success) {
          this._localPlayer = (PlayGamesLocalUser) Social.localUser;
          this._invalidated = false;
          this._successfullyAuthenticated = true;
          this._onGetServerAuthTokenSuccess = onGetServerAuthTokenSuccess;
          this._onGetServerAuthTokenFailure = onGetServerAuthTokenFailure;
          PlayGamesPlatform.Instance.GetServerAuthCode(OnGotServerAuthToken);
        } else {
          this._localPlayer = null;
          this._successfullyAuthenticated = false;
        }
      });
    }

    /// <summary>
    /// When invalid, the failure callback runs at once, before this method returns.
    /// </summary>
    public void StartGetServerAuthToken(Action<String> onGetServerAuthTokenSuccess, Action onGetServerAuthTokenFailure) {
      if (this.IsValid()) {
        this._onGetServerAuthTokenSuccess = onGetServerAuthTokenSuccess;
        this._onGetServerAuthTokenFailure = onGetServerAuthTokenFailure;
        PlayGamesPlatform.Instance.GetServerAuthCode(OnGotServerAuthToken);
      } else {
        Loggers.GameServices.Error("Google Play Games: Tried Getting ServerAuthToken while invalid");
        if (onGetServerAuthTokenFailure != null) {
          onGetServerAuthTokenFailure();
        }
      }
    }

    /// <summary>
    /// Invalidates if either the plugin or Social.localUser no longer reports the user as signed
    /// in.
    /// </summary>
    public override void OnResumed() {
      if (IsValid()) {
        if (!PlayGamesPlatform.Instance.IsAuthenticated() || !Social.localUser.authenticated) {
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Both Success and SuccessCached count as success. Any other status, or an invalid service,
    /// goes to the stored failure callback.
    /// </summary>
    private void OnGotServerAuthToken(GooglePlayGames.BasicApi.CommonStatusCodes statusCode, String token) {
      if (this.IsValid()) {
        Loggers.GameServices.Info($"Google Play Games: Got ServerAuthToken, status code: {statusCode}");
 
        if (statusCode == GooglePlayGames.BasicApi.CommonStatusCodes.Success || 
            statusCode == GooglePlayGames.BasicApi.CommonStatusCodes.SuccessCached) {
          Loggers.GameServices.Info("Google Play Games: Got Server Auth Token");
          if (_onGetServerAuthTokenSuccess != null) {
            _onGetServerAuthTokenSuccess(token);
          }
        } else {
          if (_onGetServerAuthTokenFailure != null) {
            _onGetServerAuthTokenFailure();
          }
        }
      } else {
        Loggers.GameServices.Error("Google Play Games: Got ServerAuthToken while invalid");

        if (_onGetServerAuthTokenFailure != null) {
          _onGetServerAuthTokenFailure();
        }
      }
    }

    /// <summary>
    /// GetUsername and GetPlayerId log errors when invalid, so formatting an invalid service writes
    /// two error lines.
    /// </summary>
    public override String ToString() {
      return string.Format("Google Play Games Status: Username {0}, PlayerId {1}, Authenticated: {2}, Invalidated {3}", this.GetUsername(), this.GetPlayerId(), this._successfullyAuthenticated, this._invalidated);
    }
  }
}
