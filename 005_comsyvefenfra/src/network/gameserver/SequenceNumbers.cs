namespace FraClassLibrary.Game.Network.GameServer
{
    /// <summary>
    /// How ReliableUdpManager numbers and checks a message type on the UDP channel.
    /// </summary>
    public enum UdpSequenceType
    {
        Ack,
        UpdateSequenceNumber,
        NoAck,
        StrictlyOrderedSequenceNumber
    }

    /// <summary>
    /// The last sequence number applied (or sent) in each of the two numbered UDP streams.
    /// </summary>
    public class SequenceNumbers
    {
        public long LatestUpdateSequenceNumberApplied;
        public long LatestStrictlyOrderedSequenceNumberApplied;
    }
}
