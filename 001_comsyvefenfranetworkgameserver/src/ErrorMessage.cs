/*
 * Carries a single integer error code as a protobuf-net message, and keeps unknown wire fields in
 * an extension store so they survive a round trip.
 */
namespace com.syvefen.fra.network.gameserver
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using global::ProtoBuf;
    using global::System.Linq;
    using global::System.ComponentModel;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ErrorMessage")]
    public partial class ErrorMessage : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Zero is the declared default, so a zero code is not written and a message with no field
        /// 1 reads back as zero. The meanings of the codes are not defined here.
        /// </summary>
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
