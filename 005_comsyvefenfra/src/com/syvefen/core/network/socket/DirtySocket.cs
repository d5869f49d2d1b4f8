/*
 * Acts as an abstract base for message sockets. Subclasses create, connect and send, while this
 * class splits buffered bytes into messages. The constructor picks one splitter from the separator
 * type and stores it in _processIncomingData. That splitter cuts complete messages off the front
 * of _recievedBytes into the BytesSeparated queue and leaves any partial message buffered.
 * Consumers poll HasMessageInQueue and RemoveNextMessageInQueue. Timestamps drive the keep-alive
 * checks.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using UnityEngine;

namespace com.syvefen.core.network.socket
{
    public abstract class DirtySocket
    {
        /// <summary>
        /// ASCII bytes of this platform's line ending, matched by ProcessIncomingDataNewLine.
        /// </summary>
        private static readonly byte[] NewLineBytes = System.Text.Encoding.ASCII.GetBytes(Environment.NewLine);
        /// <summary>
        /// These single-byte delimiters are compared directly with buffered bytes. That works on
        /// UTF-8 data, because bytes below 0x80 never occur inside a multi-byte sequence.
        /// </summary>
        private static readonly byte JsonOpenBracketByte = System.Text.Encoding.ASCII.GetBytes("{")[0];
        private static readonly byte JsonCloseBracketByte = System.Text.Encoding.ASCII.GetBytes("}")[0];
        private static readonly byte SquareBracketOpenBracketByte = System.Text.Encoding.ASCII.GetBytes("[")[0];
        private static readonly byte SquareBracketCloseBracketByte = System.Text.Encoding.ASCII.GetBytes("]")[0];

        protected static readonly int ReceiveBufferSize = 65536;
        
        /// <summary>
        /// Every message in ByteHeader mode starts with a 4-byte big-endian length.
        /// </summary>
        private static readonly int ByteHeaderLength = 4;
        /// <summary>
        /// Measured in milliseconds, so 50000 is 50 seconds of inactivity before a ping.
        /// </summary>
        protected int _keepAliveInterval = 50000;

        protected Action _processIncomingData;
        protected readonly string TargetIpAddress;
        protected readonly int TargetPort;
        protected readonly MessageSeparator SeparatorType;
        /// <summary>
        /// Holds complete messages in arrival order. Every access in this class locks on the list
        /// itself.
        /// </summary>
        protected readonly List<byte[]> BytesSeparated;
        /// <summary>
        /// Holds bytes not yet split into messages. The splitters remove them from the front only
        /// once a full message is present.
        /// </summary>
        protected List<byte> _recievedBytes;
        protected object _threadLock = new object();
        protected object _recievedBytesLock;
        protected System.Net.IPAddress _ipAddress = System.Net.IPAddress.None;
        /// <summary>
        /// _lastActivity starts at MinValue, while the other three start at construction time, so
        /// no keep-alive ping can be due until a full interval has passed.
        /// </summary>
        protected DateTime _lastActivity;
        protected DateTime _lastReceivedData;
        protected DateTime _lastWriteActivity;
        protected DateTime _lastPinged;

        private bool _shouldSendKeepAlivePing;

        protected com.syvefen.core.log.Logger _logger;
        
        /// <summary>
        /// The splitter is chosen before CreateSocket runs, so it is already set if socket setup
        /// starts receiving.
        /// </summary>
        protected DirtySocket(MessageSeparator separatorType, string address, int port, com.syvefen.core.log.Logger logger)
        {
            _logger = logger;
            
            SeparatorType = separatorType;
            SetProcesserFunction();
            
            BytesSeparated = new List<byte[]>();
            _recievedBytes = new List<byte>();
			_recievedBytesLock = new object();
            
            TargetIpAddress = address;
            TargetPort = port;
            _lastActivity = DateTime.MinValue;
            _lastReceivedData = DateTime.UtcNow;
            _lastPinged = DateTime.UtcNow;
            _lastWriteActivity = DateTime.UtcNow;
            
            // This is a virtual call from the base constructor, so the subclass override runs
            // before the subclass's own constructor body and before its field initializers are
            // used.
            CreateSocket();
        }

        /// <summary>
        /// Blocks while DNS resolves and returns the first address found. It returns IPAddress.None
        /// both when there are no results and when resolution throws; the exception is only logged.
        /// </summary>
        protected System.Net.IPAddress GetIpAddressFromDnsSynchronously()
        {
            try
            {
                var hostAddresses = System.Net.Dns.GetHostAddresses(TargetIpAddress);

                if (hostAddresses.Length > 0)
                {
                    return hostAddresses[0];
                }

                _logger.Error("No hosts found for address: {0}", TargetIpAddress);
                return System.Net.IPAddress.None;
            }
            catch (Exception e)
            {
                _logger.Warn("DNS failed: {0} ", e);
                return System.Net.IPAddress.None;
            }
        }

        /// <summary>
        /// For an unknown separator it only logs an error and leaves _processIncomingData null.
        /// </summary>
        private void SetProcesserFunction()
        {
            if (SeparatorType == MessageSeparator.ByteHeader)
            {
                _processIncomingData = ProcessIncomingDataByteHeader;
            }
            else if (SeparatorType == MessageSeparator.NewLine)
            {
                _processIncomingData = ProcessIncomingDataNewLine;
            }
            else if (SeparatorType == MessageSeparator.JsonBrackets)
            {
                _processIncomingData = ProcessIncomingDataJson;
            }
            else if (SeparatorType == MessageSeparator.SquareBrackets)
            {
                _processIncomingData = ProcessIncomingDataSquareBracket;
            }
            else
            {
                Debug.LogError("Unhandled MessageSeparator " + SeparatorType);
            }
        }

        protected abstract void CreateSocket();
        public abstract void Connect();
        public abstract void Disconnect();
        public abstract bool IsConnected();
        public abstract void SendData(byte[] data);

        public bool HasMessageInQueue()
        {
            lock (BytesSeparated)
            {
                return BytesSeparated.Count > 0;
            }
        }

        /// <summary>
        /// Returns the oldest message, or null when the queue is empty.
        /// </summary>
        public byte[] RemoveNextMessageInQueue()
        {
            lock (BytesSeparated)
            {
                if (BytesSeparated.Count > 0)
                {
                    var messageToReturn = BytesSeparated[0];
                    BytesSeparated.RemoveAt(0);
                    return messageToReturn;
                }
            }
            return null;
        }

        public void SetShouldSendKeepAlivePing(bool ping)
        {
            _shouldSendKeepAlivePing = ping;
        }
        
        /// <summary>
        /// Returns true, and records now as the ping time, when either reading or writing has been
        /// idle for at least the interval and the last ping is at least that old. For example,
        /// received 10 s ago, wrote 60 s ago and pinged 70 s ago gives max 60 s and 70 s, both at
        /// least 50 s, so it returns true. Because of that side effect, a true result should be
        /// followed by an actual ping.
        /// </summary>
        public bool ShouldSendKeepAlivePing()
        {
            if (!_shouldSendKeepAlivePing)
                return false;

            DateTime now = DateTime.UtcNow;
            double timeSinceReceivedData = (now -  _lastReceivedData).TotalMilliseconds;
            double timeSinceLastWrite = (now - _lastWriteActivity).TotalMilliseconds;
            double timeSinceSomeActivity = Mathf.Max((float) timeSinceReceivedData, (float) timeSinceLastWrite);
            double timeSinceLastPing = (now - _lastPinged).TotalMilliseconds;

            var shouldSend = timeSinceSomeActivity >= _keepAliveInterval && timeSinceLastPing >= _keepAliveInterval;
            if (shouldSend)
            {
                _lastPinged = now;
            }
            
            return shouldSend;
        }

        public double GetTimeToKeepAlive()
        {
            if (!_shouldSendKeepAlivePing)
                return double.MaxValue;
            
            double timeSinceReceivedData = (DateTime.UtcNow -  _lastReceivedData).TotalMilliseconds;
            double timeSinceLastWrite = (DateTime.UtcNow - _lastWriteActivity).TotalMilliseconds;
            double timeSinceSomeActivity = Mathf.Max((float) timeSinceReceivedData, (float) timeSinceLastWrite);
            // Gives the milliseconds until the larger idle time reaches the interval, clamped to 0
            // through 50000. An idle time of 30000 gives 20000. Unlike ShouldSendKeepAlivePing, it
            // ignores _lastPinged.
            return Mathf.Clamp(_keepAliveInterval - (int) timeSinceSomeActivity, 0, _keepAliveInterval); 
        }

        public DateTime GetLastActivity()
        {
            return _lastActivity;
        }
        
        private void ProcessIncomingDataByteHeader()
        {
            // Reads the 4-byte length, reversing it on little-endian hosts because the header is
            // big-endian. For example, 00 00 00 05 followed by five payload bytes yields one
            // 5-byte message and removes 9 bytes. A shorter buffer waits for more data.
            while (_recievedBytes.Count >= ByteHeaderLength)
            {
                byte[] headerByteArray = _recievedBytes.GetRange(0, ByteHeaderLength).ToArray();
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(headerByteArray);

                int expectedLength = Serialize.ParseInt32(headerByteArray, 0);

                // The upper bound keeps expectedLength + ByteHeaderLength below from overflowing
                // int. A bad length discards the whole buffer, because there is no way to find the
                // next message start.
                if (expectedLength < 0 || expectedLength > int.MaxValue - ByteHeaderLength)
                {
                    _logger.Error("Invalid message length in byte header: {0}. Discarding {1} buffered bytes", expectedLength, _recievedBytes.Count);
                    _recievedBytes.Clear();
                    break;
                }

                if (_recievedBytes.Count >= expectedLength + ByteHeaderLength)
                {
                    byte[] desiredMessage = _recievedBytes.GetRange(ByteHeaderLength, expectedLength).ToArray();
                    _recievedBytes.RemoveRange(0, expectedLength + ByteHeaderLength);
                    lock (BytesSeparated)
                    {
                        BytesSeparated.Add(desiredMessage);
                    }
                }
                else
                {
                    _logger.Trace("Waiting with next bytes. Message requires {0} and remaining bytes in list is: {1}", expectedLength, _recievedBytes.Count);
                    break;
                }
            }
        }

        /// <summary>
        /// Splits on Environment.NewLine, which may be one byte such as LF or two bytes such as
        /// CR LF.
        /// </summary>
        private void ProcessIncomingDataNewLine()
        {
            // The scan restarts at index 0 after each extraction, because RemoveRange shifts every
            // remaining index. A message excludes the line ending. Back-to-back line endings
            // produce empty messages. With LF, "ab\n" yields "ab" and removes 3 bytes.
            bool needToTryAgain = true;
            while (needToTryAgain)
            {
                needToTryAgain = false;
                int bytesFromStart = 0;
                // The upper bound keeps i + 1 in range when the line ending is two bytes long.
                for(int i = 0; i <= _recievedBytes.Count - NewLineBytes.Length; i++ )
                {
                    byte thisByte = _recievedBytes[i];
                    byte nextByte = NewLineBytes.Length > 1 ? _recievedBytes[i+1] : (byte) 0;
                    if( thisByte == NewLineBytes[0] && (NewLineBytes.Length < 2 || nextByte == NewLineBytes[1]))
                    {
                        byte[] desiredMessage = _recievedBytes.GetRange(0, bytesFromStart).ToArray();
                        _recievedBytes.RemoveRange(0, bytesFromStart + NewLineBytes.Length);
                        lock (BytesSeparated) {
                            BytesSeparated.Add(desiredMessage);
                        }
                        needToTryAgain = true; //start all over again
                        break;
                    }
                    bytesFromStart++;
                }
            }
            // Any partial line left over is logged on every call until it completes.
            if( _recievedBytes.Count > 0 )
            {
                Debug.Log("Got so far: " + Serialize.ParseString(_recievedBytes.ToArray()));
            }
        }

        /// <summary>
        /// Counts brace depth and cuts at the first close brace that brings the depth to zero or
        /// below, keeping the braces in the message. For example, {"a":{"b":1}} reaches depths 1,
        /// 2, 1, 0 and is cut at the last brace, while a trailing partial object stays buffered.
        /// Bytes before the first open brace, such as whitespace between objects, stay at the front
        /// of the next message.
        /// </summary>
        private void ProcessIncomingDataJson()
        {
            bool needToTryAgain = true;
            while (needToTryAgain)
            {
                needToTryAgain = false;
                int bytesFromStart = 0;
                int bracketCounter = 0;
                for(int i = 0; i < _recievedBytes.Count; i++ )
                {
                    byte thisByte = _recievedBytes[i];
                    bytesFromStart++;

                    if (thisByte == JsonOpenBracketByte)
                    {
                        bracketCounter++;
                    }
                    else if (thisByte == JsonCloseBracketByte)
                    {
                        // A stray close brace at depth zero drops to -1 and is cut off together
                        // with any bytes before it.
                        bracketCounter--;
                        if (bracketCounter <= 0)
                        {
                            byte[] desiredMessage = _recievedBytes.GetRange(0, bytesFromStart).ToArray();
                            _recievedBytes.RemoveRange(0, bytesFromStart);
                            lock (BytesSeparated) {
                                BytesSeparated.Add(desiredMessage);
                            }
                            needToTryAgain = true; //start all over again
                            break;
                        }
                    }
                }
            }
            // Only logs when more than one byte remains, so a single leftover byte goes unlogged.
            if (_recievedBytes.Count > 1)
            {
                _logger.Trace("Json Got so far: {0}", Serialize.ParseString(_recievedBytes.ToArray()));
            }
        }
        
        /// <summary>
        /// Uses the same depth counting as ProcessIncomingDataJson, but with square brackets, so
        /// messages are top-level arrays.
        /// </summary>
        private void ProcessIncomingDataSquareBracket()
        {
            bool needToTryAgain = true;
            while (needToTryAgain)
            {
                needToTryAgain = false;
                int bytesFromStart = 0;
                int bracketCounter = 0;
                for(int i = 0; i < _recievedBytes.Count; i++ )
                {
                    byte thisByte = _recievedBytes[i];
                    bytesFromStart++;

                    if (thisByte == SquareBracketOpenBracketByte)
                    {
                        bracketCounter++;
                    }
                    else if (thisByte == SquareBracketCloseBracketByte)
                    {
                        bracketCounter--;
                        if (bracketCounter <= 0)
                        {
                            byte[] desiredMessage = _recievedBytes.GetRange(0, bytesFromStart).ToArray();
                            _recievedBytes.RemoveRange(0, bytesFromStart);
                            lock (BytesSeparated) {
                                BytesSeparated.Add(desiredMessage);
                            }
                            needToTryAgain = true; //start all over again
                            break;
                        }
                    }
                }
            }
            if (_recievedBytes.Count > 1)
            {
                _logger.Trace("Square bracket Got so far: {0}", Serialize.ParseString(_recievedBytes.ToArray()));
            }
        }
    }
}
