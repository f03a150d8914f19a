/*
 * Fixes GenericPool's item type to GameObject, giving a non-generic component Unity can attach.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using UniRx.Triggers;

public class GameObjectPool : GenericPool<GameObject>
{
    
}
