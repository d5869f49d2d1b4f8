/*
 * Defines a protobuf-net contract with an int identity, two strings and an int port. The string
 * fields start as empty strings, so they are non-null on a fresh instance and read back as empty
 * when absent, and an empty string equals the declared default and is not written. Tags run 1, 2,
 * 3 and 5: field numbers, not order, identify each value, and a field 4 arriving on the wire
 * matches no property here and lands in the extension store.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"P2PMessage")]
  [global::System.Serializable]
  public partial class P2PMessage : global::ProtoBuf.IExtensible
  {
    private int _identity;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"identity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int identity
    {
      get { return _identity; }
      set { _identity = value; }
    }
    private string _address = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"address", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string address
    {
      get { return _address; }
      set { _address = value; }
    }
    private int _port;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"port", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int port
    {
      get { return _port; }
      set { _port = value; }
    }
    private string _playerId = "";
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
