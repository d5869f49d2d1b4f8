/*
 * Hand-written protobuf encoding and decoding for the game server's messages, built on a
 * protobuf-net TypeModel, with one static Write and one Read overload per message type or enum.
 * Each Write rejects subclasses, writes a field header and value for every field not at its skip
 * value, nests sub-messages through StartSubItem/EndSubItem tokens and a recursive call to the
 * matching overload, then re-emits retained unknown fields. Each Read loops over field headers
 * until none remain, creates its target lazily on the first field and registers it with
 * NoteObject, and stores unknown field numbers as extension data. A Read given null and an empty
 * payload still returns a fresh instance, and enum values outside the listed cases throw on both
 * sides.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using com.syvefen.fra.network.gameserver;

public sealed partial class GameNetworkingSerializer : global::ProtoBuf.Meta.TypeModel
{
	private static readonly Dictionary<System.Type, int> knownTypes;
	private static void Write(com.syvefen.fra.network.gameserver.AckMessage message, ProtoBuf.ProtoWriter writer)
	{
		// The check compares exact types, so a subclass instance throws here rather than being
		// written as the base type with its extra members dropped.
		if (((object)message.GetType()) != (typeof(com.syvefen.fra.network.gameserver.AckMessage)))
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.gameserver.AckMessage), message.GetType());
		// Field 1 is written only when nonzero, so a zero ack takes no bytes at all; on read the
		// missing field leaves whatever value the new object's constructor set.
		long sequenceNumberAck = default(long);
		sequenceNumberAck = (long)message.sequenceNumberAck;
		if(sequenceNumberAck != (long)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt64(sequenceNumberAck, writer);
		}
		// Writes back the fields that Read stored from unknown field numbers, so data this code
		// does not model survives a read followed by a write.
		ProtoBuf.ProtoWriter.AppendExtensionData(message, writer);
	}
	/// <summary>
	/// When message is an existing instance the stream is merged into it: fields present overwrite,
	/// absent fields keep their current values. When it is null an instance is created only once
	/// the first field arrives, or at the end if there are none.
	/// </summary>
	private static com.syvefen.fra.network.gameserver.AckMessage Read(com.syvefen.fra.network.gameserver.AckMessage message, ProtoBuf.ProtoReader reader)
	{
		int fieldNumber;
		// ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
		// loop; the loop also takes each field's last occurrence when a number repeats.
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
			switch (fieldNumber)
			{
				// Any field number with no case of its own lands here and is kept as extension
				// data instead of being skipped, which is what lets Write re-emit it.
				default:
				{
					// Every case repeats this lazy creation so the object exists before a field is
					// assigned; NoteObject registers the new instance with the reader.
					if(message == null)
					{
						global::com.syvefen.fra.network.gameserver.AckMessage obj = new com.syvefen.fra.network.gameserver.AckMessage();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						message = obj;
					}
					reader.AppendExtensionData(message);
					break;
				}
				case 1:
				{
					if(message == null)
					{
						global::com.syvefen.fra.network.gameserver.AckMessage obj = new com.syvefen.fra.network.gameserver.AckMessage();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						message = obj;
					}
					message.sequenceNumberAck = (long)reader.ReadInt64();
					break;
				}
			}
		// Reached when the payload had no fields, so the caller always gets a non-null result even
		// for zero bytes.
		if(message == null)
		{
			global::com.syvefen.fra.network.gameserver.AckMessage obj = new com.syvefen.fra.network.gameserver.AckMessage();
			ProtoBuf.ProtoReader.NoteObject(obj, reader);
			message = obj;
		}
		return message;
	}
	/// <summary>
	/// Fields 1 to 3 are varints written only when nonzero; field 4 is a nested Position written as
	/// a length-delimited sub-message, and only when not null.
	/// </summary>
	private static void Write(com.syvefen.fra.network.gameserver.CheckpointPassedMessage message, ProtoBuf.ProtoWriter writer)
	{
		if (((object)message.GetType()) != (typeof(com.syvefen.fra.network.gameserver.CheckpointPassedMessage)))
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.gameserver.CheckpointPassedMessage), message.GetType());
		// The same local carries identity and then checkpointPassed, since both are plain int
		// fields checked against zero the same way.
		int value = default(int);
		value = message.identity;
		if(value != (int)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt32(value, writer);
		}
		value = message.checkpointPassed;
		if(value != (int)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt32(value, writer);
		}
		var timestamp = default(long);
		// The timestamp goes out as a signed 64-bit varint; a negative value takes ten bytes on
		// the wire, the same as any negative int64 does.
		timestamp = (long)message.timestamp;
		if(timestamp != (long)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt64(timestamp, writer);
		}
		com.syvefen.fra.network.gameserver.Position pos = default(com.syvefen.fra.network.gameserver.Position);
		pos = message.pos;
		if(pos != null)
		{
			// WireType.String is the length-delimited wire type, which protobuf uses for nested
			// messages as well as text.
			ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
			// StartSubItem returns a token that EndSubItem needs to close the length prefix; the
			// two must pair up in order around the nested Write call, or the outer message is left
			// malformed.
			ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(pos, writer);
			Write(pos, writer);
			ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		}
		ProtoBuf.ProtoWriter.AppendExtensionData(message, writer);
	}
	/// <summary>
	/// Follows the same merge pattern as the AckMessage reader, with field 4 decoded through the
	/// Position overload inside its own sub-item.
	/// </summary>
	private static com.syvefen.fra.network.gameserver.CheckpointPassedMessage Read(com.syvefen.fra.network.gameserver.CheckpointPassedMessage message, ProtoBuf.ProtoReader reader)
	{
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
			switch (fieldNumber)
			{
				default:
				{
					if(message == null)
					{
						global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage obj = new com.syvefen.fra.network.gameserver.CheckpointPassedMessage();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						message = obj;
					}
					reader.AppendExtensionData(message);
					break;
				}
				case 1:
				{
					if(message == null)
					{
						global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage obj = new com.syvefen.fra.network.gameserver.CheckpointPassedMessage();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						message = obj;
					}
					message.identity = (int)reader.ReadInt32();
					break;
				}
				case 2:
				{
					if(message == null)
					{
						global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage obj = new com.syvefen.fra.network.gameserver.CheckpointPassedMessage();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						message = obj;
					}
					message.checkpointPassed = (int)reader.ReadInt32();
					break;
				}
				case 3:
				{
					if(message == null)
					{
						global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage obj = new com.syvefen.fra.network.gameserver.CheckpointPassedMessage();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						message = obj;
					}
					// Mirrors the writer's int64 encoding; an absent field 3 leaves the timestamp
					// as the constructor set it.
					message.timestamp = (long)reader.ReadInt64();
					break;
				}
				case 4:
				{
					if(message == null)
					{
						global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage obj = new com.syvefen.fra.network.gameserver.CheckpointPassedMessage();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						message = obj;
					}
					// The existing Position is passed in so that a field 4 seen again, or an
					// existing pos, is merged into rather than replaced.
					var gameserver_Position_c = message.pos;
					// Narrows the reader to the length of the nested message so the recursive Read
					// stops at its end instead of consuming the outer message's remaining fields.
					var token1 = ProtoReader.StartSubItem(reader);
					var gameserver_Position_ = Read(gameserver_Position_c, reader);
					ProtoReader.EndSubItem(token1, reader);
					com.syvefen.fra.network.gameserver.Position pos = gameserver_Position_;
					// Only a non-null result replaces pos; the Position reader shown pattern
					// returns an instance even for an empty sub-message, so an empty field 4 still
					// sets pos.
					if(pos != null)
					{
						message.pos = pos;
					}
					break;
				}
			}
		if(message == null)
		{
			global::com.syvefen.fra.network.gameserver.CheckpointPassedMessage obj = new com.syvefen.fra.network.gameserver.CheckpointPassedMessage();
			ProtoBuf.ProtoReader.NoteObject(obj, reader);
			message = obj;
		}
		return message;
	}
	/// <summary>
	/// Strings are written only when neither null nor empty, and the two badge lists are written
	/// unpacked: one header and one varint per element. For example, clanABadge [3, 7] gives header
	/// 2, value 3, header 2, value 7; a null or empty list writes nothing.
	/// </summary>
	private static void Write(com.syvefen.fra.network.gameserver.ClanTwoVsTwoState state, ProtoBuf.ProtoWriter writer)
	{
		if (((object)state.GetType()) != (typeof(com.syvefen.fra.network.gameserver.ClanTwoVsTwoState)))
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.gameserver.ClanTwoVsTwoState), state.GetType());
		string clanAName = default(string);
		clanAName = (string)state.clanAName;
		if(!global::System.String.IsNullOrEmpty(clanAName))
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
			ProtoBuf.ProtoWriter.WriteString(clanAName, writer);
		}
		var clanABadge = default(List<int>);
		clanABadge = (List<int>)state.clanABadge;
		if(clanABadge != null)
		{
			// Elements are written in list order, so the reader sees them in the same order.
			foreach (int i in clanABadge)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt32(i, writer);
			}
		}
		var clanAWins = default(int);
		clanAWins = (int)state.clanAWins;
		// Win counts of zero are skipped, so a zero score costs no bytes.
		if(clanAWins != (int)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt32(clanAWins, writer);
		}
		var clanBName = default(string);
		clanBName = (string)state.clanBName;
		if(!global::System.String.IsNullOrEmpty(clanBName))
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
			ProtoBuf.ProtoWriter.WriteString(clanBName, writer);
		}
		var clanBBadge = default(List<int>);
		clanBBadge = (List<int>)state.clanBBadge;
		if(clanBBadge != null)
		{
			foreach (int i in clanBBadge)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
				ProtoBuf.ProtoWriter.WriteInt32(i, writer);
			}
		}
		var clanBWins = default(int);
		clanBWins = (int)state.clanBWins;
		if(clanBWins != (int)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt32(clanBWins, writer);
		}
		var clanAId = default(string);
		clanAId = (string)state.clanAId;
		if(!global::System.String.IsNullOrEmpty(clanAId))
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, writer);
			ProtoBuf.ProtoWriter.WriteString(clanAId, writer);
		}
		var clanBId = default(string);
		clanBId = (string)state.clanBId;
		if(!global::System.String.IsNullOrEmpty(clanBId))
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.String, writer);
			ProtoBuf.ProtoWriter.WriteString(clanBId, writer);
		}
		ProtoBuf.ProtoWriter.AppendExtensionData(state, writer);
	}
	/// <summary>
	/// Accepts both the unpacked form this writer produces and the packed form, where all values of
	/// a repeated field share one length-delimited block.
	/// </summary>
	private static com.syvefen.fra.network.gameserver.ClanTwoVsTwoState Read(com.syvefen.fra.network.gameserver.ClanTwoVsTwoState state, ProtoBuf.ProtoReader reader)
	{
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
			switch (fieldNumber)
			{
				default:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					reader.AppendExtensionData(state);
					break;
				}
				case 1:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					// ReadString does not yield null for a present field, so the null check only
					// guards the assignment; an empty string read here does replace the current
					// name.
					string clanAName = reader.ReadString();
					if(clanAName != null)
					{
						state.clanAName = clanAName;
					}
					break;
				}
				case 2:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					List<int> clanABadge = state.clanABadge;
					if (clanABadge == null)
					{
						clanABadge = new List<int>();
					}
					// A length-delimited header on a repeated int field means packed encoding: the
					// values follow back to back inside one block.
					if (reader.WireType == ProtoBuf.WireType.String)
					{
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
						// HasSubValue stays true while bytes remain in the block, so the loop
						// reads varints until the block is used up; a block of length zero adds
						// nothing.
						while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
						{
							clanABadge.Add(reader.ReadInt32());
						}
						ProtoBuf.ProtoReader.EndSubItem(token, reader);
					}
					else
					{
						// Unpacked form: the header for the first value has already been read, so
						// the loop reads a value first and then uses TryReadFieldHeader to take
						// further headers only while they carry this same field number.
						int field = reader.FieldNumber;
						do
						{
							clanABadge.Add(reader.ReadInt32());
						}
						while (reader.TryReadFieldHeader(field));
					}
					break;
				}
				case 3:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					state.clanAWins = (int)reader.ReadInt32();
					break;
				}
				case 4:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					string clanBName = reader.ReadString();
					if(clanBName != null)
					{
						state.clanBName = clanBName;
					}
					break;
				}
				case 5:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					List<int> clanBBadge = state.clanBBadge;
					if (clanBBadge == null)
					{
						clanBBadge = new List<int>();
					}
					// Same packed versus unpacked split as field 2, for the second clan's badge
					// list.
					if (reader.WireType == ProtoBuf.WireType.String)
					{
						ProtoBuf.SubItemToken token2 = ProtoBuf.ProtoReader.StartSubItem(reader);
						while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
						{
							clanBBadge.Add(reader.ReadInt32());
						}
						ProtoBuf.ProtoReader.EndSubItem(token2, reader);
					}
					else
					{
						// The field number is captured before the loop so each following header is
						// matched against field 5 only.
						int field2 = reader.FieldNumber;
						do
						{
							clanBBadge.Add(reader.ReadInt32());
						}
						while (reader.TryReadFieldHeader(field2));
					}
					break;
				}
				case 6:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					state.clanBWins = (int)reader.ReadInt32();
					break;
				}
				case 7:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					string clanAId = reader.ReadString();
					if(clanAId != null)
					{
						state.clanAId = clanAId;
					}
					break;
				}
				case 8:
				{
					if(state == null)
					{
						global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						state = obj;
					}
					string clanBId = reader.ReadString();
					if(clanBId != null)
					{
						state.clanBId = clanBId;
					}
					break;
				}
			}
		if(state == null)
		{
			global::com.syvefen.fra.network.gameserver.ClanTwoVsTwoState obj = new com.syvefen.fra.network.gameserver.ClanTwoVsTwoState();
			ProtoBuf.ProtoReader.NoteObject(obj, reader);
			state = obj;
		}
		return state;
	}
	/// <summary>
	/// Unlike the other strings in this file, playerId is written whenever it is non-null, so an
	/// empty id still produces a zero-length field 1; requestType is written on every call,
	/// including value 0.
	/// </summary>
	private static void Write(com.syvefen.fra.network.gameserver.ConnectionRequest request, ProtoBuf.ProtoWriter writer)
	{
		if (((object)request.GetType()) != (typeof(com.syvefen.fra.network.gameserver.ConnectionRequest)))
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.gameserver.ConnectionRequest), request.GetType());
		string playerId = default(string);
		playerId = (string)request.playerId;
		if(playerId != null)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
			ProtoBuf.ProtoWriter.WriteString(playerId, writer);
		}
		com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType requestType = default(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType);
		requestType = (com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)request.requestType;
		// The header is written before the switch, so an out-of-range enum throws after the header
		// is already in the output.
		ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
		// Only the numeric values 0 to 3 are accepted; anything else, such as a value cast from 4,
		// goes to ThrowEnumException and nothing is written for it.
		switch ((int)requestType)
		{
			default:
			{
				ProtoBuf.ProtoWriter.ThrowEnumException(writer, ((object)requestType));
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)0:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)1:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)2:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)3:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)3, writer);
				break;
			}
		}
		var gameserver_ConnectionRequest_PartyRequest_c = default(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest);
		gameserver_ConnectionRequest_PartyRequest_c = (com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest)request.partyRequest;
		// A null partyRequest writes no field 3, and on read the existing partyRequest is then
		// left alone.
		if(gameserver_ConnectionRequest_PartyRequest_c != null)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
			ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(gameserver_ConnectionRequest_PartyRequest_c, writer);
			Write(gameserver_ConnectionRequest_PartyRequest_c, writer);
			ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		}
		var botsEnabled = default(bool);
		botsEnabled = (bool)request.botsEnabled;
		// The booleans are written only when true, so false costs no bytes and on read leaves the
		// constructor's value.
		if(botsEnabled)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteBoolean(botsEnabled, writer);
		}
		var powerUpsEnabled = default(bool);
		powerUpsEnabled = (bool)request.powerUpsEnabled;
		if(powerUpsEnabled)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteBoolean(powerUpsEnabled, writer);
		}
		var mapId = default(int);
		mapId = (int)request.mapId;
		if(mapId != (int)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt32(mapId, writer);
		}
		string authToken = default(string);
		authToken = (string)request.authToken;
		// authToken is skipped when null or empty, so an empty token and a missing one look the
		// same on the wire.
		if(!global::System.String.IsNullOrEmpty(authToken))
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, writer);
			ProtoBuf.ProtoWriter.WriteString(authToken, writer);
		}
		ProtoBuf.ProtoWriter.AppendExtensionData(request, writer);
	}
	/// <summary>
	/// Merges into request when it is given, using the same lazy creation as the other readers;
	/// field 2 is checked against the known enum values before being stored.
	/// </summary>
	private static com.syvefen.fra.network.gameserver.ConnectionRequest Read(com.syvefen.fra.network.gameserver.ConnectionRequest request, ProtoBuf.ProtoReader reader)
	{
		// Declared outside the loop and set only in the switch below, so every value assigned to
		// requestType has first matched one of the four accepted cases.
		com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType connectionRequestType = default(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType);
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
			switch (fieldNumber)
			{
				default:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					reader.AppendExtensionData(request);
					break;
				}
				case 1:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					string playerId = reader.ReadString();
					if(playerId != null)
					{
						request.playerId = playerId;
					}
					break;
				}
				case 2:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					int value = reader.ReadInt32();
					// Any value outside 0 to 3, for example 5, goes to ThrowEnumException and the
					// read fails instead of storing an unlisted enum value.
					switch (value)
					{
						default:
						{
							reader.ThrowEnumException(typeof(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType), value);
							break;
						}
						case (int)0:
						{
							connectionRequestType = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)0);
							break;
						}
						case (int)1:
						{
							connectionRequestType = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)1);
							break;
						}
						case (int)2:
						{
							connectionRequestType = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)2);
							break;
						}
						case (int)3:
						{
							connectionRequestType = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)3);
							break;
						}
					}
					request.requestType = connectionRequestType;
					break;
				}
				case 3:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					// The current partyRequest is handed to its reader so a repeated field 3
					// merges into the same object.
					var gameserver_ConnectionRequest_PartyRequest_c = request.partyRequest;
					var token1 = ProtoReader.StartSubItem(reader);
					var gameserver_ConnectionRequest_PartyRequest_ = Read(gameserver_ConnectionRequest_PartyRequest_c, reader);
					ProtoReader.EndSubItem(token1, reader);
					com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest partyRequest = gameserver_ConnectionRequest_PartyRequest_;
					if(partyRequest != null)
					{
						request.partyRequest = partyRequest;
					}
					break;
				}
				case 4:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					// A present field 4 or 5 sets the flag to the decoded value, which may also be
					// false if a sender chose to write it.
					request.botsEnabled = (bool)reader.ReadBoolean();
					break;
				}
				case 5:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					request.powerUpsEnabled = (bool)reader.ReadBoolean();
					break;
				}
				case 6:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					request.mapId = (int)reader.ReadInt32();
					break;
				}
				case 7:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					string authToken = reader.ReadString();
					if(authToken != null)
					{
						request.authToken = authToken;
					}
					break;
				}
			}
		if(request == null)
		{
			global::com.syvefen.fra.network.gameserver.ConnectionRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest();
			ProtoBuf.ProtoReader.NoteObject(obj, reader);
			request = obj;
		}
		return request;
	}
	/// <summary>
	/// Encodes the enum alone as field 1 with a varint, with the same 0 to 3 range check as the
	/// field inside ConnectionRequest.
	/// </summary>
	private static void Write(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType requestType, ProtoBuf.ProtoWriter writer)
	{
		ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
		switch ((int)requestType)
		{
			default:
			{
				ProtoBuf.ProtoWriter.ThrowEnumException(writer, ((object)requestType));
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)0:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)1:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)2:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
				break;
			}
			case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)3:
			{
				ProtoBuf.ProtoWriter.WriteInt32((int)3, writer);
				break;
			}
		}
	}
	/// <summary>
	/// Reads only the varint value, so the reader must already be past the field header; the
	/// passed-in value is not used and the result comes from the switch.
	/// </summary>
	private static com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType Read(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType requestType, ProtoBuf.ProtoReader reader)
	{
		com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType result = default(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType);
		int value = reader.ReadInt32();
		switch (value)
		{
			default:
			{
				// Values outside 0 to 3 throw here, so the default result below is returned only
				// for a value that matched a case.
				reader.ThrowEnumException(typeof(com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType), value);
				break;
			}
			case (int)0:
			{
				result = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)0);
				break;
			}
			case (int)1:
			{
				result = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)1);
				break;
			}
			case (int)2:
			{
				result = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)2);
				break;
			}
			case (int)3:
			{
				result = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType)3);
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// partyId is skipped when null or empty, partySize when zero, and partyRequestType when it
	/// equals 1 rather than 0: value 1 is treated as the one to omit. For example, type 2 writes
	/// header 2 and varint 2, while type 1 writes nothing for field 2.
	/// </summary>
	private static void Write(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest request, ProtoBuf.ProtoWriter writer)
	{
		if (((object)request.GetType()) != (typeof(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest)))
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest), request.GetType());
		string partyId = default(string);
		partyId = (string)request.partyId;
		if(!global::System.String.IsNullOrEmpty(partyId))
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
			ProtoBuf.ProtoWriter.WriteString(partyId, writer);
		}
		com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType partyRequestType = default(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType);
		partyRequestType = (com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)request.partyRequestType;
		// Because 1 is skipped, a reader that never sees field 2 is left with the constructor's
		// value, so the round trip restores 1 only if that is what the constructor sets.
		if(partyRequestType != (com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)1)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
			// Only 1 and 2 are accepted; 0 or any other value reaches ThrowEnumException after the
			// header has been written.
			switch ((int)partyRequestType)
			{
				default:
				{
					ProtoBuf.ProtoWriter.ThrowEnumException(writer, ((object)partyRequestType));
					break;
				}
				case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)1:
				{
					ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
					break;
				}
				case (int)(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)2:
				{
					ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
					break;
				}
			}
		}
		var partySize = default(int);
		partySize = (int)request.partySize;
		if(partySize != (int)0)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
			ProtoBuf.ProtoWriter.WriteInt32(partySize, writer);
		}
		ProtoBuf.ProtoWriter.AppendExtensionData(request, writer);
	}
	/// <summary>
	/// Reads partyId, partyRequestType and partySize into the given or lazily created request,
	/// keeping unknown fields as extension data.
	/// </summary>
	private static com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest Read(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest request, ProtoBuf.ProtoReader reader)
	{
		com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType partyRequestType = default(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType);
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
			switch (fieldNumber)
			{
				default:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					reader.AppendExtensionData(request);
					break;
				}
				case 1:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					string partyId = reader.ReadString();
					if(partyId != null)
					{
						request.partyId = partyId;
					}
					break;
				}
				case 2:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					// Accepts only 1 and 2; a zero on the wire, such as from a sender that treats
					// 0 as valid, throws here instead of being stored.
					int value = reader.ReadInt32();
					switch (value)
					{
						default:
						{
							reader.ThrowEnumException(typeof(com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType), value);
							break;
						}
						case (int)1:
						{
							partyRequestType = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)1);
							break;
						}
						case (int)2:
						{
							partyRequestType = ((global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType)2);
							break;
						}
					}
					request.partyRequestType = partyRequestType;
					break;
				}
				case 3:
				{
					if(request == null)
					{
						global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest();
						ProtoBuf.ProtoReader.NoteObject(obj, reader);
						request = obj;
					}
					// partySize is taken as sent, with no range check; a negative value read here
					// is stored as is.
					request.partySize = (int)reader.ReadInt32();
					break;
				}
			}
		if(request == null)
		{
			global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest obj = new com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest();
			ProtoBuf.ProtoReader.NoteObject(obj, reader);
			request = obj;
		}
		return request;
	}
}
