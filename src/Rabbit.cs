/*
 * Pushes every collider that enters the hit trigger into one subject and exposes two filtered
 * views: obstacles and collectables, each using a GameHelpers classifier. Control and animation
 * components are fetched in Awake. The trigger subscription starts in Start and ends with this
 * GameObject through AddTo.
 */
#region

using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

#endregion

[RequireComponent(typeof(PlayerAnimation))]
public class Rabbit : MonoBehaviour
{
    [SerializeField]
    private ObservableTrigger2DTrigger _hitTrigger;

    private IPlayerControl _playerControl;
    private IPlayerAnimation _playerAnimation;

    private readonly Subject<Collider2D> _onHitObstacle =
        new Subject<Collider2D>();

    // accessors
    public ObservableTrigger2DTrigger HitTrigger
    {
        get { return _hitTrigger; }
        set { }
    }

    public IPlayerControl PlayerControl
    {
        get { return _playerControl; }
        set { }
    }

    public IPlayerAnimation PlayerAnimation
    {
        get { return _playerAnimation; }
        set { }
    }

    public IObservable<Collider2D> OnHitObstacle
    {
        get
        {
            // Each get builds a new filtered stream over the shared subject, so subscribers must
            // subscribe again after each access.
            return _onHitObstacle.AsObservable()
                .Where(GameHelpers.IsObstacle);
        }
        set { }
    }

    public IObservable<Collider2D> OnHitCollectable
    {
        get
        {
            return _onHitObstacle.AsObservable()
                .Where(GameHelpers.IsCollectable);
        }
        set { }
    }

    private void Awake()
    {
        _playerControl = GetComponent<IPlayerControl>();
        _playerAnimation = GetComponent<IPlayerAnimation>();
    }

    private void Start()
    {
        // Tied to this GameObject's lifetime, so destroying the rabbit ends forwarding.
        _hitTrigger.OnTriggerEnter2DAsObservable()
            .Subscribe(x => { _onHitObstacle.OnNext(x); })
            .AddTo(this);
    }

    private void Update()
    {
    }
}
