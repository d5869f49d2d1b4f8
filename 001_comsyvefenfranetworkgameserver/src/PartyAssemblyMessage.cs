/*
 * Reports how gathering a party ended, either completed or timed out, as a protobuf-net message
 * that holds a single value of its nested enum.
 */
namespace com.syvefen.fra.network.gameserver
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;
    using global::ProtoBuf;
    using global::System.Linq;
    using global::System.ComponentModel;

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PartyAssemblyMessage")]
    public partial class PartyAssemblyMessage : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// COMPLETED is both the initial value and the declared default, so a completed state is
        /// never written and a message with no field 1 reads back as COMPLETED. Only TIMED_OUT
        /// takes space on the wire.
        /// </summary>
        private com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState _state = com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.COMPLETED;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState.COMPLETED)]
        public com.syvefen.fra.network.gameserver.PartyAssemblyMessage.PartyAssemblyState state
        {
            get { return _state; }
            set { _state = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// The enum has no zero member, so default(PartyAssemblyState) gives 0, which matches
        /// neither member. The field is initialised to COMPLETED, so a new message never holds 0.
        /// </summary>
        [global::ProtoBuf.ProtoContract(Name=@"PartyAssemblyState")]
        public enum PartyAssemblyState
        {
            [global::ProtoBuf.ProtoEnum(Name=@"COMPLETED", Value=1)]
            COMPLETED = 1,
            [global::ProtoBuf.ProtoEnum(Name=@"TIMED_OUT", Value=2)]
            TIMED_OUT = 2
        }

        /// <summary>
        /// Returns the store for fields that are not in this contract, and creates it only when
        /// createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
