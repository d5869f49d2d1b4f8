/*
 * Decodes a GameServerMessage envelope from a protobuf-net ProtoReader by field number and hands
 * each nested message to the matching Read overload of this partial class. It also encodes and
 * decodes the GameStateUpdate payload and its GameState enum. Each nested message is read between
 * StartSubItem and EndSubItem, so its overload sees only its own bytes, and the result is stored
 * back on the parent. Field numbers that no case handles are kept as extension data, which
 * Write(GameStateUpdate) appends again on output. Enum values use fixed numbers on the wire:
 * MessageType is cast as is, while GameState uses 1 and 2 in both directions.
 */
using com.syvefen.fra.network.gameserver;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GameNetworkingSerializer : TypeModel
{
	/// <summary>
	/// Builds the message lazily. obj is created only when the first field arrives, or at the end
	/// if none came, so the caller never gets null back. A caller that passes an existing obj has
	/// fields written onto it, and a later occurrence of a scalar field overwrites an earlier one.
	/// </summary>
	private static GameServerMessage Read(GameServerMessage obj, ProtoReader source)
	{
		for (;;)
		{
			// ReadFieldHeader gives the next field number, or zero or less once the current
			// message or sub-item has no bytes left, which ends the loop.
			int num = source.ReadFieldHeader();
			if (num <= 0)
			{
				break;
			}
			int num2 = num;
			// Field numbers are split into the ranges 1 to 10, 11 to 15, 16 to 20 and 21 upward
			// before each switch. A number that matches no case, such as 25 or higher, leaves its
			// switch without hitting continue and drops to the extension-data step at the end of
			// the loop body.
			if (num2 <= 10)
			{
				if (num2 <= 6)
				{
					switch (num2)
					{
					case 1:
					{
						// Every case repeats this lazy creation. NoteObject registers the new
						// instance with the reader before any field is stored on it.
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						int typeValue = source.ReadInt32();
						// MessageType is accepted only from 0 to 26 inclusive and is then cast
						// straight to the enum, so wire number and enum value must stay equal. For
						// example, 27 or -1 throws instead of storing an undefined value.
						if (typeValue < 0 || typeValue > 26)
						{
							source.ThrowEnumException(typeof(MessageType), typeValue);
						}
						obj.type = (MessageType)typeValue;
						continue;
					}
					case 2:
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						// sequenceNumber is read as a 64-bit varint.
						obj.sequenceNumber = source.ReadInt64();
						continue;
					case 3:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						// The current child, null on the first occurrence, is passed to its Read
						// overload, so a repeated field 3 can be written onto the existing
						// instance, as Read(GameStateUpdate) does with its obj.
						ConnectionRequest connectionRequest = obj.connectionRequest;
						// StartSubItem reads the length prefix and bounds the reader to the
						// child's bytes. The token must go back to EndSubItem, which restores the
						// outer bounds; without it the loop would keep reading the parent's fields
						// inside the child's limits.
						SubItemToken token = ProtoReader.StartSubItem(source);
						ConnectionRequest connectionRequest2 = GameNetworkingSerializer.Read(connectionRequest, source);
						ProtoReader.EndSubItem(token, source);
						ConnectionRequest connectionRequest3 = connectionRequest2;
						// Only a non-null result replaces the stored child, so a null return
						// leaves any earlier value in place.
						if (connectionRequest3 != null)
						{
							obj.connectionRequest = connectionRequest3;
							continue;
						}
						continue;
					}
					case 4:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						LobbyState lobbyState = obj.lobbyState;
						SubItemToken token2 = ProtoReader.StartSubItem(source);
						LobbyState lobbyState2 = GameNetworkingSerializer.Read(lobbyState, source);
						ProtoReader.EndSubItem(token2, source);
						LobbyState lobbyState3 = lobbyState2;
						if (lobbyState3 != null)
						{
							obj.lobbyState = lobbyState3;
							continue;
						}
						continue;
					}
					case 5:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						MapVoteMessage mapVoteMessage = obj.mapVoteMessage;
						SubItemToken token3 = ProtoReader.StartSubItem(source);
						MapVoteMessage mapVoteMessage2 = GameNetworkingSerializer.Read(mapVoteMessage, source);
						ProtoReader.EndSubItem(token3, source);
						MapVoteMessage mapVoteMessage3 = mapVoteMessage2;
						if (mapVoteMessage3 != null)
						{
							obj.mapVoteMessage = mapVoteMessage3;
							continue;
						}
						continue;
					}
					case 6:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						// Field 6 goes through the GameStateUpdate reader in this file, so its
						// lazy creation and enum mapping rules apply to this payload.
						GameStateUpdate gameStateUpdate = obj.gameStateUpdate;
						SubItemToken token4 = ProtoReader.StartSubItem(source);
						GameStateUpdate gameStateUpdate2 = GameNetworkingSerializer.Read(gameStateUpdate, source);
						ProtoReader.EndSubItem(token4, source);
						GameStateUpdate gameStateUpdate3 = gameStateUpdate2;
						if (gameStateUpdate3 != null)
						{
							obj.gameStateUpdate = gameStateUpdate3;
							continue;
						}
						continue;
					}
					}
				}
				else
				{
					switch (num2)
					{
					// Cases 7 to 22 and 24 follow the same sub-item pattern as field 3, each
					// reading into and storing back one child member.
					case 7:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						SimpleUpdate simpleUpdate = obj.simpleUpdate;
						SubItemToken token5 = ProtoReader.StartSubItem(source);
						SimpleUpdate simpleUpdate2 = GameNetworkingSerializer.Read(simpleUpdate, source);
						ProtoReader.EndSubItem(token5, source);
						SimpleUpdate simpleUpdate3 = simpleUpdate2;
						if (simpleUpdate3 != null)
						{
							obj.simpleUpdate = simpleUpdate3;
							continue;
						}
						continue;
					}
					case 8:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						PickupPowerupMessage pickupPowerupMessage = obj.pickupPowerupMessage;
						SubItemToken token6 = ProtoReader.StartSubItem(source);
						PickupPowerupMessage pickupPowerupMessage2 = GameNetworkingSerializer.Read(pickupPowerupMessage, source);
						ProtoReader.EndSubItem(token6, source);
						PickupPowerupMessage pickupPowerupMessage3 = pickupPowerupMessage2;
						if (pickupPowerupMessage3 != null)
						{
							obj.pickupPowerupMessage = pickupPowerupMessage3;
							continue;
						}
						continue;
					}
					case 9:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						PowerupMessage powerupMessage = obj.powerupMessage;
						SubItemToken token7 = ProtoReader.StartSubItem(source);
						PowerupMessage powerupMessage2 = GameNetworkingSerializer.Read(powerupMessage, source);
						ProtoReader.EndSubItem(token7, source);
						PowerupMessage powerupMessage3 = powerupMessage2;
						if (powerupMessage3 != null)
						{
							obj.powerupMessage = powerupMessage3;
							continue;
						}
						continue;
					}
					case 10:
					{
						if (obj == null)
						{
							obj = new GameServerMessage();
							ProtoReader.NoteObject(obj, source);
						}
						PlayerHitMessage playerHitMessage = obj.playerHitMessage;
						SubItemToken token8 = ProtoReader.StartSubItem(source);
						PlayerHitMessage playerHitMessage2 = GameNetworkingSerializer.Read(playerHitMessage, source);
						ProtoReader.EndSubItem(token8, source);
						PlayerHitMessage playerHitMessage3 = playerHitMessage2;
						if (playerHitMessage3 != null)
						{
							obj.playerHitMessage = playerHitMessage3;
							continue;
						}
						continue;
					}
					}
				}
			}
			else if (num2 <= 15)
			{
				switch (num2)
				{
				case 11:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					FinishMessage finishMessage = obj.finishMessage;
					SubItemToken token9 = ProtoReader.StartSubItem(source);
					FinishMessage finishMessage2 = GameNetworkingSerializer.Read(finishMessage, source);
					ProtoReader.EndSubItem(token9, source);
					FinishMessage finishMessage3 = finishMessage2;
					if (finishMessage3 != null)
					{
						obj.finishMessage = finishMessage3;
						continue;
					}
					continue;
				}
				case 12:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					GameResultMessage gameResultMessage = obj.gameResultMessage;
					SubItemToken token10 = ProtoReader.StartSubItem(source);
					GameResultMessage gameResultMessage2 = GameNetworkingSerializer.Read(gameResultMessage, source);
					ProtoReader.EndSubItem(token10, source);
					GameResultMessage gameResultMessage3 = gameResultMessage2;
					if (gameResultMessage3 != null)
					{
						obj.gameResultMessage = gameResultMessage3;
						continue;
					}
					continue;
				}
				case 13:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					AckMessage ackMessage = obj.ackMessage;
					SubItemToken token11 = ProtoReader.StartSubItem(source);
					AckMessage ackMessage2 = GameNetworkingSerializer.Read(ackMessage, source);
					ProtoReader.EndSubItem(token11, source);
					AckMessage ackMessage3 = ackMessage2;
					if (ackMessage3 != null)
					{
						obj.ackMessage = ackMessage3;
						continue;
					}
					continue;
				}
				case 14:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					P2PMessage p2pMessage = obj.p2pMessage;
					SubItemToken token12 = ProtoReader.StartSubItem(source);
					P2PMessage p2pMessage2 = GameNetworkingSerializer.Read(p2pMessage, source);
					ProtoReader.EndSubItem(token12, source);
					P2PMessage p2pMessage3 = p2pMessage2;
					if (p2pMessage3 != null)
					{
						obj.p2pMessage = p2pMessage3;
						continue;
					}
					continue;
				}
				case 15:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					P2PConnectMessage p2pConnectMessage = obj.p2pConnectMessage;
					SubItemToken token13 = ProtoReader.StartSubItem(source);
					P2PConnectMessage p2pConnectMessage2 = GameNetworkingSerializer.Read(p2pConnectMessage, source);
					ProtoReader.EndSubItem(token13, source);
					P2PConnectMessage p2pConnectMessage3 = p2pConnectMessage2;
					if (p2pConnectMessage3 != null)
					{
						obj.p2pConnectMessage = p2pConnectMessage3;
						continue;
					}
					continue;
				}
				}
			}
			else if (num2 <= 20)
			{
				switch (num2)
				{
				case 16:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					P2PConnectedToPeerMessage p2pconnectedToPeer = obj.p2pconnectedToPeer;
					SubItemToken token14 = ProtoReader.StartSubItem(source);
					P2PConnectedToPeerMessage p2pconnectedToPeerMessage = GameNetworkingSerializer.Read(p2pconnectedToPeer, source);
					ProtoReader.EndSubItem(token14, source);
					P2PConnectedToPeerMessage p2pconnectedToPeerMessage2 = p2pconnectedToPeerMessage;
					if (p2pconnectedToPeerMessage2 != null)
					{
						obj.p2pconnectedToPeer = p2pconnectedToPeerMessage2;
						continue;
					}
					continue;
				}
				case 17:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					P2PConnectedToUdpMessage p2PConnectedToUdpMessage = obj.P2PConnectedToUdpMessage;
					SubItemToken token15 = ProtoReader.StartSubItem(source);
					P2PConnectedToUdpMessage p2PConnectedToUdpMessage2 = GameNetworkingSerializer.Read(p2PConnectedToUdpMessage, source);
					ProtoReader.EndSubItem(token15, source);
					P2PConnectedToUdpMessage p2PConnectedToUdpMessage3 = p2PConnectedToUdpMessage2;
					if (p2PConnectedToUdpMessage3 != null)
					{
						obj.P2PConnectedToUdpMessage = p2PConnectedToUdpMessage3;
						continue;
					}
					continue;
				}
				case 18:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					DisconnectionMessage disconnectedMessage = obj.disconnectedMessage;
					SubItemToken token16 = ProtoReader.StartSubItem(source);
					DisconnectionMessage disconnectionMessage = GameNetworkingSerializer.Read(disconnectedMessage, source);
					ProtoReader.EndSubItem(token16, source);
					DisconnectionMessage disconnectionMessage2 = disconnectionMessage;
					if (disconnectionMessage2 != null)
					{
						obj.disconnectedMessage = disconnectionMessage2;
						continue;
					}
					continue;
				}
				case 19:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					EliminationMessage eliminationMessage = obj.eliminationMessage;
					SubItemToken token17 = ProtoReader.StartSubItem(source);
					EliminationMessage eliminationMessage2 = GameNetworkingSerializer.Read(eliminationMessage, source);
					ProtoReader.EndSubItem(token17, source);
					EliminationMessage eliminationMessage3 = eliminationMessage2;
					if (eliminationMessage3 != null)
					{
						obj.eliminationMessage = eliminationMessage3;
						continue;
					}
					continue;
				}
				case 20:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					CheckpointPassedMessage checkpointPassedMessage = obj.checkpointPassedMessage;
					SubItemToken token18 = ProtoReader.StartSubItem(source);
					CheckpointPassedMessage checkpointPassedMessage2 = GameNetworkingSerializer.Read(checkpointPassedMessage, source);
					ProtoReader.EndSubItem(token18, source);
					CheckpointPassedMessage checkpointPassedMessage3 = checkpointPassedMessage2;
					if (checkpointPassedMessage3 != null)
					{
						obj.checkpointPassedMessage = checkpointPassedMessage3;
						continue;
					}
					continue;
				}
				}
			}
			else
			{
				switch (num2)
				{
				case 21:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					PartyAssemblyMessage partyAssemblyMessage = obj.partyAssemblyMessage;
					SubItemToken token19 = ProtoReader.StartSubItem(source);
					PartyAssemblyMessage partyAssemblyMessage2 = GameNetworkingSerializer.Read(partyAssemblyMessage, source);
					ProtoReader.EndSubItem(token19, source);
					PartyAssemblyMessage partyAssemblyMessage3 = partyAssemblyMessage2;
					if (partyAssemblyMessage3 != null)
					{
						obj.partyAssemblyMessage = partyAssemblyMessage3;
						continue;
					}
					continue;
				}
				case 22:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					ClanTwoVsTwoState clanTwoVsTwoState = obj.clanTwoVsTwoState;
					SubItemToken token20 = ProtoReader.StartSubItem(source);
					ClanTwoVsTwoState clanTwoVsTwoState2 = GameNetworkingSerializer.Read(clanTwoVsTwoState, source);
					ProtoReader.EndSubItem(token20, source);
					ClanTwoVsTwoState clanTwoVsTwoState3 = clanTwoVsTwoState2;
					if (clanTwoVsTwoState3 != null)
					{
						obj.clanTwoVsTwoState = clanTwoVsTwoState3;
						continue;
					}
					continue;
				}
				case 23:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					// Field 23 is read as a 32-bit float, which uses the fixed32 wire type, unlike
					// the varint sequenceNumber of field 2.
					obj.timestamp = source.ReadSingle();
					continue;
				}
				case 24:
				{
					if (obj == null)
					{
						obj = new GameServerMessage();
						ProtoReader.NoteObject(obj, source);
					}
					ErrorMessage errorMessage = obj.errorMessage;
					SubItemToken token21 = ProtoReader.StartSubItem(source);
					ErrorMessage errorMessage2 = GameNetworkingSerializer.Read(errorMessage, source);
					ProtoReader.EndSubItem(token21, source);
					ErrorMessage errorMessage3 = errorMessage2;
					if (errorMessage3 != null)
					{
						obj.errorMessage = errorMessage3;
						continue;
					}
					continue;
				}
				}
			}
			// Reached only when the field number matched no case. The field is kept on obj as
			// extension data so it can be written out again unchanged.
			if (obj == null)
			{
				obj = new GameServerMessage();
				ProtoReader.NoteObject(obj, source);
			}
			source.AppendExtensionData(obj);
		}
		// An empty stream or sub-item yields no header at all, so this still returns a fresh
		// default instance rather than null.
		if (obj == null)
		{
			obj = new GameServerMessage();
			ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Emits fields 1 to 4 in order and skips each one that holds its default, so an instance with
	/// all defaults writes nothing but its extension data. Example: state START, time 0, mapId 5,
	/// sessionSeed 0 writes header 1 with value 2 and header 3 with value 5, and nothing else. The
	/// enum is written inline here instead of through Write(GameState).
	/// </summary>
	private static void Write(GameStateUpdate obj, ProtoWriter dest)
	{
		// Only the exact type is accepted; an instance of a subclass throws rather than being
		// written as its base type.
		if (obj.GetType() != typeof(GameStateUpdate))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(GameStateUpdate), obj.GetType());
		}
		GameStateUpdate.GameState state = obj.state;
		// COUNTDOWN is treated as the default and is never written. A reader that sees no field 1
		// therefore leaves state at whatever value the constructor gives it.
		if (state != GameStateUpdate.GameState.COUNTDOWN)
		{
			// The header goes out before the value check below, so an unsupported state throws
			// after header 1 is already in dest.
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
			GameStateUpdate.GameState num = state;
			if (num != GameStateUpdate.GameState.COUNTDOWN)
			{
				// On the wire, START is 2 and COUNTDOWN is 1, which is the mapping Read(GameState)
				// expects. Any other enum value throws rather than writing a number the reader
				// would reject.
				if (num != GameStateUpdate.GameState.START)
				{
					ProtoWriter.ThrowEnumException(dest, num);
				}
				else
				{
					ProtoWriter.WriteInt32(2, dest);
				}
			}
			else
			{
				ProtoWriter.WriteInt32(1, dest);
			}
		}
		// time, mapId and sessionSeed are left out when zero, so the receiver keeps its own
		// initial values for them. A zero therefore survives a round trip only if those initial
		// values are zero too.
		long time = obj.time;
		if (time != 0L)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
			ProtoWriter.WriteInt64(time, dest);
		}
		int mapId = obj.mapId;
		if (mapId != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
			ProtoWriter.WriteInt32(mapId, dest);
		}
		long sessionSeed = obj.sessionSeed;
		if (sessionSeed != 0L)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
			ProtoWriter.WriteInt64(sessionSeed, dest);
		}
		// Unknown fields kept by Read(GameStateUpdate) are appended after the known ones, so data
		// this code does not understand is passed on unchanged.
		ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Uses the same lazy creation as Read(GameServerMessage), but with a nested if-chain over
	/// field numbers 1 to 4. Any other number is kept as extension data, and an empty sub-item
	/// still returns a new instance.
	/// </summary>
	private static GameStateUpdate Read(GameStateUpdate obj, ProtoReader source)
	{
		for (;;)
		{
			int num = source.ReadFieldHeader();
			if (num <= 0)
			{
				break;
			}
			int num2 = num;
			if (num2 != 1)
			{
				if (num2 != 2)
				{
					if (num2 != 3)
					{
						if (num2 != 4)
						{
							if (obj == null)
							{
								obj = new GameStateUpdate();
								ProtoReader.NoteObject(obj, source);
							}
							source.AppendExtensionData(obj);
							continue;
						}
						if (obj == null)
						{
							obj = new GameStateUpdate();
							ProtoReader.NoteObject(obj, source);
						}
						// sessionSeed and time are 64-bit varints, and mapId is a 32-bit varint,
						// matching how Write(GameStateUpdate) emits them.
						obj.sessionSeed = source.ReadInt64();
					}
					else
					{
						if (obj == null)
						{
							obj = new GameStateUpdate();
							ProtoReader.NoteObject(obj, source);
						}
						obj.mapId = source.ReadInt32();
					}
				}
				else
				{
					if (obj == null)
					{
						obj = new GameStateUpdate();
						ProtoReader.NoteObject(obj, source);
					}
					obj.time = source.ReadInt64();
				}
			}
			else
			{
				if (obj == null)
				{
					obj = new GameStateUpdate();
					ProtoReader.NoteObject(obj, source);
				}
				// The current state is passed in, but Read(GameState) either replaces it with the
				// decoded value or throws, so when field 1 repeats, the last one wins.
				obj.state = GameNetworkingSerializer.Read(obj.state, source);
			}
		}
		if (obj == null)
		{
			obj = new GameStateUpdate();
			ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Unlike the field inside Write(GameStateUpdate), this always writes header 1, including for
	/// COUNTDOWN. Output from here can therefore differ in length from the inline path for the same
	/// value.
	/// </summary>
	private static void Write(GameStateUpdate.GameState obj, ProtoWriter dest)
	{
		// The header is always written first, so an unsupported value throws with header 1 already
		// in dest, leaving partial output behind.
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		GameStateUpdate.GameState value = obj;
		if (value != GameStateUpdate.GameState.COUNTDOWN)
		{
			if (value != GameStateUpdate.GameState.START)
			{
				ProtoWriter.ThrowEnumException(dest, value);
			}
			else
			{
				ProtoWriter.WriteInt32(2, dest);
			}
		}
		else
		{
			ProtoWriter.WriteInt32(1, dest);
		}
	}

	/// <summary>
	/// Maps wire value 1 to COUNTDOWN and 2 to START. Zero and every other number throw, so a value
	/// written by a peer using another numbering fails loudly instead of being misread.
	/// </summary>
	private static GameStateUpdate.GameState Read(GameStateUpdate.GameState value, ProtoReader source)
	{
		// Called by Read(GameStateUpdate) after header 1 has already been read, so this reads only
		// the varint value. For example, 2 gives START and 1 gives COUNTDOWN.
		int num = source.ReadInt32();
		if (num != 1)
		{
			if (num != 2)
			{
				source.ThrowEnumException(typeof(GameStateUpdate.GameState), num);
			}
			else
			{
				value = GameStateUpdate.GameState.START;
			}
		}
		else
		{
			value = GameStateUpdate.GameState.COUNTDOWN;
		}
		return value;
	}
}
