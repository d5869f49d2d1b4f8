/*
 * Declares the protobuf-net contract named Position with four floats, x, y, vx and vy, as fields 1
 * to 4, each in fixed 32-bit encoding. The other message classes in this namespace embed it as a
 * sub-message. A component of exactly 0.0 is not written, so a full position body costs 20 bytes
 * and one with x = 0 costs 15.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"Position")]
  [global::System.Serializable]
  public partial class Position : global::ProtoBuf.IExtensible
  {
    private float _x;
    private float _y;
    private float _vx;
    private float _vy;
    private global::ProtoBuf.IExtension extensionObject;
    public Position()
    {
    }

    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"x", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float x
    {
      get { return _x; }
      set { _x = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"y", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float y
    {
      get { return _y; }
      set { _y = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"vx", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float vx
    {
      get { return _vx; }
      set { _vx = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"vy", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float vy
    {
      get { return _vy; }
      set { _vy = value; }
    }
    /// <summary>
    /// Unknown fields inside an embedded Position are stored on that Position object, not on the
    /// message that contains it.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
