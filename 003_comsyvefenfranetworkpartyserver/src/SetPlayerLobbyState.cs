/*
 * Declares the protobuf-net contracts for party-server messages: a message that pairs a player
 * identifier with a lobby state, an enum of message kinds and an enum of player states.
 * protobuf-net reads the contract attributes to map each field and enum member to its wire number
 * and name, so those numbers, not declaration order, fix the encoding. The message implements
 * IExtensible, which lets fields with unrecognised numbers survive a decode and re-encode.
 */
namespace com.syvefen.fra.network.partyserver
{
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SetPlayerLobbyState")]
  public partial class SetPlayerLobbyState : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// protobuf-net creates instances through this parameterless constructor before it assigns
    /// decoded fields.
    /// </summary>
    public SetPlayerLobbyState() {}
    
    /// <summary>
    /// Starts as "" rather than null, matching the DefaultValue below, so an unset playerId reads
    /// as an empty string and a value equal to that default can be left off the wire.
    /// </summary>
    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }
    private PlayerLobbyState _lobbyState;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"lobbyState", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(PlayerLobbyState))]
    public PlayerLobbyState lobbyState
    {
      get { return _lobbyState; }
      set { _lobbyState = value; }
    }
    /// <summary>
    /// Holds unknown fields, created on demand when GetExtensionObject is called with
    /// createIfMissing true.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// The wire values are the numbers, so renumbering a member breaks compatibility with peers that
  /// still use the old numbers.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"MessageType")]
  public enum MessageType
  {
    
    [global::ProtoBuf.ProtoEnum(Name=@"INVALID", Value=0)]
    INVALID = 0,
    
    [global::ProtoBuf.ProtoEnum(Name=@"CONNECT", Value=1)]
    CONNECT = 1,
    
    [global::ProtoBuf.ProtoEnum(Name=@"HEARTBEAT", Value=2)]
    HEARTBEAT = 2,
    
    [global::ProtoBuf.ProtoEnum(Name=@"PARTY_STATE", Value=3)]
    PARTY_STATE = 3,
    
    [global::ProtoBuf.ProtoEnum(Name=@"CHAT", Value=4)]
    CHAT = 4,
    
    [global::ProtoBuf.ProtoEnum(Name=@"UPDATE_OUTFIT", Value=5)]
    UPDATE_OUTFIT = 5,
    
    [global::ProtoBuf.ProtoEnum(Name=@"UPDATE_STATE", Value=6)]
    UPDATE_STATE = 6,
    
    [global::ProtoBuf.ProtoEnum(Name=@"GAME_SERVER_ADDRESS", Value=7)]
    GAME_SERVER_ADDRESS = 7,
    
    [global::ProtoBuf.ProtoEnum(Name=@"PLAYER_JOINED", Value=8)]
    PLAYER_JOINED = 8,
    
    [global::ProtoBuf.ProtoEnum(Name=@"PLAYER_LEFT", Value=9)]
    PLAYER_LEFT = 9,
    
    [global::ProtoBuf.ProtoEnum(Name=@"SET_PREGAME_STATE", Value=10)]
    SET_PREGAME_STATE = 10,
    
    [global::ProtoBuf.ProtoEnum(Name=@"SET_ARENA_LOBBY_STATE", Value=11)]
    SET_ARENA_LOBBY_STATE = 11,
    
    [global::ProtoBuf.ProtoEnum(Name=@"SET_GAME_TYPE", Value=12)]
    SET_GAME_TYPE = 12,
    
    [global::ProtoBuf.ProtoEnum(Name=@"SET_PLAYER_LOBBY_STATE", Value=13)]
    SET_PLAYER_LOBBY_STATE = 13
  }
  
  /// <summary>
  /// Numbering starts at 1 with no member for 0, so default(PlayerState) is not one of the named
  /// values.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"PlayerState")]
  public enum PlayerState
  {
    
    [global::ProtoBuf.ProtoEnum(Name=@"ONLINE", Value=1)]
    ONLINE = 1,
    
    [global::ProtoBuf.ProtoEnum(Name=@"IN_GAME", Value=2)]
    IN_GAME = 2,
    
    [global::ProtoBuf.ProtoEnum(Name=@"POST_GAME", Value=3)]
    POST_GAME = 3,
    
    [global::ProtoBuf.ProtoEnum(Name=@"WATCHING_VIDEO", Value=4)]
    WATCHING_VIDEO = 4,
    
    [global::ProtoBuf.ProtoEnum(Name=@"IN_STORE", Value=5)]
    IN_STORE = 5,
    
    [global::ProtoBuf.ProtoEnum(Name=@"CHATTING", Value=6)]
    CHATTING = 6
  }

}
