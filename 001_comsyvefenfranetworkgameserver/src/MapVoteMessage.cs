/*
 * Defines a protobuf-net contract pairing a sender number with an int vote as fields 1 and 2, both
 * varint-encoded. A zero in either is not written and an absent field reads as zero, so a vote of
 * 0 cannot be told from no vote.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"MapVoteMessage")]
  [global::System.Serializable]
  public partial class MapVoteMessage : global::ProtoBuf.IExtensible
  {
    private int _senderIdentity;
    private int _mapVote;
    private global::ProtoBuf.IExtension extensionObject;
    public MapVoteMessage()
    {
    }

    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"senderIdentity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int senderIdentity
    {
      get { return _senderIdentity; }
      set { _senderIdentity = value; }
    }
    /// <summary>
    /// A negative vote would cost ten bytes on the wire, because varint ints are sign-extended to
    /// 64 bits.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"mapVote", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int mapVote
    {
      get { return _mapVote; }
      set { _mapVote = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
