/*
 * Defines a protobuf-net contract with five optional fields: a sender number, a 64-bit timestamp,
 * a nested Position and the two ints powerupType and powerupBoxId. Scalars equal to zero are not
 * written and missing ones read back as zero; the Position starts null and stays null unless field
 * 3 is read.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"PickupPowerupMessage")]
  [global::System.Serializable]
  public partial class PickupPowerupMessage : global::ProtoBuf.IExtensible
  {
    private int _senderIdentity;
    private long _timestamp;
    /// <summary>
    /// A Position is written as a length-prefixed sub-message: with x, y, vx and vy all non-zero
    /// its body is 20 bytes, so field 3 costs 22 bytes including key and length.
    /// </summary>
    private Position _pos;
    private int _powerupType;
    private int _powerupBoxId;
    private global::ProtoBuf.IExtension extensionObject;
    public PickupPowerupMessage()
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
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"powerupType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int powerupType
    {
      get { return _powerupType; }
      set { _powerupType = value; }
    }
    /// <summary>
    /// Tag 5 is the highest known field; any higher tag read from the wire goes to the extension
    /// object instead of a property.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"powerupBoxId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int powerupBoxId
    {
      get { return _powerupBoxId; }
      set { _powerupBoxId = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }

}
