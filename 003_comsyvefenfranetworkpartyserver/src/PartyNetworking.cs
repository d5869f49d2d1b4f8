/*
 * Defines the protobuf-net message contracts that party-server clients and server exchange, all
 * inside one envelope. PartyServerMessage carries a required type plus up to thirteen optional
 * sub-message fields, and each sub-message class is a flat record of scalars, strings, packed int
 * lists or nested messages. On the wire only the ProtoMember numbers matter, so renumbering a
 * member breaks every peer built against the old numbers. Optional members with a DefaultValue
 * equal to their initializer are left off the wire when unchanged and read back as that same value
 * when absent. Every class implements IExtensible, so fields this code does not know survive a
 * decode and re-encode round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace com.syvefen.fra.network.partyserver
{
  #region Messages
  /// <summary>
  /// Wraps one PlayerLobbyState as field 1; the field starts null and is omitted entirely while
  /// null, so a reader that finds no field 1 gets a message whose state is null, not an empty
  /// PlayerLobbyState.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"PlayerJoinedMessage")]
  public class PlayerJoinedMessage : global::ProtoBuf.IExtensible
  {
    private PlayerLobbyState _state = null;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"state", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public PlayerLobbyState state
    {
      get { return _state; }
      set { _state = value; }
    }
    /// <summary>
    /// Holds wire fields whose numbers no ProtoMember here declares; Extensible.GetExtensionObject
    /// creates the store lazily only when createIfMissing is true, and the serializer writes the
    /// stored fields back out, so relaying a message from a peer with more fields keeps them.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Three independent optional fields; none of them is required, so an empty body decodes to
  /// playerId "", wasKicked false and newHostId "".
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"PlayerLeftMessage")]
  public class PlayerLeftMessage : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Because the initializer and DefaultValue are both "", an empty playerId is never written and
    /// a missing one reads back as "", so a receiver cannot tell an unset id from an empty one.
    /// </summary>
    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    /// <summary>
    /// Only true is ever written; false is the default and is skipped, costing no bytes.
    /// </summary>
    private bool _wasKicked = default(bool);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"wasKicked", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool wasKicked
    {
      get { return _wasKicked; }
      set { _wasKicked = value; }
    }

    /// <summary>
    /// Same default rule as playerId: a reader sees "" both when the sender left this unset and
    /// when it set it to "".
    /// </summary>
    private string _newHostId = "";
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"newHostId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string newHostId
    {
      get { return _newHostId; }
      set { _newHostId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Envelope for every party-server exchange: field 1 is the only required member and fields 2 to
  /// 14 each hold one kind of sub-message. Nothing in the class ties the type value to which
  /// sub-message field is filled, so the code that builds a message must set the matching one and
  /// readers must check for null.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"PartyServerMessage")]
  public class PartyServerMessage : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Required, so it is written even when its value is 0; TwosComplement encodes the enum's
    /// integer as a plain varint, e.g. a value of 5 goes out as key byte 0x08 then 0x05.
    /// </summary>
    private MessageType _type;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public MessageType type
    {
      get { return _type; }
      set { _type = value; }
    }

    /// <summary>
    /// Each sub-message field is length-delimited; a null field writes nothing at all, so a message
    /// carrying only type and one sub-message costs just those two fields.
    /// </summary>
    private ConnectionRequest _connectionRequest = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"connectionRequest", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public ConnectionRequest connectionRequest
    {
      get { return _connectionRequest; }
      set { _connectionRequest = value; }
    }

    private PartyState _partyState = null;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"partyState", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public PartyState partyState
    {
      get { return _partyState; }
      set { _partyState = value; }
    }

    private ChatMessage _chatMessage = null;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"chatMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public ChatMessage chatMessage
    {
      get { return _chatMessage; }
      set { _chatMessage = value; }
    }

    private OutfitUpdate _outfitUpdate = null;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"outfitUpdate", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public OutfitUpdate outfitUpdate
    {
      get { return _outfitUpdate; }
      set { _outfitUpdate = value; }
    }

    private PlayerStateUpdate _playerStateUpdate = null;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"playerStateUpdate", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public PlayerStateUpdate playerStateUpdate
    {
      get { return _playerStateUpdate; }
      set { _playerStateUpdate = value; }
    }

    private GameServerAddress _gameServerAddress = null;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"gameServerAddress", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public GameServerAddress gameServerAddress
    {
      get { return _gameServerAddress; }
      set { _gameServerAddress = value; }
    }

    private ServerMessage _serverMessage = null;
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"serverMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public ServerMessage serverMessage
    {
      get { return _serverMessage; }
      set { _serverMessage = value; }
    }

    private PlayerJoinedMessage _playerJoinedMessage = null;
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"playerJoinedMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public PlayerJoinedMessage playerJoinedMessage
    {
      get { return _playerJoinedMessage; }
      set { _playerJoinedMessage = value; }
    }

    private PlayerLeftMessage _playerLeftMessage = null;
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"playerLeftMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public PlayerLeftMessage playerLeftMessage
    {
      get { return _playerLeftMessage; }
      set { _playerLeftMessage = value; }
    }

    /// <summary>
    /// Fields 11 to 14 control pregame, arena lobby, game type and per-player lobby state; a new
    /// kind of sub-message needs the next unused number, 15, and must never reuse any of 1 to 14.
    /// </summary>
    private SetPregameStateMessage _setPregameStateMessage = null;
    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"setPregameStateMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public SetPregameStateMessage setPregameStateMessage
    {
      get { return _setPregameStateMessage; }
      set { _setPregameStateMessage = value; }
    }

    private SetArenaLobbyState _setArenaLobbyState = null;
    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"setArenaLobbyState", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public SetArenaLobbyState setArenaLobbyState
    {
      get { return _setArenaLobbyState; }
      set { _setArenaLobbyState = value; }
    }

    private SetGameType _setGameType = null;
    [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"setGameType", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public SetGameType setGameType
    {
      get { return _setGameType; }
      set { _setGameType = value; }
    }

    private SetPlayerLobbyState _setPlayerLobbyState = null;
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"setPlayerLobbyState", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public SetPlayerLobbyState setPlayerLobbyState
    {
      get { return _setPlayerLobbyState; }
      set { _setPlayerLobbyState = value; }
    }
    /// <summary>
    /// Unknown tags above 14 sent by a newer peer land here instead of failing the decode, and are
    /// re-emitted if this envelope is serialized again.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Carries the connect handshake: who is connecting, whether to create or join, the target party,
  /// and an error code in the same message.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"ConnectionRequest")]
  public class ConnectionRequest : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Values start at 1, so no member maps to 0; an instance whose requestType was never assigned
    /// holds 0, which matches neither CREATE nor JOIN.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"PartyRequestType")]
    public enum PartyRequestType
    {
      [global::ProtoBuf.ProtoEnum(Name = @"CREATE", Value = 1)]
      CREATE = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"JOIN", Value = 2)]
      JOIN = 2
    }

    /// <summary>
    /// Also starts at 1 with no zero member; the default for errorCode is set explicitly below.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"ConnectionErrorCode")]
    public enum ConnectionErrorCode
    {
      [global::ProtoBuf.ProtoEnum(Name = @"PARTY_NOT_FOUND", Value = 1)]
      PARTY_NOT_FOUND = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"PARTY_FULL", Value = 2)]
      PARTY_FULL = 2
    }

    /// <summary>
    /// Unlike the optional strings, this required field has no initializer, so it is null on a new
    /// instance until the caller assigns it.
    /// </summary>
    private string _playerId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    /// <summary>
    /// Required and varint-encoded, so even a CREATE request always carries field 2 with value 1.
    /// </summary>
    private ConnectionRequest.PartyRequestType _requestType;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"requestType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ConnectionRequest.PartyRequestType requestType
    {
      get { return _requestType; }
      set { _requestType = value; }
    }

    /// <summary>
    /// Optional and defaulting to "", so a request that leaves it unset sends no field 3 and the
    /// receiver reads "".
    /// </summary>
    private string _partyId = "";
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"partyId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string partyId
    {
      get { return _partyId; }
      set { _partyId = value; }
    }

    /// <summary>
    /// The initializer and DefaultValue are both PARTY_NOT_FOUND, so that value is never written
    /// and an absent field 4 reads back as PARTY_NOT_FOUND; of the two members, only PARTY_FULL
    /// ever reaches the wire.
    /// </summary>
    private ConnectionRequest.ConnectionErrorCode _errorCode = ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND)]
    public ConnectionRequest.ConnectionErrorCode errorCode
    {
      get { return _errorCode; }
      set { _errorCode = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Snapshot of a party: its id plus one PlayerLobbyState per member, sent inside the envelope's
  /// field 3.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"PartyState")]
  public class PartyState : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// The list has no setter; the serializer fills it through the getter by adding items, so
    /// decoding into an instance that already holds players appends to them rather than replacing
    /// them. Embedded messages cannot be packed, so each player is written as its own field-1
    /// entry, in list order.
    /// </summary>
    private readonly List<PlayerLobbyState> _players = new List<PlayerLobbyState>();
    [global::ProtoBuf.ProtoMember(1, Name = @"players", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public List<PlayerLobbyState> players
    {
      get { return _players; }
    }

    /// <summary>
    /// Defaults to "" and is omitted when empty, following the same rule as the other optional
    /// strings.
    /// </summary>
    private string _partyId = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"partyId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string partyId
    {
      get { return _partyId; }
      set { _partyId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Everything the lobby shows about one player, sixteen numbered fields in all; PartyState holds
  /// a list of these and PlayerJoinedMessage carries a single one.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"PlayerLobbyState")]
  public class PlayerLobbyState : global::ProtoBuf.IExtensible
  {
    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    private string _username = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"username", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string username
    {
      get { return _username; }
      set { _username = value; }
    }

    /// <summary>
    /// IsPacked writes the whole list as one length-delimited block of varints; e.g. outfit [3, 1,
    /// 2] encodes as key 0x1A (field 3, wire type 2), length 0x03, then 0x03 0x01 0x02. An empty
    /// list writes nothing. Like players, the getter-only list is appended to on decode.
    /// </summary>
    private readonly List<int> _outfit = new List<int>();
    [global::ProtoBuf.ProtoMember(3, Name = @"outfit", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, IsPacked = true)]
    public List<int> outfit
    {
      get { return _outfit; }
    }

    /// <summary>
    /// Same packed encoding as outfit under field 4; the values are sent as raw ints with no check
    /// here on their range.
    /// </summary>
    private readonly List<int> _powerups = new List<int>();
    [global::ProtoBuf.ProtoMember(4, Name = @"powerups", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, IsPacked = true)]
    public List<int> powerups
    {
      get { return _powerups; }
    }

    /// <summary>
    /// TwosComplement uses an ordinary varint, so small non-negative values are short (300 becomes
    /// 0xAC 0x02) but any negative value, such as -1, takes ten bytes. A level of 0 equals the
    /// default and is not written.
    /// </summary>
    private int _level = default(int);
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int level
    {
      get { return _level; }
      set { _level = value; }
    }

    /// <summary>
    /// Encoded like level and likewise omitted at 0.
    /// </summary>
    private int _league = default(int);
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"league", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int league
    {
      get { return _league; }
      set { _league = value; }
    }

    private string _clanName = "";
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"clanName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string clanName
    {
      get { return _clanName; }
      set { _clanName = value; }
    }

    /// <summary>
    /// Packed like outfit; its values are plain ints whose meaning this class does not fix.
    /// </summary>
    private readonly List<int> _clanBadge = new List<int>();
    [global::ProtoBuf.ProtoMember(8, Name = @"clanBadge", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, IsPacked = true)]
    public List<int> clanBadge
    {
      get { return _clanBadge; }
    }

    /// <summary>
    /// Omitted while false; a player marked true is written as field 9 with value 1.
    /// </summary>
    private bool _leader = default(bool);
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"leader", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool leader
    {
      get { return _leader; }
      set { _leader = value; }
    }

    /// <summary>
    /// Defaults to PlayerState.ONLINE, and since DefaultValue matches, ONLINE is never written and
    /// an absent field 10 reads back as ONLINE.
    /// </summary>
    private PlayerState _state = PlayerState.ONLINE;
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(PlayerState.ONLINE)]
    public PlayerState state
    {
      get { return _state; }
      set { _state = value; }
    }

    /// <summary>
    /// Fields 11 to 14 hold arena status and record; each is omitted at false or 0, so a player
    /// with no arena activity adds no bytes for them.
    /// </summary>
    private bool _activeArena = default(bool);
    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"activeArena", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool activeArena
    {
      get { return _activeArena; }
      set { _activeArena = value; }
    }

    private int _arenaWins = default(int);
    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"arenaWins", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int arenaWins
    {
      get { return _arenaWins; }
      set { _arenaWins = value; }
    }

    private int _arenaLosses = default(int);
    [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"arenaLosses", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int arenaLosses
    {
      get { return _arenaLosses; }
      set { _arenaLosses = value; }
    }

    private bool _arenaReadyToPlay = default(bool);
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"arenaReadyToPlay", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool arenaReadyToPlay
    {
      get { return _arenaReadyToPlay; }
      set { _arenaReadyToPlay = value; }
    }

    /// <summary>
    /// Icon and prestige follow the same varint and default-skip rules as level.
    /// </summary>
    private int _icon = default(int);
    [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"icon", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int icon
    {
      get { return _icon; }
      set { _icon = value; }
    }

    private int _prestige = default(int);
    [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"prestige", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int prestige
    {
      get { return _prestige; }
      set { _prestige = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// A chat line tagged with the sender's id; both fields are optional strings that read back as ""
  /// when absent.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"ChatMessage")]
  public class ChatMessage : global::ProtoBuf.IExtensible
  {
    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    private string _messageText = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"messageText", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string messageText
    {
      get { return _messageText; }
      set { _messageText = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Carries the same outfit, powerups and icon data as PlayerLobbyState, but under field numbers
  /// 2, 3 and 4 instead of 3, 4 and 15, so bytes from one class cannot be decoded as the other. The
  /// two lists are packed and getter-only, as in PlayerLobbyState.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"OutfitUpdate")]
  public class OutfitUpdate : global::ProtoBuf.IExtensible
  {
    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    private readonly List<int> _outfit = new List<int>();
    [global::ProtoBuf.ProtoMember(2, Name = @"outfit", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, IsPacked = true)]
    public List<int> outfit
    {
      get { return _outfit; }
    }

    private readonly List<int> _powerups = new List<int>();
    [global::ProtoBuf.ProtoMember(3, Name = @"powerups", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, IsPacked = true)]
    public List<int> powerups
    {
      get { return _powerups; }
    }

    private int _icon = default(int);
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"icon", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int icon
    {
      get { return _icon; }
      set { _icon = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Reports one player's PlayerState; as in PlayerLobbyState, ONLINE is the default, so an update
  /// that sets a player back to ONLINE sends only the player id.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"PlayerStateUpdate")]
  public class PlayerStateUpdate : global::ProtoBuf.IExtensible
  {
    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    private PlayerState _playerState = PlayerState.ONLINE;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"playerState", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(PlayerState.ONLINE)]
    public PlayerState playerState
    {
      get { return _playerState; }
      set { _playerState = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Where to connect for a game and which party it is for; a port of 0 is the default and is not
  /// written, so a reader sees 0 for an unset port.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"GameServerAddress")]
  public class GameServerAddress : global::ProtoBuf.IExtensible
  {
    private string _address = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"address", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string address
    {
      get { return _address; }
      set { _address = value; }
    }

    private int _port = default(int);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"port", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int port
    {
      get { return _port; }
      set { _port = value; }
    }

    private string _partyId = "";
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"partyId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string partyId
    {
      get { return _partyId; }
      set { _partyId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// A single free-text field, read back as "" when absent.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"ServerMessage")]
  public class ServerMessage : global::ProtoBuf.IExtensible
  {
    private string _messageText = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"messageText", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string messageText
    {
      get { return _messageText; }
      set { _messageText = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Requests a pregame step for the party; the enum starts at 1 like those in ConnectionRequest.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"SetPregameStateMessage")]
  public class SetPregameStateMessage : global::ProtoBuf.IExtensible
  {
    [global::ProtoBuf.ProtoContract(Name = @"PregameState")]
    public enum PregameState
    {
      [global::ProtoBuf.ProtoEnum(Name = @"FIND_SERVER", Value = 1)]
      FIND_SERVER = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"FIND_GAME", Value = 2)]
      FIND_GAME = 2,
      [global::ProtoBuf.ProtoEnum(Name = @"CANCEL", Value = 3)]
      CANCEL = 3
    }

    /// <summary>
    /// Both the initializer and DefaultValue are FIND_SERVER, so a message asking for FIND_SERVER
    /// has an empty body and only FIND_GAME or CANCEL add field 1.
    /// </summary>
    private SetPregameStateMessage.PregameState _pregameState = SetPregameStateMessage.PregameState.FIND_SERVER;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"pregameState", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(SetPregameStateMessage.PregameState.FIND_SERVER)]
    public SetPregameStateMessage.PregameState pregameState
    {
      get { return _pregameState; }
      set { _pregameState = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Pairs a player id with that player's arena lobby status; unlike the other nested enums here,
  /// this one starts at 0.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"SetArenaLobbyState")]
  public class SetArenaLobbyState : global::ProtoBuf.IExtensible
  {
    [global::ProtoBuf.ProtoContract(Name = @"ArenaLobbyState")]
    public enum ArenaLobbyState
    {
      [global::ProtoBuf.ProtoEnum(Name = @"WAITING_FOR_PLAYER", Value = 0)]
      WAITING_FOR_PLAYER = 0,
      [global::ProtoBuf.ProtoEnum(Name = @"PLAYER_IN_LOBBY", Value = 1)]
      PLAYER_IN_LOBBY = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"PLAYER_CANCELLED", Value = 2)]
      PLAYER_CANCELLED = 2,
      [global::ProtoBuf.ProtoEnum(Name = @"PLAYER_READY", Value = 3)]
      PLAYER_READY = 3
    }

    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    /// <summary>
    /// WAITING_FOR_PLAYER is both value 0 and the default, so it is never written and is what an
    /// absent field 2 reads as.
    /// </summary>
    private SetArenaLobbyState.ArenaLobbyState _arenaLobbyState = SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"arenaLobbyState", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER)]
    public SetArenaLobbyState.ArenaLobbyState arenaLobbyState
    {
      get { return _arenaLobbyState; }
      set { _arenaLobbyState = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Sets the party's game mode together with the settings that go with it.
  /// </summary>
  [global::System.Serializable]
  [global::ProtoBuf.ProtoContract(Name = @"SetGameType")]
  public class SetGameType : global::ProtoBuf.IExtensible
  {
    [global::ProtoBuf.ProtoContract(Name = @"GameType")]
    public enum GameType
    {
      [global::ProtoBuf.ProtoEnum(Name = @"QUICK_PLAY", Value = 0)]
      QUICK_PLAY = 0,
      [global::ProtoBuf.ProtoEnum(Name = @"ARENA", Value = 1)]
      ARENA = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"TWO_VERSUS_TWO", Value = 2)]
      TWO_VERSUS_TWO = 2,
      [global::ProtoBuf.ProtoEnum(Name = @"CUSTOM", Value = 3)]
      CUSTOM = 3
    }

    /// <summary>
    /// QUICK_PLAY is value 0 and the default, so it is never written.
    /// </summary>
    private SetGameType.GameType _gameType = SetGameType.GameType.QUICK_PLAY;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"gameType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(SetGameType.GameType.QUICK_PLAY)]
    public SetGameType.GameType gameType
    {
      get { return _gameType; }
      set { _gameType = value; }
    }

    /// <summary>
    /// Every member of this class is optional with a default equal to its initializer, so a
    /// SetGameType left at QUICK_PLAY, map 0, no bots and no power-ups has an empty body; in the
    /// envelope it still appears as field 13, bytes 0x6A 0x00, which decodes back to those same
    /// defaults.
    /// </summary>
    private int _customMap = default(int);
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"customMap", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int customMap
    {
      get { return _customMap; }
      set { _customMap = value; }
    }

    /// <summary>
    /// Written only when true, as are the other flags in this file.
    /// </summary>
    private bool _useBots = default(bool);
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"useBots", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool useBots
    {
      get { return _useBots; }
      set { _useBots = value; }
    }

    private bool _allowPowerUps = default(bool);
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"allowPowerUps", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool allowPowerUps
    {
      get { return _allowPowerUps; }
      set { _allowPowerUps = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }
  #endregion
}
