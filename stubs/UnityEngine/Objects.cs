// Stand-in for the Unity engine's object model (UnityEngine): Object with its null semantics for
// destroyed objects, GameObject, components, MonoBehaviour and the transform hierarchy. The frame
// loop that sends the messages is Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        internal bool _destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object o) => (object)o == null || o._destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives only the name, unlike Unity, which follows the name with the object's type in
        /// parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>Builds a fresh copy of a prefab through the loading step.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        /// <summary>
        /// Only a Prefab can be copied here, and anything else throws NotSupportedException; Unity
        /// clones any object handed to it.
        /// </summary>
        public static Object Instantiate(Object original) =>
            original is Prefab p ? p.Build() : throw new NotSupportedException("only prefabs are instantiated: " + original);
        public static void DestroyImmediate(Object o) => Engine.Destroy(o);
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where the object is kept alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly List<IDisposable> _disposables = new List<IDisposable>();
        internal bool _activeSelf = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject") : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { _go = this };
            _components.Add(transform);
            if (inScene) Engine.Objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            var before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy) Engine.ActiveChanged(this, !before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds what [RequireComponent] asks for first; UI components get a RectTransform.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            if ((c is UI.UIBehaviour || c is Canvas) && !(transform is RectTransform)) transform = transform.ToRect();
            _components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        internal IEnumerable<MonoBehaviour> Scripts => _components.OfType<MonoBehaviour>().Where(m => m.enabled && !m._destroyed).ToList();
    }

    /// <summary>A prefab: a builder of a fresh hierarchy, registered by the host in Resources or
    /// handed to a serialized field.</summary>
    public class Prefab : GameObject
    {
        readonly Func<GameObject> _build;
        public Prefab(string name, Func<GameObject> build) : base(name, false) { _build = build; }
        internal GameObject Build()
        {
            GameObject go = null;
            Engine.Load(() => go = _build());
            go.name = name + "(Clone)";
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken, _started;
        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public override string name { get => _go.name; set => _go.name = value; }
        public T GetComponent<T>() => _go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awoken && gameObject.activeInHierarchy && this is MonoBehaviour m) Engine.Send(m, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        internal Transform ToRect()
        {
            var rt = new RectTransform { _go = _go, _localPosition = _localPosition, _localRotation = _localRotation, _localScale = _localScale, _parent = _parent, _children = _children };
            foreach (var c in _children) c._parent = rt;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = rt;
            _go._components[_go._components.IndexOf(this)] = rt;
            return rt;
        }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 position
        {
            // Scales the local offset by the parent's lossy scale before rotating it, which
            // matches Unity only while no rotated ancestor has non-uniform scale; Unity applies
            // each ancestor's full transform in turn.
            get => _parent == null ? _localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, _localPosition);
            set => _localPosition = _parent == null ? value : Unscale(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Unscale(Vector3 v, Vector3 s) => new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));

        public Transform parent { get => _parent; set => SetParent(value); }

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform p)
        {
            var wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            position = pos;
            rotation = rot;
            _localScale = p == null ? scale : Unscale(scale, p.lossyScale);
            if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !wasActive);
        }

        public int childCount => _children.Count;
        public Transform GetChild(int i) => _children[i];
        public void Translate(Vector3 v) { position = position + rotation * v; }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Plain independent fields here; in Unity, offsetMin, offsetMax and sizeDelta are linked
        /// views of one layout, so setting one changes the others.
        /// </summary>
        public Vector2 sizeDelta, offsetMin, offsetMax;
        /// <summary>
        /// Built from sizeDelta alone and centred as if the pivot were (0.5, 0.5); Unity also adds
        /// the parent's size between the anchors and uses the actual pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
