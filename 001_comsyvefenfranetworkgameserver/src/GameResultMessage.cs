/*
 * Holds the outcome figures for one player's match as a protobuf-net contract of 24 numbered
 * fields: paired delta and total integers, arena win and loss counts, a league number, three
 * repeated integer lists and six float modifiers. Field numbers, not declaration order, decide the
 * wire layout; the private fields are grouped differently from the tags, and the list tags 13, 16
 * and 17 sit between scalar tags. Every scalar is omitted when zero and reads back as zero when
 * absent. The lists are created once per instance and filled in place when a message is read.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
namespace com.syvefen.fra.network.gameserver
{
  [global::ProtoBuf.ProtoContract(Name = @"GameResultMessage")]
  [global::System.Serializable]
  public partial class GameResultMessage : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Each delta sits beside a matching total, but nothing in this class derives one from the
    /// other; a receiver gets exactly the two numbers the sender set, and either may be zero and so
    /// omitted.
    /// </summary>
    private int _deltaExperience;
    private int _totalExperience;
    private int _deltaRating;
    private int _totalRating;
    private int _arenaWins;
    private int _arenaLosses;
    private int _deltaSoftCurrency;
    private int _totalSoftCurrency;
    private int _deltaHardCurrency;
    private int _totalHardCurrency;
    private int _deltaSkulls;
    private int _totalSkulls;
    private int _deltaLevel;
    private int _totalLevel;
    /// <summary>
    /// The float modifiers are grouped here but use tags 18 to 21, 23 and 24, with the int league
    /// at tag 22 between them.
    /// </summary>
    private float _xpModifierLeague;
    private float _xpModifierClanSelf;
    private float _xpModifierClanOther;
    private float _xpModifierAdBooster;
    private int _league;
    private float _xpModifierPermanentBooster;
    private float _xpModifierPotionSelf;
    private global::ProtoBuf.IExtension extensionObject;
    public GameResultMessage()
    {
    }

    /// <summary>
    /// Ints use plain varint encoding, so small positives are short (300 takes two bytes), but a
    /// negative delta such as -5 is sign-extended to 64 bits and takes ten bytes, since
    /// TwosComplement is not zig-zag encoding.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"deltaExperience", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int deltaExperience
    {
      get { return _deltaExperience; }
      set { _deltaExperience = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"totalExperience", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int totalExperience
    {
      get { return _totalExperience; }
      set { _totalExperience = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"deltaRating", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int deltaRating
    {
      get { return _deltaRating; }
      set { _deltaRating = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"totalRating", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int totalRating
    {
      get { return _totalRating; }
      set { _totalRating = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"arenaWins", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int arenaWins
    {
      get { return _arenaWins; }
      set { _arenaWins = value; }
    }
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"arenaLosses", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int arenaLosses
    {
      get { return _arenaLosses; }
      set { _arenaLosses = value; }
    }
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"deltaSoftCurrency", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int deltaSoftCurrency
    {
      get { return _deltaSoftCurrency; }
      set { _deltaSoftCurrency = value; }
    }
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"totalSoftCurrency", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int totalSoftCurrency
    {
      get { return _totalSoftCurrency; }
      set { _totalSoftCurrency = value; }
    }
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"deltaHardCurrency", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int deltaHardCurrency
    {
      get { return _deltaHardCurrency; }
      set { _deltaHardCurrency = value; }
    }
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"totalHardCurrency", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int totalHardCurrency
    {
      get { return _totalHardCurrency; }
      set { _totalHardCurrency = value; }
    }
    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"deltaSkulls", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int deltaSkulls
    {
      get { return _deltaSkulls; }
      set { _deltaSkulls = value; }
    }
    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"totalSkulls", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int totalSkulls
    {
      get { return _totalSkulls; }
      set { _totalSkulls = value; }
    }
    /// <summary>
    /// Read-only and created with the instance, so the list is never null and callers add to it
    /// rather than replacing it. It is not marked packed, so each element is written with its own
    /// key; on read, elements are appended, so reading into an instance that already holds items
    /// extends the list instead of replacing it.
    /// </summary>
    private readonly global::System.Collections.Generic.List<int> _deltaItems = new global::System.Collections.Generic.List<int>();
    [global::ProtoBuf.ProtoMember(13, Name = @"deltaItems", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<int> deltaItems
    {
      get { return _deltaItems; }
    }
  
    /// <summary>
    /// Tag 14 resumes the scalar fields after the list at tag 13; moving properties around in the
    /// class leaves the encoding unchanged as long as each keeps its tag.
    /// </summary>
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"deltaLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int deltaLevel
    {
      get { return _deltaLevel; }
      set { _deltaLevel = value; }
    }
    [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"totalLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int totalLevel
    {
      get { return _totalLevel; }
      set { _totalLevel = value; }
    }
    /// <summary>
    /// From tag 16 upward every key needs two bytes: the key is (16 &lt;&lt; 3) | 0 = 128, above
    /// the one-byte varint limit of 127, whereas tag 15 gives 120. Every element of this list and
    /// of the next one therefore costs one byte more than it would under a low tag.
    /// </summary>
    private readonly global::System.Collections.Generic.List<int> _dailyChallengeIds = new global::System.Collections.Generic.List<int>();
    [global::ProtoBuf.ProtoMember(16, Name = @"dailyChallengeIds", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<int> dailyChallengeIds
    {
      get { return _dailyChallengeIds; }
    }

    /// <summary>
    /// A separate list from dailyChallengeIds; nothing in this class ties their lengths or orders
    /// together.
    /// </summary>
    private readonly global::System.Collections.Generic.List<int> _dailyChallengeProgressions = new global::System.Collections.Generic.List<int>();
    [global::ProtoBuf.ProtoMember(17, Name = @"dailyChallengeProgressions", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<int> dailyChallengeProgressions
    {
      get { return _dailyChallengeProgressions; }
    }

    /// <summary>
    /// FixedSize floats take four bytes after the key, so a modifier of 1.5 at tag 18 costs six
    /// bytes (two-byte key plus four). A value of 0.0 equals the default and is not written, so a
    /// zero modifier and an unset one read back the same.
    /// </summary>
    [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"xpModifierLeague", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float xpModifierLeague
    {
      get { return _xpModifierLeague; }
      set { _xpModifierLeague = value; }
    }
    [global::ProtoBuf.ProtoMember(19, IsRequired = false, Name = @"xpModifierClanSelf", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float xpModifierClanSelf
    {
      get { return _xpModifierClanSelf; }
      set { _xpModifierClanSelf = value; }
    }
    [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"xpModifierClanOther", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float xpModifierClanOther
    {
      get { return _xpModifierClanOther; }
      set { _xpModifierClanOther = value; }
    }
    [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"xpModifierAdBooster", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float xpModifierAdBooster
    {
      get { return _xpModifierAdBooster; }
      set { _xpModifierAdBooster = value; }
    }
    /// <summary>
    /// Varint-encoded like the other integers even though neighbouring tags 21 and 23 are
    /// fixed-size floats; each field carries its own wire type in its key.
    /// </summary>
    [global::ProtoBuf.ProtoMember(22, IsRequired = false, Name = @"league", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int league
    {
      get { return _league; }
      set { _league = value; }
    }
    [global::ProtoBuf.ProtoMember(23, IsRequired = false, Name = @"xpModifierPermanentBooster", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float xpModifierPermanentBooster
    {
      get { return _xpModifierPermanentBooster; }
      set { _xpModifierPermanentBooster = value; }
    }
    [global::ProtoBuf.ProtoMember(24, IsRequired = false, Name = @"xpModifierPotionSelf", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(float))]
    public float xpModifierPotionSelf
    {
      get { return _xpModifierPotionSelf; }
      set { _xpModifierPotionSelf = value; }
    }
    /// <summary>
    /// Fields whose numbers match none of the 24 tags above are kept in this store when read and
    /// written back on save, rather than discarded.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
