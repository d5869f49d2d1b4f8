using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using com.syvefen.core.log;
using com.syvefen.core.network.socket;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;
using FraClassLibrary.Game.Network.GameServer;
using ProtoBuf;

namespace com.syvefen.fra.network.gameserver
{
    public class GameServerUdpSocket : DirtySocket
    {
#if !UNITY_WEBGL
        private const int UdpConnectedTimeout = 60000;

        /// <summary>
        /// Event triggered when the socket is connected.
        /// </summary>
        public event Action OnConnected;

        /// <summary>
        /// Event triggered when connection failed.
        /// </summary>
        public event Action OnConnectFailed;
        
        private Socket _udpSocket;
        private IPEndPoint _udpEndpoint;
        private IPEndPoint _receiveEndpoint;
        
        private ReliableUdpManager _reliableUdpManager;
        private P2PMessage _peerInfo;
        private bool _peer2PeerSocket;
        private int _peer2PeerRetries;

        private bool _closed;

        private DateTime _prevContactTime = DateTime.MinValue;
        private readonly byte[] _recieveBuffer = new byte[1024];

        public GameServerUdpSocket(string address, int port) : 
            base(MessageSeparator.ByteHeader, address, port, Loggers.NetworkGame)
        {
        }

        protected override void CreateSocket()
        {
            _udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _udpSocket.ExclusiveAddressUse = false;
            _receiveEndpoint = new IPEndPoint(IPAddress.Any, 0);
            _udpSocket.Bind(_receiveEndpoint);
            var ep = (IPEndPoint) _udpSocket.LocalEndPoint;
            _logger.Debug($"Udp socket local {ep.Address}, {ep.Port}");
            _udpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, ReceiveUdpCallback, null);
        }

        public override void Connect()
        {
            IPAddress ip;
            if (TargetIpAddress != null)
            {
                ip = GetIpAddressFromDnsSynchronously();
            }
            else
            {
                _logger.Debug("Listening intently to port " + TargetPort);
                ip = IPAddress.Any;
            }

            try
            {
                _logger.Debug($"Udp socket target {ip}, {TargetPort}");
                _udpEndpoint = new IPEndPoint(ip, TargetPort);

                OnConnected?.Invoke();

                MakeContact();

                _prevContactTime = DateTime.UtcNow;
                _lastReceivedData = DateTime.UtcNow;
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                OnConnectFailed?.Invoke();
            }
        }

        private void MakeContact()
        {
            try
            {
                var message = new GameServerMessage();
                message.type = MessageType.P2P_CONNECT;
                message.p2pConnectMessage = new P2PConnectMessage();
                message.p2pConnectMessage.myPlayerId = Storage.Instance.PlayerAccount.PlayerId;

                message.p2pConnectMessage.myLocalAddress = GetLocalIPAddress();
                SendMessage(message);
                Loggers.NetworkGame.Debug("P2P listening at port {0}, local address {1}",
                    ((IPEndPoint) _udpSocket.LocalEndPoint).Port,
                    message.p2pConnectMessage.myLocalAddress);
            }
            catch (Exception e)
            {
                Loggers.NetworkGame.Error("Could not get Local IP Address, error {0}", e.Message);
            }
        }

        public override void Disconnect()
        {
            if (_udpSocket != null)
            {
                try
                {
                    Loggers.NetworkUdp.Debug("Disconnecting UDP");
                    _closed = true;
                    _udpSocket.Close();
                }
                catch (Exception e)
                {
                    _logger.Debug("UDP Shutdown exception {0}", e);
                }                
            }

            if (_reliableUdpManager != null)
            {
                _reliableUdpManager.CleanUp();
                _reliableUdpManager = null;
            }
        }
        
        public void SendData(byte[] data, IPEndPoint target)
        {
            if (_closed)
            {
                return;
            }

            if (_udpSocket != null)
            {
                try
                {
                    _udpSocket.SendTo(data, target);
                    _lastActivity = DateTime.UtcNow;
                    _lastWriteActivity = DateTime.UtcNow;
                }
                catch (SocketException)
                {
                    // Ignore socket errors for UDP as it's unreliable by nature
                    // These are often caused by temporary network issues or buffer overflows
                }
            }
        }
        
        public override void SendData(byte[] data)
        {
            if (_closed)
            {
                return;
            }

            if (TargetIpAddress == null)
            {
                _logger.Error("UDP: Trying to send data to null target ip");
                return;
            }

            if (_udpSocket != null)
            {
                try
                {
                    _udpSocket.SendTo(data, _udpEndpoint);
                    _lastActivity = DateTime.UtcNow;
                    _lastWriteActivity = DateTime.UtcNow;
                }
                catch (SocketException)
                {
                    // Ignore socket errors for UDP as it's unreliable by nature
                    // These are often caused by temporary network issues or buffer overflows
                }
            }
        }

