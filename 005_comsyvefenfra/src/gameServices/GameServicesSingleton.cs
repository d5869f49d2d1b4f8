/*
 * Lazily creates one shared holder whose constructor builds and initiates the Android service on
 * every platform. SendTryLoginMessage is the login entry point. On Android it requests a server
 * auth code and posts it to SocialServer as a Google Games login request. On failure it calls the
 * caller's callback once and clears it. On any other platform it returns false without contacting
 * the service.
 */
namespace com.syvefen.fra.gameServices {
  using System;
  using com.syvefen.core.log;
  using com.syvefen.fra.network.message;
  using com.syvefen.fra.network.entrypoint;
  using UnityEngine;
  using Newtonsoft.Json;

  public class GameServicesSingleton {

    private static GameServicesSingleton _instance;

    private Action _onSendTryLoginMessageFailure;

    /** implementation of game center/google play */
    private readonly GameService _gameService;

    private GameServicesSingleton() {
      Loggers.GameServices.Info("Creating Game Services Singleton");
      RuntimePlatform thisDevicePlatform = Application.platform;
      this._gameService = new AndroidGameService();
      this._gameService.Initiate();
    }

    public static GameServicesSingleton Get() {
      if (_instance == null) {
        _instance = new GameServicesSingleton();
      }

      return _instance;
    }

    public GameService Service() {
      return this._gameService;
    }

    private void GotAppleIdentity(String publicKeyUrl, String timestamp, String signature, String salt) {
      var playerId = this._gameService.GetPlayerId();
      SocialServer.Instance.PostSecureRequest(new LoginWithGameCenterRequest(playerId, signature, long.Parse(timestamp), publicKeyUrl, salt));
    }

    private void GotGoogleAuthToken(string token) {
      SocialServer.Instance.PostSecureRequest(new LoginWithGoogleGamesRequest(token));
    }

    /// <summary>
    /// Clearing the callback after calling it keeps a later failure from running a stale callback.
    /// </summary>
    private void DidNotGetGoogleAuthToken() {
      Debug.LogError("Google play: DidNotGetGoogleAuthToken.");
      if (this._onSendTryLoginMessageFailure != null) {
        this._onSendTryLoginMessageFailure();
        this._onSendTryLoginMessageFailure = null;
      }
    }

    private void DidNotGetIdentitySignature() {
      Debug.LogError("Game Center: StartGetIdentitySignature failed.");
      if (this._onSendTryLoginMessageFailure != null) {
        this._onSendTryLoginMessageFailure();
        this._onSendTryLoginMessageFailure = null;
      }
    }

    /// <summary>
    /// True means only that the Android request was started, including when the service was invalid
    /// and the failure callback has already run. Login success is reported later, through the
    /// server request.
    /// </summary>
    public bool SendTryLoginMessage(System.Action onFailureCallback) {
      if (this._gameService == null) {
        return false;
      }

      RuntimePlatform thisDevicePlatform = Application.platform;
      this._onSendTryLoginMessageFailure = onFailureCallback;

      if (thisDevicePlatform == RuntimePlatform.Android) {
        ((AndroidGameService) this._gameService).StartGetServerAuthToken(GotGoogleAuthToken, DidNotGetGoogleAuthToken);
        return true;
      }
      if (thisDevicePlatform == RuntimePlatform.IPhonePlayer) {
        return false;
      }

      return false;
    }
  }
}
