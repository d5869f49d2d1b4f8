/*
 * Converts lobby messages to and from the protobuf wire format through protobuf-net's ProtoWriter
 * and ProtoReader: LobbyState with its nested PlayerLobbyState and ArenaMap, and MapVoteMessage.
 * Each Write checks the exact runtime type. It then emits fields in ascending field-number order,
 * skipping scalars equal to their default and strings that are null or empty. Each list element
 * goes out as its own repeated field, and child messages are wrapped in StartSubItem/EndSubItem as
 * length-delimited blocks. Each Read loops over field headers until none remain, creating the
 * instance when it reads the first field, and keeps unknown field numbers as extension data. A
 * later Write re-emits that data after the known fields, so unknown fields survive a round trip.
 */
#pragma warning disable CS0168, CS0419, CS1574, CS1587, CS1591
#pragma warning disable CS0612, CS0618, CS1570, CS1584, CS1658
    public sealed partial class GameNetworkingSerializer : global::ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Emits LobbyState fields 1 to 8 in order. Fields 1, 2 and 8 are nested messages written
        /// through the PlayerLobbyState and ArenaMap overloads below, and these must stay in step
        /// with the matching Read overloads.
        /// </summary>
        private static void Write(global::com.syvefen.fra.network.gameserver.LobbyState instance, global::ProtoBuf.ProtoWriter dest)
        {
            // The exact GetType comparison means a derived instance throws instead of being
            // written with only the base layout. A null instance fails here on GetType, before
            // anything is written.
            if(instance.GetType() != typeof(global::com.syvefen.fra.network.gameserver.LobbyState)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.LobbyState), instance.GetType());
{
    // A null list writes nothing, and so does an empty one, so a reader cannot tell the two apart.
    // Each player is written as a separate field-1 entry with wire type String, which is
    // protobuf's length-delimited form.
    global::System.Collections.Generic.List<global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState> __pointer = instance.players;
    if (__pointer != null)
    {
        foreach (var item in (global::System.Collections.Generic.List<global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState>)__pointer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
            // The token returned here marks the open length-delimited region. EndSubItem must
            // receive this same token right after the nested Write so the block's length covers
            // exactly that player.
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
            // Overload resolution sends this to the PlayerLobbyState Write. A null entry in the
            // list reaches that method's GetType check and throws.
            Write(item, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
    }
}
{
    // Bots use the same PlayerLobbyState layout as players and are told apart only by field number
    // 2. Read routes field 1 into players and field 2 into bots, so changing either number on one
    // side only would move entries into the wrong list.
    global::System.Collections.Generic.List<global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState> __pointer = instance.bots;
    if (__pointer != null)
    {
        foreach (var item in (global::System.Collections.Generic.List<global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState>)__pointer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
            Write(item, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
    }
}
            
            {
                // A zero gameId is not written at all. A reader then never sees field 3 and leaves
                // gameId as the instance already had it.
                int __value = instance.gameId;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                // Same default-skipping rule as gameId: a zero mapA produces no field 4.
                int __value = instance.mapA;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                // A zero mapB produces no field 5. mapA and mapB are independent fields, and
                // either can be absent while the other is present.
                int __value = instance.mapB;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                // Only true is written, encoded as a varint 1. A false value leaves field 6 out,
                // and Read then does not touch hasRerolled.
                bool __value = instance.hasRerolled;
                if (__value != default(bool))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteBoolean(__value, dest);
                }
            }
            
            {
                // Written as a 64-bit varint. Zero is skipped. A negative value such as -1 takes
                // ten bytes on the wire, because protobuf varints sign-extend negatives to 64
                // bits.
                long __value = instance.lobbyTime;
                if (__value != default(long))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt64(__value, dest);
                }
            }
            
{
    // A null arenaMap leaves field 8 out entirely. An ArenaMap whose own fields are all default
    // still writes a field-8 header with a zero length.
    global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap __pointer = instance.arenaMap;
    if (__pointer != null)
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(__pointer, dest);
        Write(__pointer, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
    }
}
            // Re-emits any unknown fields the Read default branch stored on this instance, placed
            // after the known fields.
            global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
        }
        /// <summary>
        /// Reads into the given instance, or into a new one when it is null, and returns it. Fields
        /// may arrive in any order. A scalar field seen twice ends with the later value, while list
        /// fields append.
        /// </summary>
        private static global::com.syvefen.fra.network.gameserver.LobbyState Read(global::com.syvefen.fra.network.gameserver.LobbyState instance, global::ProtoBuf.ProtoReader source)
        {
            int num;
            // ReadFieldHeader returns zero at the end of the current message or sub-item. That
            // ends the loop for a nested Read without touching the outer message's bytes.
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        // The instance is created only when a field actually arrives, and
                        // NoteObject registers the new object with the reader. Empty input is
                        // handled after the loop instead.
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
{
    // Consumes a run of consecutive field-1 entries in one pass. TryReadFieldHeader advances only
    // when the next header has the same field number; otherwise it leaves the header for the outer
    // loop. Players split by other fields still land here again through the switch.
    var field = source.FieldNumber;
    do
    {
        var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
        // Passing null makes the nested Read build a fresh PlayerLobbyState for every entry. That
        // Read returns an object even for a zero-length sub-message, so an empty player entry
        // still adds an element.
        var value = Read((global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState)null, source);
        global::ProtoBuf.ProtoReader.EndSubItem(token, source);
        // Entries are appended, so reading into an instance that already has players keeps the
        // earlier ones and adds the new ones after them.
        instance.players.Add(value);
    } while (source.TryReadFieldHeader(field));
}
                        continue;
                    case 2:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
{
    var field = source.FieldNumber;
    do
    {
        var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
        var value = Read((global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState)null, source);
        global::ProtoBuf.ProtoReader.EndSubItem(token, source);
        // Bots follow the same run-reading and appending rules as players, but collect into the
        // bots list.
        instance.bots.Add(value);
    } while (source.TryReadFieldHeader(field));
}
                        continue;
                    case 3:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
                        // If field 3 appears twice, the second value overwrites the first.
                        instance.gameId = source.ReadInt32();
                        continue;
                    case 4:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
                        instance.mapA = source.ReadInt32();
                        continue;
                    case 5:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
                        instance.mapB = source.ReadInt32();
                        continue;
                    case 6:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
                        // Any nonzero varint read here as a boolean sets hasRerolled to true.
                        instance.hasRerolled = source.ReadBoolean();
                        continue;
                    case 7:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
                        // Read as a 64-bit varint, which matches the WriteInt64 call in Write.
                        instance.lobbyTime = source.ReadInt64();
                        continue;
                    case 8:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
                        {
                            var tmp0 = instance.arenaMap;
                            var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                            // The current arenaMap is passed in, so a second field-8 block merges
                            // into the same object instead of replacing it. For example, if the
                            // first block sets arenaMapId 4 and the second sets only arenaTheme 2,
                            // the result holds both values. When arenaMap is null, the nested Read
                            // creates a new one.
                            var value = Read(tmp0, source);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                            var val = value;
                            if (val != null) instance.arenaMap = val;
                        }
                        continue;
                    default:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source); }
                        // Stores the unknown field on the instance so the LobbyState Write can
                        // append it again later.
                        source.AppendExtensionData(instance);
                        continue;
                }
            }
            // Reached when the message had no fields at all, such as a zero-length sub-item. The
            // caller still gets a new LobbyState rather than null.
            if (instance == null) global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState(), source);
            return instance;
        }
        /// <summary>
        /// Writes ArenaMap fields 1 to 3 and then any stored extension data. This method runs both
        /// on its own and nested inside field 8 of LobbyState.
        /// </summary>
        private static void Write(global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap instance, global::ProtoBuf.ProtoWriter dest)
        {
            if(instance.GetType() != typeof(global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap), instance.GetType());
            
            {
                // A zero arenaMapId is skipped, as is a zero arenaTheme below.
                int __value = instance.arenaMapId;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                int __value = instance.arenaTheme;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
{
    // Each module id is written unpacked, as its own field-3 varint. For example, the list [7, 9]
    // becomes the bytes 18 07 18 09, where 0x18 is field 3 shifted left by three with wire type 0.
    global::System.Collections.Generic.List<int> __pointer = instance.moduleIds;
    if (__pointer != null)
    {
        foreach (var item in (global::System.Collections.Generic.List<int>)__pointer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(item, dest);
        }
    }
}
            // Appends any unknown fields kept from an earlier Read of this ArenaMap.
            global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
        }
        /// <summary>
        /// Merges ArenaMap fields into the given instance, or into a new one when it is null. The
        /// LobbyState Read calls it with the existing arenaMap so that repeated field-8 blocks
        /// accumulate.
        /// </summary>
        private static global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap Read(global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap instance, global::ProtoBuf.ProtoReader source)
        {
            int num;
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap(), source); }
                        instance.arenaMapId = source.ReadInt32();
                        continue;
                    case 2:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap(), source); }
                        instance.arenaTheme = source.ReadInt32();
                        continue;
                    case 3:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap(), source); }
                        // Accepts the packed form as well as the unpacked form. In the packed form
                        // a single length-delimited field-3 block holds several varints. For
                        // example, the bytes 1A 02 07 09 add 7 and then 9.
                        if (source.WireType == global::ProtoBuf.WireType.String)
                        {
                            var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                            // HasSubValue stays true while bytes remain inside the packed block.
                            // Reading therefore stops exactly at the block's length, and
                            // EndSubItem then checks that the block was fully consumed.
                            while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, source))
                            {
                                instance.moduleIds.Add(source.ReadInt32());
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                        }
                        else
                        {
                            // In the unpacked form, each value has its own header. Consecutive
                            // field-3 entries are read in this loop, and a run interrupted by
                            // other fields resumes through the switch.
                            var field = source.FieldNumber;
                            do
                            {
                                instance.moduleIds.Add(source.ReadInt32());
                            } while (source.TryReadFieldHeader(field));
                        }
                        continue;
                    default:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap(), source); }
                        source.AppendExtensionData(instance);
                        continue;
                }
            }
            // An ArenaMap with no fields still yields an object, so the caller in the LobbyState
            // Read always receives a non-null value.
            if (instance == null) global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.ArenaMap(), source);
            return instance;
        }
        /// <summary>
        /// Writes the fifteen PlayerLobbyState fields in ascending order. It is called once for
        /// each player or bot entry inside a length-delimited block opened by the LobbyState Write.
        /// </summary>
        private static void Write(global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState instance, global::ProtoBuf.ProtoWriter dest)
        {
            if(instance.GetType() != typeof(global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState), instance.GetType());
            
            {
                // A zero identity is omitted. The same rule applies to managingPlayerIdentity,
                // level, league, icon and prestige below.
                int __value = instance.identity;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
{
    // Both null and empty strings are skipped. After a round trip, an empty playerId therefore
    // looks the same as one that was never set, and Read leaves the prior value in place.
    string __value = instance.playerId;
    if ((__value != default(string)) && (__value.Length != 0))
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.ProtoWriter.WriteString(__value, dest);
    }
}
            
{
    string __value = instance.username;
    if ((__value != default(string)) && (__value.Length != 0))
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.ProtoWriter.WriteString(__value, dest);
    }
}
            
