// A plain stand-in for the Unity engine's objects, components and behaviours: only the members
// that the game's scripts, the example and the player loop call. It is not Unity.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        static bool Live(Object o) => o is not null && o.Alive;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => Live(a) || Live(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Live(o);

        /// <summary>
        /// Copies only the object's own components, not its children, which Unity clones too. Each
        /// component is a shallow MemberwiseClone, so lists stay shared with the original, whereas
        /// Unity copies serialized fields.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = new GameObject(source.name + "(Clone)");
            copy.transform.localPosition = position;
            var result = copy as T;
            foreach (var c in source.comps.Where(c => c is not Transform))
            {
                var clone = c.Clone(copy);
                copy.comps.Add(clone);
                if (ReferenceEquals(c, original)) { result = (T)(Object)clone; }
            }
            if (!Engine.loading) { copy.Changed(true); }
            return result;
        }

        /// <summary>
        /// Destroying a component here destroys its whole GameObject, whereas Unity removes only
        /// that component.
        /// </summary>
        public static void Destroy(Object o) => Engine.doomed.Add(o as GameObject ?? ((Component)o).gameObject);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool Alive => gameObject.Alive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Clone(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }

        // What the stand-in renderer shows of this component, or null.
        internal virtual string Show() => null;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { Owner = this, Steps = routine });

        internal void Enable(bool on)
        {
            if (on && !awoken) { awoken = true; Call("Awake"); }
            Call(on ? "OnEnable" : "OnDisable");
        }

        // Finds a message method by name, private ones and those of base classes too.
        internal void Call(string message)
        {
            for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (m != null) { m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null); return; }
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            comps.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && ParentActive;

        bool ParentActive => transform.parent == null || transform.parent.gameObject.activeInHierarchy;

        public void SetActive(bool value)
        {
            if (activeSelf == value) { return; }
            activeSelf = value;
            if (!Engine.loading && ParentActive) { Changed(value); }
        }

        // OnEnable or OnDisable (Awake the first time) for this object and its active children.
        internal void Changed(bool on)
        {
            foreach (var b in comps.OfType<MonoBehaviour>().ToArray()) { b.Enable(on); }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) { child.gameObject.Changed(on); }
            }
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            comps.Add(c);
            if (!Engine.loading && activeInHierarchy && c is MonoBehaviour b) { b.Enable(true); }
            return c;
        }

        /// <summary>
        /// A message that no behaviour handles does nothing here, whereas Unity's SendMessage logs
        /// an error by default.
        /// </summary>
        public void SendMessage(string message)
        {
            foreach (var b in comps.OfType<MonoBehaviour>().ToArray()) { b.Call(message); }
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // The parent's localScale is ignored here, whereas Unity scales the local position by
            // it.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Keeps the world position, as Unity's SetParent does by default.
        public void SetParent(Transform p)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = world;
        }

        internal override string Show() => localScale.Equals(new Vector3(1, 1, 1)) ? null : "scale " + localScale;
    }
}
