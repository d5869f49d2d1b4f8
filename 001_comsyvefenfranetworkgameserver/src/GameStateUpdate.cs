/*
 * Defines a protobuf-net contract holding a state from the nested two-member GameState enum, a
 * 64-bit time, an int map id and a 64-bit session seed. The state starts at COUNTDOWN, and that
 * same value is its declared default, so a message that never sets it, or arrives without field 1,
 * reads as COUNTDOWN, and a COUNTDOWN state is not written at all. The three numeric fields follow
 * the usual rule: zero is omitted and reads back as zero.
 */
using System;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"GameStateUpdate")]
  [global::System.Serializable]
  public partial class GameStateUpdate : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// The enum has no zero member, so the field is initialised to COUNTDOWN; default(GameState)
    /// would be 0, which names no member.
    /// </summary>
    private GameStateUpdate.GameState _state = GameStateUpdate.GameState.COUNTDOWN;
    private long _time;
    private int _mapId;
    private long _sessionSeed;
    private global::ProtoBuf.IExtension extensionObject;
    public GameStateUpdate()
    {
    }

    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(GameStateUpdate.GameState.COUNTDOWN)]
    public GameStateUpdate.GameState state
    {
      get { return _state; }
      set { _state = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"time", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(long))]
    public long time
    {
      get { return _time; }
      set { _time = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"mapId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int mapId
    {
      get { return _mapId; }
      set { _mapId = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"sessionSeed", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(long))]
    public long sessionSeed
    {
      get { return _sessionSeed; }
      set { _sessionSeed = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  
    /// <summary>
    /// Values start at 1 and match the Value in each ProtoEnum attribute; those numbers are what
    /// goes on the wire, so changing one changes how existing data is read.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"GameState")]
    public enum GameState
    {
            
      [global::ProtoBuf.ProtoEnum(Name = @"COUNTDOWN", Value = 1)]
      COUNTDOWN = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"START", Value = 2)]
      START = 2
    }
  
  }
  
}
