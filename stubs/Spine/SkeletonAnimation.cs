// Stand-in for Spine's SkeletonAnimation (a skeletal animation renderer): the animation's name,
// loop, time scale and the skeleton's alpha kept as plain state.
using UnityEngine;

namespace Spine
{
    public class Skeleton { public float A = 1f; }
}

public class SkeletonAnimation : MonoBehaviour
{
    public bool loop;
    public string AnimationName = "";
    public float timeScale = 1f;
    public Spine.Skeleton Skeleton = new Spine.Skeleton();
}
