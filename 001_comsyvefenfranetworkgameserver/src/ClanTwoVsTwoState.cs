/*
 * Holds a snapshot of a match between two clans as a protobuf-net message. For each side, A and B,
 * it carries a name, an identifier, a list of badge integers and a win count. Tags 1 to 3 and 7
 * describe side A, and tags 4 to 6 and 8 describe side B. Nothing here checks that the two sides
 * differ or that win counts are non-negative, so whoever builds the message is responsible for
 * that. Fields read from the wire that are not in the contract are kept in the extension store, so
 * a re-serialized copy still carries them.
 */
namespace com.syvefen.fra.network.gameserver
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using global::ProtoBuf;
    using global::System.Linq;
    using global::System.ComponentModel;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ClanTwoVsTwoState")]
    public partial class ClanTwoVsTwoState : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Empty string is the declared default, so an unset or empty name is left out of the
        /// encoded message and reads back as empty.
        /// </summary>
        private string _clanAName = "";
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"clanAName", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string clanAName
        {
            get { return _clanAName; }
            set { _clanAName = value; }
        }
        /// <summary>
        /// The list is readonly with only a getter, so the serializer adds decoded items into it
        /// and callers change it in place instead of replacing it.
        /// </summary>
        private readonly global::System.Collections.Generic.List<int> _clanABadge = new global::System.Collections.Generic.List<int>();
        /// <summary>
        /// Packed encoding writes all badge values as one length-prefixed block under tag 2 instead
        /// of one tag per value, and an empty list writes nothing.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name=@"clanABadge", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, Options = global::ProtoBuf.MemberSerializationOptions.Packed)]
        public System.Collections.Generic.List<int> clanABadge
        {
            get { return _clanABadge; }
        }
  
        /// <summary>
        /// The count is encoded as a plain varint, so a negative count would take ten bytes on the
        /// wire, while zero, the default, is not written at all.
        /// </summary>
        private int _clanAWins;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"clanAWins", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int clanAWins
        {
            get { return _clanAWins; }
            set { _clanAWins = value; }
        }
        private string _clanBName = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"clanBName", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string clanBName
        {
            get { return _clanBName; }
            set { _clanBName = value; }
        }
        private readonly global::System.Collections.Generic.List<int> _clanBBadge = new global::System.Collections.Generic.List<int>();
        [global::ProtoBuf.ProtoMember(5, Name=@"clanBBadge", DataFormat = global::ProtoBuf.DataFormat.TwosComplement, Options = global::ProtoBuf.MemberSerializationOptions.Packed)]
        public System.Collections.Generic.List<int> clanBBadge
        {
            get { return _clanBBadge; }
        }
  
        private int _clanBWins;
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"clanBWins", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int clanBWins
        {
            get { return _clanBWins; }
            set { _clanBWins = value; }
        }
        private string _clanAId = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"clanAId", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string clanAId
        {
            get { return _clanAId; }
            set { _clanAId = value; }
        }
        private string _clanBId = "";
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"clanBId", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string clanBId
        {
            get { return _clanBId; }
            set { _clanBId = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// protobuf-net calls this method. With createIfMissing false it returns the existing store
        /// or null, and with true it creates the store on first use.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
