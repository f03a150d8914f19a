/*
 * Reads and writes a FlatBuffers world configuration: an AmbienceConfig root holds a default id
 * and a vector of Ambience tables, and each Ambience holds an id, three strings and a vector of
 * UnlockReq tables that pair a fruit code with a count. Readers keep a reference to a ByteBuffer,
 * and each accessor looks its field up through the table's vtable, falling back to a default when
 * the field is absent. Writing runs bottom-up: first strings, UnlockReq tables and their vectors,
 * then each Ambience, then the Ambiences vector, then the AmbienceConfig, and last
 * FinishAmbienceConfigBuffer so that GetRootAsAmbienceConfig can locate the root.
 */
using System;
using FlatBuffers;

public sealed class UnlockReq : Table {
  public static UnlockReq GetRootAsUnlockReq(ByteBuffer _bb) { return GetRootAsUnlockReq(_bb, new UnlockReq()); }
  /// <summary>
  /// The first four bytes at the buffer's position hold the root table's offset relative to that
  /// position, so adding Position gives the table's absolute start. Passing an existing obj lets a
  /// caller reuse one wrapper instead of allocating a new one.
  /// </summary>
  public static UnlockReq GetRootAsUnlockReq(ByteBuffer _bb, UnlockReq obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public UnlockReq __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// __offset takes the vtable slot (4 for field 0, 6 for field 1) and yields 0 when the field
  /// wasn't written. The Add methods skip values equal to the default, so a Fruit or Count of 0 is
  /// never stored and still reads back as 0.
  /// </summary>
  public sbyte Fruit { get { int o = __offset(4); return o != 0 ? bb.GetSbyte(o + bb_pos) : (sbyte)0; } }
  public ulong Count { get { int o = __offset(6); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }

  public static Offset<UnlockReq> CreateUnlockReq(FlatBufferBuilder builder,
      sbyte Fruit = 0,
      ulong Count = 0) {
    // Fields are added largest first, the 8-byte Count before the 1-byte Fruit, which keeps
    // alignment padding small. The slot number inside each Add method, not the call order, decides
    // which field a value lands in.
    builder.StartObject(2);
    UnlockReq.AddCount(builder, Count);
    UnlockReq.AddFruit(builder, Fruit);
    return UnlockReq.EndUnlockReq(builder);
  }

  public static void StartUnlockReq(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddFruit(FlatBufferBuilder builder, sbyte Fruit) { builder.AddSbyte(0, Fruit, 0); }
  public static void AddCount(FlatBufferBuilder builder, ulong Count) { builder.AddUlong(1, Count, 0); }
  public static Offset<UnlockReq> EndUnlockReq(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<UnlockReq>(o);
  }
};

/// Data for a level which includes the environment, the climax and title of the
/// level, and finally what items the player has to collect to unlock it.
public sealed class Ambience : Table {
  public static Ambience GetRootAsAmbience(ByteBuffer _bb) { return GetRootAsAmbience(_bb, new Ambience()); }
  public static Ambience GetRootAsAmbience(ByteBuffer _bb, Ambience obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public Ambience __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public ulong Id { get { int o = __offset(4); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  /// <summary>
  /// Returns null when the string field is absent. The matching Get...Bytes method exposes the same
  /// raw bytes without decoding them to a string.
  /// </summary>
  public string Environment { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetEnvironmentBytes() { return __vector_as_arraysegment(6); }
  public string Rabbit { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetRabbitBytes() { return __vector_as_arraysegment(8); }
  public string Title { get { int o = __offset(10); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetTitleBytes() { return __vector_as_arraysegment(10); }
  public UnlockReq GetItemsToUnlock(int j) { return GetItemsToUnlock(new UnlockReq(), j); }
  /// <summary>
  /// Each vector element is a 4-byte offset to an UnlockReq, so item j sits at the vector start
  /// plus j*4, and __indirect follows it. With three items, j = 2 reads the offset 8 bytes in. j
  /// must stay below ItemsToUnlockLength because no bounds check is made here, and null comes back
  /// only when the whole vector is absent.
  /// </summary>
  public UnlockReq GetItemsToUnlock(UnlockReq obj, int j) { int o = __offset(12); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int ItemsToUnlockLength { get { int o = __offset(12); return o != 0 ? __vector_len(o) : 0; } }

  public static Offset<Ambience> CreateAmbience(FlatBufferBuilder builder,
      ulong Id = 0,
      StringOffset EnvironmentOffset = default(StringOffset),
      StringOffset RabbitOffset = default(StringOffset),
      StringOffset TitleOffset = default(StringOffset),
      VectorOffset ItemsToUnlockOffset = default(VectorOffset)) {
    // Every StringOffset and the ItemsToUnlock vector must already be built before this point,
    // because the builder can't start nested strings or vectors while an object is open.
    builder.StartObject(5);
    Ambience.AddId(builder, Id);
    Ambience.AddItemsToUnlock(builder, ItemsToUnlockOffset);
    Ambience.AddTitle(builder, TitleOffset);
    Ambience.AddRabbit(builder, RabbitOffset);
    Ambience.AddEnvironment(builder, EnvironmentOffset);
    return Ambience.EndAmbience(builder);
  }

  public static void StartAmbience(FlatBufferBuilder builder) { builder.StartObject(5); }
  public static void AddId(FlatBufferBuilder builder, ulong Id) { builder.AddUlong(0, Id, 0); }
  public static void AddEnvironment(FlatBufferBuilder builder, StringOffset EnvironmentOffset) { builder.AddOffset(1, EnvironmentOffset.Value, 0); }
  public static void AddRabbit(FlatBufferBuilder builder, StringOffset RabbitOffset) { builder.AddOffset(2, RabbitOffset.Value, 0); }
  public static void AddTitle(FlatBufferBuilder builder, StringOffset TitleOffset) { builder.AddOffset(3, TitleOffset.Value, 0); }
  public static void AddItemsToUnlock(FlatBufferBuilder builder, VectorOffset ItemsToUnlockOffset) { builder.AddOffset(4, ItemsToUnlockOffset.Value, 0); }
  /// <summary>
  /// The builder writes back to front, so elements are added from last to first, which leaves
  /// data[0] at index 0 of the finished vector. Each element is a 4-byte offset aligned to 4.
  /// </summary>
  public static VectorOffset CreateItemsToUnlockVector(FlatBufferBuilder builder, Offset<UnlockReq>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartItemsToUnlockVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<Ambience> EndAmbience(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<Ambience>(o);
  }
};

/// The global data for an entire world consisting of all ambiences - a
/// list of pairs of environment and rabbit climax data.
/// The default ambience is stored to detect weird stuff with it, like being
/// unlockable or have stuff required to unlock it.
public sealed class AmbienceConfig : Table {
  public static AmbienceConfig GetRootAsAmbienceConfig(ByteBuffer _bb) { return GetRootAsAmbienceConfig(_bb, new AmbienceConfig()); }
  public static AmbienceConfig GetRootAsAmbienceConfig(ByteBuffer _bb, AmbienceConfig obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public AmbienceConfig __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// An absent field reads as 0, so a stored default of 0 and a missing field look the same.
  /// </summary>
  public ulong Default { get { int o = __offset(4); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  public Ambience GetAmbiences(int j) { return GetAmbiences(new Ambience(), j); }
  public Ambience GetAmbiences(Ambience obj, int j) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int AmbiencesLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }

  public static Offset<AmbienceConfig> CreateAmbienceConfig(FlatBufferBuilder builder,
      ulong Default = 0,
      VectorOffset AmbiencesOffset = default(VectorOffset)) {
    builder.StartObject(2);
    AmbienceConfig.AddDefault(builder, Default);
    AmbienceConfig.AddAmbiences(builder, AmbiencesOffset);
    return AmbienceConfig.EndAmbienceConfig(builder);
  }

  public static void StartAmbienceConfig(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddDefault(FlatBufferBuilder builder, ulong Default) { builder.AddUlong(0, Default, 0); }
  public static void AddAmbiences(FlatBufferBuilder builder, VectorOffset AmbiencesOffset) { builder.AddOffset(1, AmbiencesOffset.Value, 0); }
  public static VectorOffset CreateAmbiencesVector(FlatBufferBuilder builder, Offset<Ambience>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartAmbiencesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<AmbienceConfig> EndAmbienceConfig(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<AmbienceConfig>(o);
  }
  /// <summary>
  /// This must run last, because it writes the root offset that GetRootAsAmbienceConfig reads from
  /// the buffer's start.
  /// </summary>
  public static void FinishAmbienceConfigBuffer(FlatBufferBuilder builder, Offset<AmbienceConfig> offset) { builder.Finish(offset.Value); }
};
