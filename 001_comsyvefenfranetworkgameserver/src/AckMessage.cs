/*
 * Declares a one-field protobuf-net contract carrying a 64-bit number as field 1; any other field
 * numbers read alongside it go to an extension store rather than being dropped.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"AckMessage")]
  [global::System.Serializable]
  public partial class AckMessage : global::ProtoBuf.IExtensible
  {
    private long _sequenceNumberAck;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Varint-encoded, so 0 matches the default and is not written, while a value such as 1,000,000
    /// costs three bytes plus a one-byte key.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"sequenceNumberAck", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(long))]
    public long sequenceNumberAck
    {
      get { return _sequenceNumberAck; }
      set { _sequenceNumberAck = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }

}
