/*
 * Defines the FlatBuffers save format: a GameData root carries a version byte, a PlayerStats table
 * of six counters, a vector of collected entity ids, and a GameState table with the current
 * ambience, an ads flag, a tutorial byte and a vector of unlocked ambience ids. Reading wraps a
 * ByteBuffer with GetRootAsGameData and walks down through Stats and State; each access reads
 * straight from the buffer and returns a default when a field is absent. Writing goes bottom-up:
 * the two ulong vectors, then PlayerStats and GameState, then GameData, ending with
 * FinishGameDataBuffer.
 */
namespace bunnyrun {

using System;
using FlatBuffers;

/// Stores information about collected stuff. The game can only be saved when
/// the player is standing still at a safe spot so only have to store basic
/// player stats instead of the current playing scene.
public sealed class PlayerStats : Table {
  public static PlayerStats GetRootAsPlayerStats(ByteBuffer _bb) { return GetRootAsPlayerStats(_bb, new PlayerStats()); }
  public static PlayerStats GetRootAsPlayerStats(ByteBuffer _bb, PlayerStats obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public PlayerStats __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Slots 4 through 14 map to fields 0 through 5. Any counter equal to 0 is skipped when written
  /// and reads back as 0, so zero and absent look the same.
  /// </summary>
  public ulong Jumps { get { int o = __offset(4); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  public ulong Digs { get { int o = __offset(6); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  public ulong Hits { get { int o = __offset(8); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  public ulong Distance { get { int o = __offset(10); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  public ulong BestScore { get { int o = __offset(12); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  public ulong BestDistance { get { int o = __offset(14); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }

  public static Offset<PlayerStats> CreatePlayerStats(FlatBufferBuilder builder,
      ulong Jumps = 0,
      ulong Digs = 0,
      ulong Hits = 0,
      ulong Distance = 0,
      ulong BestScore = 0,
      ulong BestDistance = 0) {
    // The six counters are added from BestDistance down to Jumps. Every value lands in the slot
    // named inside its Add method, so this order affects only the layout, not what a reader sees.
    builder.StartObject(6);
    PlayerStats.AddBestDistance(builder, BestDistance);
    PlayerStats.AddBestScore(builder, BestScore);
    PlayerStats.AddDistance(builder, Distance);
    PlayerStats.AddHits(builder, Hits);
    PlayerStats.AddDigs(builder, Digs);
    PlayerStats.AddJumps(builder, Jumps);
    return PlayerStats.EndPlayerStats(builder);
  }

  public static void StartPlayerStats(FlatBufferBuilder builder) { builder.StartObject(6); }
  public static void AddJumps(FlatBufferBuilder builder, ulong Jumps) { builder.AddUlong(0, Jumps, 0); }
  public static void AddDigs(FlatBufferBuilder builder, ulong Digs) { builder.AddUlong(1, Digs, 0); }
  public static void AddHits(FlatBufferBuilder builder, ulong Hits) { builder.AddUlong(2, Hits, 0); }
  public static void AddDistance(FlatBufferBuilder builder, ulong Distance) { builder.AddUlong(3, Distance, 0); }
  public static void AddBestScore(FlatBufferBuilder builder, ulong BestScore) { builder.AddUlong(4, BestScore, 0); }
  public static void AddBestDistance(FlatBufferBuilder builder, ulong BestDistance) { builder.AddUlong(5, BestDistance, 0); }
  public static Offset<PlayerStats> EndPlayerStats(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<PlayerStats>(o);
  }
};

/// This is a save game
public sealed class GameState : Table {
  public static GameState GetRootAsGameState(ByteBuffer _bb) { return GetRootAsGameState(_bb, new GameState()); }
  public static GameState GetRootAsGameState(ByteBuffer _bb, GameState obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public GameState __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// Currently selected level id
  public ulong CurrAmbience { get { int o = __offset(4); return o != 0 ? bb.GetUlong(o + bb_pos) : (ulong)0; } }
  /// <summary>
  /// The flag is stored as one byte, and any non-zero byte reads as true. False equals the default
  /// passed to AddBool, so a false flag is never written.
  /// </summary>
  public bool NoAds { get { int o = __offset(6); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }
  public Byte Tutorial { get { int o = __offset(8); return o != 0 ? bb.Get(o + bb_pos) : (byte)0; } }
  /// unlocked ambience ids
  public ulong GetAmbienceUnlocked(int j) { int o = __offset(10); return o != 0 ? bb.GetUlong(__vector(o) + j * 8) : (ulong)0; }
  public int AmbienceUnlockedLength { get { int o = __offset(10); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetAmbienceUnlockedBytes() { return __vector_as_arraysegment(10); }

  public static Offset<GameState> CreateGameState(FlatBufferBuilder builder,
      ulong CurrAmbience = 0,
      bool NoAds = false,
      Byte Tutorial = 0,
      VectorOffset ambienceUnlockedOffset = default(VectorOffset)) {
    // The 8-byte CurrAmbience goes first, then the 4-byte vector offset, then the two 1-byte
    // fields, which keeps padding small. The unlocked vector must be built before this point,
    // because nested vectors can't be started while an object is open.
    builder.StartObject(4);
    GameState.AddCurrAmbience(builder, CurrAmbience);
    GameState.AddAmbienceUnlocked(builder, ambienceUnlockedOffset);
    GameState.AddTutorial(builder, Tutorial);
    GameState.AddNoAds(builder, NoAds);
    return GameState.EndGameState(builder);
  }

  public static void StartGameState(FlatBufferBuilder builder) { builder.StartObject(4); }
  public static void AddCurrAmbience(FlatBufferBuilder builder, ulong CurrAmbience) { builder.AddUlong(0, CurrAmbience, 0); }
  public static void AddNoAds(FlatBufferBuilder builder, bool NoAds) { builder.AddBool(1, NoAds, false); }
  public static void AddTutorial(FlatBufferBuilder builder, Byte Tutorial) { builder.AddByte(2, Tutorial, 0); }
  public static void AddAmbienceUnlocked(FlatBufferBuilder builder, VectorOffset ambienceUnlockedOffset) { builder.AddOffset(3, ambienceUnlockedOffset.Value, 0); }
  /// <summary>
  /// Elements are pushed from last to first because the builder grows backwards, which leaves
  /// data[0] first in the finished vector. Size and alignment are both 8 to suit ulong values.
  /// </summary>
  public static VectorOffset CreateAmbienceUnlockedVector(FlatBufferBuilder builder, ulong[] data) { builder.StartVector(8, data.Length, 8); for (int i = data.Length - 1; i >= 0; i--) builder.AddUlong(data[i]); return builder.EndVector(); }
  public static void StartAmbienceUnlockedVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(8, numElems, 8); }
  public static Offset<GameState> EndGameState(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<GameState>(o);
  }
};

/// The root type for this schema. This is the entire game state:
/// * Ver - version when categories are added
/// * Stats - Player stats
/// * Collectables - a list of all collected entity ids
/// * State - State of game which ambience, stuff that are bought
public sealed class GameData : Table {
  public static GameData GetRootAsGameData(ByteBuffer _bb) { return GetRootAsGameData(_bb, new GameData()); }
  public static GameData GetRootAsGameData(ByteBuffer _bb, GameData obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public GameData __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public Byte Ver { get { int o = __offset(4); return o != 0 ? bb.Get(o + bb_pos) : (byte)0; } }
  /// <summary>
  /// Each read of Stats allocates a new PlayerStats wrapper, so a caller reading many fields can
  /// pass one object to GetStats instead. Null comes back when the table is absent.
  /// </summary>
  public PlayerStats Stats { get { return GetStats(new PlayerStats()); } }
  /// <summary>
  /// The field holds an offset relative to its own location, which __indirect turns into the child
  /// table's absolute position in the same buffer.
  /// </summary>
  public PlayerStats GetStats(PlayerStats obj) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }
  public ulong GetCollectables(int j) { int o = __offset(8); return o != 0 ? bb.GetUlong(__vector(o) + j * 8) : (ulong)0; }
  public int CollectablesLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetCollectablesBytes() { return __vector_as_arraysegment(8); }
  public GameState State { get { return GetState(new GameState()); } }
  public GameState GetState(GameState obj) { int o = __offset(10); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }

  /// <summary>
  /// StatsOffset, CollectablesOffset and StateOffset must come from tables and vectors already
  /// finished in this builder. A default offset of 0 equals the skip value, so that field is left
  /// out.
  /// </summary>
  public static Offset<GameData> CreateGameData(FlatBufferBuilder builder,
      Byte Ver = 0,
      Offset<PlayerStats> StatsOffset = default(Offset<PlayerStats>),
      VectorOffset CollectablesOffset = default(VectorOffset),
      Offset<GameState> StateOffset = default(Offset<GameState>)) {
    builder.StartObject(4);
    GameData.AddState(builder, StateOffset);
    GameData.AddCollectables(builder, CollectablesOffset);
    GameData.AddStats(builder, StatsOffset);
    GameData.AddVer(builder, Ver);
    return GameData.EndGameData(builder);
  }

  public static void StartGameData(FlatBufferBuilder builder) { builder.StartObject(4); }
  public static void AddVer(FlatBufferBuilder builder, Byte Ver) { builder.AddByte(0, Ver, 0); }
  public static void AddStats(FlatBufferBuilder builder, Offset<PlayerStats> StatsOffset) { builder.AddOffset(1, StatsOffset.Value, 0); }
  public static void AddCollectables(FlatBufferBuilder builder, VectorOffset CollectablesOffset) { builder.AddOffset(2, CollectablesOffset.Value, 0); }
  public static VectorOffset CreateCollectablesVector(FlatBufferBuilder builder, ulong[] data) { builder.StartVector(8, data.Length, 8); for (int i = data.Length - 1; i >= 0; i--) builder.AddUlong(data[i]); return builder.EndVector(); }
  public static void StartCollectablesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(8, numElems, 8); }
  public static void AddState(FlatBufferBuilder builder, Offset<GameState> StateOffset) { builder.AddOffset(3, StateOffset.Value, 0); }
  public static Offset<GameData> EndGameData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<GameData>(o);
  }
  /// <summary>
  /// Writes the root offset that GetRootAsGameData reads back, so this must be the last step before
  /// the buffer's bytes are taken.
  /// </summary>
  public static void FinishGameDataBuffer(FlatBufferBuilder builder, Offset<GameData> offset) { builder.Finish(offset.Value); }
};


}
