/*
 * Defines a protobuf-net contract describing one hit: sender number, timestamp, nested Position,
 * three powerup-related ints, a HitType from the nested four-member enum and a
 * blockedByPowerUpType int. The hit type defaults to LETHAL both in its field initializer and in
 * its DefaultValue, so a hit left unset, or received without field 7, reads as LETHAL, and a
 * LETHAL hit is not written. The other scalars behave the same way around zero.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"PlayerHitMessage")]
  [global::System.Serializable]
  public partial class PlayerHitMessage : global::ProtoBuf.IExtensible
  {
    private int _senderIdentity;
    /// <summary>
    /// Declared second but carries tag 7; the properties below follow tag order, and only the tag
    /// numbers matter for the encoding.
    /// </summary>
    private PlayerHitMessage.HitType _hitType = PlayerHitMessage.HitType.LETHAL;
    private long _timestamp;
    /// <summary>
    /// Null until set or read; an absent field 3 leaves it null, so consumers must check it.
    /// </summary>
    private Position _pos;
    private int _powerupType;
    private int _powerupIdentity;
    private int _powerupOwnerIdentity;
    private int _blockedByPowerUpType;
    private global::ProtoBuf.IExtension extensionObject;
    public PlayerHitMessage()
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
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"powerupOwnerIdentity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int powerupOwnerIdentity
    {
      get { return _powerupOwnerIdentity; }
      set { _powerupOwnerIdentity = value; }
    }
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"hitType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(PlayerHitMessage.HitType.LETHAL)]
    public PlayerHitMessage.HitType hitType
    {
      get { return _hitType; }
      set { _hitType = value; }
    }
    /// <summary>
    /// An int rather than a HitType, so it holds any powerup type number; zero is the unsent
    /// default, so a value of 0 reads the same as one never set.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"blockedByPowerUpType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int blockedByPowerUpType
    {
      get { return _blockedByPowerUpType; }
      set { _blockedByPowerUpType = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  
    /// <summary>
    /// Members start at 1 with no zero entry, which is why the field is initialised to LETHAL; the
    /// numbers must match the Value in each ProtoEnum attribute, since those are what is encoded.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"HitType")]
    public enum HitType
    {
            
      [global::ProtoBuf.ProtoEnum(Name = @"LETHAL", Value = 1)]
      LETHAL = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"NON_LETHAL", Value = 2)]
      NON_LETHAL = 2,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BLOCK", Value = 3)]
      BLOCK = 3,
            
      [global::ProtoBuf.ProtoEnum(Name = @"DEAD", Value = 4)]
      DEAD = 4
    }
  
  }
  
}
