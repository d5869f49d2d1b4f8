/*
 * Defines the smallest message here that carries a Position: a sender number as field 1, a 64-bit
 * timestamp as field 2 and the nested Position as field 3. Zero scalars are not written, and a
 * missing Position stays null after a read. A fully populated update costs 22 bytes for the
 * position plus the keys and varints of the two numbers.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"SimpleUpdate")]
  [global::System.Serializable]
  public partial class SimpleUpdate : global::ProtoBuf.IExtensible
  {
    private int _senderIdentity;
    private long _timestamp;
    private Position _pos;
    private global::ProtoBuf.IExtension extensionObject;
    public SimpleUpdate()
    {
    }

    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"senderIdentity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int senderIdentity
    {
      get { return _senderIdentity; }
      set { _senderIdentity = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"timestamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(long))]
    public long timestamp
    {
      get { return _timestamp; }
      set { _timestamp = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"pos", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(Position))]
    public Position pos
    {
      get { return _pos; }
      set { _pos = value; }
    }
    /// <summary>
    /// Unknown field numbers read into a SimpleUpdate are kept here and written back on the next
    /// save.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
