/*
 * Keeps one client link to an entry-point server, using a TCP-style EntryPointSocket for normal
 * traffic and an HTTP socket for secure POSTs. Connect opens the socket. When it reports success,
 * ConnectionCallback sets a flag, and the next Update sends the authentication packet. While
 * connected, Update drains incoming messages, parses them through FraRequestMaps.Normal, runs
 * them, and notifies every BaseScene. Once Authenticated is true, Update also sends the queued
 * backlog and keep-alive heartbeats. On disconnect, Update cleans up once and reconnects after
 * EntryPointSocket allows it. SetHTTPComponentReference must be called before PostSecureRequest.
 */
using System.Collections.Generic;
using UnityEngine;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.core.network.socket;
using System;
using com.syvefen.fra.network.message;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.network.entrypoint
{
    /// <summary>
    /// Lazy singleton reached through Instance. Because the constructor is private, Instance is the
    /// only way to get an object.
    /// </summary>
    public class SocialServer
    {
        private static SocialServer _instance;

        public string TargetAddress;
        public int TargetPort;
        public string TargetPOSTAddress;

        /// <summary>
        /// Replaced with a new socket on every Connect. A null value means Connect has not yet run.
        /// </summary>
        private EntryPointSocket _socialServerSocket;
        private DirtyHTTPSocket _socialServerSecureSocket;

        /// <summary>
        /// Starts true, so a dropped connection is retried unless SetShouldReconnect(false) is
        /// called.
        /// </summary>
        private bool _shouldReconnect = true;
        /// <summary>
        /// Controls both backlog flushing and SendString. This class only clears it, in
        /// DisconnectCleanup.
        /// </summary>
        public bool Authenticated;
        /// <summary>
        /// Set by the connection callback and handled on the next Update. The authentication send
        /// therefore happens inside Update, not inside the socket's event.
        /// </summary>
        private bool _sendAuthenticationMessageOnNextUpdate = false;

        /// <summary>
        /// Stops the disconnect cleanup from running on every Update while the socket stays
        /// disconnected. It is reset just before a reconnect attempt.
        /// </summary>
        private bool _disconnectHasBeenCalled;

        /// <summary>
        /// Serialized requests waiting for an authenticated connection. Guarded by backlogLock for
        /// both the add and the flush.
        /// </summary>
        private List<string> backlog;
        private System.Object backlogLock;

        /// <summary>
        /// Method-group delegates over the shared tables. Socket messages are always parsed with
        /// Normal, and POST replies with Secure.
        /// </summary>
        Func<string, Response> normalParseFunction = FraRequestMaps.Normal.Parse;
        Func<string, Response> secureParseFunction = FraRequestMaps.Secure.Parse;

        /// <summary>
        /// Starts as Online, so a first request to report Online is skipped.
        /// </summary>
        private PlayerState _lastReportedState = PlayerState.Online;

        private SocialServer()
        {
            backlog = new List<string>();
            backlogLock = new System.Object();
        }

        public static SocialServer Instance
        {
            get
            {
                // A check without a lock. The first access creates the instance, and later
                // accesses reuse it.
                if (_instance == null)
                {
                    _instance = new SocialServer();
                }
                return _instance;
            }
        }

        public void SetHTTPComponentReference(DirtyHTTPSocket secureSocket)
        {
            _socialServerSecureSocket = secureSocket;
        }

        public void Update()
        {
            if (_socialServerSocket != null)
            {
                if (_socialServerSocket.IsConnected())
                {
                    FlushIncomingMessageQueue();

                    // Requests sit in the backlog until authentication succeeds, even though the
                    // socket is already connected.
                    if (Authenticated)
                        FlushOutgoingMessageQueue();

                    if (_socialServerSocket.ShouldSendKeepAlivePing())
                    {
                        Loggers.NetworkSocial.Trace("Sending keep alive ping");
                        SendRequest (new HeartbeatRequest());
                    }
                }


                // Checked outside the IsConnected block. The authentication packet goes out on the
                // first Update after the success event, whatever IsConnected reports at that
                // moment.
                if (_sendAuthenticationMessageOnNextUpdate)
                {
                    _sendAuthenticationMessageOnNextUpdate = false;
                    SendAuthentication();
                }

                if (_socialServerSocket.IsDisconnected())
                {
                    // The queue is drained before cleanup, so messages that arrived before the
                    // drop are still handled while the pre-drop state is in place.
                    if (!_disconnectHasBeenCalled)
                    {
                        _disconnectHasBeenCalled = true;
                        FlushIncomingMessageQueue();
                        DisconnectCleanup();
                    }

                    // Clearing the flag before Connect lets the next disconnect on the new socket
                    // run cleanup again.
                    if (_shouldReconnect && EntryPointSocket.BeenDisconnectedLongEnough())
                    {
                        _disconnectHasBeenCalled = false;
                        Connect();
                    }
                }

                _socialServerSocket.CheckInitialConnectionTimeout();
            }
        }

        private void FlushOutgoingMessageQueue()
        {
            lock (backlogLock)
            {
                // The backlog is walked from its first entry to its last, so requests go out
                // in the order they were queued. The list is cleared once all have been sent.
                for (int i = 0; i < backlog.Count; ++i)
                {
                    SendString(backlog[i]);
                }
                // Clearing while still holding the lock means a string queued by another thread is
                // added after the clear and goes out on a later flush.
                backlog.Clear();
            }
        }

        private void FlushIncomingMessageQueue()
        {
            while (_socialServerSocket.HasMessageInQueue())
            {
                byte[] msg = _socialServerSocket.RemoveNextMessageInQueue();
                // Null entries taken from the queue are skipped without logging.
                if (msg != null)
                {
                    string str = Serialize.ParseString(msg).Trim();
                    Loggers.NetworkSocial.Trace("EP:N R: {0}", str);

                    HandleNormalResponse(str);
                }
            }
        }

        private void HandleNormalResponse(string responseString)
        {
            Response response = normalParseFunction(responseString);

            if (response.Success())
            {
                Loggers.NetworkSocial.Debug("EP:N R: {0}", response.GetType());
                response.Execute();
            }
            else
            {
                Loggers.NetworkSocial.Warn("EP:N R: {0}, ErrorCode: {1}", response.GetType(), response.ErrorCode);
                response.ExecuteFailed();
            }
            // Scenes are notified after Execute or ExecuteFailed, so they see the response only
            // after its own handling has run.
            CallNetworkCallbacks(response);
        }

        private void HandleSecureResponse(string responseString)
        {
            Response response = secureParseFunction(responseString);

            if (response.Success())
            {
                Loggers.NetworkSocial.Debug("EP:S R: {0}", response.GetType());
                response.Execute();
            }
            else
            {
                Loggers.NetworkSocial.Warn("EP:S R: {0}, ErrodCode: {1}", response.GetType(), response.ErrorCode);
                response.ExecuteFailed();
            }
            CallNetworkCallbacks(response);
        }

        private void CallNetworkCallbacks(Response response)
        {
            // Count is read on each pass, so a scene added to or removed from the list during a
            // callback changes how many scenes are visited.
            for (int i = 0; i < BaseScene.Scenes.Count; i++)
            {
                BaseScene scene = BaseScene.Scenes[i];
                if (response.Success())
                {
                    scene.SuccessCallback(response);
                }
                else
                {
                    scene.ErrorCallback(response);
                }
            }
        }

        public void Connect()
        {
            if (_socialServerSocket != null)
            {
                // The old socket's listeners are cleared before it disconnects, and a new socket
                // is always created. This covers a Connect called while already connected.
                _socialServerSocket.ClearActionListeners();
                _socialServerSocket.Disconnect();
            }

            _socialServerSocket = new EntryPointSocket(TargetAddress, TargetPort);

            _socialServerSocket.SetShouldSendKeepAlivePing(true);
            _socialServerSocket.OnConnectionSuccess += ConnectionCallback;
            _socialServerSocket.Connect();
        }

        public void Disconnect()
        {
            if (_socialServerSocket != null)
            {
                _socialServerSocket.Disconnect();
            }
        }

        public bool IsConnected()
        {
            return _socialServerSocket != null && _socialServerSocket.IsConnected();
        }

        private void ConnectionCallback()
        {
            _sendAuthenticationMessageOnNextUpdate = true;
        }

        private void DisconnectCleanup()
        {
            Authenticated = false;
            Loggers.NetworkSocial.Debug("SocialServer Disconnect cleanup");
        }

        public void PostSecureRequest(Request request)
        {
            string finalStr = request.Serialize();
            Loggers.NetworkSocial.Debug("WWW W: " + request.GetType());
            PostString(finalStr);
        }

        private void PostString(string messagePayload)
        {
            // Requires SetHTTPComponentReference to have run, and does not depend on the socket
            // connection or Authenticated. The reply is handed to HandleSecureResponse.
            _socialServerSecureSocket.POST(this.TargetPOSTAddress, messagePayload, HandleSecureResponse);
        }

        public void QueueRequest(Request request)
        {
            string finalStr = request.Serialize();
            QueueString(finalStr);
        }

        private void QueueString(string message)
        {
            lock (backlogLock)
            {
                backlog.Add(message);
            }
        }

        public void SendRequest(Request request)
        {
            string finalStr = request.Serialize();
            SendString(finalStr);
        }

        private void SendString(string message)
        {
            if (_socialServerSocket == null)
            {
                Loggers.NetworkSocial.Warn("Trying to send message to entrypoint while social socket is null, msg: {0}", message);
            }
            else if (_socialServerSocket.IsConnected() && Authenticated)
            {
                // Only this branch sends. With no socket, or when not both connected and
                // authenticated, the message is logged and dropped, not queued.
                Loggers.NetworkSocial.Trace("EP:N W: {0}", message);
                _socialServerSocket.SendData(message);
            }
            else
            {
                Loggers.NetworkSocial.Warn("Trying to send message to entrypoint while not connected & authenticated, msg: {0}, Conn: {1}, Auth:{2}", message, _socialServerSocket.IsConnected(), Authenticated);
            }
        }

        private void SendAuthentication()
        {
            string str = new AuthenticationRequest().Serialize();
            if (_socialServerSocket != null)
            {
                Loggers.NetworkSocial.Trace("EP:N W: {0}", typeof(AuthenticationRequest));
                // Uses SendAuthPacket rather than SendData, so it goes out even though
                // Authenticated is still false.
                _socialServerSocket.SendAuthPacket(str);
            }
            else
            {
                Loggers.NetworkSocial.Warn("Trying to authenticate to entrypoint while social socket is null");
            }
        }

        public void SendPlayerStateRequest(PlayerState newState)
        {
            // The state is recorded only when a request goes out, so a change made while
            // disconnected is sent again on a later call.
            if (_lastReportedState != newState && IsConnected())
            {
                SendRequest(new message.friends.SetPlayerStateRequest(newState));
                _lastReportedState = newState;
            }
        }

        public void SetShouldReconnect(bool shouldReconnect)
        {
            _shouldReconnect = shouldReconnect;
        }
    }
}