{
    // Outfit entries are written unpacked, one field-4 varint for each element. A null or empty
    // list produces no bytes.
    global::System.Collections.Generic.List<int> __pointer = instance.outfit;
    if (__pointer != null)
    {
        foreach (var item in (global::System.Collections.Generic.List<int>)__pointer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(item, dest);
        }
    }
}
            
{
    // Powerups use the same unpacked encoding under field 5. Zero elements are still written,
    // because the default check applies only to scalar fields, not to list items.
    global::System.Collections.Generic.List<int> __pointer = instance.powerups;
    if (__pointer != null)
    {
        foreach (var item in (global::System.Collections.Generic.List<int>)__pointer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(item, dest);
        }
    }
}
            
            {
                int __value = instance.managingPlayerIdentity;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                int __value = instance.level;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                int __value = instance.league;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
{
    // Same null-or-empty rule as playerId, under field 9.
    string __value = instance.clanName;
    if ((__value != default(string)) && (__value.Length != 0))
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.ProtoWriter.WriteString(__value, dest);
    }
}
            
{
    // Clan badge entries go out unpacked under field 10, in list order. Read appends them in the
    // order it receives them, so the order is preserved.
    global::System.Collections.Generic.List<int> __pointer = instance.clanBadge;
    if (__pointer != null)
    {
        foreach (var item in (global::System.Collections.Generic.List<int>)__pointer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(item, dest);
        }
    }
}
            
            {
                int __value = instance.icon;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                int __value = instance.prestige;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(12, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                // Only true values are written, for both this flag and hasXpPotion below.
                bool __value = instance.isClanSupporter;
                if (__value != default(bool))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(13, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteBoolean(__value, dest);
                }
            }
            
            {
                bool __value = instance.hasXpPotion;
                if (__value != default(bool))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(14, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteBoolean(__value, dest);
                }
            }
            
{
    // Field 15 is written last, after the booleans, even though it is a string like fields 2, 3
    // and 9. Readers match on field number, not position.
    string __value = instance.clanId;
    if ((__value != default(string)) && (__value.Length != 0))
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(15, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.ProtoWriter.WriteString(__value, dest);
    }
}
            // Re-emits unknown fields kept by the default branch of the PlayerLobbyState Read.
            global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
        }
        /// <summary>
        /// Builds or merges a PlayerLobbyState from the current sub-item. The LobbyState Read
        /// always passes null here, so each list entry starts as a fresh object.
        /// </summary>
        private static global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState Read(global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState instance, global::ProtoBuf.ProtoReader source)
        {
            int num;
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        instance.identity = source.ReadInt32();
                        continue;
                    case 2:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        {
                            // Only a non-null result replaces the current value, so an existing
                            // playerId is kept unless the stream supplies a new string.
                            string newVal = source.ReadString();
                            if (newVal != null)
                                instance.playerId = newVal;
                        }
                        continue;
                    case 3:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        {
                            string newVal = source.ReadString();
                            if (newVal != null)
                                instance.username = newVal;
                        }
                        continue;
                    case 4:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        // Reading several times into the same object accumulates entries
                        // across reads.
                        // A packed (length-delimited) form is accepted here as well as the
                        // unpacked form that Write produces.
                        if (source.WireType == global::ProtoBuf.WireType.String)
                        {
                            var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                            while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, source))
                            {
                                instance.outfit.Add(source.ReadInt32());
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                        }
                        else
                        {
                            var field = source.FieldNumber;
                            do
                            {
                                instance.outfit.Add(source.ReadInt32());
                            } while (source.TryReadFieldHeader(field));
                        }
                        continue;
                    case 5:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        // Powerups are read just like outfit: either one packed block bounded by
                        // HasSubValue, or a run of unpacked field-5 varints. Values are appended
                        // to any entries already present.
                        if (source.WireType == global::ProtoBuf.WireType.String)
                        {
                            var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                            while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, source))
                            {
                                instance.powerups.Add(source.ReadInt32());
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                        }
                        else
                        {
                            var field = source.FieldNumber;
                            do
                            {
                                instance.powerups.Add(source.ReadInt32());
                            } while (source.TryReadFieldHeader(field));
                        }
                        continue;
                    case 6:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        // This is a separate number from identity. Both are plain varints, and a
                        // missing field leaves the current value unchanged.
                        instance.managingPlayerIdentity = source.ReadInt32();
                        continue;
                    case 7:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        instance.level = source.ReadInt32();
                        continue;
                    case 8:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        instance.league = source.ReadInt32();
                        continue;
                    case 9:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        {
                            string newVal = source.ReadString();
                            if (newVal != null)
                                instance.clanName = newVal;
                        }
                        continue;
                    case 10:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        // Clan badge values accept both the packed and the unpacked encoding, like
                        // the other int lists.
                        if (source.WireType == global::ProtoBuf.WireType.String)
                        {
                            var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                            while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, source))
                            {
                                instance.clanBadge.Add(source.ReadInt32());
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                        }
                        else
                        {
                            var field = source.FieldNumber;
                            do
                            {
                                instance.clanBadge.Add(source.ReadInt32());
                            } while (source.TryReadFieldHeader(field));
                        }
                        continue;
                    case 11:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        instance.icon = source.ReadInt32();
                        continue;
                    case 12:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        instance.prestige = source.ReadInt32();
                        continue;
                    case 13:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        instance.isClanSupporter = source.ReadBoolean();
                        continue;
                    case 14:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        // Any nonzero varint sets hasXpPotion to true, and an absent field leaves
                        // it as it was.
                        instance.hasXpPotion = source.ReadBoolean();
                        continue;
                    case 15:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        {
                            string newVal = source.ReadString();
                            if (newVal != null)
                                instance.clanId = newVal;
                        }
                        continue;
                    default:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source); }
                        // Unknown field numbers, such as ones above 15, are kept on the instance
                        // rather than discarded.
                        source.AppendExtensionData(instance);
                        continue;
                }
            }
            // A zero-length player block still produces an object, which the LobbyState Read then
            // appends to players or bots.
            if (instance == null) global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.LobbyState.PlayerLobbyState(), source);
            return instance;
        }
        /// <summary>
        /// Writes the two MapVoteMessage fields. When both senderIdentity and mapVote are zero and
        /// no extension data is stored, nothing is written and the message is zero bytes long.
        /// </summary>
        private static void Write(global::com.syvefen.fra.network.gameserver.MapVoteMessage instance, global::ProtoBuf.ProtoWriter dest)
        {
            if(instance.GetType() != typeof(global::com.syvefen.fra.network.gameserver.MapVoteMessage)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::com.syvefen.fra.network.gameserver.MapVoteMessage), instance.GetType());
            
            {
                int __value = instance.senderIdentity;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            
            {
                // A vote of zero is omitted, so a reader sees the same result as a message that
                // carried no vote field.
                int __value = instance.mapVote;
                if (__value != default(int))
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(__value, dest);
                }
            }
            global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
        }
        /// <summary>
        /// Reads a MapVoteMessage into the given or a new instance. A repeated field keeps its last
        /// value, and unknown fields are stored for a later Write.
        /// </summary>
        private static global::com.syvefen.fra.network.gameserver.MapVoteMessage Read(global::com.syvefen.fra.network.gameserver.MapVoteMessage instance, global::ProtoBuf.ProtoReader source)
        {
            int num;
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.MapVoteMessage(), source); }
                        instance.senderIdentity = source.ReadInt32();
                        continue;
                    case 2:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.MapVoteMessage(), source); }
                        instance.mapVote = source.ReadInt32();
                        continue;
                    default:
                        if(instance == null) { global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.MapVoteMessage(), source); }
                        source.AppendExtensionData(instance);
                        continue;
                }
            }
            // An empty message still returns a new MapVoteMessage rather than null.
            if (instance == null) global::ProtoBuf.ProtoReader.NoteObject(instance = new global::com.syvefen.fra.network.gameserver.MapVoteMessage(), source);
            return instance;
        }
    }

#pragma warning restore CS0168, CS0419, CS1574, CS1587, CS1591
#pragma warning restore CS0612, CS0618, CS1570, CS1584, CS1658
