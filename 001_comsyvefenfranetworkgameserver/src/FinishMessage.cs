/*
 * Defines a protobuf-net contract with four optional fields: a sender number, a 64-bit timestamp,
 * a nested Position and an int placement. Each scalar is skipped on write when it equals zero, and
 * a missing field reads back as zero, so a zero value and an absent one cannot be told apart by
 * the receiver.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"FinishMessage")]
  [global::System.Serializable]
  public partial class FinishMessage : global::ProtoBuf.IExtensible
  {
    private int _senderIdentity;
    private long _timestamp;
    /// <summary>
    /// Starts null; a null Position is left out of the encoding, and after a read it stays null
    /// unless field 3 arrived, so readers must check it before use.
    /// </summary>
    private Position _pos;
    private int _placement;
    private global::ProtoBuf.IExtension extensionObject;
    public FinishMessage()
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
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"placement", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int placement
    {
      get { return _placement; }
      set { _placement = value; }
    }
    /// <summary>
    /// Unknown field numbers met while reading are held in extensionObject and written back out, so
    /// they survive a read-then-write pass.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
