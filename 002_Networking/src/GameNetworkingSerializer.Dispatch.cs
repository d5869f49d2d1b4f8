/*
 * Maps 33 message and nested types to fixed integer keys and turns each key into a call to the
 * type-specific Write or Read overload, on top of the protobuf-net TypeModel base. The static
 * constructor fills the shared knownTypes table once, before any instance is used. Serialize and
 * Deserialize then receive one of those keys and switch on it to pick the overload, casting the
 * object argument to the concrete type. Six small helpers sit between Deserialize and Read for
 * certain nested types. They pass that type's default in place of a null value. Keys in the table,
 * the two switches and the helpers must stay in step.
 */
using System;
using System.Collections.Generic;
using ProtoBuf.Meta;
using ProtoBuf;
using ProtoBuf.Serializers;

public sealed partial class GameNetworkingSerializer : TypeModel
{
    #region Mapping
    /// <summary>
    /// Instances carry no per-instance setup here; the key table is static, so every instance of
    /// this serializer shares the same mapping.
    /// </summary>
    public GameNetworkingSerializer()
    {
    }

    /// <summary>
    /// Runs once per process before the first use of the type, so knownTypes is fully populated
    /// before Serialize or Deserialize can be reached through any instance.
    /// </summary>
    static GameNetworkingSerializer()
    {
        // The capacity of 33 matches the 33 entries added below (keys 0 through 32), so the
        // dictionary does not need to grow during startup; adding a type means raising this number
        // and adding matching cases in both switches.
        knownTypes = new Dictionary<Type, int>(33);
        // Each key assigned here is the number the switches below use for the same type, for
        // example AckMessage gets 0 and Serialize case 0 casts to AckMessage; a type added twice
        // would make Add throw and abort the static constructor.
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.AckMessage), 0);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage), 1);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState), 2);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.ConnectionRequest), 3);
        // Nested types get their own keys, interleaved right after the enclosing type, so
        // ConnectionRequest is 3, its ConnectionRequestType is 4, PartyRequest is 5 and its
        // PartyRequestType is 6.
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType), 4);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest), 5);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType), 6);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.DisconnectionMessage), 7);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.EliminationMessage), 8);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.ErrorMessage), 9);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.FinishMessage), 10);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.GameResultMessage), 11);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.GameServerMessage), 12);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.GameStateUpdate), 13);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.GameStateUpdate.GameState), 14);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.LobbyState), 15);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap), 16);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState), 17);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.MapVoteMessage), 18);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.MessageType), 19);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage), 20);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage), 21);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.P2PConnectMessage), 22);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.P2PMessage), 23);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage), 24);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState), 25);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.PickupPowerupMessage), 26);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.PlayerHitMessage), 27);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType), 28);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.Position), 29);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.PowerupMessage), 30);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget), 31);
        knownTypes.Add(typeof(global::com.syvefen.fra.network.gameserver.SimpleUpdate), 32);
    }
    #endregion
    #region Serializers
    /// <summary>
    /// Writes value to dest by picking the Write overload for key; the cast in each case assumes
    /// the caller passed an object of the type that key was registered for, otherwise an
    /// InvalidCastException is thrown.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        // A key outside 0 to 32 matches no case, so the method returns without writing anything to
        // dest and without raising an error.
        switch(key)
        {
            case 0: Write(((global::com.syvefen.fra.network.gameserver.AckMessage)value), dest); break;
            case 1: Write(((global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage)value), dest); break;
            case 2: Write(((global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState)value), dest); break;
            case 3: Write(((global::com.syvefen.fra.network.gameserver.ConnectionRequest)value), dest); break;
            // The write side casts ConnectionRequestType directly like every other key, with no
            // null-handling helper as on the read side.
            case 4: Write(((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)value), dest); break;
            case 5: Write(((global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest)value), dest); break;
            case 6: Write(((global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)value), dest); break;
            case 7: Write(((global::com.syvefen.fra.network.gameserver.DisconnectionMessage)value), dest); break;
            case 8: Write(((global::com.syvefen.fra.network.gameserver.EliminationMessage)value), dest); break;
            case 9: Write(((global::com.syvefen.fra.network.gameserver.ErrorMessage)value), dest); break;
            case 10: Write(((global::com.syvefen.fra.network.gameserver.FinishMessage)value), dest); break;
            case 11: Write(((global::com.syvefen.fra.network.gameserver.GameResultMessage)value), dest); break;
            case 12: Write(((global::com.syvefen.fra.network.gameserver.GameServerMessage)value), dest); break;
            case 13: Write(((global::com.syvefen.fra.network.gameserver.GameStateUpdate)value), dest); break;
            case 14: Write(((global::com.syvefen.fra.network.gameserver.GameStateUpdate.GameState)value), dest); break;
            case 15: Write(((global::com.syvefen.fra.network.gameserver.LobbyState)value), dest); break;
            case 16: Write(((global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap)value), dest); break;
            case 17: Write(((global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState)value), dest); break;
            case 18: Write(((global::com.syvefen.fra.network.gameserver.MapVoteMessage)value), dest); break;
            case 19: Write(((global::com.syvefen.fra.network.gameserver.MessageType)value), dest); break;
            case 20: Write(((global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage)value), dest); break;
            case 21: Write(((global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage)value), dest); break;
            case 22: Write(((global::com.syvefen.fra.network.gameserver.P2PConnectMessage)value), dest); break;
            case 23: Write(((global::com.syvefen.fra.network.gameserver.P2PMessage)value), dest); break;
            case 24: Write(((global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage)value), dest); break;
            case 25: Write(((global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState)value), dest); break;
            case 26: Write(((global::com.syvefen.fra.network.gameserver.PickupPowerupMessage)value), dest); break;
            case 27: Write(((global::com.syvefen.fra.network.gameserver.PlayerHitMessage)value), dest); break;
            case 28: Write(((global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType)value), dest); break;
            case 29: Write(((global::com.syvefen.fra.network.gameserver.Position)value), dest); break;
            case 30: Write(((global::com.syvefen.fra.network.gameserver.PowerupMessage)value), dest); break;
            case 31: Write(((global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget)value), dest); break;
            case 32: Write(((global::com.syvefen.fra.network.gameserver.SimpleUpdate)value), dest); break;
        }
    }
    /// <summary>
    /// Reads the next object of the keyed type from source and returns it boxed as object, with
    /// value handed through to the matching Read overload; the Deserialize cases for keys 4, 6, 14,
    /// 19, 25 and 28 go through the helper methods instead of a direct cast.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        switch(key)
        {
            // For message types the cast passes value, possibly null, straight to Read, which
            // receives either an existing instance or null.
            case 0: return Read(((global::com.syvefen.fra.network.gameserver.AckMessage)value), source);
            case 1: return Read(((global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage)value), source);
            case 2: return Read(((global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState)value), source);
            case 3: return Read(((global::com.syvefen.fra.network.gameserver.ConnectionRequest)value), source);
            // Key 4 is routed through ReadConnectionRequestType so that a null value is replaced
            // by the type's default before Read is called, rather than being cast.
            case 4: return ReadConnectionRequestType(value, source);
            case 5: return Read(((global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest)value), source);
            case 6: return ReadPartyRequestType(value, source);
            case 7: return Read(((global::com.syvefen.fra.network.gameserver.DisconnectionMessage)value), source);
            case 8: return Read(((global::com.syvefen.fra.network.gameserver.EliminationMessage)value), source);
            case 9: return Read(((global::com.syvefen.fra.network.gameserver.ErrorMessage)value), source);
            case 10: return Read(((global::com.syvefen.fra.network.gameserver.FinishMessage)value), source);
            case 11: return Read(((global::com.syvefen.fra.network.gameserver.GameResultMessage)value), source);
            case 12: return Read(((global::com.syvefen.fra.network.gameserver.GameServerMessage)value), source);
            case 13: return Read(((global::com.syvefen.fra.network.gameserver.GameStateUpdate)value), source);
            // Same pattern as key 4: GameStateUpdate.GameState is read through its helper, not a
            // direct cast.
            case 14: return ReadGameState(value, source);
            case 15: return Read(((global::com.syvefen.fra.network.gameserver.LobbyState)value), source);
            case 16: return Read(((global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap)value), source);
            case 17: return Read(((global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState)value), source);
            case 18: return Read(((global::com.syvefen.fra.network.gameserver.MapVoteMessage)value), source);
            // MessageType, key 19, also goes through a helper, keeping the null-to-default
            // substitution for this top-level type.
            case 19: return ReadMessageType(value, source);
            case 20: return Read(((global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage)value), source);
            case 21: return Read(((global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage)value), source);
            case 22: return Read(((global::com.syvefen.fra.network.gameserver.P2PConnectMessage)value), source);
            case 23: return Read(((global::com.syvefen.fra.network.gameserver.P2PMessage)value), source);
            case 24: return Read(((global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage)value), source);
            // PartyAssemblyState, key 25, uses its helper like the other nested state and type
            // members.
            case 25: return ReadPartyAssemblyState(value, source);
            case 26: return Read(((global::com.syvefen.fra.network.gameserver.PickupPowerupMessage)value), source);
            case 27: return Read(((global::com.syvefen.fra.network.gameserver.PlayerHitMessage)value), source);
            // HitType, key 28, uses ReadHitType for the same null-to-default substitution.
            case 28: return ReadHitType(value, source);
            case 29: return Read(((global::com.syvefen.fra.network.gameserver.Position)value), source);
            case 30: return Read(((global::com.syvefen.fra.network.gameserver.PowerupMessage)value), source);
            case 31: return Read(((global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget)value), source);
            case 32: return Read(((global::com.syvefen.fra.network.gameserver.SimpleUpdate)value), source);
            // Unknown keys produce null instead of an exception, so callers must treat a null
            // result as either an unmapped key or whatever the matching Read would return.
            default: return null;
        }
    }

    /// <summary>
    /// Picks the starting value for Read: when value is null it passes
    /// default(ConnectionRequestType), and otherwise it casts value; for example a null value from
    /// Deserialize case 4 reaches Read as the type's default and the result is returned boxed.
    /// </summary>
    internal static object ReadConnectionRequestType(object value, ProtoReader source)
    {
        return value == null ? Read(default(global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType), source) : Read(((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)value), source);
    }

    /// <summary>
    /// Same substitution for PartyRequestType, used by Deserialize case 6: a null value is replaced
    /// with default(PartyRequestType) before reading.
    /// </summary>
    internal static object ReadPartyRequestType(object value, ProtoReader source)
    {
        return value == null ? Read(default(global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType), source) : Read(((global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)value), source);
    }

    /// <summary>
    /// Used by Deserialize case 14; a null value becomes default(GameState), any other value is
    /// cast and passed on to Read unchanged.
    /// </summary>
    internal static object ReadGameState(object value, ProtoReader source)
    {
        return value == null ? Read(default(global::com.syvefen.fra.network.gameserver.GameStateUpdate.GameState), source) : Read(((global::com.syvefen.fra.network.gameserver.GameStateUpdate.GameState)value), source);
    }

    /// <summary>
    /// Used by Deserialize case 19; null becomes default(MessageType) before the Read call, and the
    /// helper is internal static so it can also be reached without an instance.
    /// </summary>
    internal static object ReadMessageType(object value, ProtoReader source)
    {
        return value == null ? Read(default(global::com.syvefen.fra.network.gameserver.MessageType), source) : Read(((global::com.syvefen.fra.network.gameserver.MessageType)value), source);
    }

    /// <summary>
    /// Used by Deserialize case 25; null becomes default(PartyAssemblyState), otherwise the given
    /// value is cast and forwarded.
    /// </summary>
    internal static object ReadPartyAssemblyState(object value, ProtoReader source)
    {
        return value == null ? Read(default(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState), source) : Read(((global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState)value), source);
    }

    /// <summary>
    /// Used by Deserialize case 28; null becomes default(HitType) before Read, so Read is handed a
    /// HitType value rather than a null reference.
    /// </summary>
    internal static object ReadHitType(object value, ProtoReader source)
    {
        return value == null ? Read(default(global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType), source) : Read(((global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType)value), source);
    }
    #endregion
}
