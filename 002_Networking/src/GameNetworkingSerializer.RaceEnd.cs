/*
 * Converts game-server messages between objects and the protobuf wire format, using protobuf-net's
 * ProtoReader and ProtoWriter with one Read and one Write overload per type. Each message Read
 * loops over field headers until ReadFieldHeader returns zero or less, and it switches on the
 * field number. It creates the target object only when it is first needed, and it keeps
 * unrecognised fields as extension data. Each Write emits only non-default fields, tagged with
 * their number and wire type, and then appends the kept extension data, so unknown fields survive
 * a read-then-write round trip. The nested Position field goes through the Position overloads
 * inside a sub-item token pair, and the party-request enum maps its two members to the wire
 * numbers 1 and 2.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GameNetworkingSerializer : TypeModel
{
    /// <summary>
    /// Only wire values 1 (CREATE) and 2 (JOIN) are accepted; any other number throws instead of
    /// mapping to a default, so adding an enum member needs a matching case here and in the Write
    /// overload. The incoming value is ignored and the result depends only on the number read.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType Read(global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType value, global::ProtoBuf.ProtoReader reader)
    {
        // The default only makes the variable definitely assigned on the branch that calls
        // ThrowEnumException; the CREATE and JOIN branches overwrite it.
        global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType result = default(global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType);
        // The enum travels as a plain varint int32, so a wire value of 2 is read as 2 and becomes
        // JOIN.
        int num = reader.ReadInt32();
        if (num != 1)
        {
            if (num != 2)
            {
                reader.ThrowEnumException(typeof(global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType), num);
            }
            else
            {
                result = global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType.JOIN;
            }
        }
        else
        {
            result = global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType.CREATE;
        }
        return result;
    }

    /// <summary>
    /// Field 1 goes to identity, field 2 goes to placement, and any other field goes to extension
    /// data. A non-null value is merged into: fields present on the wire overwrite it, and absent
    /// fields keep their current values. For example, an input that holds only field 2 with value 3
    /// leaves identity unchanged and sets placement to 3.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.DisconnectionMessage Read(global::com.syvefen.fra.network.gameserver.DisconnectionMessage value, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        // A header of zero marks the end of the current message or sub-item, which ends the loop;
        // a field number that repeats is simply read again, and the last one wins.
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field != 1)
            {
                if (field != 2)
                {
                    // Each branch creates the object lazily, so that a caller-supplied instance is
                    // reused and never replaced.
                    if (value == null)
                    {
                        global::com.syvefen.fra.network.gameserver.DisconnectionMessage tmp = new global::com.syvefen.fra.network.gameserver.DisconnectionMessage();
                        // The new instance is registered with the reader before any field is
                        // stored in it, in the same way in every branch.
                        global::ProtoBuf.ProtoReader.NoteObject(tmp, reader);
                        value = tmp;
                    }
                    // The raw bytes of the unknown field are kept on the object so that the
                    // matching Write can emit them again through ProtoWriter.AppendExtensionData.
                    reader.AppendExtensionData(value);
                }
                else
                {
                    if (value == null)
                    {
                        global::com.syvefen.fra.network.gameserver.DisconnectionMessage tmp2 = new global::com.syvefen.fra.network.gameserver.DisconnectionMessage();
                        global::ProtoBuf.ProtoReader.NoteObject(tmp2, reader);
                        value = tmp2;
                    }
                    // Placement is read as a varint int32, which matches the Variant header used
                    // for field 2 in Write.
                    value.placement = reader.ReadInt32();
                }
            }
            else
            {
                if (value == null)
                {
                    global::com.syvefen.fra.network.gameserver.DisconnectionMessage tmp3 = new global::com.syvefen.fra.network.gameserver.DisconnectionMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(tmp3, reader);
                    value = tmp3;
                }
                value.identity = reader.ReadInt32();
            }
        }
        // With an empty input and no value passed in, the loop never runs, so this creates an
        // empty message; the method therefore does not return null.
        if (value == null)
        {
            global::com.syvefen.fra.network.gameserver.DisconnectionMessage tmp4 = new global::com.syvefen.fra.network.gameserver.DisconnectionMessage();
            global::ProtoBuf.ProtoReader.NoteObject(tmp4, reader);
            value = tmp4;
        }
        return value;
    }

    /// <summary>
    /// The field layout is the same as for DisconnectionMessage: field 1 is identity, field 2 is
    /// placement, and other fields go to extension data. Merge and empty-input behaviour are the
    /// same too.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.EliminationMessage Read(global::com.syvefen.fra.network.gameserver.EliminationMessage value, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field != 1)
            {
                if (field != 2)
                {
                    if (value == null)
                    {
                        global::com.syvefen.fra.network.gameserver.EliminationMessage tmp = new global::com.syvefen.fra.network.gameserver.EliminationMessage();
                        global::ProtoBuf.ProtoReader.NoteObject(tmp, reader);
                        value = tmp;
                    }
                    // Unknown fields are kept for re-emission by the EliminationMessage Write
                    // overload.
                    reader.AppendExtensionData(value);
                }
                else
                {
                    if (value == null)
                    {
                        global::com.syvefen.fra.network.gameserver.EliminationMessage tmp2 = new global::com.syvefen.fra.network.gameserver.EliminationMessage();
                        global::ProtoBuf.ProtoReader.NoteObject(tmp2, reader);
                        value = tmp2;
                    }
                    value.placement = reader.ReadInt32();
                }
            }
            else
            {
                if (value == null)
                {
                    global::com.syvefen.fra.network.gameserver.EliminationMessage tmp3 = new global::com.syvefen.fra.network.gameserver.EliminationMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(tmp3, reader);
                    value = tmp3;
                }
                value.identity = reader.ReadInt32();
            }
        }
        // An empty input still yields a fresh, empty EliminationMessage.
        if (value == null)
        {
            global::com.syvefen.fra.network.gameserver.EliminationMessage tmp4 = new global::com.syvefen.fra.network.gameserver.EliminationMessage();
            global::ProtoBuf.ProtoReader.NoteObject(tmp4, reader);
            value = tmp4;
        }
        return value;
    }

    /// <summary>
    /// Only field 1, errorCode, is recognised; every other field number is kept as extension data.
    /// An absent field 1 leaves errorCode at zero on a new object.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.ErrorMessage Read(global::com.syvefen.fra.network.gameserver.ErrorMessage value, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field != 1)
            {
                if (value == null)
                {
                    global::com.syvefen.fra.network.gameserver.ErrorMessage tmp = new global::com.syvefen.fra.network.gameserver.ErrorMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(tmp, reader);
                    value = tmp;
                }
                reader.AppendExtensionData(value);
            }
            else
            {
                if (value == null)
                {
                    global::com.syvefen.fra.network.gameserver.ErrorMessage tmp2 = new global::com.syvefen.fra.network.gameserver.ErrorMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(tmp2, reader);
                    value = tmp2;
                }
                value.errorCode = reader.ReadInt32();
            }
        }
        // An empty input yields a fresh ErrorMessage whose errorCode is zero.
        if (value == null)
        {
            global::com.syvefen.fra.network.gameserver.ErrorMessage tmp3 = new global::com.syvefen.fra.network.gameserver.ErrorMessage();
            global::ProtoBuf.ProtoReader.NoteObject(tmp3, reader);
            value = tmp3;
        }
        return value;
    }

    /// <summary>
    /// Field 1 is senderIdentity, field 2 is timestamp as a 64-bit varint, field 3 is pos as a
    /// nested Position message, and field 4 is placement. Anything else goes to extension data.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.FinishMessage Read(global::com.syvefen.fra.network.gameserver.FinishMessage value, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field != 1)
            {
                if (field != 2)
                {
                    if (field != 3)
                    {
                        if (field != 4)
                        {
                            if (value == null)
                            {
                                global::com.syvefen.fra.network.gameserver.FinishMessage tmp = new global::com.syvefen.fra.network.gameserver.FinishMessage();
                                global::ProtoBuf.ProtoReader.NoteObject(tmp, reader);
                                value = tmp;
                            }
                            reader.AppendExtensionData(value);
                        }
                        else
                        {
                            if (value == null)
                            {
                                global::com.syvefen.fra.network.gameserver.FinishMessage tmp2 = new global::com.syvefen.fra.network.gameserver.FinishMessage();
                                global::ProtoBuf.ProtoReader.NoteObject(tmp2, reader);
                                value = tmp2;
                            }
                            value.placement = reader.ReadInt32();
                        }
                    }
                    else
                    {
                        if (value == null)
                        {
                            global::com.syvefen.fra.network.gameserver.FinishMessage tmp3 = new global::com.syvefen.fra.network.gameserver.FinishMessage();
                            global::ProtoBuf.ProtoReader.NoteObject(tmp3, reader);
                            value = tmp3;
                        }
                        // The current pos is passed in so that the Position Read can merge into an
                        // existing instance instead of discarding it.
                        global::com.syvefen.fra.network.gameserver.Position tmp4 = value.pos;
                        // StartSubItem limits the reader to the length-prefixed bytes of the
                        // Position. EndSubItem must follow, so that reading carries on after those
                        // bytes; without it the outer loop would read inside the sub-message.
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        global::com.syvefen.fra.network.gameserver.Position tmp5 = global::GameNetworkingSerializer.Read(tmp4, reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        // pos is replaced only when the nested Read returned an object, so a null
                        // result never clears an existing position.
                        if (tmp5 != null)
                        {
                            value.pos = tmp5;
                        }
                    }
                }
                else
                {
                    if (value == null)
                    {
                        global::com.syvefen.fra.network.gameserver.FinishMessage tmp6 = new global::com.syvefen.fra.network.gameserver.FinishMessage();
                        global::ProtoBuf.ProtoReader.NoteObject(tmp6, reader);
                        value = tmp6;
                    }
                    // ReadInt64 matches the WriteInt64 used for field 2; reading it as int32 would
                    // break for timestamps beyond the int32 range.
                    value.timestamp = reader.ReadInt64();
                }
            }
            else
            {
                if (value == null)
                {
                    global::com.syvefen.fra.network.gameserver.FinishMessage tmp7 = new global::com.syvefen.fra.network.gameserver.FinishMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(tmp7, reader);
                    value = tmp7;
                }
                value.senderIdentity = reader.ReadInt32();
            }
        }
        // An empty input yields a fresh FinishMessage with pos still at whatever its constructor
        // leaves.
        if (value == null)
        {
            global::com.syvefen.fra.network.gameserver.FinishMessage tmp8 = new global::com.syvefen.fra.network.gameserver.FinishMessage();
            global::ProtoBuf.ProtoReader.NoteObject(tmp8, reader);
            value = tmp8;
        }
        return value;
    }

    private static void Write(global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType value, global::ProtoBuf.ProtoWriter writer)
    {
        // The header for field 1 is written before the value is checked, so the throw comes after
        // that header is already in the output.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType tmp = value;
        // Only CREATE and JOIN have wire numbers, 1 and 2. Any other value throws rather than
        // writing an unknown number.
        if (tmp != global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType.CREATE)
        {
            if (tmp != global::com.syvefen.fra.network.gameserver.ConnectionRequest.PartyRequest.PartyRequestType.JOIN)
            {
                global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
            }
            else
            {
                global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            }
        }
        else
        {
            global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
        }
    }

    /// <summary>
    /// The exact-type check makes derived instances throw, because only the fields declared on
    /// DisconnectionMessage are written here.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.DisconnectionMessage value, global::ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(global::com.syvefen.fra.network.gameserver.DisconnectionMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.DisconnectionMessage), value.GetType());
        }
        // Zero values are left out completely, and on reading an absent field stays zero on a new
        // object. For example, identity 0 with placement 3 writes only field 2.
        int num = value.identity;
        if (num != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num, writer);
        }
        int num2 = value.placement;
        if (num2 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num2, writer);
        }
        // Any unknown fields captured by Read are written after the known fields.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, writer);
    }

    /// <summary>
    /// This mirrors the DisconnectionMessage Write: an exact-type check, then fields 1 and 2 as
    /// varints, each left out when zero.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.EliminationMessage value, global::ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(global::com.syvefen.fra.network.gameserver.EliminationMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.EliminationMessage), value.GetType());
        }
        int num = value.identity;
        if (num != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num, writer);
        }
        int num2 = value.placement;
        if (num2 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num2, writer);
        }
        // Extension data kept by the EliminationMessage Read is written back here.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, writer);
    }

    /// <summary>
    /// Only errorCode is written, and it is left out when zero, so an error code of 0 produces an
    /// empty body apart from extension data.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.ErrorMessage value, global::ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(global::com.syvefen.fra.network.gameserver.ErrorMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.ErrorMessage), value.GetType());
        }
        int num = value.errorCode;
        if (num != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num, writer);
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, writer);
    }

    /// <summary>
    /// Fields are written in ascending order from 1 to 4, and each one is left out when it is zero
    /// or null.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.FinishMessage value, global::ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(global::com.syvefen.fra.network.gameserver.FinishMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.FinishMessage), value.GetType());
        }
        int num = value.senderIdentity;
        if (num != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num, writer);
        }
        // The timestamp is written as a 64-bit varint, so values above the int32 range survive.
        long num2 = value.timestamp;
        if (num2 != 0L)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt64(num2, writer);
        }
        global::com.syvefen.fra.network.gameserver.Position tmp = value.pos;
        if (tmp != null)
        {
            // The Position is length-delimited (WireType.String). StartSubItem and EndSubItem let
            // the writer fill in the length prefix of the nested bytes, and the two must stay
            // paired.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(tmp, writer);
            global::GameNetworkingSerializer.Write(tmp, writer);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        int num3 = value.placement;
        if (num3 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num3, writer);
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, writer);
    }

    /// <summary>
    /// All 24 fields are written by number: int fields as varints, float fields as 4-byte Fixed32,
    /// and three list fields as repeated varints. Scalars equal to zero are left out.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.GameResultMessage value, global::ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(global::com.syvefen.fra.network.gameserver.GameResultMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.GameResultMessage), value.GetType());
        }
        int num = value.deltaExperience;
        if (num != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num, writer);
        }
        int num2 = value.totalExperience;
        if (num2 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num2, writer);
        }
        int num3 = value.deltaRating;
        if (num3 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num3, writer);
        }
        int num4 = value.totalRating;
        if (num4 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num4, writer);
        }
        int num5 = value.arenaWins;
        if (num5 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num5, writer);
        }
        int num6 = value.arenaLosses;
        if (num6 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num6, writer);
        }
        int num7 = value.deltaSoftCurrency;
        if (num7 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num7, writer);
        }
        int num8 = value.totalSoftCurrency;
        if (num8 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num8, writer);
        }
        int num9 = value.deltaHardCurrency;
        if (num9 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num9, writer);
        }
        int num10 = value.totalHardCurrency;
        if (num10 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num10, writer);
        }
        int num11 = value.deltaSkulls;
        if (num11 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num11, writer);
        }
        int num12 = value.totalSkulls;
        if (num12 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(12, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num12, writer);
        }
        // Lists are written unpacked, with a header per element. A null or empty list writes
        // nothing, but zero elements are written, unlike the zero scalars. For example, the list
        // [5, 0] writes two field-13 entries.
        List<int> deltaItems = value.deltaItems;
        if (deltaItems != null)
        {
            foreach (int i in deltaItems)
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(13, global::ProtoBuf.WireType.Variant, writer);
                global::ProtoBuf.ProtoWriter.WriteInt32(i, writer);
            }
        }
        int num13 = value.deltaLevel;
        if (num13 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(14, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num13, writer);
        }
        int num14 = value.totalLevel;
        if (num14 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(15, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num14, writer);
        }
        // Daily challenge ids use the same unpacked repeated encoding under field 16, with one
        // header for each id.
        List<int> dailyChallengeIds = value.dailyChallengeIds;
        if (dailyChallengeIds != null)
        {
            foreach (int i2 in dailyChallengeIds)
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(16, global::ProtoBuf.WireType.Variant, writer);
                global::ProtoBuf.ProtoWriter.WriteInt32(i2, writer);
            }
        }
        // Progressions go to field 17 as their own repeated field, in list order, with no link to
        // field 16 in the encoding.
        List<int> dailyChallengeProgressions = value.dailyChallengeProgressions;
        if (dailyChallengeProgressions != null)
        {
            foreach (int i3 in dailyChallengeProgressions)
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(17, global::ProtoBuf.WireType.Variant, writer);
                global::ProtoBuf.ProtoWriter.WriteInt32(i3, writer);
            }
        }
        // The float check uses ==, so -0f is also left out, while NaN is not equal to 0f and is
        // written.
        float num15 = value.xpModifierLeague;
        if (num15 != 0f)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(18, global::ProtoBuf.WireType.Fixed32, writer);
            global::ProtoBuf.ProtoWriter.WriteSingle(num15, writer);
        }
        float num16 = value.xpModifierClanSelf;
        if (num16 != 0f)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(19, global::ProtoBuf.WireType.Fixed32, writer);
            global::ProtoBuf.ProtoWriter.WriteSingle(num16, writer);
        }
        float num17 = value.xpModifierClanOther;
        if (num17 != 0f)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(20, global::ProtoBuf.WireType.Fixed32, writer);
            global::ProtoBuf.ProtoWriter.WriteSingle(num17, writer);
        }
        float num18 = value.xpModifierAdBooster;
        if (num18 != 0f)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(21, global::ProtoBuf.WireType.Fixed32, writer);
            global::ProtoBuf.ProtoWriter.WriteSingle(num18, writer);
        }
        // league is a varint int field placed among the Fixed32 float fields; its number, 22,
        // comes from its declared field and not from where it sits in the list.
        int num19 = value.league;
        if (num19 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(22, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(num19, writer);
        }
        float num20 = value.xpModifierPermanentBooster;
        if (num20 != 0f)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(23, global::ProtoBuf.WireType.Fixed32, writer);
            global::ProtoBuf.ProtoWriter.WriteSingle(num20, writer);
        }
        float num21 = value.xpModifierPotionSelf;
        if (num21 != 0f)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(24, global::ProtoBuf.WireType.Fixed32, writer);
            global::ProtoBuf.ProtoWriter.WriteSingle(num21, writer);
        }
        // Extension data is appended after all 24 known fields, in the same way as in the other
        // Write overloads.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, writer);
    }
}
