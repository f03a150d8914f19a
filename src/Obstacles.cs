/*
 * Gives the scroll range to the ObjectScrollingRangeLimiter on the same GameObject, and the
 * collect stream to every configured collectable.
 */
#region

using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

#endregion

public class Obstacles : MonoBehaviour
{
    [SerializeField] private Collectable[] _collectables;

    private ObjectScrollingRangeLimiter _rangeLimiter;

    private void Awake()
    {
        // Fetched in Awake, so SetRange only works once Awake has run.
        _rangeLimiter = gameObject.GetComponent<ObjectScrollingRangeLimiter>();
    }

    public void SetRange(Transform start, ObservableTrigger2DTrigger endTrigger)
    {
        _rangeLimiter.SetRange(start, endTrigger);
    }

    public void SetOnCollected(IObservable<Collider2D> ob)
    {
        foreach (var collectable in _collectables)
        {
            collectable.SetOnCollected(ob);
        }
    }
}
