/*
 * Plays a one-shot tween of this object from a start position to an end position, then hides the
 * object and signals completion.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

public class Move : MonoBehaviour
{
    const float kMoveTime = 1.5f;

    [SerializeField] Vector3 _starPos;
    [SerializeField] Vector3 _endPos;
    Subject<bool> _moveComplete = new Subject<bool>();

    public IObservable<bool> OnMoveCompleted
    {
        get { return _moveComplete.AsObservable();  }
        set { }
    }

    public void Start()
    {
      
    }

    // return bool on Observable to indicate the completion of the move
    public IObservable<bool> Play(float time = kMoveTime)
    {
        gameObject.SetActive(true);
        gameObject.transform.position = _starPos; 
        // On completion the object is deactivated before true is sent. The returned stream is the
        // shared subject, so it also reports the completion of later plays.
        LeanTween.move(gameObject, _endPos, time)
            .setOnComplete(() => 
            {
                gameObject.SetActive(false);
                _moveComplete.OnNext(true);
            });

        return _moveComplete.AsObservable();
    }
}
