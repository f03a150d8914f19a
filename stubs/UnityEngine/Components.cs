// Stand-in for the Unity engine's built-in components and assets (UnityEngine, UnityEngine.UI):
// plain state, no rendering. Sizes come from the sprite or the scale; sounds are printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The active camera on an object tagged MainCamera.</summary>
        public static Camera main => Engine.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            var aspect = (float)Screen.width / Screen.height;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
    }

    public class AnimationClip : Object { public float length; }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }
    public class Animator : Behaviour { public RuntimeAnimatorController runtimeAnimatorController; }

    /// <summary>A sprite of a name and a size in pixels, 100 pixels to the unit.</summary>
    public class Sprite : Object
    {
        public Rect rect;
        public Sprite(string name, float width, float height) { this.name = name; rect = new Rect(0, 0, width, height); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        public Vector2 GetTextureOffset(string n) => _offsets.TryGetValue(n, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string n, Vector2 v) { _offsets[n] = v; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        protected virtual Vector3 Size => Vector3.one;
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(Size, transform.lossyScale));
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        protected override Vector3 Size => sprite == null ? Vector3.zero : new Vector3(sprite.rect.width / 100f, sprite.rect.height / 100f, 0);
    }

    public class MeshRenderer : Renderer { }
    public class Mesh : Object { public Bounds bounds = new Bounds(Vector3.zero, Vector3.one); }
    public class MeshFilter : Component { public Mesh mesh = new Mesh(); }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 Size => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Playing prints the clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public void Play() { Debug.Log($"[sound] {clip?.name}{(loop ? " (loop)" : "")}"); }
        public void PlayOneShot(AudioClip c, float v) { Debug.Log($"[sound] {c?.name}"); }
        public void Pause() { Debug.Log($"[sound] pause {clip?.name}"); }
        public void Stop() { }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour { }
    public class Graphic : UIBehaviour { public Color color = new Color(1, 1, 1, 1); }
    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : UIBehaviour { }
    public class ScrollRect : UIBehaviour { }
}
