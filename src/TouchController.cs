/*
 * Detects horizontal pinch gestures in frames that have exactly two touches. GetTwoTouchObservable
 * measures the fingers' horizontal gap each frame and folds it through pinchGestureScanner. The
 * scanner sends true on OnPinchGesture when the gap shrinks by more than 50 pixels from its
 * baseline and false when the gap grows by more than 50. Detection only runs while the returned
 * stream is subscribed.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

[RequireComponent(typeof(ObservableUpdateTrigger))]
public class TouchController : MonoBehaviour
{
    const float kPinchGestureDetected = -1f;
    const float kPinchGestureReset = 0f;
    const float kPinchSensitivity = 50f;

    Subject<bool> _onPinchGesture = new Subject<bool>();

    public IObservable<bool> OnPinchGesture
    {
        get { return _onPinchGesture.AsObservable(); }
    }

    void Start()
    {
    }

    public IObservable<float> GetTwoTouchObservable()
    {
        return GetTouchStream()
            .Where( n => n == 2)
            .Select(_ => Input.touches)
            .Select(ts => pinchDistance(ts))
            .Scan(0f, (acc, currDist) => pinchGestureScanner(acc, currDist));
    }

    IObservable<int> GetTouchStream()
    {
        return GetComponent<ObservableUpdateTrigger>()
                .UpdateAsObservable()
                .Where(_ => Input.touches.Length > 0)
                .Select(_ => Input.touches.Length);
    }

    float pinchDistance(Touch[] ts)
    {
        // Reset at phase change
        if (ts[0].phase == TouchPhase.Canceled || ts[0].phase == TouchPhase.Ended ||
            ts[1].phase == TouchPhase.Canceled || ts[1].phase == TouchPhase.Ended) return kPinchGestureReset;

        // Only the horizontal gap counts, so fingers stacked vertically give 0, which the scanner
        // treats as a reset.
        return Mathf.Abs(ts[0].position.x - ts[1].position.x);
    }

    float pinchGestureScanner(float acc, float currDist)
    {
        // The accumulator is 0 with no baseline, positive while holding the baseline, or -1 after
        // a gesture until a zero gap resets it. Frames without exactly two touches never reach
        // Scan, so the state survives them.
        if (currDist > 0)
        {
            // New Distance
            if (acc > 0)
            {
                // Example: a baseline of 300 and a gap of 240 give 60, above 50, so true is sent;
                // a gap of 380 gives -80 and sends false.
                float gestureDist = acc - currDist;
                if (gestureDist > kPinchSensitivity)
                {
                    _onPinchGesture.OnNext(true);
                    acc = kPinchGestureDetected; // Reset
                }
                else if (gestureDist < -kPinchSensitivity)
                {
                    _onPinchGesture.OnNext(false);
                    acc = kPinchGestureDetected; // Reset
                }
            }
            else if (acc == kPinchGestureReset)
            {
                // Infancy
                acc = currDist;
            }
            return acc;
        }

        return kPinchGestureReset; // Reset
    }
}
