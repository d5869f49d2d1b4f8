/*
 * Provides the TCP transport for the game server on top of DirtySocket. CreateSocket resolves the
 * address and builds the socket. Connect begins an asynchronous connect, and ConnectCallback
 * starts the first receive and raises OnConnected. Each ReceiveTcpCallback copies the bytes it
 * read into the shared received-byte list under a lock, runs the base processing, and re-arms the
 * receive. Disconnect shuts the socket down only once, guarded by _closed, while GameServerModule
 * polls state, queued messages and GetLastReceiveActivity from Update. CheckTimeout is a separate
 * millisecond timeout path that raises suspicion and reset events.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using com.syvefen.fra.model;
using com.syvefen.core.network.socket;
using com.syvefen.core.log;

namespace com.syvefen.fra.network.gameserver
{
    public class GameServerSocket : DirtySocket
	{
        public const float HardCodedLatency = 0.1f;
        public const float HardCodedZeroLatency = 0;

        public string Name = "GAME TCP";

        Socket _tcpSocket;
        byte[] _recieveBuffer;

        SocketState _state;
        /// <summary>
        /// Set by the first Disconnect and never cleared, so an instance cannot reconnect after
        /// closing; later callbacks also check it to stop work.
        /// </summary>
        bool _closed;

        bool _notifiedSuspicion = false;
        bool _notifiedDisconnect = false;

        /// <summary>
        /// Millisecond thresholds used only by CheckTimeout.
        /// </summary>
        static int TIMEOUT_SUSPICION_MS = 5000;
        static int TIMEOUT_DISCONNECT_MS = 15000;

        public event Action OnConnected;
        public event Action OnConnectFailed;
        public event Action OnTimeoutReset;
        public event Action OnTimeoutSuspicion;

        public GameServerSocket(string address, int port) : base(MessageSeparator.ByteHeader, address, port, Loggers.NetworkGame)
        {
            // Turns on the keep-alive that GameServerModule polls through ShouldSendKeepAlivePing
            // and answers with HEARTBEAT messages.
            SetShouldSendKeepAlivePing(true);
            _keepAliveInterval = 5000;
        }

        protected override void CreateSocket()
        {
            _logger.Debug("CreateSocket");

            // The DNS lookup blocks the calling thread until it resolves.
            _ipAddress = GetIpAddressFromDnsSynchronously();

            _recieveBuffer = new byte[ReceiveBufferSize];
            _tcpSocket = new Socket(_ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // NoDelay disables Nagle batching so small game messages go out at once; a linger of
            // false lets Close return without waiting for unsent data.
            _tcpSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
            _tcpSocket.LingerState = new LingerOption(false, 0);
        }

        public override void Connect()
        {
            // Counts the connect attempt itself as activity.
            _lastActivity = DateTime.UtcNow;

            SetState(SocketState.Connecting);

            try
            {
                _tcpSocket.BeginConnect(_ipAddress, TargetPort, ConnectCallback, this);
            }
            catch (Exception e)
            {
                _logger.Error("BeginConnect Exception {0}", e);
                Disconnect();
            }
        }

        private void SetState(SocketState state)
        {
            if (_state == state)
            {
                _logger.Warn("Attempted to set state to current state: {0}", state);
            }
            else
            {
                _state = state;
                _logger.Debug("New state: {0}", state);
            }
        }

        public SocketState GetState()
        {
            return _state;
        }

        /// <summary>
        /// OnConnected is raised only if both EndConnect and the first BeginReceive succeed;
        /// OnConnectFailed is raised only when EndConnect throws.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            _logger.Debug("ConnectCallback");

            bool calledCallback = true;

            try
            {
                _tcpSocket.EndConnect(ar);
                SetState(SocketState.Connected);
                _logger.Debug("Connection success! Start to read messages.");
                // Starts the receive clock at connect time, so the module's inactivity check does
                // not fire at once on an old value.
                _lastReceivedData = System.DateTime.UtcNow;
            }
            catch (Exception e)
            {
                calledCallback = false;
                _logger.Error("Could not finish connecting: {0}", e);
                Disconnect();

                if (OnConnectFailed != null)
                {
                    OnConnectFailed();
                }
            }

            try
            {
                _tcpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, ReceiveTcpCallback, _tcpSocket);
            }
            catch (Exception e)
            {
                calledCallback = false;
                _logger.Error("Could not start reading: {0}", e);
                Disconnect();
            }

            if (calledCallback && OnConnected != null)
            {
                OnConnected();
            }
        }

        /// <summary>
        /// _closed is set before the state check, so even a call made while already Disconnected
        /// marks the socket closed. Shutdown errors are only logged.
        /// </summary>
        public override void Disconnect()
        {
            if (_closed)
            {
                return;
            }

            _closed = true;

            if (_state == SocketState.Disconnected)
            {
                _logger.Debug("Disconnect called when disconnected.");
                return;
            }

            SetState(SocketState.Disconnected);

            _logger.Debug("Stopping Socket: Shutdown.Both & Close");
            
            try
            {
                _tcpSocket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e)
            {
                _logger.Debug("Shutdown exception {0}", e);
            }

            try
            {
                // Tries an asynchronous disconnect first and falls back to a direct Close if that
                // call throws.
                _tcpSocket.BeginDisconnect(true, DisconnectTcpCallback, _tcpSocket);    
            }
            catch (Exception e2)
            {
                _logger.Debug("BeginDisconnect exception {0}", e2);

                try
                {
                    _tcpSocket.Close();
                }
                catch (Exception e3)
                {
                    _logger.Debug("Close failed after BeginDisconnect failed {0}", e3);
                }
            }
        }

        private void DisconnectTcpCallback(IAsyncResult ar)
        {
            _logger.Debug("Disconnect callback");
            try
            {
                _tcpSocket.EndDisconnect(ar);
                _tcpSocket.Close();
            }
            catch (Exception e)
            {
                _logger.Debug("EndDisconnect or Close exception " + e);
            }
        }

        /// <summary>
        /// Both timestamps are refreshed on every callback, including zero-byte reads and failures,
        /// before anything else is checked.
        /// </summary>
        private void ReceiveTcpCallback(IAsyncResult ar)
        {
            _lastReceivedData = System.DateTime.UtcNow;
            _lastActivity = System.DateTime.UtcNow;

            // Socket has already been closed.
            if (_closed)
            {
                return;
            }

            try
            {
                int numDataRead = _tcpSocket.EndReceive(ar);

                // There is either an error or a graceful shutdown.
                if (numDataRead <= 0)
                {
                    _logger.Warn("Received 0 bytes, connection closed.");


                    Disconnect();
                    return;
                }
                
                // Copies the bytes out because _recieveBuffer is reused by the next BeginReceive.
                byte[] data = new byte[numDataRead];
				System.Buffer.BlockCopy(_recieveBuffer, 0, data, 0, numDataRead);
                _logger.Trace("ReceiveTcpCallback read {0} bytes", data.Length);

				// The lock keeps this thread's append and processing from overlapping other access
				// to the shared byte list.
				lock (_recievedBytesLock)
				{
					_recievedBytes.AddRange (data);
					_processIncomingData();
				}
            }
            catch (Exception e)
            {
                _logger.Warn("Game Server socket exception in Received: {0}", e);
                Disconnect();
                return;
            }

            // Start reading again.
            try
            {
                _logger.Trace("Start receiving again");
                _tcpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, ReceiveTcpCallback, null);
            }
            catch (Exception e)
            {
                _logger.Error("Game Server BeginReceive exception: {0}", e );
                Disconnect();
            }
        }

        public DateTime GetLastReceiveActivity()
        {
            return _lastReceivedData;
        }

        public override bool IsConnected()
        {
            // All three conditions must hold, so a socket that the OS still reports as connected
            // counts as down once the state leaves Connected.
            return _tcpSocket != null && _tcpSocket.Connected && _state == SocketState.Connected;
        }

        public bool IsDisconnected()
        {
            return _state == SocketState.Disconnected;
        }

        public bool IsClosed()
        {
            return _closed;
        }

        /// <summary>
        /// Sends are fire-and-forget with no completion check; data is dropped with a debug log
        /// when the socket is not connected.
        /// </summary>
        public override void SendData(byte[] data)
        {
            if (!IsConnected())
            {
                _logger.Debug("Failed to send data, not connected");
                return;
            }

            _lastActivity = System.DateTime.UtcNow;
            _lastWriteActivity = System.DateTime.UtcNow;

            SocketAsyncEventArgs item = new SocketAsyncEventArgs();
            item.SetBuffer(data, 0, data.Length);
            _tcpSocket.SendAsync(item);
        }

        /// <summary>
        /// Compares milliseconds since the last receive with the thresholds. For example, 6000 ms
        /// raises OnTimeoutSuspicion once, 16000 ms calls Disconnect, and under 5000 ms raises
        /// OnTimeoutReset if suspicion had been flagged. The check is skipped when there are no
        /// human opponents or the local player hosts a friend game.
        /// </summary>
        public void CheckTimeout(int numberOfHumanOpponents, bool iAmHostingFriendGame)
        {
            if (numberOfHumanOpponents <= 0) // no network activity, no timeout
            {
                return;
            }

            if (iAmHostingFriendGame)
            {
                return;
            }

            int extraTime = 1;

            double timeSinceLastPacket = (System.DateTime.UtcNow - _lastReceivedData).TotalMilliseconds;

            if (timeSinceLastPacket >= TIMEOUT_DISCONNECT_MS * extraTime)
            {
                Disconnect();
            }
            else if (timeSinceLastPacket >= TIMEOUT_SUSPICION_MS * extraTime)
            {
                // The suspicion flag is set only when a handler exists, so with no subscriber the
                // check repeats on later calls.
                if (!_notifiedSuspicion)
                {
                    if (OnTimeoutSuspicion != null)
                    {
                        _notifiedSuspicion = true;
                        _logger.Debug("OnTimeoutSuspicion");
                        OnTimeoutSuspicion();
                    }
                }
            }
            else
            {
                bool shouldResetTimeout = false;

                if (_notifiedSuspicion)
                {
                    _notifiedSuspicion = false;
                    shouldResetTimeout = true;

                }

                if (_notifiedDisconnect)
                {
                    _notifiedDisconnect = false;
                    shouldResetTimeout = true;
                }

                if (shouldResetTimeout)
                {
                    if (OnTimeoutReset != null)
                    {
                        _logger.Debug("OnTimeoutReset");
                        OnTimeoutReset();
                    }
                }
            }
        }
    }
}
