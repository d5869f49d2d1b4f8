/*
 * Adds delivery guarantees on top of the UDP socket that owns it: outgoing messages get numbers
 * from separate update and strictly ordered counters, and messages that need acknowledgement are
 * kept in a pending list. That list is resent whenever at least 300 ms have passed since the last
 * send, until a matching ACK flags it. Incoming datagrams are routed by message type: position
 * updates are applied only if newer than the last one, strictly ordered messages are acknowledged
 * and applied in sequence with early arrivals held back, and a P2P_CONNECT is answered with a
 * HEARTBEAT and marks contact as confirmed. The socket sets ApplyDatagram to hand accepted bytes
 * on and drives resends from its Update loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.syvefen.core.log;
using FraClassLibrary.Game.Network.GameServer;
using ProtoBuf;

namespace com.syvefen.fra.network.gameserver
{
    /// <summary>
    /// One sent message waiting for its ACK; LastSent starts at construction so the first resend
    /// comes no sooner than one timeout after the original send.
    /// </summary>
    public class PendingMessage
    {
        public GameServerMessage Message;
        public DateTime LastSent;
        /// <summary>
        /// Set when an ACK arrives; the entry is only removed on the next resend pass.
        /// </summary>
        public bool FlagForRemoval;

        public PendingMessage(GameServerMessage message)
        {
            Message = message;
            LastSent = DateTime.UtcNow;
        }
    }
    
    public class ReliableUdpManager
    {
        /// <summary>
        /// Milliseconds, compared against the time elapsed since LastSent.
        /// </summary>
        private const int ResendTimeout = 300;
        
        private readonly GameServerUdpSocket _channel;

        private MemoryStream _memoryStream;
        
        
        //FIFO do not process the message until there are no "holes".  A cached hole will arrive faster anyway
        //NOTICE: does not even check for freeBeforeSeqNr.
        private readonly List<GameServerMessage> _stritclyOrderedMessageQueue;

        /// <summary>
        /// Receives the bytes of every message that passes the ordering checks; if it is unset,
        /// accepted messages are delivered nowhere.
        /// </summary>
        public Action<byte[]> ApplyDatagram;

        /// <summary>
        /// Local counters number what this side sends; remote counters hold the highest number
        /// applied so far from the peer, per stream.
        /// </summary>
        private SequenceNumbers _localSequenceNumbers;
        private SequenceNumbers _remoteSequenceNumbers;

        private readonly List<PendingMessage> _pendingAck;

        /// <summary>
        /// Becomes true only when the peer's P2P_CONNECT arrives, and is reset by CleanUp.
        /// </summary>
        private bool _receivedContactConfirmation;
        
        
        
        public ReliableUdpManager(GameServerUdpSocket channel)
        {
            _channel = channel;
            _stritclyOrderedMessageQueue = new List<GameServerMessage>();
            _pendingAck = new List<PendingMessage>();
            _localSequenceNumbers = new SequenceNumbers();
            _remoteSequenceNumbers = new SequenceNumbers();
        }

        /// <summary>
        /// ACK carries no sequence number of its own. UPDATE_POSITION uses the latest-wins update
        /// sequence. P2P_CONNECT is neither numbered nor acknowledged. Every other type is delivered
        /// strictly in order.
        /// </summary>
        public static UdpSequenceType GetSequenceTypeForMessageType(MessageType type)
        {
            if (type == MessageType.ACK)
            {
                return UdpSequenceType.Ack;
            }
            
            if (type == MessageType.UPDATE_POSITION)
            {
                return UdpSequenceType.UpdateSequenceNumber;
            }

            if (type == MessageType.P2P_CONNECT)
            {
                return UdpSequenceType.NoAck;
            }
            
            return UdpSequenceType.StrictlyOrderedSequenceNumber;
        }

        /// <summary>
        /// Update and strictly ordered messages have separate counters, so the same number can
        /// appear in both streams. For example, if the last strict number was 4, this returns 5.
        /// ACK and P2P_CONNECT get 0, and the socket then leaves the message's sequenceNumber unset.
        /// </summary>
        public long CreateMyNextSequenceNumber(MessageType type)
        {
            UdpSequenceType seqType = GetSequenceTypeForMessageType(type);
            if (seqType == UdpSequenceType.UpdateSequenceNumber)
            {
                _localSequenceNumbers.LatestUpdateSequenceNumberApplied += 1;
                return _localSequenceNumbers.LatestUpdateSequenceNumberApplied;
            }
            else if (seqType == UdpSequenceType.StrictlyOrderedSequenceNumber)
            {
                _localSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied += 1;
                return _localSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied;
            }

            return 0; //undefined, no check
        }

        /// <summary>
        /// Deserializes once only to read the type and sequence number, then passes the original
        /// bytes on, so the consumer deserializes them again.
        /// </summary>
        public void OnReceiveDatagram(byte[] datagram)
        {
            _memoryStream = new MemoryStream(datagram);
            var msg = (GameServerMessage)GameSerializer.Instance.Deserialize(_memoryStream, null, typeof(GameServerMessage));
            UdpSequenceType type = GetSequenceTypeForMessageType(msg.type);
            if (type == UdpSequenceType.Ack)
            {
                Loggers.NetworkGame.TraceJson("R UDP ACK: {0}", msg);
            }
            else
            {
                Loggers.NetworkGame.TraceJson("R UDP: {0}", msg);
            }
            
            if (type == UdpSequenceType.Ack)
            {
                // Flags every pending entry carrying the acknowledged number.
                RemovePendingAckMessages(msg.ackMessage.sequenceNumberAck);
            }
            else if (type == UdpSequenceType.UpdateSequenceNumber)
            {
                CheckUpdateSequenceNumber(datagram, msg);
            }
            else if (type == UdpSequenceType.StrictlyOrderedSequenceNumber)
            {
                CheckStrictlyOrderedSequenceNumber(datagram, msg);
            }
            else
            {
                if (msg.type == MessageType.P2P_CONNECT)
                {
                    // The HEARTBEAT reply goes through SendMessage, so it is neither numbered nor
                    // kept for resend.
                    GameServerMessage message = new GameServerMessage();
                    message.type = MessageType.HEARTBEAT;
                    _channel.SendMessage(message);
                    _receivedContactConfirmation = true;
                }
            }
        }

        /// <summary>
        /// Latest wins: if the last applied update was 7, update 9 is applied and becomes the
        /// latest, and a late 8 or a repeated 9 is discarded.
        /// </summary>
        private void CheckUpdateSequenceNumber(byte[] datagram, GameServerMessage message)
        {
            var seqNr = message.sequenceNumber;
            //drop the message if already have a higher seq, they are ordered
            if (AlreadyReceivedUpdateSequenceNumberLarger(seqNr))
            {
                return;
            }

            if (seqNr > _remoteSequenceNumbers.LatestUpdateSequenceNumberApplied)
            {
                _remoteSequenceNumbers.LatestUpdateSequenceNumberApplied = seqNr;
                ApplyMessage(datagram);
            }
            else
            {
                Loggers.NetworkGame.Trace($"Skipping Update message {message} because we already got a higher seq nr: {_remoteSequenceNumbers.LatestUpdateSequenceNumberApplied}");
            }
        }

        private void CheckStrictlyOrderedSequenceNumber(byte[] datagram, GameServerMessage message)
        {
            // The ACK goes out before any duplicate check, so a resend whose first ACK was lost is
            // still acknowledged.
            AcknowledgeMessage(message);
            
            var newSeqNr = message.sequenceNumber;
            var isNextInLine =  
                newSeqNr == _remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied + 1;

            // A number already applied or already queued; it is applied here only if it sits in
            // the queue and is the next expected number.
            if (AlreadyReceivedStrictlyOrderedMessage(newSeqNr))
            {
                //in queue?
                if (isNextInLine && StrictlyOrderedQueueContainsSequenceNumber(newSeqNr, true))
                {
                    _remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied = newSeqNr;
                    ApplyMessage(datagram);
                    FastForwardStrictlyQueue();
                }
                Loggers.NetworkUdp.Trace($" I: \t{newSeqNr}\t{_remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied}\tAlready Acked\t{message.type}");
                return;
            }

            // Example: the last applied number is 4 and 6 is queued; 5 arrives, is applied, and
            // the fast-forward then applies 6 from the queue.
            if (isNextInLine)
            {
                _remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied = newSeqNr;
                ApplyMessage(datagram);
                FastForwardStrictlyQueue();
                Loggers.NetworkUdp.Trace($" I: \t{newSeqNr}\t{_remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied}\tApplied\t{message.type}");
            }
            else
            {
                //We have a "hole", push the message to the queue
                if (!StrictlyOrderedQueueContainsSequenceNumber(newSeqNr, false) && 
                    newSeqNr > _remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied)
                {
                    Loggers.NetworkGame.Trace("The strict seq nr queue does not contain " + newSeqNr + " adding to list");
                    _stritclyOrderedMessageQueue.Add(message);
                    Loggers.NetworkUdp.Trace($" I: \t{newSeqNr}\t{_remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied}\tQueued\t{message.type}");
                }
                else
                {
                    Loggers.NetworkUdp.Trace($" I: \t{newSeqNr}\t{_remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied}\tDropped\t{message.type}");
                }
            }
        }

        /// <summary>
        /// Linear scan that stops at the first match, so with removeIfFound only that one entry is
        /// removed.
        /// </summary>
        private bool StrictlyOrderedQueueContainsSequenceNumber(long sequenceNumber, bool removeIfFound)
        {
            for (int i = 0, l = _stritclyOrderedMessageQueue.Count; i < l; ++i)
            {
                var message = _stritclyOrderedMessageQueue[i];
                long seqNr = message.sequenceNumber;
                if (sequenceNumber == seqNr)
                {
                    if (removeIfFound)
                    {
                        _stritclyOrderedMessageQueue.RemoveAt(i);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The ACK echoes the received number and is sent with SendMessage, so it gets no number of
        /// its own and is never resent.
        /// </summary>
        private void AcknowledgeMessage(GameServerMessage toAck)
        {
            GameServerMessage ack = new GameServerMessage();
            ack.type = MessageType.ACK;
            ack.ackMessage = new AckMessage();
            ack.ackMessage.sequenceNumberAck = toAck.sequenceNumber;
            _channel.SendMessage(ack);

        }

        private void ApplyMessage(byte[] datagram)
        {
            ApplyDatagram?.Invoke(datagram);
        }

        /// <summary>
        /// Each pass looks for the entry numbered one past the latest applied, re-serializes it,
        /// applies it, removes it and advances the counter, then breaks because the list has
        /// changed. It stops after a full pass finds nothing. With latest 5 and a queue of 8, 6, 7,
        /// three passes apply 6, 7 and 8.
        /// </summary>
        private void FastForwardStrictlyQueue()
        {
            if (_stritclyOrderedMessageQueue.Count <= 0)
            {
                return;
            }

            bool applied = true;
            while (applied)
            {
                applied = false;
                for (int i = 0, l = _stritclyOrderedMessageQueue.Count; i < l; ++i)
                {
                    var msg = _stritclyOrderedMessageQueue[i];
                    long frontSeqNr = msg.sequenceNumber;
                    //find if it is eligible to be applied now:
                    if (_remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied + 1 == frontSeqNr)
                    {
                        applied = true;
                        //found (probably the first)
                        var destination = new MemoryStream();
                        GameSerializer.Instance.Serialize(destination, msg);
                        ApplyMessage(destination.ToArray());
                        _stritclyOrderedMessageQueue.RemoveAt(i);
                        _remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied = frontSeqNr;
                        Loggers.NetworkGame.Debug(String.Format("Found next message in queue, applying it! {0}", frontSeqNr));
                        break;
                    }
                }
            }
        }

        private bool AlreadyReceivedUpdateSequenceNumberLarger(long sequenceNumber)
        {
            // An equal number counts as already received, so repeats are dropped too.
            return sequenceNumber <= _remoteSequenceNumbers.LatestUpdateSequenceNumberApplied;
        }

        private bool AlreadyReceivedStrictlyOrderedMessage(long sequenceNumber)
        {
            //check what we have applied already
            if (sequenceNumber <= _remoteSequenceNumbers.LatestStrictlyOrderedSequenceNumberApplied)
            {
                return true;
            }
            
            //check if there is already a message in our message queue with that seq
            if (StrictlyOrderedQueueContainsSequenceNumber(sequenceNumber, false))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the message object itself. Resends go through SendMessage, which does not
        /// renumber, so each resend carries the original sequence number.
        /// </summary>
        public void AddPendingMessageIfRequiresAck(GameServerMessage messageToBeAcked)
        {
            if (MessageRequiresAck(messageToBeAcked.type))
            {
                _pendingAck.Add(new PendingMessage(messageToBeAcked));
            }
        }

        /// <summary>
        /// Only ACK and UPDATE_POSITION are exempt; every other type is kept until acknowledged.
        /// </summary>
        private bool MessageRequiresAck(MessageType type)
        {
            if (type == MessageType.ACK)
            {
                return false;
            }

            if (GetSequenceTypeForMessageType(type) == UdpSequenceType.UpdateSequenceNumber)
            {
                return false;
            }

            return true;
        }

        private void RemovePendingAckMessages(long sequenceNumberAcked)
        {
            for(int i = (_pendingAck.Count - 1); i>=0; i--)
            {
                var seqNr = _pendingAck[i].Message.sequenceNumber;
                if (sequenceNumberAcked == seqNr)
                {
                    //remove it at next resend to avoid concurrent exception
                    _pendingAck[i].FlagForRemoval = true;
                }
            }
        }

        /// <summary>
        /// Walks backward so RemoveAt does not skip entries. Flagged entries are removed first; the
        /// rest are resent and restamped once the timeout has passed. Example: an entry sent at 0
        /// ms is left alone at 250 ms and resent at 310 ms, and 310 ms becomes its new LastSent.
        /// </summary>
        public void ResendMessagesTimedOutInQueue()
        {
            var timestamp = DateTime.UtcNow;

            for(int i = (_pendingAck.Count - 1); i>=0; i--)
            {
                var pendingMessage = _pendingAck[i];
                if (pendingMessage == null)
                {
                    continue;
                }

                //remove all entries that have been pretombstoned
                if (pendingMessage.FlagForRemoval)
                {
                    _pendingAck.RemoveAt(i);
                    continue;
                }

                var lastSent = pendingMessage.LastSent;
                if ((timestamp - lastSent).TotalMilliseconds >= ResendTimeout)
                {
                    pendingMessage.LastSent = timestamp;
                    _channel.SendMessage(pendingMessage.Message);
                }
            }
        }

        public bool ReceivedContactConfirmation()
        {
            return _receivedContactConfirmation;
        }
        
        /// <summary>
        /// Clears the queues and the contact flag but leaves the sequence counters and
        /// ApplyDatagram as they are.
        /// </summary>
        public void CleanUp()
        {
            Loggers.NetworkUdp.Debug("Cleanup UDP reliable manager");
            _stritclyOrderedMessageQueue.Clear();
            _pendingAck.Clear();
            _receivedContactConfirmation = false;
        }
    }
}
