/*
 * Keeps the player's lifetime stats, collectable counts, unlocked ambiences, tutorial step, ad
 * flag and current ambience. Each change is written to PlayerPrefs as ints. Unless the last stats
 * update was marked local, everything is also packed into a FlatBuffers GameData and pushed on
 * OnCloudSave for a subscriber to store. LoadFromCloud reads such bytes back. It replaces local
 * values only when the cloud best score and total distance are both at least the local ones, and
 * then signals OnCloudDataLoaded. Load zeroes the stats and then reads them from PlayerPrefs.
 */
using UnityEngine;
using System;
using UniRx;
using System.Collections.Generic;

using bunnyrun;
using FlatBuffers;

public class PlayerGameData {
	const string kTutorialStep = "kTutorial";
	const string kTotalJumps = "kTotalJumps";
	const string kTotalDigs = "kTotalDigs";
	const string kTotalHits = "kTotalHits";
	const string kTotalDistance = "kTotalDistance";
	const string kBestScore = "kBestScore";
	const string kMaxDistance = "kMaxDistance";
	const string kCollectables = "Collectables";
	const string kUnlockAmbCount = "UnlockAmbienceCount";
	const string kUnlockAmb = "UnlockAmbience";
	const string kBlockAds = "BlockAds";
	const string kCurrentAmbience = "CurrentAmbience";

	/// <summary>
	/// Set by UpdatePlayerStats and reused by the later saves from other methods, so one local
	/// update also keeps those saves off the cloud.
	/// </summary>
	private bool _noCloudSave = false;

	private ulong _totalJumps = 0;
	public ulong TotalJumps { get{ return _totalJumps; } set {} }

	private ulong _totalDigs = 0;
	public ulong TotalDigs { get{ return _totalDigs; } set {} }
	
	public ulong TotalObstaclesClearedCount {
		get { return _totalJumps + _totalDigs; } set {}
	}
	
	private ulong _totalHits = 0;
	public ulong TotalHits { get { return _totalHits; } set{} }

	private ulong _totalDistance = 0;
	public ulong TotalDistance { get{ return _totalDistance; } set {} }

	private ulong _bestScore = 0;
	public ulong BestScore { get{ return _bestScore; } set {} }
	
	private ulong _maxDistance = 0;
	public ulong MaxDistance { get{ return _maxDistance; } set {}}

	private bool _blockAds = false;
	public bool BlockAds	{ get { return _blockAds; } set {} }
	
	private ulong _currentAmbienceId = 0;
	public ulong CurrentAmbienceId { get { return _currentAmbienceId; } set{} }

	private Subject<byte[]> _doCloudSave = new Subject<byte[]>();
	public IObservable<byte[]> OnCloudSave { get { return _doCloudSave.AsObservable(); } set {} }

	private Subject<bool> _cloudDataLoaded = new Subject<bool>();
	public IObservable<bool> OnCloudDataLoaded { get { return _cloudDataLoaded.AsObservable(); } set {} }
	
