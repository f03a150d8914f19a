/*
 * Moves items between a free list and a used list. Get and GetRandom move one item from free to
 * used, Add moves one back, and ReleaseAll returns every used item. Subjects announce each move,
 * with the release pair around a Get and the add pair around an Add. Init only appends to both
 * lists, and ForEach, ObjectAt and Count read whichever list PoolType selects.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UniRx;
using UniRx.Triggers;
using System;

public class GenericPool<T> : MonoBehaviour, IObjectPool<T>
{
    [SerializeField] private List<T> _freePool = new List<T>();
    [SerializeField]private List<T> _usedPool = new List<T>();

    private Subject<T> _willRelease = new Subject<T>();
    private Subject<T> _didRelease = new Subject<T>();
    private Subject<T> _willAdd = new Subject<T>();
    private Subject<T> _didAdd = new Subject<T>();

    public IObservable<T> GetDidAddObservable() { return _didAdd.AsObservable(); }
    public IObservable<T> GetWillAddObservable() { return _willAdd.AsObservable(); }
    public IObservable<T> GetDidReleaseObservable() { return _didRelease.AsObservable(); }
    public IObservable<T> GetWillReleaseObservable() { return _willRelease.AsObservable(); }

    public void Init(List<T> usedPool, List<T> freePool)
    {
        usedPool?.ForEach(x => _usedPool.Add(x));
        freePool?.ForEach(x => _freePool.Add(x));
    }

    public IObservable<T> GetObservable(ObjectPoolEventObservable eventType)
    {
        switch (eventType)
        {
            case ObjectPoolEventObservable.eWillRelease:
                return _willRelease.AsObservable();

            case ObjectPoolEventObservable.eDidRelease:
                return _didRelease.AsObservable();

            case ObjectPoolEventObservable.eWillAdd:
                return _willAdd.AsObservable();

            case ObjectPoolEventObservable.eDidAdd:
                return _didAdd.AsObservable();
        }

        // A value outside the four cases yields a stream that emits one default item and then
        // completes.
        return Observable.Return(default(T));
    }

    public T Get(int i)
    {
        // An index outside the free list throws from the list indexer before any event fires.
        T tmp = _freePool[i];
        _willRelease.OnNext(tmp);
        _freePool.Remove(tmp);
        _usedPool.Add(tmp);
        _didRelease.OnNext(tmp);
        return tmp;
    }

    public T Get()
    {
        if(_freePool.Count > 0)
        {
            return Get(0);
        }

        // An empty free list gives default(T), null for reference types, and raises no events.
        return default(T);
    }

    public T GetRandom()
    {
        if (_freePool.Count > 0)
        {
            var rnd = UnityEngine.Random.Range(0, _freePool.Count);
            return Get(rnd);
        }

        return default(T);
    }

    public void Add(T item)
    {
        // willAdd fires only for an item leaving the used list; an item that was never used is
        // still appended to free and raises only didAdd.
        if(_usedPool.Contains(item))
        {
            _willAdd.OnNext(item);
            _usedPool.Remove(item);            
        }
        _freePool.Add(item);
        _didAdd.OnNext(item);
    }

    public void ForEach(PoolType poolType, Action<T> action)
    {
        if(poolType == PoolType.eUsed)
        {
            // ToList iterates a copy, so the action may Get or Add items without breaking the
            // loop.
            _usedPool.ToList().ForEach(action);
        }
        else if(poolType == PoolType.eFree)
        {
            _freePool.ToList().ForEach(action);
        }
    }

    public T ObjectAt(PoolType poolType, int index)
    {
        T tmp = default(T);

        if (poolType == PoolType.eUsed)
        {
            tmp = _usedPool[index];
        }
        else if (poolType == PoolType.eFree)
        {
            tmp = _freePool[index];
        }

        return tmp;
    }

    public void ReleaseAll()
    {
        // The count is taken once, and each step returns whatever item is currently first in the
        // used list, because Add removes that item.
        Observable.Range(0, _usedPool.Count)
            .Subscribe(_ => 
            {                
                  Add(_usedPool[0]);
            });
    } 

    public int Count(PoolType poolType)
    {
        if (poolType == PoolType.eFree)
        {
            return _freePool.Count;
        }
        else if (poolType == PoolType.eUsed)
        {
            return _usedPool.Count;
        }

        return 0;
    }
}
