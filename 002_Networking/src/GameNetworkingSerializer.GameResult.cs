/*
 * Decodes a protobuf stream into a GameResultMessage and encodes a GameServerMessage envelope, as
 * two static members of the partial TypeModel serializer. Read loops over field headers and
 * creates the result object on the first field it meets. It fills one member per field number,
 * accepts three repeated int fields in both packed and unpacked form, and keeps unknown fields as
 * extension data. Write emits the envelope's type tag unconditionally and skips zero scalars and
 * null sub-messages. It hands each present sub-message to the Write overload for that type inside
 * a length-delimited sub-item. Both methods work only through the ProtoReader or ProtoWriter they
 * are given and keep no state of their own.
 */
using System;
using System.Collections.Generic;
using ProtoBuf.Meta;
using ProtoBuf;

public sealed partial class GameNetworkingSerializer : TypeModel
{
	/// <summary>
	/// Returns the message it decodes. A non-null value has the decoded fields applied onto that
	/// same instance, so a caller can pass an existing object in; a null value leads to a fresh
	/// instance. Scalar fields are plain assignments, so if a field number repeats in the stream,
	/// the last occurrence wins.
	/// </summary>
	private static com.syvefen.fra.network.gameserver.GameResultMessage Read(com.syvefen.fra.network.gameserver.GameResultMessage value, global::ProtoBuf.ProtoReader source)
	{
		int fieldNumber;
		// ReadFieldHeader returns the next field number, and a result of zero or less ends the
		// loop at the end of the input or of the current sub-item. For example, a tag byte of 0x08
		// is field 1 with varint wire type, since 0x08 >> 3 = 1 and 0x08 & 7 = 0.
		while ((fieldNumber = source.ReadFieldHeader()) > 0)
			switch (fieldNumber)
			{
			case 1:
				{
					// The target is created lazily, only once a field is actually read. The same
					// guard is repeated in every branch because any field number may be the first
					// one on the wire.
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						// Registers the new instance with the reader for the library's
						// object-reference tracking, so it has to come right after construction
						// and before any field is stored on the object.
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					// ReadInt32 decodes a varint. Negative values are valid but arrive as ten-byte
					// varints, because they are sign-extended to 64 bits on the wire.
					value.deltaExperience = source.ReadInt32();
					break;
				}
			case 2:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.totalExperience = source.ReadInt32();
					break;
				}
			case 3:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.deltaRating = source.ReadInt32();
					break;
				}
			case 4:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.totalRating = source.ReadInt32();
					break;
				}
			case 5:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.arenaWins = source.ReadInt32();
					break;
				}
			case 6:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.arenaLosses = source.ReadInt32();
					break;
				}
			case 7:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.deltaSoftCurrency = source.ReadInt32();
					break;
				}
			case 8:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.totalSoftCurrency = source.ReadInt32();
					break;
				}
			case 9:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.deltaHardCurrency = source.ReadInt32();
					break;
				}
			case 10:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.totalHardCurrency = source.ReadInt32();
					break;
				}
			case 11:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.deltaSkulls = source.ReadInt32();
					break;
				}
			case 12:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.totalSkulls = source.ReadInt32();
					break;
				}
			case 13:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					List<int> deltaItems = value.deltaItems;
					if (deltaItems == null) deltaItems = new List<int>();
					// Field 13 may arrive packed or unpacked, and both forms are accepted. Packed
					// uses wire type String: one length-prefixed block of varints. Unpacked uses
					// one tag per element. For example, items 5 and 300 packed are header byte 106
					// ((13 << 3) | 2), length 3, then bytes 05 AC 02.
					if (source.WireType == ProtoBuf.WireType.String)
					{
						global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						// HasSubValue keeps returning true while bytes remain inside the
						// length-prefixed block. The Variant argument tells it each element is a
						// varint, so the block is consumed one ReadInt32 at a time.
						while (global::ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, source))
							deltaItems.Add(source.ReadInt32());
						// EndSubItem must receive the token from the matching StartSubItem, so the
						// reader leaves the block exactly at its declared length and the outer
						// loop resumes on the next header.
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
					}
					else
					{
						// In unpacked form the outer loop has already consumed the first element's
						// header, so that element is read at once. Further elements are read only
						// while the following header carries the same field number.
						int read = source.FieldNumber;
						do
						{
							// TryReadFieldHeader only advances when the next field number matches,
							// so a header for any other field stays unread for the outer
							// ReadFieldHeader call.
							deltaItems.Add(source.ReadInt32());
						}
						while (source.TryReadFieldHeader(read));
					}
					break;
				}
			case 14:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.deltaLevel = source.ReadInt32();
					break;
				}
			case 15:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.totalLevel = source.ReadInt32();
					break;
				}
			case 16:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					// Daily challenge ids, field 16, use the same packed-or-unpacked decoding as
					// field 13. Elements are appended in the order they appear on the wire.
					List<int> dailyChallengeIds = value.dailyChallengeIds;
					if (dailyChallengeIds == null) dailyChallengeIds = new List<int>();
					if (source.WireType == ProtoBuf.WireType.String)
					{
						global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						while (global::ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, source))
							dailyChallengeIds.Add(source.ReadInt32());
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
					}
					else
					{
						int read = source.FieldNumber;
						do
						{
							dailyChallengeIds.Add(source.ReadInt32());
						}
						while (source.TryReadFieldHeader(read));
					}
					break;
				}
			case 17:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					// Field 17 is decoded the same way, in its own branch. How many elements are
					// appended depends only on the bytes under field 17, not on field 16.
					List<int> dailyChallengeProgressions = value.dailyChallengeProgressions;
					if (dailyChallengeProgressions == null) dailyChallengeProgressions = new List<int>();
					if (source.WireType == ProtoBuf.WireType.String)
					{
						global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						while (global::ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, source))
							dailyChallengeProgressions.Add(source.ReadInt32());
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
					}
					else
					{
						int read = source.FieldNumber;
						do
						{
							dailyChallengeProgressions.Add(source.ReadInt32());
						}
						while (source.TryReadFieldHeader(read));
					}
					break;
				}
			case 18:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					// Fields 18 to 21, 23 and 24 are read as single-precision floats. In protobuf
					// these are normally sent with the fixed32 wire type, as four little-endian
					// bytes.
					value.xpModifierLeague = source.ReadSingle();
					break;
				}
			case 19:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.xpModifierClanSelf = source.ReadSingle();
					break;
				}
			case 20:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.xpModifierClanOther = source.ReadSingle();
					break;
				}
			case 21:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.xpModifierAdBooster = source.ReadSingle();
					break;
				}
			case 22:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					// The int field league sits among the float modifiers as field 22, so field
					// numbers are not grouped by type. Each case is chosen purely by number.
					value.league = source.ReadInt32();
					break;
				}
			case 23:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.xpModifierPermanentBooster = source.ReadSingle();
					break;
				}
			case 24:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					value.xpModifierPotionSelf = source.ReadSingle();
					break;
				}
			default:
				{
					if (value == null)
					{
						value = new com.syvefen.fra.network.gameserver.GameResultMessage();
						global::ProtoBuf.ProtoReader.NoteObject(value, source);
					}
					// Any field number without a case, such as 25, is stored as extension data on
					// the message rather than skipped. A later write of the same object can then
					// put it back on the wire.
					source.AppendExtensionData(value);
					break;
				}
			}
		// An empty input never enters the loop, yet this still hands the caller a non-null message
		// with default member values instead of null.
		if (value == null)
		{
			value = new com.syvefen.fra.network.gameserver.GameResultMessage();
			global::ProtoBuf.ProtoReader.NoteObject(value, source);
		}
		return value;
	}

	/// <summary>
	/// Encodes the top-level envelope in ascending field-number order, 1 through 24. Field 1 is the
	/// type, field 2 the sequence number and field 23 the timestamp. The other fields are optional
	/// nested messages, each written only when its member is non-null.
	/// </summary>
	private static void Write(com.syvefen.fra.network.gameserver.GameServerMessage model, global::ProtoBuf.ProtoWriter dest)
	{
		// Only an instance of exactly GameServerMessage is accepted. A derived instance throws
		// through the library helper before anything is written to dest.
		if (model.GetType() != typeof(com.syvefen.fra.network.gameserver.GameServerMessage))
		{
			global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.gameserver.GameServerMessage), model.GetType());
		}
		// The type is written even when it maps to 0 (INVALID). Unlike sequenceNumber and
		// timestamp, the receiver sees it explicitly rather than falling back to a default.
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
		// The mapping from enum member to wire number is spelled out explicitly. Reordering or
		// renumbering MessageType members in C# does not change the wire values, but adding a
		// member requires a new case here. For example, GAME_RESULT is always sent as 16.
		switch (model.type)
		{
		case com.syvefen.fra.network.gameserver.MessageType.INVALID:
				global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.CONNECT:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.HEARTBEAT:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.LOBBY_STATE:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.MAP_VOTING:
				global::ProtoBuf.ProtoWriter.WriteInt32(4, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.GAME_STATE_CHANGE:
				global::ProtoBuf.ProtoWriter.WriteInt32(5, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.UPDATE_POSITION:
				global::ProtoBuf.ProtoWriter.WriteInt32(6, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.JUMP:
				global::ProtoBuf.ProtoWriter.WriteInt32(7, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.SLAM:
				global::ProtoBuf.ProtoWriter.WriteInt32(8, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.ROLL:
				global::ProtoBuf.ProtoWriter.WriteInt32(9, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.PICKUP_POWERUP:
				global::ProtoBuf.ProtoWriter.WriteInt32(10, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.CREATE_POWERUP:
				global::ProtoBuf.ProtoWriter.WriteInt32(11, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.DEPLOY_POWERUP:
				global::ProtoBuf.ProtoWriter.WriteInt32(12, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.PLAYER_HIT:
				global::ProtoBuf.ProtoWriter.WriteInt32(13, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.PLAYER_FINISH:
				global::ProtoBuf.ProtoWriter.WriteInt32(14, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.PLAYER_ELIMINATION:
				global::ProtoBuf.ProtoWriter.WriteInt32(15, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.GAME_RESULT:
				global::ProtoBuf.ProtoWriter.WriteInt32(16, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.ACK:
				global::ProtoBuf.ProtoWriter.WriteInt32(17, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.P2P_CLIENT_INFO:
				global::ProtoBuf.ProtoWriter.WriteInt32(18, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECT:
				global::ProtoBuf.ProtoWriter.WriteInt32(19, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECTED_TO_PEER:
				global::ProtoBuf.ProtoWriter.WriteInt32(20, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECTED_TO_SERVER:
				global::ProtoBuf.ProtoWriter.WriteInt32(21, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.DISCONNECTED:
				global::ProtoBuf.ProtoWriter.WriteInt32(22, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.PLAYER_PASSED_CHECKPOINT:
				global::ProtoBuf.ProtoWriter.WriteInt32(23, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.PARTY_ASSEMBLY_STATE:
				global::ProtoBuf.ProtoWriter.WriteInt32(24, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.CLAN_TWO_VS_TO_STATS:
				global::ProtoBuf.ProtoWriter.WriteInt32(25, dest);
				break;
		case com.syvefen.fra.network.gameserver.MessageType.SERVER_CLOSES_CONNECTION:
				global::ProtoBuf.ProtoWriter.WriteInt32(26, dest);
				break;
		default:
			// A MessageType value with no case, such as an arbitrary int cast to the enum, throws
			// here. Field 1's header has already been written to dest at that point.
			global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, model.type);
			break;
		}
		// Zero is the default and is omitted, so a receiver cannot tell a sequence number of 0
		// from a missing one. WriteInt64 emits a varint, which costs ten bytes for a negative
		// number.
		long sequenceNumber = model.sequenceNumber;
		if (sequenceNumber != default(long))
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
			global::ProtoBuf.ProtoWriter.WriteInt64(sequenceNumber, dest);
		}
		// connectionRequest, field 3, is the first nested message. Every block below follows the
		// same four steps: read the member, skip it if null, write a String-typed header, then
		// write the body between StartSubItem and EndSubItem.
		com.syvefen.fra.network.gameserver.ConnectionRequest connectionRequest = model.connectionRequest;
		if (connectionRequest != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
			// StartSubItem and EndSubItem bracket the nested Write so the writer can emit the
			// length prefix for the bytes written between them. Each token must be passed to the
			// EndSubItem of the same block.
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(connectionRequest, dest);
			Write(connectionRequest, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		// Only these null checks decide which nested messages appear, and none of them looks at
		// model.type. Several nested messages can therefore be written into one envelope.
		com.syvefen.fra.network.gameserver.LobbyState lobbyState = model.lobbyState;
		if (lobbyState != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(lobbyState, dest);
			Write(lobbyState, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.MapVoteMessage mapVoteMessage = model.mapVoteMessage;
		if (mapVoteMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(mapVoteMessage, dest);
			Write(mapVoteMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.GameStateUpdate gameStateUpdate = model.gameStateUpdate;
		if (gameStateUpdate != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(gameStateUpdate, dest);
			Write(gameStateUpdate, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.SimpleUpdate simpleUpdate = model.simpleUpdate;
		if (simpleUpdate != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(simpleUpdate, dest);
			Write(simpleUpdate, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.PickupPowerupMessage pickupPowerupMessage = model.pickupPowerupMessage;
		if (pickupPowerupMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(pickupPowerupMessage, dest);
			Write(pickupPowerupMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.PowerupMessage powerupMessage = model.powerupMessage;
		if (powerupMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(powerupMessage, dest);
			Write(powerupMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.PlayerHitMessage playerHitMessage = model.playerHitMessage;
		if (playerHitMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(playerHitMessage, dest);
			Write(playerHitMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.FinishMessage finishMessage = model.finishMessage;
		if (finishMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(finishMessage, dest);
			Write(finishMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.GameResultMessage gameResultMessage = model.gameResultMessage;
		if (gameResultMessage != null)
		{
			// Field 12 carries the game result. Its header is (12 << 3) | 2 = 98, a single byte,
			// and its body comes from the GameResultMessage Write overload, the counterpart of
			// Read above.
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(gameResultMessage, dest);
			Write(gameResultMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.AckMessage ackMessage = model.ackMessage;
		if (ackMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(13, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(ackMessage, dest);
			Write(ackMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		// Fields 14 to 17 hold, in order, P2PMessage, P2PConnectMessage, P2PConnectedToPeerMessage
		// and P2PConnectedToUdpMessage.
		com.syvefen.fra.network.gameserver.P2PMessage p2pMessage = model.p2pMessage;
		if (p2pMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(14, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(p2pMessage, dest);
			Write(p2pMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.P2PConnectMessage p2pConnectMessage = model.p2pConnectMessage;
		if (p2pConnectMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(15, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(p2pConnectMessage, dest);
			Write(p2pConnectMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage p2pconnectedToPeer = model.p2pconnectedToPeer;
		if (p2pconnectedToPeer != null)
		{
			// From field 16 on, the tag no longer fits in one byte. (16 << 3) | 2 = 130, which
			// exceeds 127, so this header and every later one take two varint bytes.
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(16, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(p2pconnectedToPeer, dest);
			Write(p2pconnectedToPeer, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage P2PConnectedToUdpMessage = model.P2PConnectedToUdpMessage;
		if (P2PConnectedToUdpMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(17, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(P2PConnectedToUdpMessage, dest);
			Write(P2PConnectedToUdpMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.DisconnectionMessage disconnectedMessage = model.disconnectedMessage;
		if (disconnectedMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(18, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(disconnectedMessage, dest);
			Write(disconnectedMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.EliminationMessage eliminationMessage = model.eliminationMessage;
		if (eliminationMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(19, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(eliminationMessage, dest);
			Write(eliminationMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.CheckpointPassedMessage checkpointPassedMessage = model.checkpointPassedMessage;
		if (checkpointPassedMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(20, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(checkpointPassedMessage, dest);
			Write(checkpointPassedMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.PartyAssemblyMessage partyAssemblyMessage = model.partyAssemblyMessage;
		if (partyAssemblyMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(21, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(partyAssemblyMessage, dest);
			Write(partyAssemblyMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		com.syvefen.fra.network.gameserver.ClanTwoVsTwoState clanTwoVsTwoState = model.clanTwoVsTwoState;
		if (clanTwoVsTwoState != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(22, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(clanTwoVsTwoState, dest);
			Write(clanTwoVsTwoState, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		// default(float) is 0.0. Negative zero compares equal to it and is skipped too, while NaN
		// compares unequal and is written.
		float timestamp = model.timestamp;
		if (timestamp != default(float))
		{
			// The Fixed32 wire type writes the float as four bytes. The tag (23 << 3) | 5 = 189
			// needs two varint bytes.
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(23, ProtoBuf.WireType.Fixed32, dest);
			global::ProtoBuf.ProtoWriter.WriteSingle(timestamp, dest);
		}
		// errorMessage takes field 24, written after the timestamp, which keeps the output in
		// ascending field order.
		com.syvefen.fra.network.gameserver.ErrorMessage errorMessage = model.errorMessage;
		if (errorMessage != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(24, ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(errorMessage, dest);
			Write(errorMessage, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		// Extension data held on the model, such as unknown fields kept by an earlier read, is
		// appended after all known fields.
		global::ProtoBuf.ProtoWriter.AppendExtensionData(model, dest);
	}

}
