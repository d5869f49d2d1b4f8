/*
 * Configures and drives the shared SocialServer connection from a scene component. Awake sets its
 * target address, POST URL, port and HTTP socket, Initialize opens the connection, and Update
 * pumps the server each frame. OnApplicationPause closes the connection on pause unless a
 * purchase, video, achievements view or social share is in progress, and reconnects on resume if
 * needed. Pause handling beyond notifications waits until Initialize has run.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.socket;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.notifications;
using System.Collections;
using UnityEngine;

namespace com.syvefen.fra.globals
{
    public class SocialServerModule : MonoBehaviour
    {
        private string ENTRYPOINT_ADDRESS = "entrypointprod.example";
        private const int ENTRYPOINT_PORT = 6689;
        
        [SerializeField]
        private bool _overrideEntryPointAddress;

        [SerializeField]
        private string _overriddenAddress = string.Empty;

        /// <summary>
        /// Set by Initialize; until then pause events only reach Notifications.
        /// </summary>
        private bool _initialized = false;

        public void Awake()
        {
            var serverInstance = SocialServer.Instance;
            serverInstance.TargetAddress = ENTRYPOINT_ADDRESS;
            serverInstance.TargetPOSTAddress = "https://" + ENTRYPOINT_ADDRESS + ":6389";
            if (_overrideEntryPointAddress)
            {
                serverInstance.TargetAddress = _overriddenAddress;
                serverInstance.TargetPOSTAddress = "https://" + _overriddenAddress + ":6389";
            }
            
            // The HTTP socket component is taken from this same GameObject.
            serverInstance.SetHTTPComponentReference(gameObject.GetComponent<DirtyHTTPSocket>());
            serverInstance.TargetPort = ENTRYPOINT_PORT;
        }

        public void Initialize()
        {
            SocialServer.Instance.Connect();

            _initialized = true;
        }
        
        public void Update()
        {
            SocialServer.Instance.Update();
        }

        void OnApplicationPause(bool applicationIsPaused)
        {
            // Notifications receive every pause change, even before Initialize.
            Notifications.OnApplicationPause(applicationIsPaused);

            if (!_initialized)
            {
                return;
            }

            SocialServer.Instance.SetShouldReconnect(!applicationIsPaused); // Turn reconnection on/off in the socket in case we decided to disconnect ourselves

            if (applicationIsPaused)
            {
                // Close connection on pause when we are not showing any ads.
                if (!Storage.Instance.PlayerAccount.CurrentlyDoingIAP && 
                    !Storage.Instance.PlayerAccount.CurrentlyWatchingVideo && 
                    !Storage.Instance.PlayerAccount.CurrentlyWatchingAchievements && 
                    !Storage.Instance.PlayerAccount.CurrentlySharingSocialMedia)
                {
                    Loggers.NetworkSocial.Debug("Closing connection on pause.");
                    SocialServer.Instance.Disconnect();
                }
                else
                {
                    Loggers.NetworkSocial.Debug("Not closing connection on pause. Watching ad or doing IAP.");
                }
            }
            else
            {
                if (!SocialServer.Instance.IsConnected())
                {
                    Loggers.NetworkSocial.Debug("App unpaused and not connected. Starting connection.");
                    EntryPointSocket.ResetDisconnectionWaitTimer();
                    SocialServer.Instance.Connect();
                }
                else
                {
                    Loggers.NetworkSocial.Debug("App unpaused but already connected.");
                }

                // Check if we're logged in and if we need to pull more player info
                if (GameServicesSingleton.Get().Service().IsValid())
                {
                    GameServicesSingleton.Get().Service().OnResumed();
                }
                // Only the achievements and sharing flags are cleared here; the purchase and video
                // flags are left as they are.
                StartCoroutine(ClearOutOfAppFlagsAtEndOfFrame());
            }
        }

        /*
         * Clear out of app flags at the end of the frame so this change will apply on the next frame.
         */
        private IEnumerator ClearOutOfAppFlagsAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            if (Storage.Instance.PlayerAccount.CurrentlyWatchingAchievements)
            {
                Storage.Instance.PlayerAccount.CurrentlyWatchingAchievements = false;
            }
            if (Storage.Instance.PlayerAccount.CurrentlySharingSocialMedia)
            {
                Storage.Instance.PlayerAccount.CurrentlySharingSocialMedia = false;
            }
        }

        void OnApplicationQuit()
        {
        }
    }
}
