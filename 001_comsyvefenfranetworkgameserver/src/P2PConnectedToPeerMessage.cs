/*
 * Carries one integer identity, reported once a direct link to a peer is made, as a protobuf-net
 * message.
 */
namespace com.syvefen.fra.network.gameserver
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using global::ProtoBuf;
    using global::System.Linq;
    using global::System.ComponentModel;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"P2PConnectedToPeerMessage")]
    public partial class P2PConnectedToPeerMessage : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Zero is the default and is not encoded, so the receiving side cannot tell an identity of
        /// zero from a missing field. A negative identity costs ten bytes as a varint.
        /// </summary>
        private int _connectedToIdentity;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"connectedToIdentity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int connectedToIdentity
        {
            get { return _connectedToIdentity; }
            set { _connectedToIdentity = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
