/*
 * Carries the integer identity of the sender as a protobuf-net message. It has the same layout as
 * the peer-connected message but a different contract name.
 */
namespace com.syvefen.fra.network.gameserver
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using global::ProtoBuf;
    using global::System.Linq;
    using global::System.ComponentModel;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"P2PConnectedToUdpMessage")]
    public partial class P2PConnectedToUdpMessage : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Zero is the default and is left out when encoding, so a receiver reads zero whether the
        /// sender set it or left it unset.
        /// </summary>
        private int _senderIdentity;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"senderIdentity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int senderIdentity
        {
            get { return _senderIdentity; }
            set { _senderIdentity = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
