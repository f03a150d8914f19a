/*
 * Forwards the group's scroll changes to the Scrolling items held in the pool on the same object.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(ObjectScrollingPool))]
public class ObjectGroupScrolling : Scrolling
{
    ObjectScrollingPool _pool;

    public ObjectScrollingPool ObjectPool
    {
        get { return _pool; }
        set { }
    }

    void Awake()
    {
        // RequireComponent guarantees the pool exists, and fetching it in Awake lets Start use it.
        _pool = GetComponent<ObjectScrollingPool>();
    }

    void Start()
    {
        // Update all the used scrolls
        OnScrollStateChanged()
            .Do(s => _pool.ForEach(PoolType.eUsed, x => x.SetScrollState(s)))
            .Subscribe(_=>{});

        // Speed handlers ignore the emitted value and copy this group's current speed. State goes
        // only to used items, while speed and extents also reach free ones, so those are already
        // set when they are reused.
        OnScrollSpeedChanged()
            .Do(s => _pool.ForEach(PoolType.eUsed, x => x.SetScrollSpeed(GetScrollSpeed())))
            .Subscribe(_ => { });

        // and the free scrolls
        OnScrollSpeedChanged()
            .Do(s => _pool.ForEach(PoolType.eFree, x => x.SetScrollSpeed(GetScrollSpeed())))
            .Subscribe(_=>{});

        OnScrollExtentsChanged()
            .Do(s => _pool.ForEach(PoolType.eUsed, x => x.SetScrollExtents(s)))
            .Subscribe(_ => { });

        // and the free scrolls
        OnScrollExtentsChanged()
            .Do(s => _pool.ForEach(PoolType.eFree, x => x.SetScrollExtents(s)))
            .Subscribe(_ => { });       
    }
}
