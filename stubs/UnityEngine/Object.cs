// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour and
// the inspector attributes): only the members the scripts call, written from how they use them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return id; }

        // A destroyed object compares equal to null, as Unity's does; its plain fields stay readable.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o == null); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && this == null; }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj) { Frames.Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { Frames.Destroy(obj, t); }

        internal virtual void DestroyNow() { destroyed = true; }

        public static T Instantiate<T>(T original) where T : Object { return Serialization.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Serialization.Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Serialization.Clone(original, null, true, position, rotation); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool asset;

        /// <summary>
        /// This is a plain field that accepts any string, while Unity throws when a script assigns
        /// a tag that is not defined in its tag settings.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Create(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
            Frames.objects.Add(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        // Prefabs (Frames.Prefab) are assets: active, but not in the scene.
        public bool activeInHierarchy { get { return ActiveChain && !Root.asset; } }
        internal bool ActiveChain { get { return active && (transform.parentT == null || transform.parentT.gameObject.ActiveChain); } }
        GameObject Root { get { return transform.parentT == null ? this : transform.parentT.gameObject.Root; } }

        public void SetActive(bool value)
        {
            // Only Awake is sent here, and only to scripts not yet awoken, while Unity also sends
            // OnEnable when an object becomes active and OnDisable when it goes inactive.
            active = value;
            if (activeInHierarchy) AwakeTree();
        }

        internal void SetActiveQuiet(bool value) { active = value; }

        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) mb.Awaken();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.AwakeTree();
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = Create(type);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Awaken();
            return c;
        }

        // Creates the component with its field initialisers and Unity's serializer defaults, without Awake.
        internal Component Create(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Serialization.InitFields(c, 0);
            if (c is MonoBehaviour mb) Frames.Add(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            GetComponentsInChildren(found);
            return found.Count > 0 ? found[0] : default(T);
        }

        // Self first, then children depth-first, active objects only.
        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            if (ActiveChain) Collect(results);
        }

        void Collect<T>(List<T> results)
        {
            foreach (Component c in components) if (c is T t) results.Add(t);
            foreach (Transform child in transform.children)
                if (child.gameObject.active) child.gameObject.Collect(results);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // A name is matched as one whole string here, so a name containing '/' finds nothing
            // nested, while Unity reads it as a path through the hierarchy.
            foreach (GameObject g in Frames.objects) if (g.name == name && g.activeInHierarchy && !g.destroyed) return g;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Frames.objects) if (g.tag == tag && g.activeInHierarchy && !g.destroyed) return g;
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) c.DestroyNow();
            if (transform.parentT != null) transform.parentT.children.Remove(transform);
            Frames.objects.Remove(this);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public bool CompareTag(string t) { return go.tag == t; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public void GetComponentsInChildren<T>(List<T> results) { go.GetComponentsInChildren(results); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            go.components.Remove(this);
            if (this is MonoBehaviour mb) Frames.Removed(mb);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it sends neither OnEnable nor OnDisable, while
        /// Unity's enabled property sends both.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Awaken()
        {
            awoken = true;
            Frames.Send(this, "Awake", null);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Frames.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Frames.StopCoroutines(this); }
        public void Invoke(string methodName, float time) { Frames.Invoke(this, methodName, time); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int frame;
        internal bool stopped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
}
