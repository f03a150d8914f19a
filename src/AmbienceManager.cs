/*
 * Loads the ambience table from a FlatBuffers file in streaming assets, builds the environment,
 * obstacle and rabbit prefabs for one ambience, and wires them to the player, the camera triggers
 * and the story bunny objects. Awake fills an id-keyed map and builds the chosen ambience.
 * SetupAmbience must run afterwards to connect the new objects. ChangeAmbience tears everything
 * down, rebuilds it and calls SetupAmbience itself. Listeners get OnAmbienceDestroy just before
 * the old objects go, and OnAmbienceSetup with the ambience id once wiring is done.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using FlatBuffers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

#endregion

public class AmbienceManager : MonoBehaviour
{
    private const int kDefault = 1;

    /// <summary>
    /// Read from Application.streamingAssetsPath by LoadAmbienceConfig.
    /// </summary>
    private const string kAmbienceConfigFile = "ambience.bin";

    private GameObject _environmentGO;
    private Environment _env;
    private Scrolling _envScrolling;
    private Digger _digger;

    private GameObject _obstaclesGO;
    private Scrolling _obstaclesScrolling;
    private Obstacles _obstacles;
    private ObjectGroupScrolling _obstaclesScrollingGroup;

    private GameObject _rabbitGO;
    private Rabbit _rabbit;

    private AmbienceConfig _ambienceConfig;

    private Ambience _defaultAmbience;

    private Ambience _userAmbience;
    /// <summary>
    /// Zero means no user choice, so LoadAmbience falls back to the default. Only read by
    /// LoadAmbience, which runs in Awake, so SetAmbienceId affects it only if called before that.
    /// </summary>
    private ulong _userAmbienceId;

    // serialized

    [SerializeField] private Player _player;

    [SerializeField] private CameraController _camCtrl;

    [SerializeField] private Transform _startTransform;

    [SerializeField] private ObservableTrigger2DTrigger _startTrigger;

    [SerializeField] private Transform _obstacleStartTransform;
    [SerializeField] private ObservableTrigger2DTrigger _obstacleEndTrigger;

    [SerializeField] private ObservableTrigger2DTrigger _endTrigger;

    [SerializeField] private ObservableTrigger2DTrigger _groundTrigger;

    [SerializeField] private SpriteRenderer _blinkSpriteRenderer;

    [SerializeField] private GameObject _hippeGO;

    [SerializeField] private GameObject _blackbeautyGO;

    private GameObject _activeStoryBunny;

    // events

    private readonly Dictionary<ulong, Ambience> _idAmbienceMap = new Dictionary<ulong, Ambience>();

    /// <summary>
    /// Emits the ambience Id at the end of SetupAmbience; CameraController uses it to subscribe to
    /// the newly built rabbit.
    /// </summary>
    private readonly Subject<ulong> _onAmbienceSetup = new Subject<ulong>();
    /// <summary>
    /// Emits before the old GameObjects are destroyed, so listeners can drop subscriptions on the
    /// outgoing rabbit while it still exists.
    /// </summary>
    private readonly Subject<bool> _onAmbienceDestroy = new Subject<bool>();

    // accessors
    public Environment Environment
    {
        get { return _env; }
        // Setters across these accessors discard any value. The getters return whatever the last
        // load built, so references cached before ChangeAmbience point at destroyed objects.
        set { }
    }

    public Rabbit Rabbit
    {
        get { return _rabbit; }
        set { }
    }


    public Scrolling EnvironmentScrolling
    {
        get { return _envScrolling; }
        set { }
    }

    public Scrolling ObstaclesScrolling
    {
        get { return _obstaclesScrolling; }
        set { }
    }

    public ObjectGroupScrolling ObstaclesScrollingGroup
    {
        get { return _obstaclesScrollingGroup; }
        set { }
    }

    public Digger Digger
    {
        get { return _digger; }
        set { }
    }

 
    public IObservable<ulong> OnAmbienceSetup
    {
        get { return _onAmbienceSetup.AsObservable(); }
        set { }
    }

    public IObservable<bool> OnAmbienceDestroy
    {
        get { return _onAmbienceDestroy.AsObservable(); }
        set { }
    }

    // Use this for initialization
    private void Awake()
    {
        // Order matters: LoadAmbience reads _idAmbienceMap and _defaultAmbience, which only
        // LoadAmbienceConfig fills.
        LoadAmbienceConfig();
        LoadAmbience();
    }

    private void Start()
    {
    }

    public void SetAmbienceId(ulong id)
    {
        _userAmbienceId = id;
    }

    private void LoadAmbienceConfig()
    {
        var path = Path.Combine(Application.streamingAssetsPath, kAmbienceConfigFile);
        var loadDb = new WWW(path);

        // Spins synchronously until WWW finishes, so the config is fully read before LoadAmbience
        // runs in the same Awake.
        while (!loadDb.isDone)
        {
        }

        // Parse the byte[] into an AmbienceConfig instance using the generated code.
        var bb = new ByteBuffer(loadDb.bytes);
        _ambienceConfig = AmbienceConfig.GetRootAsAmbienceConfig(bb);

        for (var i = 0; i < _ambienceConfig.AmbiencesLength; i++)
        {
            var amb = _ambienceConfig.GetAmbiences(i);
            // Dictionary.Add throws on a duplicate id, so ids in the file must be unique.
            _idAmbienceMap.Add(amb.Id, amb);
        }

        // The config's Default must be one of the listed ids, or the indexer throws
        // KeyNotFoundException.
        _defaultAmbience = _idAmbienceMap[_ambienceConfig.Default];
    }

    private void LoadAmbience()
    {
        Ambience amb = null;
        if (_userAmbienceId != 0)
        {
            // An unknown non-zero id throws here rather than falling back to the default.
            _userAmbience = _idAmbienceMap[_userAmbienceId];
        }

        // Example: id 0 leaves _userAmbience null, so the default is built and remembered as the
        // user ambience. A known id such as 3 builds that entry instead.
        if (_userAmbience == null)
        {
            amb = _defaultAmbience;
            _userAmbience = _defaultAmbience;
        }
        else
        {
            amb = _userAmbience;
        }

        LoadEnvironment(amb);
        LoadObstacles(amb);
        LoadRabbit(amb);
    }

    private void DestroyAmbience()
    {
        // Hides the outgoing ambience's story bunny before its objects are replaced.
        SetStoryBunnyActive(_userAmbience.Rabbit, false);

        _onAmbienceDestroy.OnNext(true);
        // DestroyImmediate removes the old objects at once, so the prefabs instantiated right
        // after in ChangeAmbience never coexist with them.
        DestroyImmediate(_environmentGO);
        DestroyImmediate(_obstaclesGO);
        DestroyImmediate(_rabbitGO);
    }

    public void ChangeAmbience(Ambience ambience)
    {
        if (_userAmbience == ambience)
            return;

        DestroyAmbience();

        _userAmbience = ambience;
        LoadEnvironment(ambience);
        LoadObstacles(ambience);
        LoadRabbit(ambience);
        // Unlike the Awake path, a change runs SetupAmbience itself, so OnAmbienceSetup fires for
        // the new ambience.
        SetupAmbience();
    }

    private void LoadEnvironment(Ambience ambience)
    {
        var envPrefab = Resources.Load(GameHelpers.GetEnvironmentPath(ambience));

        _environmentGO = Instantiate(envPrefab) as GameObject;
        // The environment prefab must carry Environment and Scrolling components; the digger comes
        // from Environment, not from a separate lookup.
        _env = _environmentGO.GetComponent<Environment>();
        _envScrolling = _environmentGO.GetComponent<Scrolling>();
        _digger = _env.Digger;
    }

    private void SetStoryBunnyActive(string rabbit, bool status)
    {
        // The blink sprite is re-enabled on every call; only "hippie" turns it off. Example:
        // "blackbeauty" toggles that object and keeps blinking; any other name only enables the
        // blink sprite.
        _blinkSpriteRenderer.enabled = true;

        if (rabbit == "hippie")
        {
            _hippeGO.SetActive(status);
            _blinkSpriteRenderer.enabled = false;
        }
        else if (rabbit == "blackbeauty")
        {
            _blackbeautyGO.SetActive(status);
        }
    }

    public void SetupAmbience()
    {
        SetStoryBunnyActive(_userAmbience.Rabbit, true);

        // Needs LoadEnvironment and LoadObstacles to have run, since _digger, _env and _obstacles
        // come from the instantiated prefabs.
        _digger.SetFollowTransform(_player.DigFollowTransform);
        _digger.setTriggers(_startTrigger, _endTrigger, _groundTrigger);

        _env.SetRange(_startTransform, _endTrigger);

        _obstacles.SetRange(_obstacleStartTransform, _obstacleEndTrigger);
        // Collectables listen to the player's collectable-hit stream.
        _obstacles.SetOnCollected(_player.OnHitCollectable);

        _onAmbienceSetup.OnNext(_userAmbience.Id);
    }

    private void LoadObstacles(Ambience ambience)
    {
        var obsPrefab = Resources.Load(GameHelpers.GetObstaclePath(ambience));

        _obstaclesGO = Instantiate(obsPrefab) as GameObject;
        _obstaclesScrolling = _obstaclesGO.GetComponent<Scrolling>();
        _obstacles = _obstaclesGO.GetComponent<Obstacles>();
        _obstaclesScrollingGroup = _obstaclesGO.GetComponent<ObjectGroupScrolling>();
    }

    private void LoadRabbit(Ambience ambience)
    {
        var rabbitPrefab = Resources.Load(GameHelpers.GetRabbitPath(ambience));

        _rabbitGO = Instantiate(rabbitPrefab) as GameObject;
        _rabbit = _rabbitGO.GetComponent<Rabbit>();

        // Parenting at local zero makes the rabbit follow the player's transform.
        _rabbitGO.transform.SetParent(_player.gameObject.transform);
        _rabbitGO.transform.localPosition = Vector3.zero;
    }

    // ambience api    

    public int AmbienceCount
    {
        get { return _ambienceConfig.AmbiencesLength; }
        set { }
    }

    public Ambience GetAmbience(int i)
    {
        // Valid indices run from 0 to AmbienceCount - 1.
        return _ambienceConfig.GetAmbiences(i);
    }

    public bool IsDefaultAmbience(ulong ambId)
    {
        return _defaultAmbience.Id == ambId;
    }
}
