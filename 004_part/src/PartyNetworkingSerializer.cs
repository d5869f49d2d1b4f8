/*
 * Converts a fixed set of party-server message classes and enums to and from protobuf wire format
 * by hand, as a protobuf-net TypeModel. Each registered type gets an integer key from knownTypes,
 * and Serialize and Deserialize switch on that key to reach a typed Write or Read overload, so the
 * dictionary and both switches must agree key for key. Message writers emit fields in ascending
 * field number, mostly skip fields holding default values, and nest child messages as
 * length-prefixed sub-items. Readers loop over field headers, create the target object lazily or
 * merge into one passed in, and keep unknown fields as extension data. Enum members map to wire
 * numbers through explicit switches, not through their underlying values.
 */
using com.syvefen.fra.network.partyserver;
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
public sealed class PartyNetworkingSerializer : TypeModel {
  /// <summary>
  /// Used to resolve a Type to a consistent integer when using inheritance,qv.
  /// </summary>
  protected override int GetKeyImpl(System.Type type) {
    int value;
    // The lookup matches the exact runtime Type, so a subclass of a listed class is not found. Any
    // unregistered type gets -1, and Serialize and Deserialize then fall to their default cases
    // and do nothing.
    if(knownTypes.TryGetValue(type, out value)) {
      return value;
    }
    return -1;
  }
  /// <summary>
  /// Dispatches on the key from GetKeyImpl. Each case casts the boxed value to its registered type,
  /// so the key and the runtime type must match. A mismatched class throws InvalidCastException,
  /// and an enum key needs a value boxed as exactly that enum type.
  /// </summary>
  protected override void Serialize(int key, object value, ProtoWriter dest) {
    switch(key) {
    // Message keys go to overloads that check for subtypes and write fields. Enum keys go to
    // overloads that write the enum as a one-field message.
    case 0: Write((ChatMessage)value, dest); break;
    case 1: Write((ConnectionRequest)value, dest); break;
    case 2: Write((ConnectionRequest.ConnectionErrorCode)value, dest); break;
    case 3: Write((ConnectionRequest.PartyRequestType)value, dest); break;
    case 4: Write((GameServerAddress)value, dest); break;
    case 5: Write((MessageType)value, dest); break;
    case 6: Write((OutfitUpdate)value, dest); break;
    case 7: Write((PartyServerMessage)value, dest); break;
    case 8: Write((PartyState)value, dest); break;
    case 9: Write((PlayerJoinedMessage)value, dest); break;
    case 10: Write((PlayerLeftMessage)value, dest); break;
    case 11: Write((PlayerLobbyState)value, dest); break;
    case 12: Write((PlayerState)value, dest); break;
    case 13: Write((PlayerStateUpdate)value, dest); break;
    case 14: Write((ServerMessage)value, dest); break;
    case 15: Write((SetArenaLobbyState)value, dest); break;
    case 16: Write((SetArenaLobbyState.ArenaLobbyState)value, dest); break;
    case 17: Write((SetGameType)value, dest); break;
    case 18: Write((SetGameType.GameType)value, dest); break;
    case 19: Write((SetPlayerLobbyState)value, dest); break;
    case 20: Write((SetPregameStateMessage)value, dest); break;
    case 21: Write((SetPregameStateMessage.PregameState)value, dest); break;
    // An unknown key, including -1 from GetKeyImpl, writes nothing and raises no error.
    default: break;
    }
  }
  /// <summary>
  /// Dispatches on the same keys as Serialize. For message types the cast of a null value yields
  /// null, and the typed Read then creates a fresh instance. Enum keys go through the Read… helpers
  /// instead, because unboxing null to an enum would throw NullReferenceException.
  /// </summary>
  protected override object Deserialize(int key, object value, ProtoReader source) {
    switch(key) {
    case 0: return Read((ChatMessage)value, source);
    case 1: return Read((ConnectionRequest)value, source);
    // Helper used rather than a direct cast so that a null value becomes the enum default before
    // the typed Read is called.
    case 2: return ReadConnectionErrorCode(value, source);
    case 3: return ReadPartyRequestType(value, source);
    case 4: return Read((GameServerAddress)value, source);
    case 5: return ReadMessageType(value, source);
    case 6: return Read((OutfitUpdate)value, source);
    case 7: return Read((PartyServerMessage)value, source);
    case 8: return Read((PartyState)value, source);
    case 9: return Read((PlayerJoinedMessage)value, source);
    case 10: return Read((PlayerLeftMessage)value, source);
    case 11: return Read((PlayerLobbyState)value, source);
    case 12: return ReadPlayerState(value, source);
    case 13: return Read((PlayerStateUpdate)value, source);
    case 14: return Read((ServerMessage)value, source);
    case 15: return Read((SetArenaLobbyState)value, source);
    case 16: return ReadArenaLobbyState(value, source);
    case 17: return Read((SetGameType)value, source);
    case 18: return ReadGameType(value, source);
    case 19: return Read((SetPlayerLobbyState)value, source);
    case 20: return Read((SetPregameStateMessage)value, source);
    case 21: return ReadPregameState(value, source);
    // An unknown key returns null instead of throwing, so the caller receives no object.
    default: return null;
    }
  }
  /// <summary>
  /// Both branches call the same Read overload. The enum Read overloads never look at their first
  /// argument, so the branches differ only in the cast, and that cast fails if a non-null value is
  /// boxed as some other type.
  /// </summary>
  internal static object ReadConnectionErrorCode(object value, ProtoReader source) {
    if(value != null) return Read((ConnectionRequest.ConnectionErrorCode)value, source);
    return Read(default(ConnectionRequest.ConnectionErrorCode), source);
  }
  internal static object ReadPartyRequestType(object value, ProtoReader source) {
    if(value != null) return Read((ConnectionRequest.PartyRequestType)value, source);
    return Read(default(ConnectionRequest.PartyRequestType), source);
  }
  internal static object ReadMessageType(object value, ProtoReader source) {
    if(value != null) return Read((MessageType)value, source);
    return Read(default(MessageType), source);
  }
  internal static object ReadPlayerState(object value, ProtoReader source) {
    if(value != null) return Read((PlayerState)value, source);
    return Read(default(PlayerState), source);
  }
  internal static object ReadArenaLobbyState(object value, ProtoReader source) {
    if(value != null) return Read((SetArenaLobbyState.ArenaLobbyState)value, source);
    return Read(default(SetArenaLobbyState.ArenaLobbyState), source);
  }
  internal static object ReadGameType(object value, ProtoReader source) {
    if(value != null) return Read((SetGameType.GameType)value, source);
    return Read(default(SetGameType.GameType), source);
  }
  internal static object ReadPregameState(object value, ProtoReader source) {
    if(value != null) return Read((SetPregameStateMessage.PregameState)value, source);
    return Read(default(SetPregameStateMessage.PregameState), source);
  }
  /// <summary>
  /// Gives each registered type its key, 0 through 21, which must equal the case labels in
  /// Serialize and Deserialize. The capacity of 22 matches the entry count. A new type needs an
  /// entry here, a case in both switches, and Write and Read overloads.
  /// </summary>
  private static readonly System.Collections.Generic.Dictionary<System.Type, int> knownTypes = new System.Collections.Generic.Dictionary<System.Type, int>(22) {
    {typeof(ChatMessage), 0},
    {typeof(ConnectionRequest), 1},
    {typeof(ConnectionRequest.ConnectionErrorCode), 2},
    {typeof(ConnectionRequest.PartyRequestType), 3},
    {typeof(GameServerAddress), 4},
    {typeof(MessageType), 5},
    {typeof(OutfitUpdate), 6},
    {typeof(PartyServerMessage), 7},
    {typeof(PartyState), 8},
    {typeof(PlayerJoinedMessage), 9},
    {typeof(PlayerLeftMessage), 10},
    {typeof(PlayerLobbyState), 11},
    {typeof(PlayerState), 12},
    {typeof(PlayerStateUpdate), 13},
    {typeof(ServerMessage), 14},
    {typeof(SetArenaLobbyState), 15},
    {typeof(SetArenaLobbyState.ArenaLobbyState), 16},
    {typeof(SetGameType), 17},
    {typeof(SetGameType.GameType), 18},
    {typeof(SetPlayerLobbyState), 19},
    {typeof(SetPregameStateMessage), 20},
    {typeof(SetPregameStateMessage.PregameState), 21},
  };
  /// <summary>
  /// Only the exact ChatMessage type is accepted, and any subclass throws through
  /// ThrowUnexpectedSubtype. The caller must pass a non-null obj, because GetType on null throws.
  /// PartyServerMessage checks for null before it calls this method.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.ChatMessage obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.ChatMessage))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.ChatMessage), obj.GetType());
    { var val = obj.playerId;
      // Null and empty strings are both skipped, so an empty playerId reads back as whatever the
      // receiving object already holds. A value such as "ab" is written as 0A 02 61 62: the header
      // for field 1 with wire type 2, the length, then the UTF-8 bytes.
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var val = obj.messageText;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    // Unknown fields that an earlier Read stored on obj are written back after the known fields,
    // so data from a newer sender survives a read and rewrite.
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Reads fields until ReadFieldHeader returns 0, which happens at the end of the stream or of the
  /// current sub-item. When obj is given, fields are merged into it: fields on the wire overwrite,
  /// and absent fields keep their current values. When obj is null, an instance is created on the
  /// first field.
  /// </summary>
  static com.syvefen.fra.network.partyserver.ChatMessage Read(com.syvefen.fra.network.partyserver.ChatMessage obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        // The instance is created lazily in every case and then registered with the reader through
        // NoteObject. This pattern repeats in each Read overload in this class.
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ChatMessage(), source);
        }
        { var val = source.ReadString();
          // The string is assigned only when it is non-null. If a field repeats, the last
          // occurrence wins.
          if (val != null) obj.playerId = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ChatMessage(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.messageText = val; }
        continue;
      }
      // A field number with no case is stored on obj as extension data, so the Write overload can
      // emit it again later.
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ChatMessage(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    // An empty message with no fields still returns a new instance that holds its default values,
    // so this Read never returns null.
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ChatMessage(), source);
    }
    return obj;
  }
  /// <summary>
  /// Unlike most string fields in this class, playerId is skipped only when it is null. An empty
  /// playerId is still written as the two bytes 0A 00 and reads back as an empty string.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.ConnectionRequest obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.ConnectionRequest))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.ConnectionRequest), obj.GetType());
    { var val = obj.playerId;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
      switch((com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType)obj.requestType) {
      case ConnectionRequest.PartyRequestType.CREATE: ProtoWriter.WriteInt32((int) 1, dest); break;
      case ConnectionRequest.PartyRequestType.JOIN: ProtoWriter.WriteInt32((int) 2, dest); break;
      default: ProtoWriter.ThrowEnumException(dest, (object)((com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType)obj.requestType)); break;
      }
      }
    { var val = obj.partyId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    // Field 4 is left out whenever errorCode is PARTY_NOT_FOUND, even though that member has its
    // own wire number (1). When the field is absent, Read leaves errorCode as it is: the value a
    // new ConnectionRequest starts with, or whatever the caller's object already held.
    // PARTY_NOT_FOUND therefore comes back from a round trip only if the receiving object already
    // holds it.
    if(obj.errorCode != ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND) {
      ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
      switch((com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode)obj.errorCode) {
      case ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND: ProtoWriter.WriteInt32((int) 1, dest); break;
      case ConnectionRequest.ConnectionErrorCode.PARTY_FULL: ProtoWriter.WriteInt32((int) 2, dest); break;
      default: ProtoWriter.ThrowEnumException(dest, (object)((com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode)obj.errorCode)); break;
      }
      }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Uses the same merge loop as the other message readers. The two enum fields are decoded through
  /// inline switches that match the wire numbers used by the writer.
  /// </summary>
  static com.syvefen.fra.network.partyserver.ConnectionRequest Read(com.syvefen.fra.network.partyserver.ConnectionRequest obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ConnectionRequest(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.playerId = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ConnectionRequest(), source);
        }
        { com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType val = default(com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        case 1: val = ConnectionRequest.PartyRequestType.CREATE; break;
        case 2: val = ConnectionRequest.PartyRequestType.JOIN; break;
        // ThrowEnumException raises an exception, so an unknown number such as 3 stops the whole
        // read and leaves requestType unassigned for this field.
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType), rawValue); break;
        }
        obj.requestType = val; }
        continue;
      }
      case 3: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ConnectionRequest(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.partyId = val; }
        continue;
      }
      case 4: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ConnectionRequest(), source);
        }
        { com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode val = default(com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        case 1: val = ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND; break;
        case 2: val = ConnectionRequest.ConnectionErrorCode.PARTY_FULL; break;
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode), rawValue); break;
        }
        obj.errorCode = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ConnectionRequest(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ConnectionRequest(), source);
    }
    return obj;
  }
  /// <summary>
  /// A lone enum is written as a one-field message: header for field 1 as varint, then the mapped
  /// number. For example, PARTY_FULL becomes 08 02. The wire number comes from this switch,
  /// not from the enum's underlying value, so reordering enum members does not change the wire. A
  /// new member needs a case here and in every matching Read switch, or it throws.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode obj, ProtoWriter dest) {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch(obj) {
    case ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND: ProtoWriter.WriteInt32((int) 1, dest); break;
    case ConnectionRequest.ConnectionErrorCode.PARTY_FULL: ProtoWriter.WriteInt32((int) 2, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)obj); break;
    }
  }
  /// <summary>
  /// Reads one int32 from the current position and maps it to a member. The obj parameter only
  /// selects the overload and is never read. Wire value 1 gives PARTY_NOT_FOUND and 2 gives
  /// PARTY_FULL, while 0 or anything else throws.
  /// </summary>
  static com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode Read(com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode obj, ProtoReader source) {
    int rawValue = source.ReadInt32();
    switch(rawValue) {
    case 1: return ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND;
    case 2: return ConnectionRequest.ConnectionErrorCode.PARTY_FULL;
    default:
      source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode), rawValue);
      // This return exists only because the compiler cannot see that ThrowEnumException always
      // raises an exception.
      return default(com.syvefen.fra.network.partyserver.ConnectionRequest.ConnectionErrorCode);
    }
  }
  /// <summary>
  /// Uses the same one-field layout as the ConnectionErrorCode writer: CREATE becomes 08 01 and
  /// JOIN becomes 08 02. Members outside these two throw.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType obj, ProtoWriter dest) {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch(obj) {
    case ConnectionRequest.PartyRequestType.CREATE: ProtoWriter.WriteInt32((int) 1, dest); break;
    case ConnectionRequest.PartyRequestType.JOIN: ProtoWriter.WriteInt32((int) 2, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)obj); break;
    }
  }
  static com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType Read(com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType obj, ProtoReader source) {
    int rawValue = source.ReadInt32();
    switch(rawValue) {
    case 1: return ConnectionRequest.PartyRequestType.CREATE;
    case 2: return ConnectionRequest.PartyRequestType.JOIN;
    default:
      source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType), rawValue);
      return default(com.syvefen.fra.network.partyserver.ConnectionRequest.PartyRequestType);
    }
  }
  /// <summary>
  /// All three fields are optional on the wire. A fully default address, with null or empty strings
  /// and port 0, encodes as no bytes at all apart from any extension data.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.GameServerAddress obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.GameServerAddress))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.GameServerAddress), obj.GetType());
    { var val = obj.address;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var val = obj.port;
      // A zero port is skipped, so a reader keeps its existing port. Port 7777 becomes 10 E1 3C:
      // the field 2 varint header, then 7777 as a varint (97 with the continuation bit, followed
      // by 60).
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    { var val = obj.partyId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  static com.syvefen.fra.network.partyserver.GameServerAddress Read(com.syvefen.fra.network.partyserver.GameServerAddress obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.GameServerAddress(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.address = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.GameServerAddress(), source);
        }
        // The int32 is assigned directly, so a port of 0 that is sent explicitly does overwrite
        // the existing value.
        obj.port = source.ReadInt32();
        continue;
      }
      case 3: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.GameServerAddress(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.partyId = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.GameServerAddress(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.GameServerAddress(), source);
    }
    return obj;
  }
  /// <summary>
  /// INVALID is written as 0 here, unlike the omitted zero-valued enum fields inside messages. Wire
  /// numbers 0 to 13 follow the member order in this switch, and any other member throws.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.MessageType obj, ProtoWriter dest) {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch(obj) {
    case MessageType.INVALID: ProtoWriter.WriteInt32((int) 0, dest); break;
    case MessageType.CONNECT: ProtoWriter.WriteInt32((int) 1, dest); break;
    case MessageType.HEARTBEAT: ProtoWriter.WriteInt32((int) 2, dest); break;
    case MessageType.PARTY_STATE: ProtoWriter.WriteInt32((int) 3, dest); break;
    case MessageType.CHAT: ProtoWriter.WriteInt32((int) 4, dest); break;
    case MessageType.UPDATE_OUTFIT: ProtoWriter.WriteInt32((int) 5, dest); break;
    case MessageType.UPDATE_STATE: ProtoWriter.WriteInt32((int) 6, dest); break;
    case MessageType.GAME_SERVER_ADDRESS: ProtoWriter.WriteInt32((int) 7, dest); break;
    case MessageType.PLAYER_JOINED: ProtoWriter.WriteInt32((int) 8, dest); break;
    case MessageType.PLAYER_LEFT: ProtoWriter.WriteInt32((int) 9, dest); break;
    case MessageType.SET_PREGAME_STATE: ProtoWriter.WriteInt32((int) 10, dest); break;
    case MessageType.SET_ARENA_LOBBY_STATE: ProtoWriter.WriteInt32((int) 11, dest); break;
    case MessageType.SET_GAME_TYPE: ProtoWriter.WriteInt32((int) 12, dest); break;
    case MessageType.SET_PLAYER_LOBBY_STATE: ProtoWriter.WriteInt32((int) 13, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)obj); break;
    }
  }
  /// <summary>
  /// Maps 0 to 13 back to members. Negative or larger numbers throw, so a sender with newer message
  /// types causes a read error instead of an unknown value.
  /// </summary>
  static com.syvefen.fra.network.partyserver.MessageType Read(com.syvefen.fra.network.partyserver.MessageType obj, ProtoReader source) {
    int rawValue = source.ReadInt32();
    switch(rawValue) {
    case 0: return MessageType.INVALID;
    case 1: return MessageType.CONNECT;
    case 2: return MessageType.HEARTBEAT;
    case 3: return MessageType.PARTY_STATE;
    case 4: return MessageType.CHAT;
    case 5: return MessageType.UPDATE_OUTFIT;
    case 6: return MessageType.UPDATE_STATE;
    case 7: return MessageType.GAME_SERVER_ADDRESS;
    case 8: return MessageType.PLAYER_JOINED;
    case 9: return MessageType.PLAYER_LEFT;
    case 10: return MessageType.SET_PREGAME_STATE;
    case 11: return MessageType.SET_ARENA_LOBBY_STATE;
    case 12: return MessageType.SET_GAME_TYPE;
    case 13: return MessageType.SET_PLAYER_LOBBY_STATE;
    default:
      source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.MessageType), rawValue);
      return default(com.syvefen.fra.network.partyserver.MessageType);
    }
  }
  /// <summary>
  /// The repeated int lists are written unpacked, with one field header per element. A null list
  /// and an empty list both write nothing, so the reader cannot tell them apart.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.OutfitUpdate obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.OutfitUpdate))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.OutfitUpdate), obj.GetType());
    { var val = obj.playerId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var lst = obj.outfit;
      if(lst != null) {
        foreach(var eltVal in lst) {
          // For outfit [3, 7] the bytes are 10 03 10 07: the field 2 varint header is repeated
          // before each value.
          ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
          ProtoWriter.WriteInt32(eltVal, dest);
        }
      } }
    { var lst = obj.powerups;
      if(lst != null) {
        foreach(var eltVal in lst) {
          ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
          ProtoWriter.WriteInt32(eltVal, dest);
        }
      } }
    { var val = obj.icon;
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Accepts both list encodings for fields 2 and 3, so input from a packing sender also decodes.
  /// Scalar fields overwrite on each occurrence.
  /// </summary>
  static com.syvefen.fra.network.partyserver.OutfitUpdate Read(com.syvefen.fra.network.partyserver.OutfitUpdate obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.OutfitUpdate(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.playerId = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.OutfitUpdate(), source);
        }
        { var lst = obj.outfit ?? new List<int>();
          if(source.WireType != WireType.String) {
            int fieldNumber = source.FieldNumber;
            do lst.Add(source.ReadInt32());
            while (source.TryReadFieldHeader(fieldNumber));
          } else {
            // Packed form: a single length-delimited block such as 12 02 03 07 holds the values 3
            // and 7. HasSubValue reports true until the block is used up, and EndSubItem checks
            // that reading stopped at the block boundary.
            SubItemToken token = ProtoReader.StartSubItem(source);
            while (ProtoReader.HasSubValue(WireType.Variant, source))
              lst.Add(source.ReadInt32());
            ProtoReader.EndSubItem(token, source);
          } }
        continue;
      }
      case 3: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.OutfitUpdate(), source);
        }
        { var lst = obj.powerups ?? new List<int>();
          if(source.WireType != WireType.String) {
            int fieldNumber = source.FieldNumber;
            do lst.Add(source.ReadInt32());
            while (source.TryReadFieldHeader(fieldNumber));
          } else {
            SubItemToken token = ProtoReader.StartSubItem(source);
            while (ProtoReader.HasSubValue(WireType.Variant, source))
              lst.Add(source.ReadInt32());
            ProtoReader.EndSubItem(token, source);
          } }
        continue;
      }
      case 4: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.OutfitUpdate(), source);
        }
        // icon is read as a plain int32 and overwrites any earlier value. The writer skips 0.
        obj.icon = source.ReadInt32();
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.OutfitUpdate(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.OutfitUpdate(), source);
    }
    return obj;
  }
  /// <summary>
  /// Acts as the envelope for every party message. Each nested message goes out as a
  /// length-prefixed sub-item under its own field number, 2 to 14.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.PartyServerMessage obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.PartyServerMessage))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.PartyServerMessage), obj.GetType());
    // The type field is always written, even for INVALID, whose wire value 0 would
    // otherwise be the protobuf default. Nothing here checks that type agrees with which payload
    // fields below are non-null. Every non-null payload is written, so one message can carry
    // several.
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    { switch((MessageType)obj.type) {
    case MessageType.INVALID: ProtoWriter.WriteInt32((int) 0, dest); break;
    case MessageType.CONNECT: ProtoWriter.WriteInt32((int) 1, dest); break;
    case MessageType.HEARTBEAT: ProtoWriter.WriteInt32((int) 2, dest); break;
    case MessageType.PARTY_STATE: ProtoWriter.WriteInt32((int) 3, dest); break;
    case MessageType.CHAT: ProtoWriter.WriteInt32((int) 4, dest); break;
    case MessageType.UPDATE_OUTFIT: ProtoWriter.WriteInt32((int) 5, dest); break;
    case MessageType.UPDATE_STATE: ProtoWriter.WriteInt32((int) 6, dest); break;
    case MessageType.GAME_SERVER_ADDRESS: ProtoWriter.WriteInt32((int) 7, dest); break;
    case MessageType.PLAYER_JOINED: ProtoWriter.WriteInt32((int) 8, dest); break;
    case MessageType.PLAYER_LEFT: ProtoWriter.WriteInt32((int) 9, dest); break;
    case MessageType.SET_PREGAME_STATE: ProtoWriter.WriteInt32((int) 10, dest); break;
    case MessageType.SET_ARENA_LOBBY_STATE: ProtoWriter.WriteInt32((int) 11, dest); break;
    case MessageType.SET_GAME_TYPE: ProtoWriter.WriteInt32((int) 12, dest); break;
    case MessageType.SET_PLAYER_LOBBY_STATE: ProtoWriter.WriteInt32((int) 13, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)((MessageType)obj.type)); break;
    }
    }
    { var val = obj.connectionRequest;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
        // StartSubItem and EndSubItem must stay paired around the child Write. Without them the
        // child's fields would merge into the envelope with no length, and a reader would misread
        // every field that follows.
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.partyState;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.chatMessage;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.outfitUpdate;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.playerStateUpdate;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.gameServerAddress;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(7, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.serverMessage;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(8, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.playerJoinedMessage;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(9, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.playerLeftMessage;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(10, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.setPregameStateMessage;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(11, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.setArenaLobbyState;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(12, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.setGameType;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(13, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    { var val = obj.setPlayerLobbyState;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(14, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Fields may arrive in any order. For each nested field the reader enters the sub-item, reads
  /// the child, and leaves, so the child loop ends at its own length rather than at the end of the
  /// envelope.
  /// </summary>
  static com.syvefen.fra.network.partyserver.PartyServerMessage Read(com.syvefen.fra.network.partyserver.PartyServerMessage obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { com.syvefen.fra.network.partyserver.MessageType val = default(com.syvefen.fra.network.partyserver.MessageType);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        case 0: val = MessageType.INVALID; break;
        case 1: val = MessageType.CONNECT; break;
        case 2: val = MessageType.HEARTBEAT; break;
        case 3: val = MessageType.PARTY_STATE; break;
        case 4: val = MessageType.CHAT; break;
        case 5: val = MessageType.UPDATE_OUTFIT; break;
        case 6: val = MessageType.UPDATE_STATE; break;
        case 7: val = MessageType.GAME_SERVER_ADDRESS; break;
        case 8: val = MessageType.PLAYER_JOINED; break;
        case 9: val = MessageType.PLAYER_LEFT; break;
        case 10: val = MessageType.SET_PREGAME_STATE; break;
        case 11: val = MessageType.SET_ARENA_LOBBY_STATE; break;
        case 12: val = MessageType.SET_GAME_TYPE; break;
        case 13: val = MessageType.SET_PLAYER_LOBBY_STATE; break;
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.MessageType), rawValue); break;
        }
        obj.type = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.connectionRequest;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.connectionRequest = val; }
        continue;
      }
      case 3: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.partyState;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.partyState = val; }
        continue;
      }
      case 4: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.chatMessage;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.chatMessage = val; }
        continue;
      }
      case 5: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.outfitUpdate;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.outfitUpdate = val; }
        continue;
      }
      case 6: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.playerStateUpdate;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.playerStateUpdate = val; }
        continue;
      }
      case 7: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.gameServerAddress;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.gameServerAddress = val; }
        continue;
      }
      case 8: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.serverMessage;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.serverMessage = val; }
        continue;
      }
      case 9: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.playerJoinedMessage;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.playerJoinedMessage = val; }
        continue;
      }
      case 10: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.playerLeftMessage;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.playerLeftMessage = val; }
        continue;
      }
      case 11: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.setPregameStateMessage;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.setPregameStateMessage = val; }
        continue;
      }
      case 12: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.setArenaLobbyState;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.setArenaLobbyState = val; }
        continue;
      }
      case 13: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.setGameType;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.setGameType = val; }
        continue;
      }
      case 14: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        { var val = obj.setPlayerLobbyState;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.setPlayerLobbyState = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyServerMessage(), source);
    }
    return obj;
  }
  /// <summary>
  /// players is a list of nested PlayerLobbyState messages, each written as its own field 1
  /// sub-item. partyId follows as field 2 and is skipped when null or empty.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.PartyState obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.PartyState))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.PartyState), obj.GetType());
    { var lst = obj.players;
      if(lst != null) {
        foreach(var val in lst) {
          // Each player gets the header 0A and its own length prefix, so a party of three players
          // produces three separate field 1 entries in list order.
          ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
          SubItemToken token = ProtoWriter.StartSubItem(val, dest);
          Write(val, dest);
          ProtoWriter.EndSubItem(token, dest);
        }
      } }
    { var val = obj.partyId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Players are read one sub-item at a time. partyId is a plain string that the last occurrence
  /// overwrites.
  /// </summary>
  static com.syvefen.fra.network.partyserver.PartyState Read(com.syvefen.fra.network.partyserver.PartyState obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyState(), source);
        }
        { var lst = obj.players ?? new List<PlayerLobbyState>();
          int fieldNumber = source.FieldNumber;
          do {
          SubItemToken token = ProtoReader.StartSubItem(source);
          // Each element is read with a null target, so every player becomes a fresh
          // PlayerLobbyState instead of merging into an earlier list entry.
          var val = Read((PlayerLobbyState)null, source);
          ProtoReader.EndSubItem(token, source);
          lst.Add(val);
          }
          while (source.TryReadFieldHeader(fieldNumber)); }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyState(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.partyId = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyState(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PartyState(), source);
    }
    return obj;
  }
  /// <summary>
  /// The only payload is one nested PlayerLobbyState under field 1. A null state writes nothing
  /// apart from any extension data.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.PlayerJoinedMessage obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.PlayerJoinedMessage))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.PlayerJoinedMessage), obj.GetType());
    { var val = obj.state;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  static com.syvefen.fra.network.partyserver.PlayerJoinedMessage Read(com.syvefen.fra.network.partyserver.PlayerJoinedMessage obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerJoinedMessage(), source);
        }
        { var val = obj.state;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.state = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerJoinedMessage(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerJoinedMessage(), source);
    }
    return obj;
  }
  /// <summary>
  /// Two strings and one flag. wasKicked is skipped when false, so a false value never appears on
  /// the wire from this writer.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.PlayerLeftMessage obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.PlayerLeftMessage))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.PlayerLeftMessage), obj.GetType());
    { var val = obj.playerId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var val = obj.wasKicked;
      // A true wasKicked becomes 10 01: the field 2 varint header and the value 1.
      if (val != false) {
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
        ProtoWriter.WriteBoolean(val, dest);
      } }
    { var val = obj.newHostId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  static com.syvefen.fra.network.partyserver.PlayerLeftMessage Read(com.syvefen.fra.network.partyserver.PlayerLeftMessage obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLeftMessage(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.playerId = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLeftMessage(), source);
        }
        // ReadBoolean follows the usual protobuf rule: a non-zero varint gives true, and an
        // explicit 0 sets the field back to false.
        obj.wasKicked = source.ReadBoolean();
        continue;
      }
      case 3: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLeftMessage(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.newHostId = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLeftMessage(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLeftMessage(), source);
    }
    return obj;
  }
  /// <summary>
  /// Writes sixteen fields in ascending order. Strings are skipped when null or empty, ints when 0
  /// and bools when false, and the three int lists are written unpacked. A player with every field
  /// at its default encodes as an empty sub-item.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.PlayerLobbyState obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.PlayerLobbyState))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.PlayerLobbyState), obj.GetType());
    { var val = obj.playerId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var val = obj.username;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var lst = obj.outfit;
      if(lst != null) {
        foreach(var eltVal in lst) {
          ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
          ProtoWriter.WriteInt32(eltVal, dest);
        }
      } }
    { var lst = obj.powerups;
      if(lst != null) {
        foreach(var eltVal in lst) {
          ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
          ProtoWriter.WriteInt32(eltVal, dest);
        }
      } }
    { var val = obj.level;
      // Only 0 is skipped. A level of 5 becomes 28 05, and a negative level is still sent as a
      // ten-byte varint, because int32 negatives are sign-extended.
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(5, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    { var val = obj.league;
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(6, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    { var val = obj.clanName;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(7, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var lst = obj.clanBadge;
      if(lst != null) {
        foreach(var eltVal in lst) {
          ProtoWriter.WriteFieldHeader(8, WireType.Variant, dest);
          ProtoWriter.WriteInt32(eltVal, dest);
        }
      } }
    { var val = obj.leader;
      if (val != false) {
        ProtoWriter.WriteFieldHeader(9, WireType.Variant, dest);
        ProtoWriter.WriteBoolean(val, dest);
      } }
    // The state is omitted when it is ONLINE, so ONLINE never appears on the wire from this writer. A
    // reader that sees no field 10 keeps the object's current state. The ONLINE case inside the
    // switch is still needed to decode a wire 1 from another writer.
    if(obj.state != PlayerState.ONLINE) {
      ProtoWriter.WriteFieldHeader(10, WireType.Variant, dest);
      switch((PlayerState)obj.state) {
      case PlayerState.ONLINE: ProtoWriter.WriteInt32((int) 1, dest); break;
      case PlayerState.IN_GAME: ProtoWriter.WriteInt32((int) 2, dest); break;
      case PlayerState.POST_GAME: ProtoWriter.WriteInt32((int) 3, dest); break;
      case PlayerState.WATCHING_VIDEO: ProtoWriter.WriteInt32((int) 4, dest); break;
      case PlayerState.IN_STORE: ProtoWriter.WriteInt32((int) 5, dest); break;
      case PlayerState.CHATTING: ProtoWriter.WriteInt32((int) 6, dest); break;
      default: ProtoWriter.ThrowEnumException(dest, (object)((PlayerState)obj.state)); break;
      }
      }
    { var val = obj.activeArena;
      if (val != false) {
        ProtoWriter.WriteFieldHeader(11, WireType.Variant, dest);
        ProtoWriter.WriteBoolean(val, dest);
      } }
    { var val = obj.arenaWins;
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(12, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    { var val = obj.arenaLosses;
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(13, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    { var val = obj.arenaReadyToPlay;
      if (val != false) {
        ProtoWriter.WriteFieldHeader(14, WireType.Variant, dest);
        ProtoWriter.WriteBoolean(val, dest);
      } }
    { var val = obj.icon;
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(15, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    { var val = obj.prestige;
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(16, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Same merge loop as the other readers. The three list fields accept both packed and unpacked
  /// input, and every scalar overwrites on each occurrence.
  /// </summary>
  static com.syvefen.fra.network.partyserver.PlayerLobbyState Read(com.syvefen.fra.network.partyserver.PlayerLobbyState obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.playerId = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.username = val; }
        continue;
      }
      case 3: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        { var lst = obj.outfit ?? new List<int>();
          if(source.WireType != WireType.String) {
            int fieldNumber = source.FieldNumber;
            do lst.Add(source.ReadInt32());
            while (source.TryReadFieldHeader(fieldNumber));
          } else {
            SubItemToken token = ProtoReader.StartSubItem(source);
            while (ProtoReader.HasSubValue(WireType.Variant, source))
              lst.Add(source.ReadInt32());
            ProtoReader.EndSubItem(token, source);
          } }
        continue;
      }
      case 4: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        { var lst = obj.powerups ?? new List<int>();
          if(source.WireType != WireType.String) {
            int fieldNumber = source.FieldNumber;
            do lst.Add(source.ReadInt32());
            while (source.TryReadFieldHeader(fieldNumber));
          } else {
            SubItemToken token = ProtoReader.StartSubItem(source);
            while (ProtoReader.HasSubValue(WireType.Variant, source))
              lst.Add(source.ReadInt32());
            ProtoReader.EndSubItem(token, source);
          } }
        continue;
      }
      case 5: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        // The int32 is taken as sent. No range check is made on level, league, wins, losses, icon
        // or prestige.
        obj.level = source.ReadInt32();
        continue;
      }      case 6: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.league = source.ReadInt32();
        continue;
      }      case 7: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.clanName = val; }
        continue;
      }
      case 8: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        { var lst = obj.clanBadge ?? new List<int>();
          if(source.WireType != WireType.String) {
            int fieldNumber = source.FieldNumber;
            do lst.Add(source.ReadInt32());
            while (source.TryReadFieldHeader(fieldNumber));
          } else {
            SubItemToken token = ProtoReader.StartSubItem(source);
            while (ProtoReader.HasSubValue(WireType.Variant, source))
              lst.Add(source.ReadInt32());
            ProtoReader.EndSubItem(token, source);
          } }
        continue;
      }
      case 9: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.leader = source.ReadBoolean();
        continue;
      }
      // Wire values 1 to 6 map to ONLINE through CHATTING. A 0 has no member and throws, as does
      // any number above 6.
      case 10: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        { com.syvefen.fra.network.partyserver.PlayerState val = default(com.syvefen.fra.network.partyserver.PlayerState);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        case 1: val = PlayerState.ONLINE; break;
        case 2: val = PlayerState.IN_GAME; break;
        case 3: val = PlayerState.POST_GAME; break;
        case 4: val = PlayerState.WATCHING_VIDEO; break;
        case 5: val = PlayerState.IN_STORE; break;
        case 6: val = PlayerState.CHATTING; break;
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.PlayerState), rawValue); break;
        }
        obj.state = val; }
        continue;
      }
      case 11: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.activeArena = source.ReadBoolean();
        continue;
      }
      case 12: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.arenaWins = source.ReadInt32();
        continue;
      }
      case 13: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.arenaLosses = source.ReadInt32();
        continue;
      }
      case 14: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.arenaReadyToPlay = source.ReadBoolean();
        continue;
      }      case 15: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.icon = source.ReadInt32();
        continue;
      }      case 16: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        obj.prestige = source.ReadInt32();
        continue;
      }      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerLobbyState(), source);
    }
    return obj;
  }
  /// <summary>
  /// PlayerState has no member at wire value 0. ONLINE is 1, so a standalone ONLINE becomes 08 01.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.PlayerState obj, ProtoWriter dest) {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch(obj) {
    case PlayerState.ONLINE: ProtoWriter.WriteInt32((int) 1, dest); break;
    case PlayerState.IN_GAME: ProtoWriter.WriteInt32((int) 2, dest); break;
    case PlayerState.POST_GAME: ProtoWriter.WriteInt32((int) 3, dest); break;
    case PlayerState.WATCHING_VIDEO: ProtoWriter.WriteInt32((int) 4, dest); break;
    case PlayerState.IN_STORE: ProtoWriter.WriteInt32((int) 5, dest); break;
    case PlayerState.CHATTING: ProtoWriter.WriteInt32((int) 6, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)obj); break;
    }
  }
  /// <summary>
  /// Mirrors the writer: 1 to 6 only. The obj argument is ignored, so ReadPlayerState behaves the
  /// same whether Deserialize receives null or an existing value.
  /// </summary>
  static com.syvefen.fra.network.partyserver.PlayerState Read(com.syvefen.fra.network.partyserver.PlayerState obj, ProtoReader source) {
    int rawValue = source.ReadInt32();
    switch(rawValue) {
    case 1: return PlayerState.ONLINE;
    case 2: return PlayerState.IN_GAME;
    case 3: return PlayerState.POST_GAME;
    case 4: return PlayerState.WATCHING_VIDEO;
    case 5: return PlayerState.IN_STORE;
    case 6: return PlayerState.CHATTING;
    default:
      source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.PlayerState), rawValue);
      return default(com.syvefen.fra.network.partyserver.PlayerState);
    }
  }
  /// <summary>
  /// Carries one player's id and new state. An update to ONLINE therefore holds only playerId on
  /// the wire.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.PlayerStateUpdate obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.PlayerStateUpdate))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.PlayerStateUpdate), obj.GetType());
    { var val = obj.playerId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    // Same rule as PlayerLobbyState.state: ONLINE is not sent, and an absent field 2 leaves
    // playerState unchanged on the receiving object.
    if(obj.playerState != PlayerState.ONLINE) {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
      switch((com.syvefen.fra.network.partyserver.PlayerState)obj.playerState) {
      case PlayerState.ONLINE: ProtoWriter.WriteInt32((int) 1, dest); break;
      case PlayerState.IN_GAME: ProtoWriter.WriteInt32((int) 2, dest); break;
      case PlayerState.POST_GAME: ProtoWriter.WriteInt32((int) 3, dest); break;
      case PlayerState.WATCHING_VIDEO: ProtoWriter.WriteInt32((int) 4, dest); break;
      case PlayerState.IN_STORE: ProtoWriter.WriteInt32((int) 5, dest); break;
      case PlayerState.CHATTING: ProtoWriter.WriteInt32((int) 6, dest); break;
      default: ProtoWriter.ThrowEnumException(dest, (object)((PlayerState)obj.playerState)); break;
      }
      }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// A message with no field 2 leaves playerState at the receiving object's value. For a new
  /// instance that is the value PlayerStateUpdate starts with.
  /// </summary>
  static com.syvefen.fra.network.partyserver.PlayerStateUpdate Read(com.syvefen.fra.network.partyserver.PlayerStateUpdate obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerStateUpdate(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.playerId = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerStateUpdate(), source);
        }
        { com.syvefen.fra.network.partyserver.PlayerState val = default(com.syvefen.fra.network.partyserver.PlayerState);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        case 1: val = PlayerState.ONLINE; break;
        case 2: val = PlayerState.IN_GAME; break;
        case 3: val = PlayerState.POST_GAME; break;
        case 4: val = PlayerState.WATCHING_VIDEO; break;
        case 5: val = PlayerState.IN_STORE; break;
        case 6: val = PlayerState.CHATTING; break;
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.PlayerState), rawValue); break;
        }
        obj.playerState = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerStateUpdate(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.PlayerStateUpdate(), source);
    }
    return obj;
  }
  /// <summary>
  /// Holds a single text field, skipped when null or empty. An empty ServerMessage still goes out
  /// as a zero-length sub-item when the envelope sets it.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.ServerMessage obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.ServerMessage))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.ServerMessage), obj.GetType());
    { var val = obj.messageText;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  static com.syvefen.fra.network.partyserver.ServerMessage Read(com.syvefen.fra.network.partyserver.ServerMessage obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ServerMessage(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.messageText = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ServerMessage(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.ServerMessage(), source);
    }
    return obj;
  }
  /// <summary>
  /// playerId is optional as usual. The arena state switch keeps a WAITING_FOR_PLAYER case even
  /// though the check above it keeps that member out of the switch.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.SetArenaLobbyState obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.SetArenaLobbyState))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.SetArenaLobbyState), obj.GetType());
    { var val = obj.playerId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    // WAITING_FOR_PLAYER has wire value 0 and is omitted. A receiver keeps its current arenaLobbyState
    // when field 2 is missing.
    if(obj.arenaLobbyState != SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER) {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
      switch((com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState)obj.arenaLobbyState) {
      case SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER: ProtoWriter.WriteInt32((int) 0, dest); break;
      case SetArenaLobbyState.ArenaLobbyState.PLAYER_IN_LOBBY: ProtoWriter.WriteInt32((int) 1, dest); break;
      case SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED: ProtoWriter.WriteInt32((int) 2, dest); break;
      case SetArenaLobbyState.ArenaLobbyState.PLAYER_READY: ProtoWriter.WriteInt32((int) 3, dest); break;
      default: ProtoWriter.ThrowEnumException(dest, (object)((SetArenaLobbyState.ArenaLobbyState)obj.arenaLobbyState)); break;
      }
      }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Reads playerId and arenaLobbyState, and only wire values 0 to 3 are accepted for the state.
  /// </summary>
  static com.syvefen.fra.network.partyserver.SetArenaLobbyState Read(com.syvefen.fra.network.partyserver.SetArenaLobbyState obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetArenaLobbyState(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.playerId = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetArenaLobbyState(), source);
        }
        { com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState val = default(com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        // A 0 sent by another writer is accepted and sets WAITING_FOR_PLAYER explicitly, which
        // overwrites any earlier state on a merged object.
        case 0: val = SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER; break;
        case 1: val = SetArenaLobbyState.ArenaLobbyState.PLAYER_IN_LOBBY; break;
        case 2: val = SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED; break;
        case 3: val = SetArenaLobbyState.ArenaLobbyState.PLAYER_READY; break;
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState), rawValue); break;
        }
        obj.arenaLobbyState = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetArenaLobbyState(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetArenaLobbyState(), source);
    }
    return obj;
  }
  /// <summary>
  /// As a standalone value, WAITING_FOR_PLAYER is written as 08 00. The one-field wrapper has no
  /// default-skip, unlike the field inside SetArenaLobbyState.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState obj, ProtoWriter dest) {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch(obj) {
    case SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER: ProtoWriter.WriteInt32((int) 0, dest); break;
    case SetArenaLobbyState.ArenaLobbyState.PLAYER_IN_LOBBY: ProtoWriter.WriteInt32((int) 1, dest); break;
    case SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED: ProtoWriter.WriteInt32((int) 2, dest); break;
    case SetArenaLobbyState.ArenaLobbyState.PLAYER_READY: ProtoWriter.WriteInt32((int) 3, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)obj); break;
    }
  }
  static com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState Read(com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState obj, ProtoReader source) {
    int rawValue = source.ReadInt32();
    switch(rawValue) {
    case 0: return SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER;
    case 1: return SetArenaLobbyState.ArenaLobbyState.PLAYER_IN_LOBBY;
    case 2: return SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED;
    case 3: return SetArenaLobbyState.ArenaLobbyState.PLAYER_READY;
    default:
      source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState), rawValue);
      return default(com.syvefen.fra.network.partyserver.SetArenaLobbyState.ArenaLobbyState);
    }
  }
  /// <summary>
  /// Game settings: an enum, a map number and two flags. Every field here can be omitted, so a
  /// QUICK_PLAY game with map 0, no bots and no power-ups encodes as nothing.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.SetGameType obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.SetGameType))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.SetGameType), obj.GetType());
    // QUICK_PLAY has wire value 0 and is omitted. An absent field 1 leaves gameType as the receiving
    // object already has it.
    if(obj.gameType != SetGameType.GameType.QUICK_PLAY) {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
      switch((com.syvefen.fra.network.partyserver.SetGameType.GameType)obj.gameType) {
      case SetGameType.GameType.QUICK_PLAY: ProtoWriter.WriteInt32((int) 0, dest); break;
      case SetGameType.GameType.ARENA: ProtoWriter.WriteInt32((int) 1, dest); break;
      case SetGameType.GameType.TWO_VERSUS_TWO: ProtoWriter.WriteInt32((int) 2, dest); break;
      case SetGameType.GameType.CUSTOM: ProtoWriter.WriteInt32((int) 3, dest); break;
      default: ProtoWriter.ThrowEnumException(dest, (object)((SetGameType.GameType)obj.gameType)); break;
      }
      }
    { var val = obj.customMap;
      // customMap is skipped at 0, so map 0 cannot be told apart from no map. Map 4 becomes 10 04.
      if (val != 0) {
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
        ProtoWriter.WriteInt32(val, dest);
      } }
    { var val = obj.useBots;
      if (val != false) {
        ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
        ProtoWriter.WriteBoolean(val, dest);
      } }
    { var val = obj.allowPowerUps;
      if (val != false) {
        ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
        ProtoWriter.WriteBoolean(val, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  /// <summary>
  /// Each of the four fields overwrites on each occurrence. useBots and allowPowerUps keep their
  /// current values when absent, so merging a new SetGameType into an old object can leave stale
  /// true flags.
  /// </summary>
  static com.syvefen.fra.network.partyserver.SetGameType Read(com.syvefen.fra.network.partyserver.SetGameType obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetGameType(), source);
        }
        { com.syvefen.fra.network.partyserver.SetGameType.GameType val = default(com.syvefen.fra.network.partyserver.SetGameType.GameType);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        case 0: val = SetGameType.GameType.QUICK_PLAY; break;
        case 1: val = SetGameType.GameType.ARENA; break;
        case 2: val = SetGameType.GameType.TWO_VERSUS_TWO; break;
        case 3: val = SetGameType.GameType.CUSTOM; break;
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.SetGameType.GameType), rawValue); break;
        }
        obj.gameType = val; }
        continue;
      }
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetGameType(), source);
        }
        obj.customMap = source.ReadInt32();
        continue;
      }      case 3: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetGameType(), source);
        }
        obj.useBots = source.ReadBoolean();
        continue;
      }
      case 4: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetGameType(), source);
        }
        obj.allowPowerUps = source.ReadBoolean();
        continue;
      }      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetGameType(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetGameType(), source);
    }
    return obj;
  }
  /// <summary>
  /// Standalone form: QUICK_PLAY is 08 00 and CUSTOM is 08 03. Members outside the four listed
  /// throw.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.SetGameType.GameType obj, ProtoWriter dest) {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch(obj) {
    case SetGameType.GameType.QUICK_PLAY: ProtoWriter.WriteInt32((int) 0, dest); break;
    case SetGameType.GameType.ARENA: ProtoWriter.WriteInt32((int) 1, dest); break;
    case SetGameType.GameType.TWO_VERSUS_TWO: ProtoWriter.WriteInt32((int) 2, dest); break;
    case SetGameType.GameType.CUSTOM: ProtoWriter.WriteInt32((int) 3, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)obj); break;
    }
  }
  static com.syvefen.fra.network.partyserver.SetGameType.GameType Read(com.syvefen.fra.network.partyserver.SetGameType.GameType obj, ProtoReader source) {
    int rawValue = source.ReadInt32();
    switch(rawValue) {
    case 0: return SetGameType.GameType.QUICK_PLAY;
    case 1: return SetGameType.GameType.ARENA;
    case 2: return SetGameType.GameType.TWO_VERSUS_TWO;
    case 3: return SetGameType.GameType.CUSTOM;
    default:
      source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.SetGameType.GameType), rawValue);
      return default(com.syvefen.fra.network.partyserver.SetGameType.GameType);
    }
  }
  /// <summary>
  /// Wraps a player id and that player's full PlayerLobbyState. The state is nested as a
  /// length-prefixed sub-item under field 2.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.SetPlayerLobbyState obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.SetPlayerLobbyState))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.SetPlayerLobbyState), obj.GetType());
    { var val = obj.playerId;
      if (val != null && val != "") {
        ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
        ProtoWriter.WriteString(val, dest);
      } }
    { var val = obj.lobbyState;
      if (val != null) {
        ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
        SubItemToken token = ProtoWriter.StartSubItem(val, dest);
        Write(val, dest);
        ProtoWriter.EndSubItem(token, dest);
      } }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  static com.syvefen.fra.network.partyserver.SetPlayerLobbyState Read(com.syvefen.fra.network.partyserver.SetPlayerLobbyState obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetPlayerLobbyState(), source);
        }
        { var val = source.ReadString();
          if (val != null) obj.playerId = val; }
        continue;
      }
      // The existing lobbyState is passed in, so the incoming fields merge into it. Fields the
      // sender omitted, such as an ONLINE state or a level of 0, keep the receiver's old values.
      case 2: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetPlayerLobbyState(), source);
        }
        { var val = obj.lobbyState;
        SubItemToken token = ProtoReader.StartSubItem(source);
        val = Read(val, source);
        ProtoReader.EndSubItem(token, source);
        if (val != null) obj.lobbyState = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetPlayerLobbyState(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetPlayerLobbyState(), source);
    }
    return obj;
  }
  /// <summary>
  /// The field number is 1 and the accepted wire values are 1 to 3. The three members map to 1, 2
  /// and 3 in the switch below.
  /// </summary>
  static void Write(com.syvefen.fra.network.partyserver.SetPregameStateMessage obj, ProtoWriter dest) {
    if(obj.GetType() != typeof(com.syvefen.fra.network.partyserver.SetPregameStateMessage))
      TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.partyserver.SetPregameStateMessage), obj.GetType());
    // FIND_SERVER has wire value 1 and is still omitted. An absent field 1 leaves pregameState
    // unchanged. A 0 on the wire has no member and throws.
    if(obj.pregameState != SetPregameStateMessage.PregameState.FIND_SERVER) {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
      switch((com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState)obj.pregameState) {
      case SetPregameStateMessage.PregameState.FIND_SERVER: ProtoWriter.WriteInt32((int) 1, dest); break;
      case SetPregameStateMessage.PregameState.FIND_GAME: ProtoWriter.WriteInt32((int) 2, dest); break;
      case SetPregameStateMessage.PregameState.CANCEL: ProtoWriter.WriteInt32((int) 3, dest); break;
      default: ProtoWriter.ThrowEnumException(dest, (object)((SetPregameStateMessage.PregameState)obj.pregameState)); break;
      }
      }
    ProtoWriter.AppendExtensionData(obj, dest);
  }
  static com.syvefen.fra.network.partyserver.SetPregameStateMessage Read(com.syvefen.fra.network.partyserver.SetPregameStateMessage obj, ProtoReader source) {
    int num;
    while((num = source.ReadFieldHeader()) > 0) {
      switch(num) {
      case 1: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetPregameStateMessage(), source);
        }
        { com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState val = default(com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState);
        int rawValue = source.ReadInt32();
        switch(rawValue) {
        // CANCEL from 3 or FIND_GAME from 2 overwrite the field. A merged object that sees no
        // field keeps its earlier pregameState.
        case 1: val = SetPregameStateMessage.PregameState.FIND_SERVER; break;
        case 2: val = SetPregameStateMessage.PregameState.FIND_GAME; break;
        case 3: val = SetPregameStateMessage.PregameState.CANCEL; break;
        default: source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState), rawValue); break;
        }
        obj.pregameState = val; }
        continue;
      }
      default: {
        if(obj == null) {
          ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetPregameStateMessage(), source);
        }
        source.AppendExtensionData(obj);
        continue;
      }
      }
    }
    if(obj == null) {
      ProtoReader.NoteObject(obj = new com.syvefen.fra.network.partyserver.SetPregameStateMessage(), source);
    }
    return obj;
  }
  static void Write(com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState obj, ProtoWriter dest) {
    ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
    switch(obj) {
    case SetPregameStateMessage.PregameState.FIND_SERVER: ProtoWriter.WriteInt32((int) 1, dest); break;
    case SetPregameStateMessage.PregameState.FIND_GAME: ProtoWriter.WriteInt32((int) 2, dest); break;
    case SetPregameStateMessage.PregameState.CANCEL: ProtoWriter.WriteInt32((int) 3, dest); break;
    default: ProtoWriter.ThrowEnumException(dest, (object)obj); break;
    }
  }
  /// <summary>
  /// Standalone read of 1 to 3 only. A 0 throws here as well, even though default(PregameState) is
  /// what ReadPregameState passes in for a null value.
  /// </summary>
  static com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState Read(com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState obj, ProtoReader source) {
    int rawValue = source.ReadInt32();
    switch(rawValue) {
    case 1: return SetPregameStateMessage.PregameState.FIND_SERVER;
    case 2: return SetPregameStateMessage.PregameState.FIND_GAME;
    case 3: return SetPregameStateMessage.PregameState.CANCEL;
    default:
      source.ThrowEnumException(typeof(com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState), rawValue);
      return default(com.syvefen.fra.network.partyserver.SetPregameStateMessage.PregameState);
    }
  }
}