	private int _hasCompletedTutorial = 0;
	public int HasCompletedTutorial {
		get{ return _hasCompletedTutorial; }
		set {
			// Saved immediately, but only when the value actually changes.
			if(value != _hasCompletedTutorial) {
				_hasCompletedTutorial = value;
				PlayerPrefs.SetInt(kTutorialStep, _hasCompletedTutorial);
				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// Loops index this up to SpriteCache.CollectableCount(), which must stay at or below 8.
	/// </summary>
	private ulong[] _collectables = new ulong[8];
	private List<ulong> _ambienceUnlocked = new List<ulong>();

	public void Load() {
		_totalJumps = 0;
		_totalDigs = 0;
		_totalHits = 0;
		_totalDistance = 0;
		_bestScore = 0;
		_maxDistance = 0;
		_currentAmbienceId = 0;
		for(int i = 0; i < SpriteCache.CollectableCount(); i++) {
			_collectables[i] = 0;
		}

		LoadLocal();
	}

	void Start () {}

	public void SetCurrentAmbienceId(ulong ambienceId) {
		_currentAmbienceId = ambienceId;
		PlayerPrefs.SetInt(kCurrentAmbience, (int)_currentAmbienceId);
		PlayerPrefs.Save();
		TryCloudSave(_noCloudSave);
	}

	public void UpdatePlayerStats(GameStats stats, bool isLocal) {
		_totalJumps += stats.Jumps;
		_totalDigs += stats.Digs;
		_totalHits += stats.Hits;
		_noCloudSave = isLocal;

		// Distance is rounded before adding. For example, 152.6 adds 153 to the total and, if
		// above the old maximum, becomes the new maximum.
		ulong d = (ulong)Mathf.RoundToInt(stats.Distance);	
		_totalDistance += d;

		// Best score tracks obstacles cleared in one run, not distance.
		if(stats.ObstaclesClearedCount > _bestScore)	_bestScore = stats.ObstaclesClearedCount;
		if(stats.Distance > _maxDistance)							_maxDistance = d;

		PlayerPrefs.SetInt(kTotalJumps, (int)_totalJumps);
		PlayerPrefs.SetInt(kTotalDigs, (int)_totalDigs);
		PlayerPrefs.SetInt(kTotalHits, (int)_totalHits);
		PlayerPrefs.SetInt(kTotalDistance, (int)_totalDistance);
		PlayerPrefs.SetInt(kBestScore, (int)_bestScore);
		PlayerPrefs.SetInt(kMaxDistance, (int)_maxDistance);

		for(int i = 0; i < SpriteCache.CollectableCount(); i++) {
			// Each collectable is stored under its own key built from the index.
			string k = string.Format("{0},{1}", kCollectables, i);
			_collectables[i] += stats.GetCollectableCount(i);
			PlayerPrefs.SetInt(k, (int)_collectables[i]);
		}

		PlayerPrefs.Save();

		TryCloudSave(isLocal);
	}

	void TryCloudSave(bool isLocal) {
		if(!isLocal)
			DoCloudSave();
	}

	private void DoCloudSave() {
		FlatBufferBuilder fbb = new FlatBufferBuilder(1024);
		
		// Nested tables and vectors are built before the root table, as FlatBuffers requires.
		var stats = PlayerStats.CreatePlayerStats(fbb, TotalJumps, TotalDigs, TotalHits, TotalDistance, BestScore, MaxDistance);
		var fruits = GameData.CreateCollectablesVector(fbb, this._collectables);
		var unlocked = GameState.CreateAmbienceUnlockedVector(fbb, this._ambienceUnlocked.ToArray());
		var state = GameState.CreateGameState(fbb, _currentAmbienceId, _blockAds, (byte)_hasCompletedTutorial, unlocked);

		var gameDataOff = GameData.CreateGameData(fbb, 1, stats, fruits, state);

		GameData.FinishGameDataBuffer(fbb, gameDataOff);
		_doCloudSave.OnNext(fbb.SizedByteArray());
	}

	public void LoadFromCloud(byte[] data) {
		// A new saved game holds no bytes, and a failed read gives none.
		if(data == null || data.Length == 0) {
			return;
		}

		ByteBuffer bb = new ByteBuffer(data);
		GameData gd = GameData.GetRootAsGameData(bb);

		// For example, a local best of 40 against a cloud best of 35 keeps the local data and
		// sends no loaded signal.
		if(_bestScore > gd.Stats.BestScore || _totalDistance > gd.Stats.Distance) {
			return;
		}

		_totalDigs = gd.Stats.Digs;
		_totalJumps = gd.Stats.Jumps;
		_totalHits = gd.Stats.Hits;
		_totalDistance = gd.Stats.Distance;
		_bestScore = gd.Stats.BestScore;
		_maxDistance = gd.Stats.BestDistance;

		Debug.Log("### Loaded From Cloud");
		Debug.Log(string.Format("d: {0}\nj: {1}\nH: {2}", _totalDigs, _totalJumps, _totalHits));

		// Cloud counts overwrite by index, up to the cloud vector's length.
		for(int i = 0; i < gd.CollectablesLength; i++) {
			_collectables[i] = gd.GetCollectables(i);
		}

		_currentAmbienceId = gd.State.CurrAmbience;
		_blockAds = gd.State.NoAds;
		_hasCompletedTutorial = gd.State.Tutorial;

		// The unlock list is replaced entirely with the cloud list.
		_ambienceUnlocked.Clear();
		for(int i = 0; i < gd.State.AmbienceUnlockedLength; i++) {
			_ambienceUnlocked.Add(gd.State.GetAmbienceUnlocked(i));
		}

		_cloudDataLoaded.OnNext(true);
	}

	private ulong LoadInt(string key) {
		ulong r = 0;
		// A missing key reads as 0.
		if(PlayerPrefs.HasKey(key))
			r = (ulong)PlayerPrefs.GetInt(key);
		return r;
	}

	private string LoadString(string key) {
		string r = string.Empty;
		if(PlayerPrefs.HasKey(key))
			r = PlayerPrefs.GetString(key);
		return r;
	}

	public void LoadLocal() {
		_totalJumps = LoadInt(kTotalJumps);
		_totalDigs = LoadInt(kTotalDigs);
		_totalHits = LoadInt(kTotalHits);
		_totalDistance = LoadInt(kTotalDistance);
		_bestScore = LoadInt(kBestScore);
		_maxDistance = LoadInt(kMaxDistance);
		
		for(int i = 0; i < SpriteCache.CollectableCount(); i++) {
			string k = string.Format("{0},{1}", kCollectables, i);
			_collectables[i] = LoadInt(k);
		}
		_hasCompletedTutorial = (int)LoadInt(kTutorialStep);
		_blockAds = LoadInt(kBlockAds) == 1;
		_currentAmbienceId = LoadInt(kCurrentAmbience);
		_ambienceUnlocked.Clear();
		// Unlocks are stored as a count plus one key per index.
		var totalUnlocked = LoadInt(kUnlockAmbCount);

		for(int i = 0; i < (int)totalUnlocked; i++) {
			var key = string.Format("{0}_{1}", kUnlockAmb, i);
			_ambienceUnlocked.Add(LoadInt(key));
		}
	}

	public ulong GetCollectableCount(int i) {
		return _collectables[i];
	}
	
	public bool IsAmbienceUnlocked(ulong ambId) {
		return _ambienceUnlocked.Contains(ambId);
	}

	public void UnlockAmbience(Ambience amb) {
		// Appends on every call, even for an id already in the list.
		_ambienceUnlocked.Add(amb.Id);
		
		for(int i = 0; i < amb.ItemsToUnlockLength; i++) {
			UnlockReq req = amb.GetItemsToUnlock(i);
			// Pays for the unlock by subtracting each requirement's count from that fruit's total,
			// then saves that total.
			_collectables[(int)req.Fruit] -= req.Count;
			PlayerPrefs.SetInt(string.Format("{0},{1}", kCollectables, req.Fruit), (int)_collectables[(int)req.Fruit]);
		}

		PlayerPrefs.SetInt(kUnlockAmbCount, _ambienceUnlocked.Count);
		// The whole list and its count are rewritten, so the stored indices stay contiguous.
		for(int i = 0; i < _ambienceUnlocked.Count; i++) {
			PlayerPrefs.SetInt(string.Format("{0}_{1}", kUnlockAmb, i), (int)_ambienceUnlocked[i]);
		}

		PlayerPrefs.Save();

		TryCloudSave(_noCloudSave);
	}

	public void HandlePurchase(string id) {
		if(id == PurchaseManager.kRemoveAds) {
			_blockAds = true;
			PlayerPrefs.SetInt(kBlockAds, _blockAds ? 1 : 0);
		}

		// Other ids change nothing, but still save and may push a cloud save.
		PlayerPrefs.Save();

		TryCloudSave(_noCloudSave);
	}

	public void HandleRestore(string id) {
		// Sets the flag in memory only; nothing is written to PlayerPrefs or the cloud.
		if(id == PurchaseManager.kRemoveAds)
			_blockAds = true;
	}
}
