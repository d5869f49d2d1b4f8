/*
 * Converts hit, powerup and position-update messages to and from the protobuf binary format
 * through ProtoWriter and ProtoReader. Each message type has a Write and Read overload pair. A
 * Write emits its non-default fields in field-number order and frames a nested Position or
 * PowerupTarget as a length-delimited sub-item written by that type's own Write. A Read loops over
 * field headers, creating the object lazily or merging into the one passed in, and keeps unknown
 * fields as extension data that the next Write emits again. GetKeyImpl maps a CLR type to its key
 * in knownTypes.
 */
using System;
using System.Collections.Generic;

public sealed partial class GameNetworkingSerializer : ProtoBuf.Meta.TypeModel
{
    protected override int GetKeyImpl(Type type)
    {
        int value;
        // TryGetValue sets value to 0 on a miss, so the ternary supplies -1 for a type with no
        // entry in knownTypes instead of returning 0, which could be a real key.
        return knownTypes.TryGetValue(type, out value) ? value : -1;
    }

    /// <summary>
    /// Writes the fields of a hit message as protobuf. Fields with their default value produce no
    /// bytes. Nested pos goes through the Position overload. hitType gets special handling.
    /// </summary>
    static void Write(global::com.syvefen.fra.network.gameserver.PlayerHitMessage obj, ProtoBuf.ProtoWriter dest)
    {
        global::System.Type type = obj.GetType();
        // Only the exact type is accepted. An instance of a subclass throws here before any byte
        // is written, so its extra members are never lost silently. Callers such as the pos
        // branches only reach this after a non-null check.
        if (type != typeof(global::com.syvefen.fra.network.gameserver.PlayerHitMessage)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.PlayerHitMessage), type);
        