        private void SetSequenceNumber(GameServerMessage message)
        {
            //already set (retry)
            if (message.sequenceNumber > 0)
            {
                return;
            }

            var reliableUdpManager = _reliableUdpManager;
            if (reliableUdpManager == null)
            {
                return;
            }

            var seqNr = reliableUdpManager.CreateMyNextSequenceNumber(message.type);
            if (seqNr > 0)
            {
                message.sequenceNumber = seqNr;
            }
        }

        public void SendMessageAndAddToPendingQueue(GameServerMessage message)
        {
            if (_closed)
            {
                return;
            }

            SetSequenceNumber(message);
            var destination = new MemoryStream();
            GameSerializer.Instance.Serialize(destination, message);
            if (_reliableUdpManager != null)
            {
                //add to pending if needed
                _reliableUdpManager.AddPendingMessageIfRequiresAck(message);
                
                Loggers.NetworkUdp.TraceJson("GS UDP W:\t{0}, RELIABLE", message);
            }
            else
            {
                Loggers.NetworkUdp.TraceJson("GS UDP W:\t{0}, NOT RELIABLE", message);
            }

            SendData(destination.ToArray());
        }
        
        public void SendMessage(GameServerMessage message)
        {
            if (_closed)
            {
                return;
            }
            
            Loggers.NetworkUdp.TraceJson("GS UDP W:\t{0}", message);

            var destination = new MemoryStream();
            GameSerializer.Instance.Serialize(destination, message);

            SendData(destination.ToArray());
        }

        public void AddBytesSeparated(byte[] bytes)
        {
            lock (BytesSeparated)
            {
                BytesSeparated.Add(bytes);
            }
        }

        private void ReceiveUdpCallback(IAsyncResult ar)
        {
            if (_closed)
            {
                return;
            }

            int lenRead;
            try
            {
                lenRead = _udpSocket.EndReceive(ar);
            }
            catch (Exception e)
            {
                _logger.Error("GameServer udp socket exception in Received: {0}", e);
                if (!_closed)
                {
                    try
                    {
                        _udpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None,
                            ReceiveUdpCallback, null);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("GameServer udp socket exception in BeginReceive: {0}", ex);
                    }
                }
                return;
            }

            //we should always have more than 0 bytes read
            if (lenRead <= 0)
            {
                _logger.Error("NETWORK: GameServer udp socekt - Received 0 bytes, connection closed?");
                return;
            }
            var buffer = new byte[lenRead];
            Buffer.BlockCopy(_recieveBuffer, 0, buffer, 0, lenRead);

            Loggers.NetworkGame.Debug(String.Format("Got {0} bytes from backend UDP", buffer.Length));

            if (_reliableUdpManager != null)
            {
                _reliableUdpManager.OnReceiveDatagram(buffer);
            }
            else
            {
                AddBytesSeparated(buffer);
            }

            _lastActivity = DateTime.UtcNow;
            _lastReceivedData = _lastActivity;

            _udpSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None,
                ReceiveUdpCallback, null);
        }

        public DateTime GetLastReceiveActivity()
        {
            return _lastReceivedData;
        }

        public void CreateReliableUdpManager()
        {
            _reliableUdpManager = new ReliableUdpManager(this);
            _reliableUdpManager.ApplyDatagram = AddBytesSeparated;
        }
        
        public static string GetLocalIPAddress()
        {
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }

            throw new Exception("Local IP Address Not Found!");
        }

        public override bool IsConnected()
        {
            if (_udpSocket == null)
            {
                return false;
            }

            if (_reliableUdpManager != null)
            {
                return ((DateTime.UtcNow - _lastActivity).TotalMilliseconds <= UdpConnectedTimeout &&
                        _reliableUdpManager.ReceivedContactConfirmation());
            }
            else
            {
                return (DateTime.UtcNow - _lastActivity).TotalMilliseconds <= UdpConnectedTimeout;
            }
        }

        public void Update()
        {
            if (_reliableUdpManager != null)
            {
                _reliableUdpManager.ResendMessagesTimedOutInQueue();
            }

            if (_reliableUdpManager != null && _peer2PeerSocket && _peer2PeerRetries < 2)
            {
                if (!_reliableUdpManager.ReceivedContactConfirmation())
                {
                    var timeStamp = DateTime.UtcNow;
                    if ((timeStamp - _prevContactTime).TotalSeconds > 1.25f)
                    {
                        MakeContact();
                        _prevContactTime = timeStamp;
                        Loggers.NetworkGame.Debug($"Retry contact to {_udpEndpoint}");
                        _peer2PeerRetries++;
                    }
                }
            }
        }

        public void SetPeer2PeerSocket(P2PMessage peerInfo)
        {
            _peerInfo = peerInfo;
            _peer2PeerSocket = true;
        }

        public bool IsAPeer2PeerSocket()
        {
            return _peer2PeerSocket;
        }

        public P2PMessage GetPeerInfo()
        {
            return _peerInfo;
        }

        public override string ToString()
        {
            return $"[{_udpEndpoint}, p2p:{_peer2PeerSocket}]";
        }
#endif
    }
}
