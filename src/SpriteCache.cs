/*
 * Sprite lookup for the whole process, reached through static methods on one surviving instance.
 * Collectable sprites come from an inspector array, by index or by sprite name. Other sprites are
 * loaded from Resources by path and kept in memory. Start builds both maps, so the static calls
 * need the instance's Awake and Start to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteCache : MonoBehaviour {
    /// <summary>
    /// CollectableCount returns this fixed value, not the length of the serialized array.
    /// </summary>
    private const int kCollectableLength = 7;

#region Exposed
    [SerializeField] private Sprite[] _collectables;
#endregion

    private Dictionary<string, Sprite> _collectableNamesMap;
    private Dictionary<string, Sprite> _cache;
    private static SpriteCache _instance = null;

    public SpriteCache() {
    }

    void Awake() {

        // Enforce singleton
        if(_instance == null) {
            _instance = this;
            DontDestroyOnLoad(this);
        } else {
            DestroyImmediate(this);
        }
    }

	void Start () {
        _cache = new Dictionary<string, Sprite>();

        // Build name map for collectables
        _collectableNamesMap = new Dictionary<string, Sprite>();
        for(var i = 0; i < _collectables.Length; i++) {
            _collectableNamesMap[_collectables[i].name] = _collectables[i];
        }
	}

    public static int CollectableCount() {
        return kCollectableLength;
    }
    
    public static Sprite GetCollectableSprite(int index) {
        return _instance._collectables[index];
    }

    public static Sprite GetCollectableSprite(string name) {
        // An unknown name throws KeyNotFoundException, because the indexer is used.
        return _instance._collectableNamesMap[name];
    }

    public static Sprite LoadPreview(string ambienceId) {
        string path = string.Format("Sprites/Previews/Environment/{0}", ambienceId);
        return LoadSprite(path);
    }

    public static Sprite LoadRabbitPreview(string rabbit) {
        string path = string.Format("Sprites/Previews/Rabbit/{0}", rabbit);
        return LoadSprite(path);
    }

    /// <summary>
    /// The first request for a path calls Resources.Load and stores the result, including null when
    /// nothing is found, so later calls with that path reuse it without loading again.
    /// </summary>
    public static Sprite LoadSprite(string name) {

        if(!_instance._cache.ContainsKey(name)) {
            _instance._cache.Add(name, Resources.Load<Sprite>(name));
        }

        return _instance._cache[name];
    }
}
