public sealed partial class GameNetworkingSerializer : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes a MessageType as field 1 with varint wire type. The switch maps each member to a
    /// fixed wire number instead of casting, so the numbers on the wire stay pinned even if the
    /// enum's underlying values change. For example, HEARTBEAT goes out as the header for field 1
    /// followed by the varint 2. A new member needs a case here and a matching case in the Read
    /// overload below, otherwise writing it ends in ThrowEnumException.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.MessageType a, global::ProtoBuf.ProtoWriter b)
    {
        // The header goes out first. For a value with no case, the default branch raises only
        // after these header bytes are already in the writer.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
        switch (a)
        {
            case global::com.syvefen.fra.network.gameserver.MessageType.INVALID:
                global::ProtoBuf.ProtoWriter.WriteInt32(0, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.CONNECT:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.HEARTBEAT:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.LOBBY_STATE:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.MAP_VOTING:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.GAME_STATE_CHANGE:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.UPDATE_POSITION:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.JUMP:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.SLAM:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.ROLL:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.PICKUP_POWERUP:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.CREATE_POWERUP:
                global::ProtoBuf.ProtoWriter.WriteInt32(11, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.DEPLOY_POWERUP:
                global::ProtoBuf.ProtoWriter.WriteInt32(12, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_HIT:
                global::ProtoBuf.ProtoWriter.WriteInt32(13, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_FINISH:
                global::ProtoBuf.ProtoWriter.WriteInt32(14, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_ELIMINATION:
                global::ProtoBuf.ProtoWriter.WriteInt32(15, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.GAME_RESULT:
                global::ProtoBuf.ProtoWriter.WriteInt32(16, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.ACK:
                global::ProtoBuf.ProtoWriter.WriteInt32(17, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.P2P_CLIENT_INFO:
                global::ProtoBuf.ProtoWriter.WriteInt32(18, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECT:
                global::ProtoBuf.ProtoWriter.WriteInt32(19, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECTED_TO_PEER:
                global::ProtoBuf.ProtoWriter.WriteInt32(20, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECTED_TO_SERVER:
                global::ProtoBuf.ProtoWriter.WriteInt32(21, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.DISCONNECTED:
                global::ProtoBuf.ProtoWriter.WriteInt32(22, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_PASSED_CHECKPOINT:
                global::ProtoBuf.ProtoWriter.WriteInt32(23, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.PARTY_ASSEMBLY_STATE:
                global::ProtoBuf.ProtoWriter.WriteInt32(24, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.CLAN_TWO_VS_TO_STATS:
                global::ProtoBuf.ProtoWriter.WriteInt32(25, b);
                break;
            case global::com.syvefen.fra.network.gameserver.MessageType.SERVER_CLOSES_CONNECTION:
                global::ProtoBuf.ProtoWriter.WriteInt32(26, b);
                break;
            default:
                // Reached for any value outside the 27 listed members, for example an arbitrary
                // integer cast to MessageType.
                global::ProtoBuf.ProtoWriter.ThrowEnumException(b, a);
                break;
        }
    }

    /// <summary>
    /// Reads only the varint value. Unlike the Write overload it does not consume a field header,
    /// so the caller must already have read it. The incoming MessageType argument is not consulted:
    /// the result depends on the wire number alone, so a value of 20 gives P2P_CONNECTED_TO_PEER
    /// whatever was passed in.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.MessageType Read(global::com.syvefen.fra.network.gameserver.MessageType a, global::ProtoBuf.ProtoReader b)
    {
        // The result starts at the enum's default and is changed only by a matching case.
        global::com.syvefen.fra.network.gameserver.MessageType result = default(global::com.syvefen.fra.network.gameserver.MessageType);
        int num = b.ReadInt32();
        switch (num)
        {
            case 0:
                result = global::com.syvefen.fra.network.gameserver.MessageType.INVALID;
                break;
            case 1:
                result = global::com.syvefen.fra.network.gameserver.MessageType.CONNECT;
                break;
            case 2:
                result = global::com.syvefen.fra.network.gameserver.MessageType.HEARTBEAT;
                break;
            case 3:
                result = global::com.syvefen.fra.network.gameserver.MessageType.LOBBY_STATE;
                break;
            case 4:
                result = global::com.syvefen.fra.network.gameserver.MessageType.MAP_VOTING;
                break;
            case 5:
                result = global::com.syvefen.fra.network.gameserver.MessageType.GAME_STATE_CHANGE;
                break;
            case 6:
                result = global::com.syvefen.fra.network.gameserver.MessageType.UPDATE_POSITION;
                break;
            case 7:
                result = global::com.syvefen.fra.network.gameserver.MessageType.JUMP;
                break;
            case 8:
                result = global::com.syvefen.fra.network.gameserver.MessageType.SLAM;
                break;
            case 9:
                result = global::com.syvefen.fra.network.gameserver.MessageType.ROLL;
                break;
            case 10:
                result = global::com.syvefen.fra.network.gameserver.MessageType.PICKUP_POWERUP;
                break;
            case 11:
                result = global::com.syvefen.fra.network.gameserver.MessageType.CREATE_POWERUP;
                break;
            case 12:
                result = global::com.syvefen.fra.network.gameserver.MessageType.DEPLOY_POWERUP;
                break;
            case 13:
                result = global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_HIT;
                break;
            case 14:
                result = global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_FINISH;
                break;
            case 15:
                result = global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_ELIMINATION;
                break;
            case 16:
                result = global::com.syvefen.fra.network.gameserver.MessageType.GAME_RESULT;
                break;
            case 17:
                result = global::com.syvefen.fra.network.gameserver.MessageType.ACK;
                break;
            case 18:
                result = global::com.syvefen.fra.network.gameserver.MessageType.P2P_CLIENT_INFO;
                break;
            case 19:
                result = global::com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECT;
                break;
            case 20:
                result = global::com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECTED_TO_PEER;
                break;
            case 21:
                result = global::com.syvefen.fra.network.gameserver.MessageType.P2P_CONNECTED_TO_SERVER;
                break;
            case 22:
                result = global::com.syvefen.fra.network.gameserver.MessageType.DISCONNECTED;
                break;
            case 23:
                result = global::com.syvefen.fra.network.gameserver.MessageType.PLAYER_PASSED_CHECKPOINT;
                break;
            case 24:
                result = global::com.syvefen.fra.network.gameserver.MessageType.PARTY_ASSEMBLY_STATE;
                break;
            case 25:
                result = global::com.syvefen.fra.network.gameserver.MessageType.CLAN_TWO_VS_TO_STATS;
                break;
            case 26:
                result = global::com.syvefen.fra.network.gameserver.MessageType.SERVER_CLOSES_CONNECTION;
                break;
            default:
                // Any number outside 0 to 26, negative numbers included, is rejected here rather
                // than cast into an enum value with no name.
                b.ThrowEnumException(typeof(global::com.syvefen.fra.network.gameserver.MessageType), num);
                break;
        }
        return result;
    }

    /// <summary>
    /// Writes one message body. Scalars go out only when they differ from zero, field numbers rise
    /// in ascending order, and unknown fields kept from an earlier read are appended last. Reading
    /// the output back through the matching Read overload rebuilds the same field values.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage a, global::ProtoBuf.ProtoWriter b)
    {
        // Instances of a derived type are rejected through ThrowUnexpectedSubtype, so this writer
        // only serializes exactly the declared type.
        if (a.GetType() != typeof(global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage), a.GetType());
        }
        int value = a.connectedToIdentity;
        // A zero identity is left out entirely. The reader then keeps whatever connectedToIdentity
        // the instance already holds, so on the wire zero and an absent field look the same.
        if (value != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt32(value, b);
        }
        // Re-emits the unknown fields that the Read overload stored through AppendExtensionData.
        // Fields this code does not know therefore survive a read followed by a write.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(a, b);
    }

    /// <summary>
    /// Reads fields until ReadFieldHeader returns 0, which marks the end of the message or of the
    /// current sub-item. If the caller passes an instance, present fields are merged into it and
    /// absent fields keep their values. If it passes null, an instance is created on demand.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage Read(global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage a, global::ProtoBuf.ProtoReader b)
    {
        int num;
        while ((num = b.ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                {
                    if (a == null)
                    {
                        // The instance is created inside every case because any field may arrive
                        // first. NoteObject registers it with the reader as soon as it exists,
                        // before its fields are filled in.
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage(), b);
                    }
                    int num2 = b.ReadInt32();
                    // If field 1 appears twice on the wire, the later value overwrites the earlier
                    // one.
                    a.connectedToIdentity = num2;
                    break;
                }
                default:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage(), b);
                    }
                    // Unknown field numbers are kept on the instance as extension data instead of
                    // being dropped. This is what lets Write append them again.
                    b.AppendExtensionData(a);
                    break;
                }
            }
        }
        // A body with no fields never enters a case, so the instance is created here. As a result
        // the method does not return null.
        if (a == null)
        {
            global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectedToPeerMessage(), b);
        }
        return a;
    }

    /// <summary>
    /// Same one-field shape as the peer message writer, carrying senderIdentity as field 1 and
    /// omitting it when zero.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage a, global::ProtoBuf.ProtoWriter b)
    {
        if (a.GetType() != typeof(global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage), a.GetType());
        }
        int value = a.senderIdentity;
        // With senderIdentity 5, the output is the field-1 varint header followed by a single
        // varint byte 5. With 0, only the extension data, if any, is written.
        if (value != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt32(value, b);
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(a, b);
    }

    /// <summary>
    /// Same merge-and-create-on-demand reading as the peer message reader above, applied to
    /// senderIdentity.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage Read(global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage a, global::ProtoBuf.ProtoReader b)
    {
        int num;
        while ((num = b.ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage(), b);
                    }
                    int num2 = b.ReadInt32();
                    a.senderIdentity = num2;
                    break;
                }
                default:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage(), b);
                    }
                    // Field numbers other than 1 end up here and are kept rather than skipped.
                    b.AppendExtensionData(a);
                    break;
                }
            }
        }
        if (a == null)
        {
            global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectedToUdpMessage(), b);
        }
        return a;
    }

    /// <summary>
    /// Writes two length-delimited string fields, 1 and 2, then any preserved unknown fields.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.P2PConnectMessage a, global::ProtoBuf.ProtoWriter b)
    {
        if (a.GetType() != typeof(global::com.syvefen.fra.network.gameserver.P2PConnectMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.P2PConnectMessage), a.GetType());
        }
        string value = a.myPlayerId;
        // Null and empty strings are both skipped. After a round trip, either one comes back as
        // whatever a fresh instance holds for myPlayerId.
        if (value != null && !(value == string.Empty))
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, b);
            global::ProtoBuf.ProtoWriter.WriteString(value, b);
        }
        string value2 = a.myLocalAddress;
        // The same null-or-empty rule applies to myLocalAddress in field 2. Each string is written
        // independently, so either one may be absent while the other is present.
        if (value2 != null && !(value2 == string.Empty))
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, b);
            global::ProtoBuf.ProtoWriter.WriteString(value2, b);
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(a, b);
    }

    private static global::com.syvefen.fra.network.gameserver.P2PConnectMessage Read(global::com.syvefen.fra.network.gameserver.P2PConnectMessage a, global::ProtoBuf.ProtoReader b)
    {
        int num;
        while ((num = b.ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectMessage(), b);
                    }
                    // The value is assigned only when ReadString returns non-null. A merged
                    // instance therefore never has an existing myPlayerId replaced by null.
                    string text2 = b.ReadString();
                    if (text2 != null)
                    {
                        a.myPlayerId = text2;
                    }
                    break;
                }
                case 2:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectMessage(), b);
                    }
                    // Field 2 follows the same non-null rule for myLocalAddress.
                    string text = b.ReadString();
                    if (text != null)
                    {
                        a.myLocalAddress = text;
                    }
                    break;
                }
                default:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectMessage(), b);
                    }
                    b.AppendExtensionData(a);
                    break;
                }
            }
        }
        if (a == null)
        {
            global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PConnectMessage(), b);
        }
        return a;
    }

    /// <summary>
    /// Writes fields 1, 2, 3 and 5; no field 4 exists in this message. Each one is skipped at its
    /// default value: zero for the ints, null or empty for the strings.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.P2PMessage a, global::ProtoBuf.ProtoWriter b)
    {
        if (a.GetType() != typeof(global::com.syvefen.fra.network.gameserver.P2PMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.P2PMessage), a.GetType());
        }
        int value = a.identity;
        if (value != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt32(value, b);
        }
        string value2 = a.address;
        if (value2 != null && !(value2 == string.Empty))
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, b);
            global::ProtoBuf.ProtoWriter.WriteString(value2, b);
        }
        int value3 = a.port;
        // Port goes out as a plain int32 varint. For example, 7777 needs two varint bytes after
        // the header. A negative value is not skipped and, under standard varint encoding of a
        // negative int32, takes ten bytes.
        if (value3 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt32(value3, b);
        }
        string value4 = a.playerId;
        if (value4 != null && !(value4 == string.Empty))
        {
            // Field 5 follows field 3 directly. The numbers need not be contiguous, but they must
            // match the case labels in the reader below.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, b);
            global::ProtoBuf.ProtoWriter.WriteString(value4, b);
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(a, b);
    }

    /// <summary>
    /// Merges fields 1, 2, 3 and 5 into the given instance, or into a new one. A field 4 arriving
    /// on the wire is not an error: it falls to the default branch and is kept as extension data.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.P2PMessage Read(global::com.syvefen.fra.network.gameserver.P2PMessage a, global::ProtoBuf.ProtoReader b)
    {
        int num;
        while ((num = b.ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PMessage(), b);
                    }
                    // Identity and port are read as int32 varints, mirroring WriteInt32 in the
                    // writer, so a negative value written there reads back unchanged.
                    int num3 = b.ReadInt32();
                    a.identity = num3;
                    break;
                }
                case 2:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PMessage(), b);
                    }
                    // Address and playerId keep their old values when ReadString yields null, just
                    // as in the connect message reader.
                    string text = b.ReadString();
                    if (text != null)
                    {
                        a.address = text;
                    }
                    break;
                }
                case 3:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PMessage(), b);
                    }
                    int num2 = b.ReadInt32();
                    a.port = num2;
                    break;
                }
                case 5:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PMessage(), b);
                    }
                    string text2 = b.ReadString();
                    if (text2 != null)
                    {
                        a.playerId = text2;
                    }
                    break;
                }
                default:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PMessage(), b);
                    }
                    // The field 4 case lands here along with every other number the switch does
                    // not list.
                    b.AppendExtensionData(a);
                    break;
                }
            }
        }
        if (a == null)
        {
            global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.P2PMessage(), b);
        }
        return a;
    }

    /// <summary>
    /// Writes the state as field 1 only when it is not COMPLETED, then appends preserved unknown
    /// fields. A message in the COMPLETED state with no extension data therefore produces an empty
    /// body.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage a, global::ProtoBuf.ProtoWriter b)
    {
        if (a.GetType() != typeof(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage), a.GetType());
        }
        global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState value = a.state;
        // COMPLETED counts as the default state and is never written. A message in that state
        // carries no field 1 at all, and on reading, the state stays whatever a new
        // PartyAssemblyMessage starts with.
        if (value != global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.COMPLETED)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
            // The wire numbers for this enum start at 1, not 0: COMPLETED is 1 and TIMED_OUT is
            // 2. They must match the reader's switch and the standalone state writer below.
            switch (value)
            {
                case global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.COMPLETED:
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, b);
                    break;
                case global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.TIMED_OUT:
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, b);
                    break;
                default:
                    // Inside this branch, TIMED_OUT maps to 2 and any other value, such as an
                    // integer cast to the enum, raises here after the field header has been
                    // written.
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(b, value);
                    break;
            }
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(a, b);
    }

    /// <summary>
    /// Reads the message's single known field, the state, merging into the given instance or a new
    /// one. Like the other readers, it always returns an instance.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage Read(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage a, global::ProtoBuf.ProtoReader b)
    {
        // Declared once outside the loop and set only from a recognised wire number. When field 1
        // is absent, the message's state is never assigned here.
        global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState value = default(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState);
        int num;
        while ((num = b.ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage(), b);
                    }
                    int num2 = b.ReadInt32();
                    // Only 1 and 2 are accepted, so a wire value of 0 is rejected rather than
                    // mapped to any member.
                    switch (num2)
                    {
                        case 1:
                            value = global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.COMPLETED;
                            break;
                        case 2:
                            value = global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.TIMED_OUT;
                            break;
                        default:
                            b.ThrowEnumException(typeof(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState), num2);
                            break;
                    }
                    global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState partyAssemblyState = value;
                    // The state is stored only after the switch has accepted the wire number.
                    a.state = partyAssemblyState;
                    break;
                }
                default:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage(), b);
                    }
                    // Unknown field numbers are kept as extension data, so Write can re-emit them
                    // after the state.
                    b.AppendExtensionData(a);
                    break;
                }
            }
        }
        if (a == null)
        {
            global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage(), b);
        }
        return a;
    }

    /// <summary>
    /// Unlike the message writer, this standalone writer always emits the field-1 header, COMPLETED
    /// included. COMPLETED becomes the header followed by varint 1; TIMED_OUT becomes the header
    /// followed by varint 2.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState a, global::ProtoBuf.ProtoWriter b)
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
        switch (a)
        {
            case global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.COMPLETED:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, b);
                break;
            case global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.TIMED_OUT:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, b);
                break;
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(b, a);
                break;
        }
    }

    /// <summary>
    /// Reads only the varint value, without a header, like the MessageType reader. The incoming
    /// argument is not used; wire numbers 1 and 2 are the only ones accepted.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState Read(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState a, global::ProtoBuf.ProtoReader b)
    {
        global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState result = default(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState);
        int num = b.ReadInt32();
        switch (num)
        {
            case 1:
                result = global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.COMPLETED;
                break;
            case 2:
                result = global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.TIMED_OUT;
                break;
            default:
                b.ThrowEnumException(typeof(global::com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState), num);
                break;
        }
        return result;
    }

    /// <summary>
    /// Writes five fields in order: senderIdentity, timestamp, the nested pos, powerupType and
    /// powerupBoxId. Zero scalars and a null pos are omitted, and preserved unknown fields come
    /// last.
    /// </summary>
    private static void Write(global::com.syvefen.fra.network.gameserver.PickupPowerupMessage a, global::ProtoBuf.ProtoWriter b)
    {
        if (a.GetType() != typeof(global::com.syvefen.fra.network.gameserver.PickupPowerupMessage))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.PickupPowerupMessage), a.GetType());
        }
        int value = a.senderIdentity;
        if (value != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt32(value, b);
        }
        long value2 = a.timestamp;
        // The timestamp is a long written as an int64 varint, and zero is left out like the int
        // fields.
        if (value2 != 0L)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt64(value2, b);
        }
        global::com.syvefen.fra.network.gameserver.Position pos = a.pos;
        // Any non-null Position is written, even one whose own fields are all at their defaults.
        // Only a null pos leaves field 3 out.
        if (pos != null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, b);
            // StartSubItem and EndSubItem must be paired through this token around the nested
            // write. The writer uses them to frame the Position bytes as one length-delimited
            // field inside this message.
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(pos, b);
            // Hands off to the Position overload of Write in this class, which writes the nested
            // message's fields.
            GameNetworkingSerializer.Write(pos, b);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, b);
        }
        // powerupType is a plain int rather than an enum, so any nonzero number is written without
        // range checks.
        int value3 = a.powerupType;
        if (value3 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt32(value3, b);
        }
        int value4 = a.powerupBoxId;
        if (value4 != 0)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, b);
            global::ProtoBuf.ProtoWriter.WriteInt32(value4, b);
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(a, b);
    }

    /// <summary>
    /// Merges the five known fields into the given instance, or into a new one, and keeps unknown
    /// fields as extension data.
    /// </summary>
    private static global::com.syvefen.fra.network.gameserver.PickupPowerupMessage Read(global::com.syvefen.fra.network.gameserver.PickupPowerupMessage a, global::ProtoBuf.ProtoReader b)
    {
        int num;
        while ((num = b.ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PickupPowerupMessage(), b);
                    }
                    int num3 = b.ReadInt32();
                    a.senderIdentity = num3;
                    break;
                }
                case 2:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PickupPowerupMessage(), b);
                    }
                    // Field 2 is read back as an int64, mirroring WriteInt64, so the full long
                    // range survives.
                    long num5 = b.ReadInt64();
                    a.timestamp = num5;
                    break;
                }
                case 3:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PickupPowerupMessage(), b);
                    }
                    // The instance is guaranteed to exist at this point, so its current pos,
                    // possibly null, can be handed to the Position reader.
                    global::com.syvefen.fra.network.gameserver.Position pos = a.pos;
                    // StartSubItem limits reading to the length-delimited range of field 3. The
                    // Position reader's loop stops at the end of the sub-item instead of running
                    // on into this message's later fields, and EndSubItem returns to the outer
                    // range.
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(b);
                    global::com.syvefen.fra.network.gameserver.Position pos2 = GameNetworkingSerializer.Read(pos, b);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, b);
                    global::com.syvefen.fra.network.gameserver.Position position = pos2;
                    // A null result leaves the existing pos in place rather than clearing it.
                    if (position != null)
                    {
                        a.pos = position;
                    }
                    break;
                }
                case 4:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PickupPowerupMessage(), b);
                    }
                    int num4 = b.ReadInt32();
                    // powerupType is stored as read, with no check against any known set of
                    // values.
                    a.powerupType = num4;
                    break;
                }
                case 5:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PickupPowerupMessage(), b);
                    }
                    int num2 = b.ReadInt32();
                    // powerupBoxId follows the same rule as the other int fields: a repeated field
                    // 5 overwrites the earlier value.
                    a.powerupBoxId = num2;
                    break;
                }
                default:
                {
                    if (a == null)
                    {
                        global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PickupPowerupMessage(), b);
                    }
                    b.AppendExtensionData(a);
                    break;
                }
            }
        }
        // As in every reader in this class, an empty body still produces an instance, so callers
        // never receive null.
        if (a == null)
        {
            global::ProtoBuf.ProtoReader.NoteObject(a = new global::com.syvefen.fra.network.gameserver.PickupPowerupMessage(), b);
        }
        return a;
    }
}
