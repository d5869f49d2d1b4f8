#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace com.syvefen.fra.network.gameserver
{

    /// <summary>
    /// Envelope for one message; a receiver reads the required type and then looks at whichever
    /// payload property it expects, which is non-null only if the sender filled it. Payload tags
    /// run 3 to 22, and the later additions take 23 and 24, so existing numbers never moved.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GameServerMessage")]
    public class GameServerMessage : global::ProtoBuf.IExtensible
    {
        private com.syvefen.fra.network.gameserver.MessageType _type;
        /// <summary>
        /// IsRequired makes protobuf-net write this field even when it holds its default, so the
        /// type is always on the wire; as a varint under tag 1 its key byte is 0x08, and a value of
        /// 3 costs two bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public com.syvefen.fra.network.gameserver.MessageType type
        {
            get { return _type; }
            set { _type = value; }
        }

        private long _sequenceNumber;
        /// <summary>
        /// Optional with a default of 0, so a sequence number of 0 is not written and a receiver
        /// cannot tell it from an absent one; 300 is sent as key 0x10 plus the varint AC 02, three
        /// bytes in all.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"sequenceNumber", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(long))]
        public long sequenceNumber
        {
            get { return _sequenceNumber; }
            set { _sequenceNumber = value; }
        }

        private float _timestamp;
        /// <summary>
        /// A float is always four fixed bytes; with tag 23 the key is (23 &lt;&lt; 3) | 5 = 189,
        /// which needs two varint bytes, so a non-zero timestamp costs six bytes while 0 is skipped
        /// entirely.
        /// </summary>
        [global::ProtoBuf.ProtoMember(23, IsRequired = false, Name=@"timestamp", DataFormat = global::ProtoBuf.DataFormat.FixedSize), global::System.ComponentModel.DefaultValue(default(float))]
        public float timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        private com.syvefen.fra.network.gameserver.ErrorMessage _errorMessage = null;
        /// <summary>
        /// Tag 24 gives a two-byte key (24 &lt;&lt; 3 | 2 = 194); the nested error message is
        /// written only when this reference is not null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(24, IsRequired = false, Name=@"errorMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.ErrorMessage))]
        public com.syvefen.fra.network.gameserver.ErrorMessage errorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.ConnectionRequest _connectionRequest = null;
        /// <summary>
        /// Nested payloads like this one are length-delimited: protobuf-net writes the tag, the
        /// byte length and then the inner message, and on reading builds a new instance only if the
        /// tag appears.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"connectionRequest", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.ConnectionRequest))]
        public com.syvefen.fra.network.gameserver.ConnectionRequest connectionRequest
        {
            get { return _connectionRequest; }
            set { _connectionRequest = value; }
        }

        private com.syvefen.fra.network.gameserver.LobbyState _lobbyState = null;
        /// <summary>
        /// Null until a sender assigns a LobbyState; since the field is optional, a null value
        /// means nothing is written for tag 4.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"lobbyState", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.LobbyState))]
        public com.syvefen.fra.network.gameserver.LobbyState lobbyState
        {
            get { return _lobbyState; }
            set { _lobbyState = value; }
        }

        private com.syvefen.fra.network.gameserver.MapVoteMessage _mapVoteMessage = null;
        /// <summary>
        /// Same pattern as the other payloads: tag 5, length-delimited, omitted when null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"mapVoteMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.MapVoteMessage))]
        public com.syvefen.fra.network.gameserver.MapVoteMessage mapVoteMessage
        {
            get { return _mapVoteMessage; }
            set { _mapVoteMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.GameStateUpdate _gameStateUpdate = null;
        /// <summary>
        /// Tag 6 payload; because tags 1 to 15 fit in a one-byte key, the payloads numbered up to
        /// 15 cost one byte less per use than those from 16 on.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"gameStateUpdate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.GameStateUpdate))]
        public com.syvefen.fra.network.gameserver.GameStateUpdate gameStateUpdate
        {
            get { return _gameStateUpdate; }
            set { _gameStateUpdate = value; }
        }

        private com.syvefen.fra.network.gameserver.SimpleUpdate _simpleUpdate = null;
        /// <summary>
        /// Tag 7 payload, written only when set.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"simpleUpdate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.SimpleUpdate))]
        public com.syvefen.fra.network.gameserver.SimpleUpdate simpleUpdate
        {
            get { return _simpleUpdate; }
            set { _simpleUpdate = value; }
        }

        private com.syvefen.fra.network.gameserver.PickupPowerupMessage _pickupPowerupMessage = null;
        /// <summary>
        /// Tag 8 payload; distinct from powerupMessage at tag 9, and the two may be set
        /// independently since nothing here enforces a single payload.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"pickupPowerupMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.PickupPowerupMessage))]
        public com.syvefen.fra.network.gameserver.PickupPowerupMessage pickupPowerupMessage
        {
            get { return _pickupPowerupMessage; }
            set { _pickupPowerupMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.PowerupMessage _powerupMessage = null;
        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"powerupMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.PowerupMessage))]
        public com.syvefen.fra.network.gameserver.PowerupMessage powerupMessage
        {
            get { return _powerupMessage; }
            set { _powerupMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.PlayerHitMessage _playerHitMessage = null;
        /// <summary>
        /// Tag 10 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name=@"playerHitMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.PlayerHitMessage))]
        public com.syvefen.fra.network.gameserver.PlayerHitMessage playerHitMessage
        {
            get { return _playerHitMessage; }
            set { _playerHitMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.FinishMessage _finishMessage = null;
        /// <summary>
        /// Tag 11 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name=@"finishMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.FinishMessage))]
        public com.syvefen.fra.network.gameserver.FinishMessage finishMessage
        {
            get { return _finishMessage; }
            set { _finishMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.GameResultMessage _gameResultMessage = null;
        /// <summary>
        /// Tag 12 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name=@"gameResultMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.GameResultMessage))]
        public com.syvefen.fra.network.gameserver.GameResultMessage gameResultMessage
        {
            get { return _gameResultMessage; }
            set { _gameResultMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.AckMessage _ackMessage = null;
        /// <summary>
        /// Tag 13 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name=@"ackMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.AckMessage))]
        public com.syvefen.fra.network.gameserver.AckMessage ackMessage
        {
            get { return _ackMessage; }
            set { _ackMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.P2PMessage _p2pMessage = null;
        /// <summary>
        /// Tag 14 payload; together with tags 15 to 17 it forms the group of p2p-prefixed payloads
        /// on this envelope.
        /// </summary>
        [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name=@"p2pMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.P2PMessage))]
        public com.syvefen.fra.network.gameserver.P2PMessage p2pMessage
        {
            get { return _p2pMessage; }
            set { _p2pMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.P2PConnectMessage _p2pConnectMessage = null;
        /// <summary>
        /// Tag 15 is the last one-byte key (15 &lt;&lt; 3 | 2 = 122).
        /// </summary>
        [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name=@"p2pConnectMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.P2PConnectMessage))]
        public com.syvefen.fra.network.gameserver.P2PConnectMessage p2pConnectMessage
        {
            get { return _p2pConnectMessage; }
            set { _p2pConnectMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage _p2pconnectedToPeer = null;
        /// <summary>
        /// From tag 16 on the key needs two bytes, since (16 &lt;&lt; 3) | 2 = 130 exceeds the 127
        /// that one varint byte can hold.
        /// </summary>
        [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name=@"p2pconnectedToPeer", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage))]
        public com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage p2pconnectedToPeer
        {
            get { return _p2pconnectedToPeer; }
            set { _p2pconnectedToPeer = value; }
        }

        private com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage _P2PConnectedToUdpMessage = null;
        /// <summary>
        /// The property shares its name with its type; only the tag number 17 matters on the wire,
        /// so renaming the property would not change the encoded bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(17, IsRequired = false, Name=@"P2PConnectedToUdpMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage))]
        public com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage P2PConnectedToUdpMessage
        {
            get { return _P2PConnectedToUdpMessage; }
            set { _P2PConnectedToUdpMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.DisconnectionMessage _disconnectedMessage = null;
        /// <summary>
        /// Property name and type name differ here; as elsewhere, tag 18 alone identifies the field
        /// in the encoded message.
        /// </summary>
        [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name=@"disconnectedMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.DisconnectionMessage))]
        public com.syvefen.fra.network.gameserver.DisconnectionMessage disconnectedMessage
        {
            get { return _disconnectedMessage; }
            set { _disconnectedMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.EliminationMessage _eliminationMessage = null;
        /// <summary>
        /// Tag 19 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(19, IsRequired = false, Name=@"eliminationMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.EliminationMessage))]
        public com.syvefen.fra.network.gameserver.EliminationMessage eliminationMessage
        {
            get { return _eliminationMessage; }
            set { _eliminationMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.CheckpointPassedMessage _checkpointPassedMessage = null;
        /// <summary>
        /// Tag 20 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name=@"checkpointPassedMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.CheckpointPassedMessage))]
        public com.syvefen.fra.network.gameserver.CheckpointPassedMessage checkpointPassedMessage
        {
            get { return _checkpointPassedMessage; }
            set { _checkpointPassedMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.PartyAssemblyMessage _partyAssemblyMessage = null;
        /// <summary>
        /// Tag 21 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name=@"partyAssemblyMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.PartyAssemblyMessage))]
        public com.syvefen.fra.network.gameserver.PartyAssemblyMessage partyAssemblyMessage
        {
            get { return _partyAssemblyMessage; }
            set { _partyAssemblyMessage = value; }
        }

        private com.syvefen.fra.network.gameserver.ClanTwoVsTwoState _clanTwoVsTwoState = null;
        /// <summary>
        /// Tag 22 payload, omitted while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(22, IsRequired = false, Name=@"clanTwoVsTwoState", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.ClanTwoVsTwoState))]
        public com.syvefen.fra.network.gameserver.ClanTwoVsTwoState clanTwoVsTwoState
        {
            get { return _clanTwoVsTwoState; }
            set { _clanTwoVsTwoState = value; }
        }
        /// <summary>
        /// Holds fields whose tags this class does not declare, so an older reader can keep and
        /// re-send data written by a newer sender; stays null until protobuf-net needs it.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// protobuf-net calls this during reading and writing; with createIfMissing false it
        /// returns the current store, possibly null, and with true it creates one on first use.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Payload a client sends to join a game: the required player id and request type, an optional
    /// party request, game options and an auth token.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ConnectionRequest")]
    public class ConnectionRequest : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Values are written as varints; QUICK_PLAY is 0 and therefore the value a new request
        /// starts with.
        /// </summary>
        [global::ProtoBuf.ProtoContract(Name=@"ConnectionRequestType")]
        public enum ConnectionRequestType
        {
            
            /// <summary>
            /// Being 0, this is also what requestType holds if never assigned, yet it is still
            /// written because requestType is required.
            /// </summary>
            [global::ProtoBuf.ProtoEnum(Name=@"QUICK_PLAY", Value=0)]
            QUICK_PLAY = 0,
            
            [global::ProtoBuf.ProtoEnum(Name=@"TWO_VERSUS_TWO", Value=1)]
            TWO_VERSUS_TWO = 1,
            
            [global::ProtoBuf.ProtoEnum(Name=@"ARENA", Value=2)]
            ARENA = 2,
            
            [global::ProtoBuf.ProtoEnum(Name=@"CUSTOM", Value=3)]
            CUSTOM = 3,
        }
            
        /// <summary>
        /// Optional party details carried inside ConnectionRequest at tag 3.
        /// </summary>
        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PartyRequest")]
        public class PartyRequest : global::ProtoBuf.IExtensible
        {
            /// <summary>
            /// No member is 0, so the field initializer below sets CREATE explicitly rather than
            /// relying on the enum default.
            /// </summary>
            [global::ProtoBuf.ProtoContract(Name=@"PartyRequestType")]
            public enum PartyRequestType
            {
                
                [global::ProtoBuf.ProtoEnum(Name=@"CREATE", Value=1)]
                CREATE = 1,
                
                [global::ProtoBuf.ProtoEnum(Name=@"JOIN", Value=2)]
                JOIN = 2,
            }
                
            /// <summary>
            /// Starts as an empty string and, matching the DefaultValue, an empty partyId is not
            /// written; a reader that gets no tag 1 keeps the empty string.
            /// </summary>
            private string _partyId = "";
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"partyId", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string partyId
            {
                get { return _partyId; }
                set { _partyId = value; }
            }

            /// <summary>
            /// Initialized to CREATE and declared with DefaultValue CREATE, so a CREATE request
            /// sends no tag 2 and a reader falls back to CREATE; only JOIN produces bytes here.
            /// </summary>
            private PartyRequestType _partyRequestType = PartyRequestType.CREATE;
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"partyRequestType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(PartyRequestType.CREATE)]
            public PartyRequestType partyRequestType
            {
                get { return _partyRequestType; }
                set { _partyRequestType = value; }
            }

            private int _partySize;
            /// <summary>
            /// A partySize of 0 is the default and is omitted from the encoding.
            /// </summary>
            [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"partySize", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int partySize
            {
                get { return _partySize; }
                set { _partySize = value; }
            }
            /// <summary>
            /// Unknown-field store for PartyRequest, handled the same way as in the envelope.
            /// </summary>
            private global::ProtoBuf.IExtension extensionObject;
            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        /// <summary>
        /// Has no initializer, so it is null until assigned; it is required and therefore written
        /// on every serialize.
        /// </summary>
        private string _playerId;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }

        private ConnectionRequestType _requestType;
        /// <summary>
        /// Required, so even QUICK_PLAY (0) is written as tag 2.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"requestType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public ConnectionRequestType requestType
        {
            get { return _requestType; }
            set { _requestType = value; }
        }

        private ConnectionRequest.PartyRequest _partyRequest = null;
        /// <summary>
        /// Null means no party request; protobuf-net then writes no tag 3.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"partyRequest", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(ConnectionRequest.PartyRequest))]
        public ConnectionRequest.PartyRequest partyRequest
        {
            get { return _partyRequest; }
            set { _partyRequest = value; }
        }

        private bool _botsEnabled;
        /// <summary>
        /// A false value is the default and is skipped; true costs two bytes, the key 0x20 and
        /// 0x01.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"botsEnabled", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(default(bool))]
        public bool botsEnabled
        {
            get { return _botsEnabled; }
            set { _botsEnabled = value; }
        }

        private bool _powerUpsEnabled;
        /// <summary>
        /// Same rule as botsEnabled: only true is written, under tag 5.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"powerUpsEnabled", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(default(bool))]
        public bool powerUpsEnabled
        {
            get { return _powerUpsEnabled; }
            set { _powerUpsEnabled = value; }
        }

        private int _mapId;
        /// <summary>
        /// Varint under tag 6; 0 is skipped, and a negative id would be sign-extended to ten bytes
        /// by the two's-complement encoding.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"mapId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int mapId
        {
            get { return _mapId; }
            set { _mapId = value; }
        }

        private string _authToken = "";
        /// <summary>
        /// Defaults to empty and is not written while empty, so requests without a token carry no
        /// tag 7.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"authToken", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string authToken
        {
            get { return _authToken; }
            set { _authToken = value; }
        }
        /// <summary>
        /// Unknown-field store for ConnectionRequest.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Event payload carrying an identity and a placement, both plain ints.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"DisconnectionMessage")]
    public class DisconnectionMessage : global::ProtoBuf.IExtensible
    {
        private int _identity;
        /// <summary>
        /// An identity of 0 equals the default and is not written, so a reader sees 0 either way.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"identity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int identity
        {
            get { return _identity; }
            set { _identity = value; }
        }

        private int _placement;
        /// <summary>
        /// Placement 0 is omitted on the wire for the same reason.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"placement", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int placement
        {
            get { return _placement; }
            set { _placement = value; }
        }
        /// <summary>
        /// Unknown-field store for DisconnectionMessage.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Event payload with an identity, a checkpoint number, a long timestamp and an optional
    /// position.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CheckpointPassedMessage")]
    public class CheckpointPassedMessage : global::ProtoBuf.IExtensible
    {
        private int _identity;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"identity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int identity
        {
            get { return _identity; }
            set { _identity = value; }
        }

        private int _checkpointPassed;
        /// <summary>
        /// Varint under tag 2; checkpoint 0 is the default and is not sent.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"checkpointPassed", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int checkpointPassed
        {
            get { return _checkpointPassed; }
            set { _checkpointPassed = value; }
        }

        private long _timestamp;
        /// <summary>
        /// Unlike the envelope's fixed-size float timestamp, this one is a long varint, so its size
        /// grows with the value: 1,000,000 takes three bytes, 0 takes none.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"timestamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(long))]
        public long timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        private com.syvefen.fra.network.gameserver.Position _pos = null;
        /// <summary>
        /// Position is nested length-delimited under tag 4 and skipped while null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"pos", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.Position))]
        public com.syvefen.fra.network.gameserver.Position pos
        {
            get { return _pos; }
            set { _pos = value; }
        }
        /// <summary>
        /// Unknown-field store for CheckpointPassedMessage.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Same field tags and types as DisconnectionMessage, so the two encode identically; the
    /// envelope tag (18 or 19) is what tells them apart.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"EliminationMessage")]
    public class EliminationMessage : global::ProtoBuf.IExtensible
    {
        private int _identity;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"identity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int identity
        {
            get { return _identity; }
            set { _identity = value; }
        }

        private int _placement;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"placement", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int placement
        {
            get { return _placement; }
            set { _placement = value; }
        }
        /// <summary>
        /// Unknown-field store for EliminationMessage.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Lobby snapshot: repeated player and bot records, a game id, two map ints, a reroll flag, a
    /// lobby time and an optional arena map.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LobbyState")]
    public class LobbyState : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// One participant's record, used for entries of both the players and bots lists.
        /// </summary>
        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PlayerLobbyState")]
        public class PlayerLobbyState : global::ProtoBuf.IExtensible
        {
            private int _identity;
            /// <summary>
            /// Varint under tag 1; 0 is omitted.
            /// </summary>
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"identity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int identity
            {
                get { return _identity; }
                set { _identity = value; }
            }

            private string _playerId = "";
            /// <summary>
            /// Empty by default and omitted while empty.
            /// </summary>
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string playerId
            {
                get { return _playerId; }
                set { _playerId = value; }
            }

            private string _username = "";
            [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"username", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string username
            {
                get { return _username; }
                set { _username = value; }
            }

            /// <summary>
            /// Read-only list with no setter: protobuf-net adds decoded items to this existing
            /// instance, so it is never null, and reading into a reused object appends rather than
            /// replaces. Packed, [3, 7, 200] is written as key 0x22, length 4, then 03 07 C8 01,
            /// six bytes instead of seven unpacked.
            /// </summary>
            private readonly global::System.Collections.Generic.List<int> _outfit = new global::System.Collections.Generic.List<int>();
            [global::ProtoBuf.ProtoMember(4, Name=@"outfit", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, Options = global::ProtoBuf.MemberSerializationOptions.Packed)]
            public global::System.Collections.Generic.List<int> outfit
            {
                get { return _outfit; }
            }

            private readonly global::System.Collections.Generic.List<int> _powerups = new global::System.Collections.Generic.List<int>();
            /// <summary>
            /// Packed read-only list like outfit; an empty list writes nothing for tag 5.
            /// </summary>
            [global::ProtoBuf.ProtoMember(5, Name=@"powerups", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, Options = global::ProtoBuf.MemberSerializationOptions.Packed)]
            public global::System.Collections.Generic.List<int> powerups
            {
                get { return _powerups; }
            }

            private int _managingPlayerIdentity;
            /// <summary>
            /// Plain int under tag 6, omitted when 0.
            /// </summary>
            [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"managingPlayerIdentity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int managingPlayerIdentity
            {
                get { return _managingPlayerIdentity; }
                set { _managingPlayerIdentity = value; }
            }

            private int _level;
            [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int level
            {
                get { return _level; }
                set { _level = value; }
            }

            private int _league;
            /// <summary>
            /// Varint under tag 8, omitted when 0.
            /// </summary>
            [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"league", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int league
            {
                get { return _league; }
                set { _league = value; }
            }

            private string _clanName = "";
            /// <summary>
            /// Empty by default and skipped while empty.
            /// </summary>
            [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"clanName", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string clanName
            {
                get { return _clanName; }
                set { _clanName = value; }
            }

            private readonly global::System.Collections.Generic.List<int> _clanBadge = new global::System.Collections.Generic.List<int>();
            /// <summary>
            /// Packed read-only int list under tag 10, following the same append-on-read rule as
            /// outfit.
            /// </summary>
            [global::ProtoBuf.ProtoMember(10, Name=@"clanBadge", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, Options = global::ProtoBuf.MemberSerializationOptions.Packed)]
            public global::System.Collections.Generic.List<int> clanBadge
            {
                get { return _clanBadge; }
            }

            private int _icon;
            [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name=@"icon", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int icon
            {
                get { return _icon; }
                set { _icon = value; }
            }

            private int _prestige;
            [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name=@"prestige", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int prestige
            {
                get { return _prestige; }
                set { _prestige = value; }
            }

            private bool _isClanSupporter;
            /// <summary>
            /// Only true is written, as key 0x68 followed by 0x01.
            /// </summary>
            [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name=@"isClanSupporter", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(default(bool))]
            public bool isClanSupporter
            {
                get { return _isClanSupporter; }
                set { _isClanSupporter = value; }
            }

            private bool _hasXpPotion;
            /// <summary>
            /// Only true is written under tag 14.
            /// </summary>
            [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name=@"hasXpPotion", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(default(bool))]
            public bool hasXpPotion
            {
                get { return _hasXpPotion; }
                set { _hasXpPotion = value; }
            }

            private string _clanId = "";
            /// <summary>
            /// Tag 15 still fits a one-byte key; it is the highest tag in PlayerLobbyState.
            /// </summary>
            [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name=@"clanId", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string clanId
            {
                get { return _clanId; }
                set { _clanId = value; }
            }
            /// <summary>
            /// Unknown-field store for PlayerLobbyState.
            /// </summary>
            private global::ProtoBuf.IExtension extensionObject;
            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        /// <summary>
        /// Arena layout description nested in LobbyState at tag 8: a map id, a theme and an ordered
        /// module id list.
        /// </summary>
        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ArenaMap")]
        public class ArenaMap : global::ProtoBuf.IExtensible
        {
            private int _arenaMapId;
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"arenaMapId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int arenaMapId
            {
                get { return _arenaMapId; }
                set { _arenaMapId = value; }
            }

            private int _arenaTheme;
            /// <summary>
            /// Varint under tag 2, omitted when 0.
            /// </summary>
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"arenaTheme", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
            public int arenaTheme
            {
                get { return _arenaTheme; }
                set { _arenaTheme = value; }
            }

            private readonly global::System.Collections.Generic.List<int> _moduleIds = new global::System.Collections.Generic.List<int>();
            /// <summary>
            /// Packed read-only list; entries keep their order on the wire, so the receiver gets
            /// the module ids in the order they were added.
            /// </summary>
            [global::ProtoBuf.ProtoMember(3, Name=@"moduleIds", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, Options = global::ProtoBuf.MemberSerializationOptions.Packed)]
            public global::System.Collections.Generic.List<int> moduleIds
            {
                get { return _moduleIds; }
            }
            private global::ProtoBuf.IExtension extensionObject;
            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        /// <summary>
        /// Repeated nested messages cannot be packed, so each player is written as its own tag-1
        /// length-delimited entry; the list itself is read-only and filled by appending.
        /// </summary>
        private readonly global::System.Collections.Generic.List<com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState> _players = new global::System.Collections.Generic.List<com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState>();
        [global::ProtoBuf.ProtoMember(1, Name=@"players", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState> players
        {
            get { return _players; }
        }

        private readonly global::System.Collections.Generic.List<com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState> _bots = new global::System.Collections.Generic.List<com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState>();
        /// <summary>
        /// Bots use the same record type as players but a separate tag, so a reader distinguishes
        /// them only by which list they land in.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name=@"bots", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState> bots
        {
            get { return _bots; }
        }

        private int _gameId;
        /// <summary>
        /// Varint under tag 3; a gameId of 0 is not written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"gameId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int gameId
        {
            get { return _gameId; }
            set { _gameId = value; }
        }

        private int _mapA;
        /// <summary>
        /// Plain int under tag 4, omitted when 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"mapA", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int mapA
        {
            get { return _mapA; }
            set { _mapA = value; }
        }

        private int _mapB;
        /// <summary>
        /// Plain int under tag 5, omitted when 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"mapB", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int mapB
        {
            get { return _mapB; }
            set { _mapB = value; }
        }

        private bool _hasRerolled;
        /// <summary>
        /// Only true is written under tag 6; false and absent read the same.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"hasRerolled", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(default(bool))]
        public bool hasRerolled
        {
            get { return _hasRerolled; }
            set { _hasRerolled = value; }
        }

        private long _lobbyTime;
        /// <summary>
        /// Long varint under tag 7; 0 is skipped and larger values take more bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"lobbyTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(long))]
        public long lobbyTime
        {
            get { return _lobbyTime; }
            set { _lobbyTime = value; }
        }

        private com.syvefen.fra.network.gameserver.LobbyState.ArenaMap _arenaMap = null;
        /// <summary>
        /// Stays null unless the sender includes an arena layout.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"arenaMap", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(com.syvefen.fra.network.gameserver.LobbyState.ArenaMap))]
        public com.syvefen.fra.network.gameserver.LobbyState.ArenaMap arenaMap
        {
            get { return _arenaMap; }
            set { _arenaMap = value; }
        }
        /// <summary>
        /// Unknown-field store for LobbyState.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
