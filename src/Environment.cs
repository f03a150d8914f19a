/*
 * Exposes the environment prefab's digger and passes the scroll start transform and end trigger to
 * each layer's range limiter.
 */
#region

using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

#endregion

public class Environment : MonoBehaviour
{
    [SerializeField]
    private ObjectScrollingRangeLimiter[] _layerRangeLimiters;

    [SerializeField] private Digger _digger;

    // accessors

    public Digger Digger
    {
        get { return _digger; }
        set { }
    }


    public void SetRange(Transform start, ObservableTrigger2DTrigger endTrigger)
    {
        foreach (var limiter in _layerRangeLimiters)
        {
            limiter.SetRange(start, endTrigger);
        }
    }
}