        // A zero senderIdentity is left off the wire, and a reader then keeps whatever value its
        // object already held. For 300, the output is tag 0x08 ((1<<3)|0), then the varint 0xAC
        // 0x02. 300 is binary 100101100: the low seven bits 0101100 with the continuation bit give
        // 0xAC, and the remaining 10 gives 0x02.
        if (obj.senderIdentity != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.senderIdentity, dest);
        }
        if (obj.timestamp != default)
        {
            // The Int64 timestamp uses the same varint wire type as the int fields. Field 2 has
            // tag byte 0x10.
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt64(obj.timestamp, dest);
        }
        // A null pos writes nothing. Otherwise the tag is 0x1A ((3<<3)|2, length-delimited).
        // StartSubItem opens a length-prefixed region, the Position overload fills it, and
        // EndSubItem closes it with the same token so that the length covers exactly the Position
        // bytes.
        if (obj.pos != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(obj.pos, dest);
            Write(obj.pos, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        if (obj.powerupType != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.powerupType, dest);
        }
        if (obj.powerupIdentity != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.powerupIdentity, dest);
        }
        if (obj.powerupOwnerIdentity != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.powerupOwnerIdentity, dest);
        }
        // LETHAL is never put on the wire. A reader that sees no field 7 leaves hitType as
        // the newly constructed or passed-in object already holds it. Changing which value is
        // skipped here changes what older readers see for hits that omit field 7.
        if (obj.hitType != com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, dest);
            // The field 7 header is already in dest when this switch runs. A value outside the
            // four named members therefore throws from ThrowEnumException after a partial message
            // has been written.
            switch (obj.hitType)
            {
                case com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL:
                    ProtoBuf.ProtoWriter.WriteInt32((int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL, dest);
                    break;
                case com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL:
                    ProtoBuf.ProtoWriter.WriteInt32((int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL, dest);
                    break;
                case com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK:
                    ProtoBuf.ProtoWriter.WriteInt32((int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK, dest);
                    break;
                case com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD:
                    ProtoBuf.ProtoWriter.WriteInt32((int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD, dest);
                    break;
                default:
                    ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj.hitType);
                    break;
            }
        }
        // Field 8 follows the same rule as the other ints: a zero value writes no bytes.
        if (obj.blockedByPowerUpType != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.blockedByPowerUpType, dest);
        }

        // Fields that a Read kept through AppendExtensionData go out after the known fields. This
        // lets a message carrying unknown field numbers pass through a read-then-write cycle
        // unchanged.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
    }

    /// <summary>
    /// Reads a hit message from source. If obj is non-null, the fields present in the stream
    /// overwrite its members and absent ones keep their current values. If obj is null, an instance
    /// is created when the first field arrives, or at the end if no field arrives.
    /// </summary>
    static global::com.syvefen.fra.network.gameserver.PlayerHitMessage Read(global::com.syvefen.fra.network.gameserver.PlayerHitMessage obj, ProtoBuf.ProtoReader source)
    {
        ProtoBuf.SubItemToken token;
        // Holds the decoded enum for the field 7 branch. It starts at default, and each case
        // either assigns a named member or throws.
        global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType _f_hitType = default(global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType);
        int field;
		// ReadFieldHeader returns 0 at the end of the message or of the current sub-item, which
		// stops the loop. Each case consumes its own value and continues with the next header.
		while ((field = source.ReadFieldHeader()) > 0) switch (field)
        {
			case 1:
                // This lazy creation repeats in every case, so the first field of any number
                // creates the object. NoteObject registers the new instance with the reader for
                // reference tracking before any member is set.
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.senderIdentity = source.ReadInt32();
                continue;
            case 2:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.timestamp = source.ReadInt64();
                continue;
            case 3:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                // StartSubItem limits the reader to the length-prefixed Position bytes. The nested
                // Read therefore stops at their end, and EndSubItem restores the outer limit so
                // that the loop continues with field 4 onward.
                token = ProtoBuf.ProtoReader.StartSubItem(source);
                global::com.syvefen.fra.network.gameserver.Position pos = Read(obj.pos, source);
                ProtoBuf.ProtoReader.EndSubItem(token, source);
                // The Position Read creates an instance when it gets null, so it returns the
                // existing obj.pos when there was one and a fresh Position otherwise. Either way
                // the result is stored back.
                if (pos != null)
                {
                    obj.pos = pos;
                }
                continue;
            case 4:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.powerupType = source.ReadInt32();
                continue;
            case 5:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.powerupIdentity = source.ReadInt32();
                continue;
            case 6:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.powerupOwnerIdentity = source.ReadInt32();
                continue;
            case 7:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                // A number on the wire that matches none of the four members throws through
                // ThrowEnumException, and reading of the message stops there. Repeated field 7
                // entries overwrite one another, so the last one wins.
                int hitTypeValue = source.ReadInt32();
                switch (hitTypeValue)
                {
                    case (int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL:
                        _f_hitType = com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL;
                        break;
                    case (int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL:
                        _f_hitType = com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL;
                        break;
                    case (int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK:
                        _f_hitType = com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK;
                        break;
                    case (int)com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD:
                        _f_hitType = com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD;
                        break;
                    default:
                        source.ThrowEnumException(typeof(com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType), hitTypeValue);
                        break;
                } 
                obj.hitType = _f_hitType;
                continue;
            case 8:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.blockedByPowerUpType = source.ReadInt32();
                continue;
            
            // Any field number other than 1 to 8 is stored on obj as extension data, not skipped.
            // Write later emits it again after the known fields.
            default:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                source.AppendExtensionData(obj);
                continue;
        }
        // Empty input, such as a zero-length sub-item, still yields a new message with every
        // member at its default. This method therefore never returns null.
        if (obj == null)
        {
            obj = new com.syvefen.fra.network.gameserver.PlayerHitMessage();
            ProtoBuf.ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Writes a HitType on its own as field 1 with a varint value. Values outside the four named
    /// members throw after the header is written.
    /// </summary>
    static void Write(global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType obj, ProtoBuf.ProtoWriter dest)
    {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        switch (obj)
        {
            case global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL:
                ProtoBuf.ProtoWriter.WriteInt32((int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL, dest);
                break;
            case global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL:
                ProtoBuf.ProtoWriter.WriteInt32((int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL, dest);
                break;
            case global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK:
                ProtoBuf.ProtoWriter.WriteInt32((int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK, dest);
                break;
            case global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD:
                ProtoBuf.ProtoWriter.WriteInt32((int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD, dest);
                break;
            default:
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj);
                break;
        }
    }

    /// <summary>
    /// Decodes a HitType value from the current field. The result depends only on the number read.
    /// An unlisted number throws, and otherwise result is the matching member.
    /// </summary>
    static global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType Read(global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType obj, ProtoBuf.ProtoReader source)
    {
        global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType result = default(global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType);
        int value = source.ReadInt32();
        switch (value)
        {
            case (int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL:
                result = global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.LETHAL;
                break;
            case (int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL:
                result = global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.NON_LETHAL;
                break;
            case (int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK:
                result = global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.BLOCK;
                break;
            case (int)global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD:
                result = global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType.DEAD;
                break;
            default:
                source.ThrowEnumException(typeof(global::com.syvefen.fra.network.gameserver.PlayerHitMessage.HitType), value);
                break;
        }
        return result;
    }
    /// <summary>
    /// Writes a Position as four optional floats. Each uses the Fixed32 wire type: a tag byte, then
    /// exactly four little-endian bytes, so x = 1.5f becomes 0x0D followed by 00 00 C0 3F.
    /// </summary>
    static void Write(global::com.syvefen.fra.network.gameserver.Position obj, ProtoBuf.ProtoWriter dest)
    {
        global::System.Type type = obj.GetType();
        if (type != typeof(global::com.syvefen.fra.network.gameserver.Position)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.Position), type);
        
        // The comparison with default is a float equality test. -0.0f equals 0f and is left out,
        // so it reads back as whatever the target held. NaN is unequal to everything and is always
        // written.
        if (obj.x != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Fixed32, dest);
	        ProtoBuf.ProtoWriter.WriteSingle(obj.x, dest);
        }
        if (obj.y != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Fixed32, dest);
	        ProtoBuf.ProtoWriter.WriteSingle(obj.y, dest);
        }
        if (obj.vx != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Fixed32, dest);
	        ProtoBuf.ProtoWriter.WriteSingle(obj.vx, dest);
        }
        if (obj.vy != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Fixed32, dest);
	        ProtoBuf.ProtoWriter.WriteSingle(obj.vy, dest);
        }

        // Unknown fields received into this Position earlier are emitted after vy.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
    }

    /// <summary>
    /// Reads a Position, merging into obj when it is given. For example, a stream holding only
    /// field 2 changes y and leaves x, vx and vy as they were.
    /// </summary>
    static global::com.syvefen.fra.network.gameserver.Position Read(global::com.syvefen.fra.network.gameserver.Position obj, ProtoBuf.ProtoReader source)
    {
		int field;
		while ((field = source.ReadFieldHeader()) > 0) switch (field)
        {
			case 1:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.Position();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.x = source.ReadSingle();
                continue;
            case 2:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.Position();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.y = source.ReadSingle();
                continue;
            case 3:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.Position();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.vx = source.ReadSingle();
                continue;
            case 4:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.Position();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.vy = source.ReadSingle();
                continue;
            
            default:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.Position();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                source.AppendExtensionData(obj);
                continue;
        }
        if (obj == null)
        {
            obj = new com.syvefen.fra.network.gameserver.Position();
            ProtoBuf.ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Writes a powerup message. Fields 1 to 5 follow the same layout as in a hit message, and
    /// field 6 frames the nested PowerupTarget as a length-delimited sub-item.
    /// </summary>
    static void Write(global::com.syvefen.fra.network.gameserver.PowerupMessage obj, ProtoBuf.ProtoWriter dest)
    {
        global::System.Type type = obj.GetType();
        if (type != typeof(global::com.syvefen.fra.network.gameserver.PowerupMessage)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.PowerupMessage), type);
        
        if (obj.senderIdentity != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.senderIdentity, dest);
        }
        if (obj.timestamp != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt64(obj.timestamp, dest);
        }
        if (obj.pos != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(obj.pos, dest);
            Write(obj.pos, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        if (obj.powerupType != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.powerupType, dest);
        }
        if (obj.powerupIdentity != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.powerupIdentity, dest);
        }
        // A null target writes nothing. Otherwise the tag is 0x32 ((6<<3)|2), and the
        // PowerupTarget overload writes the body between StartSubItem and EndSubItem.
        if (obj.target != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(obj.target, dest);
            Write(obj.target, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }

        global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
    }

    /// <summary>
    /// Reads a powerup message with the same merge and lazy-creation rules as the hit message Read.
    /// Unknown field numbers become extension data.
    /// </summary>
    static global::com.syvefen.fra.network.gameserver.PowerupMessage Read(global::com.syvefen.fra.network.gameserver.PowerupMessage obj, ProtoBuf.ProtoReader source)
    {
        ProtoBuf.SubItemToken token;
        int field;
		while ((field = source.ReadFieldHeader()) > 0) switch (field)
        {
			case 1:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.senderIdentity = source.ReadInt32();
                continue;
            case 2:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.timestamp = source.ReadInt64();
                continue;
            case 3:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                token = ProtoBuf.ProtoReader.StartSubItem(source);
                global::com.syvefen.fra.network.gameserver.Position pos = Read(obj.pos, source);
                ProtoBuf.ProtoReader.EndSubItem(token, source);
                if (pos != null)
                {
                    obj.pos = pos;
                }
                continue;
            case 4:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.powerupType = source.ReadInt32();
                continue;
            case 5:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.powerupIdentity = source.ReadInt32();
                continue;
            case 6:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                // The nested Read receives obj.target, so an existing target is filled in place,
                // and the limit set by StartSubItem keeps it from reading past its own bytes.
                token = ProtoBuf.ProtoReader.StartSubItem(source);
                global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget target = Read(obj.target, source);
                ProtoBuf.ProtoReader.EndSubItem(token, source);
                if (target != null)
                {
                    obj.target = target;
                }
                continue;
            
            default:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                source.AppendExtensionData(obj);
                continue;
        }
        if (obj == null)
        {
            obj = new com.syvefen.fra.network.gameserver.PowerupMessage();
            ProtoBuf.ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Writes a powerup target. The list of identities goes out unpacked, with each element under
    /// its own field 1 header, and targetX and targetY are optional varints.
    /// </summary>
    static void Write(global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget obj, ProtoBuf.ProtoWriter dest)
    {
        global::System.Type type = obj.GetType();
        if (type != typeof(global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget), type);
        
        // A null or empty list writes nothing. For example, [4, 7] becomes 08 04 08 07: one header
        // byte and one varint byte per element, in list order.
        if (obj.targetIdentities != null)
        {
            global::System.Collections.Generic.List<int> targetIdentities = obj.targetIdentities;
            global::System.Collections.Generic.IEnumerator<int> targetIdentityEnumerator = targetIdentities.GetEnumerator();
            while (targetIdentityEnumerator.MoveNext())
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
                ProtoBuf.ProtoWriter.WriteInt32(targetIdentityEnumerator.Current, dest);
            }
        }
        // Zero coordinates are left off the wire like every other default value, so a reader keeps
        // its own targetX and targetY when they are absent.
        if (obj.targetX != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.targetX, dest);
        }
        if (obj.targetY != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.targetY, dest);
        }

        global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
    }

    /// <summary>
    /// Reads a powerup target. Field 1 is accepted in both unpacked and packed form, and fields 2
    /// and 3 are plain varints.
    /// </summary>
    static global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget Read(global::com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget obj, ProtoBuf.ProtoReader source)
    {
		int field;
        global::System.Collections.Generic.List<int> _flt_targetIdentities;
		while ((field = source.ReadFieldHeader()) > 0) switch (field)
        {
			case 1:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                // When obj.targetIdentities already exists, values are appended to it, so field 1
                // entries accumulate across repeats and are never replaced.
                if ((_flt_targetIdentities = obj.targetIdentities) == null)
                {
                    _flt_targetIdentities = new global::System.Collections.Generic.List<int>();
                }
                // Unpacked form: one value per header. The do-while reads the current value, and
                // TryReadFieldHeader takes the next header only if it has the same field number,
                // so a run such as 08 04 08 07 is consumed in one pass of this case.
                if (source.WireType != ProtoBuf.WireType.String)
                {
                    int fieldNumber = source.FieldNumber;
                    do {
                        _flt_targetIdentities.Add(source.ReadInt32());
                    } while (source.TryReadFieldHeader(fieldNumber));
                }
                else
                {
                    // Packed form (wire type String): a single length prefix covers back-to-back
                    // varints. HasSubValue stays true until the sub-item limit is reached, so 0A
                    // 02 04 07 yields 4 and then 7.
                    ProtoBuf.SubItemToken oldLimit = ProtoBuf.ProtoReader.StartSubItem(source);
                    while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, source)) _flt_targetIdentities.Add(source.ReadInt32());
                    ProtoBuf.ProtoReader.EndSubItem(oldLimit, source);
                }
                continue;
            case 2:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                // A repeated field 2 or 3 overwrites the earlier value, so the last one in the
                // stream wins.
                obj.targetX = source.ReadInt32();
                continue;
            case 3:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.targetY = source.ReadInt32();
                continue;
            
            default:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                source.AppendExtensionData(obj);
                continue;
        }
        if (obj == null)
        {
            obj = new com.syvefen.fra.network.gameserver.PowerupMessage.PowerupTarget();
            ProtoBuf.ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
    /// <summary>
    /// Writes a position-only update made of sender, timestamp and an optional nested Position,
    /// with the same field numbers 1 to 3 that the hit and powerup messages use.
    /// </summary>
    static void Write(global::com.syvefen.fra.network.gameserver.SimpleUpdate obj, ProtoBuf.ProtoWriter dest)
    {
        global::System.Type type = obj.GetType();
        if (type != typeof(global::com.syvefen.fra.network.gameserver.SimpleUpdate)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.SimpleUpdate), type);
        
        if (obj.senderIdentity != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt32(obj.senderIdentity, dest);
        }
        if (obj.timestamp != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
	        ProtoBuf.ProtoWriter.WriteInt64(obj.timestamp, dest);
        }
        // The nested Position is written only when pos is non-null, framed by the paired
        // StartSubItem and EndSubItem calls.
        if (obj.pos != default)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(obj.pos, dest);
            Write(obj.pos, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }

        global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
    }

    /// <summary>
    /// Reads a position-only update. Fields 1 to 3 merge into obj, and anything else becomes
    /// extension data.
    /// </summary>
    static global::com.syvefen.fra.network.gameserver.SimpleUpdate Read(global::com.syvefen.fra.network.gameserver.SimpleUpdate obj, ProtoBuf.ProtoReader source)
    {
        ProtoBuf.SubItemToken token;
        int field;
		while ((field = source.ReadFieldHeader()) > 0) switch (field)
        {
			case 1:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.SimpleUpdate();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.senderIdentity = source.ReadInt32();
                continue;
            case 2:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.SimpleUpdate();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                obj.timestamp = source.ReadInt64();
                continue;
            case 3:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.SimpleUpdate();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                // The sub-item limit confines the nested Position Read to its length-prefixed
                // bytes. The returned instance, either the existing obj.pos or a new one, is then
                // stored back.
                token = ProtoBuf.ProtoReader.StartSubItem(source);
                global::com.syvefen.fra.network.gameserver.Position pos = Read(obj.pos, source);
                ProtoBuf.ProtoReader.EndSubItem(token, source);
                if (pos != null)
                {
                    obj.pos = pos;
                }
                continue;
            
            default:
                if (obj == null)
                {
                    obj = new com.syvefen.fra.network.gameserver.SimpleUpdate();
                    ProtoBuf.ProtoReader.NoteObject(obj, source);
                }
                source.AppendExtensionData(obj);
                continue;
        }
        // An update with no fields at all still comes back as a new default instance, never null.
        if (obj == null)
        {
            obj = new com.syvefen.fra.network.gameserver.SimpleUpdate();
            ProtoBuf.ProtoReader.NoteObject(obj, source);
        }
        return obj;
    }
}
