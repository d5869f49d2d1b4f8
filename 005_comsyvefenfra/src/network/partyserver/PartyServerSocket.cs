/*
 * Maintains one asynchronous TCP connection to the party server on top of the DirtySocket base.
 * The base supplies the address lookup, the receive buffer size, the activity timestamps and the
 * shared incoming-byte list with its lock and processing delegate. CreateSocket must run before
 * Connect, because it sets _ipAddress, _tcpSocket and _recieveBuffer. Connect starts an
 * asynchronous connect whose callback arms a receive loop, and each ReceiveTcpCallback queues its
 * bytes for processing and then re-arms itself. Every failure along the way ends in Disconnect,
 * which tears the socket down at most once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using com.syvefen.core.log;
using com.syvefen.core.network.socket;
using ProtoBuf;

namespace com.syvefen.fra.network.partyserver
{
	public class PartyServerSocket: DirtySocket
	{
		public string Name = "PARTY TCP";

		public event Action OnConnected;

		private Socket _tcpSocket;

		/// <summary>
		/// Reused for every receive, so each callback copies its bytes out before the next
		/// BeginReceive can overwrite them.
		/// </summary>
		private byte[] _recieveBuffer;

		private static int TIMEOUT_SUSPICION_MS = 5000;
		private static int TIMEOUT_DISCONNECT_MS = 15000;

		public event Action OnTimeoutReset;
		public event Action OnTimeoutSuspicion;

		public PartyServerSocket(string address, int port): base(MessageSeparator.ByteHeader, address, port, Loggers.NetworkParty)
		{
		}

		/// <summary>
		/// _state moves through Connecting, Connected and Disconnected via SetState; _closed
		/// latches on the first Disconnect and nothing in this class clears it.
		/// </summary>
		SocketState _state;
		bool _closed;

		bool _notifiedSuspicion;
		bool _notifiedDisconnect;

		/// <summary>
		/// Prepares everything Connect relies on: the resolved address, a receive buffer sized by
		/// the base class, and a TCP stream socket whose address family matches the resolved
		/// address.
		/// </summary>
		protected override void CreateSocket()
		{
			_logger.Debug("CreateSocket");
			_ipAddress = GetIpAddressFromDnsSynchronously();

			//Create the socket with the correct address
			_recieveBuffer = new byte[ReceiveBufferSize];

			_tcpSocket = new Socket(_ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			//Nagles algorithm is about coalescing small messages into larger segments
			//to avoid small packets and increase efficiency. Trouble is, if it takes too long
			//to accumulate enough data to send a packet this latency can be visible when playing.
			//Setting NoDelay disables this algorithm, enabling lower latency.
			_tcpSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
			// KeepAlive lets the operating system probe an idle connection, so a peer that
			// silently vanished eventually surfaces as a socket error.
			_tcpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
		}

		public override void Connect()
		{
			//Reset last ping to know whether or not we texted with the server
			_lastActivity = DateTime.UtcNow;
			// The state is set before BeginConnect; if BeginConnect throws synchronously,
			// Disconnect moves it straight to Disconnected.
			SetState(SocketState.Connecting);
			try
			{
				_tcpSocket.BeginConnect(_ipAddress, TargetPort, new AsyncCallback(ConnectCallback), this);
			}
			catch (Exception e)
			{
				_logger.Error("BeginConnect Exception {0}", e);
				Disconnect();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread when the connect attempt finishes. OnConnected is raised
		/// only when both EndConnect and the first BeginReceive succeed; either failure clears
		/// callConnectedEvent and calls Disconnect.
		/// </summary>
		private void ConnectCallback(IAsyncResult ar)
		{
			_logger.Debug("ConnectCallback");
			bool callConnectedEvent = true;

			try
			{
				_tcpSocket.EndConnect(ar);
				SetState(SocketState.Connected);
				_logger.Debug("Connection success! Start to read messages.");
				//Start the receive timeout timer
				_lastReceivedData = DateTime.UtcNow;
			}
			catch (Exception exception)
			{
				callConnectedEvent = false;
				_logger.Error("Could not finish connecting: {0}", exception);
				Disconnect();
			}

			try
			{
				//Start listening for the first packet from server
				_tcpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, new AsyncCallback(ReceiveTcpCallback), _tcpSocket);
			}
			catch (Exception exception)
			{
				callConnectedEvent = false;
				_logger.Error("Could not start reading: {0}", exception);
				Disconnect();
			}

			if (callConnectedEvent && OnConnected != null)
				OnConnected();
		}

		/// <summary>
		/// A transition to the current state only logs a warning and returns, so it never records a
		/// false state change.
		/// </summary>
		private void SetState(SocketState state)
		{
			if (_state == state)
			{
				_logger.Warn("Attempted to set state to current state: {0}", state);
				return;
			}
			_state = state;
			_logger.Debug("New state: {0}", state);
		}

		public SocketState GetState()
		{
			return _state;
		}

		/// <summary>
		/// Because _closed is set first, teardown runs at most once per instance, even when several
		/// failing callbacks call it. Shutdown stops both directions. BeginDisconnect with reuse
		/// true then finishes in DisconnectTcpCallback, which closes the socket. If BeginDisconnect
		/// throws, Close is tried directly. Every exception here is logged and swallowed.
		/// </summary>
		public override void Disconnect()
		{
			if (_closed)
				return;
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
			catch(Exception e)
			{
				_logger.Debug("Shutdown exception {0}", e);
			}

			try
			{
				_tcpSocket.BeginDisconnect(true, DisconnectTcpCallback, _tcpSocket);
			}
			catch(Exception e)
			{
				_logger.Debug("BeginDisconnect exception {0}", e);
				try
				{
					_tcpSocket.Close();
				}
				catch(Exception e1)
				{
					_logger.Debug("Close failed after BeginDisconnect failed {0}", e1);
				}
			}
		}

		/// <summary>
		/// Completes the asynchronous disconnect and releases the socket; errors here only get
		/// trace logging.
		/// </summary>
		private void DisconnectTcpCallback(IAsyncResult ar)
		{
			_logger.Debug("Disconnect callback");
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

		private void ReceiveTcpCallback(IAsyncResult ar)
		{
			// Both timestamps are refreshed before the _closed check, so a late callback after
			// teardown still counts as activity.
			_lastReceivedData = DateTime.UtcNow;
			_lastActivity = DateTime.UtcNow;

			if (_closed)
				return;

			//Try to read all
			try
			{
				int bytesRead = _tcpSocket.EndReceive(ar);

				//Closed connection
				if (bytesRead <= 0)
				{
					_logger.Warn("Received 0 bytes, connection closed.");
					Disconnect();
					return;
				}

				// Copies exactly bytesRead bytes (for example 37 bytes out of a larger buffer),
				// leaving the shared buffer free for the next receive.
				byte[] message = new byte[bytesRead];
				Buffer.BlockCopy(_recieveBuffer, 0, message, 0, bytesRead);
				_logger.Trace("ReceiveTcpCallback read {0} bytes", message.Length);

				// Put the data we got into our buffer and notify the processThread.

				lock (_recievedBytesLock)
				{
					_recievedBytes.AddRange(message);
					_processIncomingData();
				}
			}
			catch(Exception e)
			{
				_logger.Warn("Socket exception in Received: {0}", e);
				Disconnect();

				return;
			}

			//Start all over
			try
			{
				//Start listening for more packets from server
				_logger.Trace("Start receiving again");
				// The loop is re-armed only after the current chunk has been queued, which keeps
				// chunks in arrival order.
				_tcpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, new AsyncCallback(ReceiveTcpCallback), null);
			}
			catch(Exception e)
			{
				_logger.Error("BeginReceive exception: {0}", e);
				Disconnect();
			}
		}

		public override bool IsConnected()
		{
			// All three must hold: the socket exists, the OS reports it connected, and this class
			// has reached Connected.
			return _tcpSocket != null && _tcpSocket.Connected && _state == SocketState.Connected;
		}

		public bool IsDisconnected()
		{
			return _state == SocketState.Disconnected;
		}
		/// <summary>
		/// protobuf-net writes a 4-byte big-endian length and then the body, with no field header
		/// because the field number is 0. A 10-byte body goes out as 14 bytes starting 00 00 00 0A.
		/// </summary>
		public void SendData(PartyServerMessage message)
		{
			MemoryStream serialStream = new MemoryStream();
			PartySerializer.Instance.SerializeWithLengthPrefix(serialStream, message, typeof(PartyServerMessage), PrefixStyle.Fixed32BigEndian, 0);
			SendData(serialStream.ToArray());
		}

		/// <summary>
		/// When not connected, the data is dropped after a debug log. Otherwise the activity
		/// timestamps are updated and an asynchronous send starts. No completion handler is
		/// attached, so send results are not observed here.
		/// </summary>
		public override void SendData(byte[] data)
		{
			if (!IsConnected())
			{
				_logger.Debug("Failed to send data, not connected");
				return;
			}

			_lastActivity = DateTime.UtcNow;
			_lastWriteActivity = DateTime.UtcNow;
			SocketAsyncEventArgs eventArgs = new SocketAsyncEventArgs();
			eventArgs.SetBuffer(data, 0, data.Length);
			_tcpSocket.SendAsync(eventArgs);
		}
	}
}
