/*
 * A pickup that decides on every enable whether to appear and which collectable sprite to show,
 * pulsing its scale while visible. SetOnCollected watches a collider stream and, when its own box
 * collider shows up there, shrinks to zero. It disables the collider as the shrink starts and
 * hides the sprite once it ends.
 */
#region

using System;
using UniRx;
using UnityEngine;

#endregion

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class Collectable : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;
    private BoxCollider2D _bc2d;
    private float kDefaultScale = 0.75f;

    private int _collectableIndex = -1;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _bc2d = GetComponent<BoxCollider2D>();
    }

    private void Start()
    {
    }

    public void SetOnCollected(IObservable<Collider2D> ob)
    {
        // Reacts only when the reported collider is this object's own BoxCollider2D.
        ob.Where(x => x == _bc2d)
            .Subscribe(_ =>
            {
                // Stops the pulse tween first so it does not fight the shrink.
                LeanTween.cancel(gameObject);
                LeanTween.scale(gameObject,
                        new Vector3(0.0f, 0.0f, 0.0f), 0.5f)
                    .setOnStart(() => { _bc2d.enabled = false; })
                    .setEaseOutElastic()
                    .setOnComplete(() => { _spriteRenderer.enabled = false; });
            });
    }

    private void OnEnable()
    {
        LeanTween.cancel(gameObject);

        // random chance of appearance
        var prob = UnityEngine.Random.Range(1, 10);

        if (prob <= 4)
        {
            // Resets the scale, since an earlier collection left it at zero.
            gameObject.transform.localScale = new Vector3(kDefaultScale,
                kDefaultScale, kDefaultScale);
            _spriteRenderer.enabled = true;
            _bc2d.enabled = true;

            // show collectable
            if (GlobalGameState.ShouldShowCollectables)
            {
                // show random collectable
                var ri = UnityEngine.Random.Range(1,
                    SpriteCache.CollectableCount() + 1);
                var sprite = SpriteCache.GetCollectableSprite(ri - 1);

                if (null != sprite)
                {
                    _spriteRenderer.sprite =
                        SpriteCache.GetCollectableSprite(ri - 1);
                    gameObject.name = _spriteRenderer.sprite.name;
                }
            }

            // Pulses between 0.75 and 0.5 until cancelled by collection or the next enable.
            LeanTween.scale(gameObject,
                    new Vector3(0.5f, 0.5f, 0.5f), 1.0f)
                .setLoopPingPong();
        }
        else
        {
            // Hidden and not collidable for this spawn.
            _spriteRenderer.enabled = false;
            _bc2d.enabled = false;
        }
    }
}
