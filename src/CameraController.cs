/*
 * Drives the game camera. It derives a hit-drag distance from the world x of the screen's right
 * edge, places the start and end triggers from that edge, and tweens the camera for hits,
 * jump/slide bobbing and menu zooms. On each OnAmbienceSetup it subscribes to the new rabbit's
 * action states and obstacle hits, collecting them in a CompositeDisposable that OnAmbienceDestroy
 * disposes. OnPlayerHit nudges the camera forward and pulls the stop-running trigger back.
 * ReverseHitDrag undoes both. ZoomIn and ZoomOut return observables that emit when the size tween
 * completes.
 */
#region

using System;
using UniRx;
using UnityEngine;

#endregion

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    private const float kStartTriggerDistance = 0.5f;
    private const float kEndTriggerDistance = 23f;

    private const float kMenuCameraSize = 7f;
    private const float kMenuCameraY = -1.0f;
    private const float kGameCameraSize = 9.6f;

    private Camera _cam;
    /// <summary>
    /// A quarter of the right edge's world x, set in Awake.
    /// </summary>
    private float _hitDragWorldAmount;
    /// <summary>
    /// A quarter of the camera's pixel width, e.g. 270 for 1080 pixels.
    /// </summary>
    private float _hitDragScreenAmount;
    private Transform _transform;

    private Vector3 _startPos;
    private Vector3 _playerStopRunningPos;

    [SerializeField]
    private GameObject _endTrigger;

    [SerializeField]
    private GameObject _startTrigger;

    [SerializeField]
    private GameObject _groundTrigger;

    [SerializeField]
    private GameObject _playerStopRunningTrigger;

    [SerializeField]
    private AmbienceManager _ambienceMgr;

    private CompositeDisposable _ambienceDisposable;

    /// <summary>
    /// Looked up through AmbienceManager on every use, so it follows the current rabbit after an
    /// ambience change.
    /// </summary>
    private IPlayerControl _playerControl
    {
        get { return _ambienceMgr.Rabbit.PlayerControl; }
        set { }
    }

    public GameObject EndTrigger
    {
        get { return _endTrigger; }
        set { }
    }

    public GameObject StartTrigger
    {
        get { return _startTrigger; }
        set { }
    }

    public GameObject GroundTrigger
    {
        get { return _groundTrigger; }
        set { }
    }

    public float HitDragWorldDistance
    {
        get { return _hitDragWorldAmount; }
        set { }
    }

    public float HitDragScreenDistance
    {
        get { return _hitDragScreenAmount; }
        set { }
    }

    private void Awake()
    {
        _cam = GetComponent<Camera>();

        var p = _cam.ScreenToWorldPoint(new Vector3(_cam.pixelRect.width,
            _cam.pixelRect.height, 0));

        // Example: right edge at world x 8 gives a drag amount of 2.
        _hitDragWorldAmount = p.x / 4.0f;
        _hitDragScreenAmount = _cam.pixelRect.width / 4.0f;
    }

    private void Start()
    {
        _transform = _cam.transform;
        // Original stop-running trigger position; ReverseHitDrag restores it and OnPlayerHit
        // reuses its y and z.
        _playerStopRunningPos = _playerStopRunningTrigger.transform.position;
        // Start position recorded once. OnPlayerHit's forward limit and ReverseHitDrag's target
        // both use it.
        _startPos = _transform.position;

        UpdateTriggerPositions();

        _ambienceMgr.OnAmbienceSetup
            .Subscribe(_ =>
            {
                // A fresh container per setup; the destroy handler disposes it, ending the
                // subscriptions on the rabbit being replaced.
                _ambienceDisposable = new CompositeDisposable();
                // Only jumping and sliding reach OnPlayerAction.
                _playerControl.OnActionStateChanged()
                    .Where(
                        st =>
                            st == PlayerActionState.kePlayerJumping ||
                            st == PlayerActionState.kePlayerSliding)
                    .Subscribe(OnPlayerAction)
                    .AddTo(_ambienceDisposable);

                _ambienceMgr.Rabbit.OnHitObstacle
                    .Subscribe(___ => { OnPlayerHit(); })
                    .AddTo(_ambienceDisposable);
            });

        _ambienceMgr.OnAmbienceDestroy
            .Subscribe(_ => { _ambienceDisposable.Dispose(); });
    }

    public void OnPlayerHit()
    {
        var pos = _transform.position;
        float newStart = pos.x;
        float amount = _hitDragWorldAmount / 3.0f;

        // Moves forward by a third of the drag only while within start + drag. Example: start 0,
        // drag 2: x 0 goes to about 0.67, then 1.33; past 2 the camera stays put.
        if (newStart <= _startPos.x + _hitDragWorldAmount)
        {
            newStart = pos.x + amount;
        }

        // The trigger moves back by the same amount on every hit, even when the camera does not
        // advance.
        _playerStopRunningTrigger.transform.position =
            new Vector3(_playerStopRunningTrigger.transform.position.x - amount,
                _playerStopRunningPos.y, _playerStopRunningPos.z);

        _transform.position = new Vector3(newStart, pos.y, pos.z);

        // shake anim
        LeanTween.value(newStart, newStart + 0.5f, 0.015f)
            .setOnUpdate((float x) =>
            {
                Camera.main.transform.position = new Vector3(x, 0, -10);
            })
            .setEaseSpring()
            .setLoopPingPong(3);
    }

    public IObservable<bool> ReverseHitDrag()
    {
        var onCompletion = new Subject<bool>();

        // Starts after 0.3 s and disables the triggers as it begins. On completion it restores the
        // trigger, emits true, and re-enables the triggers 0.2 s later.
        LeanTween.value(_transform.position.x, _startPos.x,
            GameConstants.time_killAlphaDelay)
            .setOnUpdate((float x) =>
            {
                _transform.position = new Vector3(x, 0, -10);
            })
            .setEaseInCirc()
            .setOnComplete(_ =>
            {
                _playerStopRunningTrigger.transform.position =
                    _playerStopRunningPos;
                onCompletion.OnNext(true);

                LeanTween.delayedCall(0.2f, () => { EnableTriggers(); });
            })
            .setOnStart(() => { DisableTriggers(); })
            .setDelay(0.3f);

        return onCompletion.AsObservable();
    }

    private void UpdateTriggerPositions()
    {
        var p = _cam.ScreenToWorldPoint(new Vector3(_cam.pixelRect.width,
            _cam.pixelRect.height, 0));

        // The end trigger sits left at -(edge + 23) and the start trigger at edge + 0.5. Example:
        // edge 8 gives -31 and 8.5. Only x is local; y and z are copied from world position.
        _endTrigger.transform.localPosition = new Vector3(
            -(p.x + kEndTriggerDistance),
            _endTrigger.transform.position.y, _endTrigger.transform.position.z);

        _startTrigger.transform.localPosition =
            new Vector3(p.x + kStartTriggerDistance, _startTrigger.transform.position.y,
                _startTrigger.transform.position.z);
    }

    public IObservable<bool> ZoomIn()
    {
        var onCompletion = new Subject<bool>();

        // Position and size tweens run in parallel with the same duration; only the size tween
        // signals completion.
        LeanTween.value(_transform.position.y, kMenuCameraY,
            GameConstants.time_killAlphaTime)
            .setOnUpdate((float y) =>
            {
                _transform.position = new Vector3(_transform.position.x, y,
                    _transform.position.z);
            })
            .setEaseOutCirc();

        LeanTween.value(_cam.orthographicSize, kMenuCameraSize,
            GameConstants.time_killAlphaTime)
            .setOnUpdate((float x) => { _cam.orthographicSize = x; })
            .setOnComplete(_ => { onCompletion.OnNext(true); })
            .setEaseOutCirc();

        return onCompletion.AsObservable();
    }

    public IObservable<bool> ZoomOut()
    {
        var onCompletion = new Subject<bool>();

        LeanTween.value(_transform.position.y, 0, 0.5f)
            .setOnUpdate((float y) =>
            {
                // Each update also snaps x back to the recorded start position.
                _transform.position = new Vector3(_startPos.x, y,
                    _transform.position.z);
            })
            .setEaseOutCirc();
        LeanTween.value(_cam.orthographicSize, kGameCameraSize, 0.5f)
            .setOnUpdate((float x) => { _cam.orthographicSize = x; })
            .setOnComplete(_ => { onCompletion.OnNext(true); })
            .setEaseOutCirc();

        return onCompletion.AsObservable();
    }

    private void OnPlayerAction(PlayerActionState st)
    {
        var time = 0.0f;
        var distance = 0.0f;
        var delay = 0.1f;

        // The bob spans the whole airtime, jump plus fly.
        time = _playerControl.GetJumpTime() + _playerControl.GetFlyTime();

        if (st == PlayerActionState.kePlayerJumping)
        {
            // Jumping moves the camera down and sliding moves it up, relative to the jump
            // distance.
            distance = -GameConstants.kJumpDistance * 1.5f;
        }
        else if (st == PlayerActionState.kePlayerSliding)
        {
            distance = GameConstants.kJumpDistance * 1.4f;
        }

        // moveY goes to y = distance and back, each leg taking half of the time left after the
        // delay. Example: time 1.1, delay 0.1 gives 0.5 s per leg.
        LeanTween.moveY(gameObject, distance, (time - delay) / 2)
            .setLoopPingPong(1)
            .setEaseInCubic()
            .setDelay(delay);
    }

    private void DisableTriggers()
    {
        _endTrigger.SetActive(false);
        _startTrigger.SetActive(false);
    }

    private void EnableTriggers()
    {
        _endTrigger.SetActive(true);
        _startTrigger.SetActive(true);
    }
}
