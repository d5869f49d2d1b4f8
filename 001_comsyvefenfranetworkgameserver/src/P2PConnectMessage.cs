/*
 * Carries a player's identifier and the local address that player reports, as a protobuf-net
 * message used in connecting peers directly. Both values are plain strings with no format check.
 * Fields outside the contract are preserved in the extension store.
 */
namespace com.syvefen.fra.network.gameserver
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using global::ProtoBuf;
    using global::System.Linq;
    using global::System.ComponentModel;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"P2PConnectMessage")]
    public partial class P2PConnectMessage : global::ProtoBuf.IExtensible
    {
        private string _myPlayerId = "";
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"myPlayerId", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string myPlayerId
        {
            get { return _myPlayerId; }
            set { _myPlayerId = value; }
        }
        /// <summary>
        /// The address is stored as sent, with no parsing or validation. An empty address, the
        /// default, is not written and reads back as empty.
        /// </summary>
        private string _myLocalAddress = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"myLocalAddress", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string myLocalAddress
        {
            get { return _myLocalAddress; }
            set { _myLocalAddress = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
