/*
 * Drives one TCP connection to the social entry-point server on top of DirtySocket, whose members
 * it uses for the address, received-bytes buffer and message processing. Connect starts an async
 * connect. Its callback resets the reconnect backoff, raises OnConnectionSuccess and starts a
 * receive loop that appends each chunk to the received-bytes buffer under a lock. The state moves
 * to Connecting, then to Connected only when the first data arrives, and to Disconnected on any
 * failure. A disconnect also grows a static backoff shared by all instances, which
 * BeenDisconnectedLongEnough checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.core.network.socket;
using com.syvefen.fra.network.partyserver;
using System.Net.Sockets;
using com.syvefen.fra.utils;
using com.syvefen.core.log;

namespace com.syvefen.fra.network.entrypoint
{
	public class EntryPointSocket : DirtySocket
	{
		public string Name = "Social Server TCP";

		/// <summary>
		/// Backoff starts at -2 so that the first disconnect, which adds 2, gives a wait of 0
		/// seconds.
		/// </summary>
		const int StartWaitTime = -2;
		const int _receiveFirstPacketWaitTime = 5;

		Socket _tcpSocket = null;
		byte[] _recieveBuffer = null;
		SocketState _state;

		/// <summary>
		/// Static, so the backoff is shared across every EntryPointSocket and survives replacing
		/// the socket object.
		/// </summary>
		private static int _disconnectWaitTime = StartWaitTime;
		private static DateTime _timeDisconnected = DateTime.MinValue;

		bool _receivedFirstPackage = false;

		public event Action OnConnectionSuccess;

		public EntryPointSocket(string address, int port) : base(MessageSeparator.ByteHeader, address, port, Loggers.NetworkSocial) {
			SetShouldSendKeepAlivePing(true); /// so we can check when we lose connection
		}

		/// <summary>
		/// DNS is resolved synchronously, so the calling thread blocks until the address is known;
		/// Connect relies on the address and socket set here.
		/// </summary>
		protected override void CreateSocket() {
			_logger.Trace("CreateSocket", new object[0]);
			_ipAddress = GetIpAddressFromDnsSynchronously();
			_recieveBuffer = new byte[ReceiveBufferSize];

			_tcpSocket = new Socket(_ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			_tcpSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
			_tcpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
		}

		public void ClearActionListeners() {
			OnConnectionSuccess = null;
		}

		public override void Connect() {
			_logger.Trace("Connect", new object[0]);
			_lastActivity = DateTime.UtcNow;

			SetState(SocketState.Connecting);
			_lastReceivedData = DateTime.UtcNow;

			try {
				// The connect completes in ConnectCallback; a synchronous throw here goes straight
				// to Disconnect.
				_tcpSocket.BeginConnect(_ipAddress, TargetPort, new AsyncCallback(ConnectCallback), this);
			}
			catch(Exception e) 
			{
				_logger.Error("BeginConnect Exception {0}", e);
				Disconnect();
			}
		}

		private void SetState(SocketState state) {
			if (_state == state) {
				_logger.Warn("Attempted to set state to current state: {0}", state);
				return;
			}
			_state = state;
			_logger.Debug("New state: {0}", state);
		}

		private void ConnectCallback(IAsyncResult ar) {
			_logger.Trace("ConnectCallback", new object[0]);

			try 
			{
				_tcpSocket.EndConnect(ar);
				_lastReceivedData = DateTime.UtcNow;


				_logger.Trace("Connection is up.", new object[0]);
				// A successful connect clears the shared backoff before listeners run, so the next
				// disconnect starts again at 0 seconds.
				ResetDisconnectionWaitTimer();

				// Listeners run before receiving starts; an exception from a listener lands in the
				// catch below and disconnects.
				if (OnConnectionSuccess != null)
					OnConnectionSuccess();
			} 
			catch(Exception e) 
			{
				_logger.Error("NETWORK: Entrypoint socket - Could not finish connecting: {0}", e);
				Disconnect();
				return;
			}

			try 
			{
				_tcpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, new AsyncCallback(ReceiveTcpCallback), null);
				_logger.Trace("Start to read messages", new object[0]);
			}
			catch(Exception e) 
			{
				_logger.Error("NETWORK: Entrypoint socket - Could not Begin Receive: {0}", e);
				Disconnect();
			}
		}

		public override void Disconnect() {
			if (_state == SocketState.Disconnected) {
				_logger.Debug("Disconnect called when disconnected.", new object[0]);
				return;
			}

			// State is set before shutdown so that repeated calls from failing callbacks return
			// early at the guard above.
			SetState(SocketState.Disconnected);
			SetDisconnectionTimer();

			_logger.Trace("Stopping Socket: Shutdown.Both & Close, wait time is now {0} seconds", _disconnectWaitTime);
			try 
			{
				_tcpSocket.Shutdown(SocketShutdown.Both);
			}
			catch(Exception e) 
			{
				_logger.Trace("Shutdown exception {0}", e);
			}

			try 
			{
				_logger.Trace("Stopping Socket: BeginDisconnect", new object[0]);
				// If BeginDisconnect cannot start, the socket is closed directly instead; failures
				// on either path are only logged.
				_tcpSocket.BeginDisconnect(true, new AsyncCallback(DisconnectTcpCallback), _tcpSocket);
			}
			catch(Exception e) 
			{
				_logger.Debug("BeginDisconnect exception {0}", e);
				try
				{
					_tcpSocket.Close();
				}
				catch(Exception ex)
				{
					_logger.Debug("Close failed after BeginDisconnect failed {0}", ex);
				}
			}
		}

		private void DisconnectTcpCallback(IAsyncResult ar) {
			_logger.Debug("Disconnect callback", new object[0]);
			try
			{
				_tcpSocket.EndDisconnect(ar);
				_tcpSocket.Close();
			}
			catch(Exception e)
			{
				_logger.Trace("EndDisconnect or Close exception {0}", e);
			}
		}

		private void ReceiveTcpCallback(IAsyncResult ar) {
			_lastReceivedData = DateTime.UtcNow;
			_lastActivity = DateTime.UtcNow;

			// Once disconnected, the pending receive is abandoned without EndReceive and the loop
			// is not re-armed.
			if (IsDisconnected())
				return;

			try {
				int bytesRead = _tcpSocket.EndReceive(ar);
				
				if (bytesRead <= 0) {
					// no more data from server
					_logger.Warn("Received 0 bytes, connection closed.", new object[0]);
					Disconnect();
					return;
				}

				// The bytes read are copied out because _recieveBuffer is reused by the next
				// BeginReceive.
				byte[] packet = new byte[bytesRead];
				Buffer.BlockCopy(_recieveBuffer, 0, packet, 0, bytesRead);

				// The first data from the server, not the TCP connect, is what moves the socket to
				// Connected and enables SendData.
				if (_state == SocketState.Connecting) {
					_receivedFirstPackage = true;
					SetState(SocketState.Connected);
				}

				lock(_recievedBytesLock)
				{
					_recievedBytes.AddRange(packet);
					_processIncomingData();
				}
			} catch (Exception e) {
				_logger.Error("Socket exception in Received: {0}", e);
				Disconnect();
				return;
			}

			try
			{	
				_logger.Trace("Start receiving again", new object[0]);
				_tcpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, new AsyncCallback(ReceiveTcpCallback), null);
			}
			catch(Exception e)
			{
				_logger.Error("BeginReceive exception: {0}", e);
				Disconnect();
			}
		}

		/// <summary>
		/// True only after the first data arrives, since _state reaches Connected in
		/// ReceiveTcpCallback.
		/// </summary>
		public override bool IsConnected() {
			return _tcpSocket != null && _tcpSocket.Connected && _state == SocketState.Connected;
		}

		public bool IsDisconnected() {
			return _state == SocketState.Disconnected;
		}

		public void SendData(string data) {
			SendData(Serialize.StringToByteArrayWithLengthPrepend(data));
		}

		/// <summary>
		/// Data is dropped silently unless IsConnected; the send is started and not awaited.
		/// </summary>
		public override void SendData(byte[] data) {
			if (!IsConnected()) {
				_logger.Trace("Failed to send data, not connected", new object[0]);
				return;
			}

			_lastActivity = DateTime.UtcNow;
			_lastWriteActivity = DateTime.UtcNow;
			
			SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
			sendArgs.SetBuffer(data, 0, data.Length);
			_tcpSocket.SendAsync(sendArgs);
		}

		public void SendAuthPacket(string input) {
			// Unlike SendData, this needs only an open socket that is not Disconnected, so it can
			// go out while still Connecting, before the server has sent anything.
			if (_tcpSocket == null || !_tcpSocket.Connected || IsDisconnected()) {
				_logger.Trace("Failed to send auth packet, not connected", new object[0]);
				return;
			}

			var bytesToSend = Serialize.StringToByteArrayWithLengthPrepend(input);
			_lastActivity = DateTime.UtcNow;
			_lastWriteActivity = DateTime.UtcNow;
			
			SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
			sendArgs.SetBuffer(bytesToSend, 0, bytesToSend.Length);
			_tcpSocket.SendAsync(sendArgs);
		}

		public void CheckInitialConnectionTimeout() {
			// Both Connect and ConnectCallback reset _lastReceivedData, so the 5-second window
			// runs from whichever came last. Nothing here schedules this check; it acts only when
			// called.
			if (_state == SocketState.Connecting && !_receivedFirstPackage && (DateTime.UtcNow - _lastReceivedData) > TimeSpan.FromSeconds(_receiveFirstPacketWaitTime)) {
				_logger.Warn("No packet received after waiting for {0} seconds for first packet.", _receiveFirstPacketWaitTime);
				Disconnect();
			}
		}

		/// <summary>
		/// Each call adds 2 seconds, capped at 60. After three disconnects without a successful
		/// connect, the wait is -2 + 6 = 4 seconds.
		/// </summary>
		public static void SetDisconnectionTimer()
		{
			_timeDisconnected = DateTime.UtcNow;
			_disconnectWaitTime += 2;
			if (_disconnectWaitTime > 60)
				_disconnectWaitTime = 60;
		}

		public static void ResetDisconnectionWaitTimer() 
		{
			_disconnectWaitTime = StartWaitTime;
			_timeDisconnected = DateTime.MinValue;
		}

		/// <summary>
		/// After a reset, _timeDisconnected is DateTime.MinValue, so the elapsed time is huge and
		/// this returns true.
		/// </summary>
		public static bool BeenDisconnectedLongEnough() 
		{
			return ((DateTime.UtcNow - _timeDisconnected).TotalSeconds >= _disconnectWaitTime);
		}
	}

	/// <summary>
	/// Numeric error codes grouped by shop, in-app purchase per store platform, auth token and
	/// arena.
	/// </summary>
	class ErrorCodes {
		public const int AlreadyOwnItem = 25;
		public const int InsufficientCurrency = 61;
		public const int IapAndroidAuth = 3;
		public const int IapAndroidSignature = 4;
		public const int IapAndroidInvalidProduct = 5;
		public const int IapAndroidInvalidOrder = 6;
		public const int IapIosAuth = 7;
		public const int IapIosInvalidReceipt = 8;
		public const int IapIosInvalidProduct = 9;
		public const int InvalidAuthToken = 43;
		public const int IapAmazonAuth = 66;
		public const int IapAmazonInvalidReceipt = 67;
		public const int IapAmazonInvalidProduct = 68;
		public const int ArenaClosed = 1000;
		public const int ArenaCantAfford = 1001;
		public const int ArenaNoActiveRun = 1002;
		public const int ArenaNoFreeRun = 1003;
		public const int ArenaUnclaimedRun = 1004;
		public const int ArenaNotClaimable = 1005;
	}
}
