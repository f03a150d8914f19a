/*
 * Turns each release of mouse button 0 into its screen position and also routes that position to a
 * left-half or right-half stream.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

[RequireComponent(typeof(ObservableUpdateTrigger))]
public class PointerController : MonoBehaviour
{
    private Subject<Vector3> _rightHalfTapped = new Subject<Vector3>();
    private Subject<Vector3> _leftHalfTapped = new Subject<Vector3>();

    public IObservable<Vector3> OnScreenRightHalfTapped { get { return _rightHalfTapped.AsObservable();  } }
    public IObservable<Vector3> OnScreenLeftHalfTapped { get { return _leftHalfTapped.AsObservable(); } }

    public IObservable<Vector3> GetScreenAreaTapObservable()
    {
        return GetComponent<ObservableUpdateTrigger>()
                .UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonUp(0) == true)
                .Select(_ => Input.mousePosition)
                .Do(pos =>
                {
                    // The split only runs while the returned stream is subscribed, once per
                    // subscriber, and the halves use integer division. Example: on a
                    // 1081-pixel-wide screen the midpoint is 540, and an x of 540 counts as the
                    // right half.
                    if (Screen.width / 2 > pos.x)
                    {
                        _leftHalfTapped.OnNext(pos);
                    }
                    else
                    {
                        _rightHalfTapped.OnNext(pos);
                    }
                });
    }
}
