/*
 * Pools Scrolling components and caches the Scrolling found on its own object in Awake.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using UniRx.Triggers;

public class ObjectScrollingPool : GenericPool<Scrolling>
{
    Scrolling _scrollingSrc;

    void Awake()
    {
        _scrollingSrc = GetComponent<Scrolling>();
    }

    void Start()
    {

    }
}
