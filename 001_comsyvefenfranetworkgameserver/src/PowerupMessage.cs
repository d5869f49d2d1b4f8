/*
 * Defines a protobuf-net contract for a powerup use: sender number, timestamp, nested Position,
 * powerup type and identity ints, and a nested PowerupTarget sub-message. PowerupTarget holds a
 * list of int identities and two int coordinates; nothing in these classes requires either part to
 * be filled. Both reference fields, pos and target, start null and stay null unless their fields
 * are read.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"PowerupMessage")]
  [global::System.Serializable]
  public partial class PowerupMessage : global::ProtoBuf.IExtensible
  {
    private int _senderIdentity;
    private long _timestamp;
    private Position _pos;
    private int _powerupType;
    private int _powerupIdentity;
    private global::ProtoBuf.IExtension extensionObject;
    public PowerupMessage()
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
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"powerupIdentity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int powerupIdentity
    {
      get { return _powerupIdentity; }
      set { _powerupIdentity = value; }
    }
    /// <summary>
    /// The declared default, default(PowerupTarget), is null, so a null target is simply not
    /// written; unlike pos, this backing field is declared next to its property.
    /// </summary>
    private PowerupMessage.PowerupTarget _target;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"target", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(PowerupMessage.PowerupTarget))]
    public PowerupMessage.PowerupTarget target
    {
      get { return _target; }
      set { _target = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  
    [global::ProtoBuf.ProtoContract(Name = @"PowerupTarget")]
    [global::System.Serializable]
    public partial class PowerupTarget : global::ProtoBuf.IExtensible
    {
      /// <summary>
      /// Created with each PowerupTarget and exposed without a setter, so it is never null;
      /// elements are written with one key per entry and appended on read.
      /// </summary>
      private readonly global::System.Collections.Generic.List<int> _targetIdentities = new global::System.Collections.Generic.List<int>();
      [global::ProtoBuf.ProtoMember(1, Name = @"targetIdentities", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      public global::System.Collections.Generic.List<int> targetIdentities
      {
        get { return _targetIdentities; }
      }
  
      /// <summary>
      /// Whole-number coordinates in varint form, unlike the float x and y in Position; a value of
      /// 0 is not written, so a target at 0 cannot be told from one with no coordinate set.
      /// </summary>
      private int _targetX;
      [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"targetX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      [global::System.ComponentModel.DefaultValue(default(int))]
      public int targetX
      {
        get { return _targetX; }
        set { _targetX = value; }
      }
      private int _targetY;
      [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"targetY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      [global::System.ComponentModel.DefaultValue(default(int))]
      public int targetY
      {
        get { return _targetY; }
        set { _targetY = value; }
      }
      /// <summary>
      /// Each PowerupTarget keeps its own extension store, separate from the outer message's, so
      /// unknown fields inside field 6 stay with the nested object.
      /// </summary>
      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      }
    }
  
  }
  
}
