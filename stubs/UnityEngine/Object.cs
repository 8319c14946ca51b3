// Stand-in for the Unity engine (not Unity's code): objects, GameObjects, components,
// the transform hierarchy and MonoBehaviour's coroutines and invokes. Host.cs runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        static int s_Next;
        internal readonly int id = ++s_Next;
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        // The engine's null: a destroyed object equals null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null)) return Dead(b);
            if (ReferenceEquals(b, null)) return Dead(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Unity's ToString adds the type in brackets after the name, but this stub returns the
        /// bare name.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj, float t = 0f) { if (obj) Host.Destroy(obj, t); }
        public static T Instantiate<T>(T original) where T : Object { return Host.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Host.Clone(original, parent); }
        public static T FindObjectOfType<T>() where T : Object { return Host.Live<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Host.Live<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        /// <summary>
        /// In Unity, tag is a property, and setting a tag not defined in the project raises an
        /// error. This field takes any string, and both CompareTag methods only compare strings,
        /// where Unity logs an error for an undefined tag.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Transform()) { }
        internal GameObject(string name, Transform t)
        {
            this.name = name;
            transform = t;
            Attach(t);
            Host.objects.Add(this);
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && !destroyed && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Host.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            if (c is Transform t)
            {
                // A RectTransform takes the plain Transform's place, parent, children and values.
                var old = transform;
                t.Take(old);
                components[components.IndexOf(old)] = t;
                t.go = this;
                transform = t;
                old.destroyed = true;
                return c;
            }
            Attach(c);
            if (activeInHierarchy && !Host.loading) Host.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var kid in transform.kids)
            {
                var found = kid.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public bool CompareTag(string t) { return tag == t; }

        public static GameObject Find(string name)
        {
            return Host.Live<GameObject>().FirstOrDefault(g => g.name == name);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public bool CompareTag(string t) { return go.tag == t; }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool live;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!awoken || !go.activeInHierarchy) return;
                if (value) Host.Wake(this);
                else if (live) { live = false; Host.Send(this, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

        // Stops the running coroutine whose iterator is this very object; a fresh iterator stops nothing.
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Host.routines) if (c.owner == this && c.routine == routine) c.done = true;
        }
        public void StopAllCoroutines() { Host.StopRoutines(this); }
        public void Invoke(string methodName, float time) { Host.Invoke(this, methodName, time); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, endOfFrame;
        internal int frame;
        internal float resumeAt;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one, le;

        internal void Take(Transform old)
        {
            lp = old.lp; ls = old.ls; le = old.le; parentT = old.parentT;
            if (parentT != null) parentT.kids[parentT.kids.IndexOf(old)] = this;
            kids.AddRange(old.kids);
            foreach (var k in kids) k.parentT = this;
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
        /// <summary>
        /// Unity rotates in 3D, but this stub turns points only about z, and only the z part of
        /// each Euler angle counts.
        /// </summary>
        float Angle { get { return (parentT == null ? 0f : parentT.Angle) + le.z; } }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
        public Vector3 TransformPoint(Vector3 p) { return position + Turn(Vector3.Scale(lossyScale, p), Angle); }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 v = Turn(w - position, -Angle), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Translate(Vector3 translation) { position += Turn(translation, Angle); }
        public void Rotate(Vector3 eulers) { le += eulers; }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        /// <summary>
        /// With worldPositionStays, Unity also keeps the world rotation and scale, while this stub
        /// keeps only the world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            bool was = go.activeInHierarchy;
            if (parentT != null) parentT.kids.Remove(this);
            parentT = p;
            if (p != null) p.kids.Add(this);
            if (worldPositionStays) position = world;
            Host.Changed(go, was);
        }

        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public void SetSiblingIndex(int index)
        {
            // For a root object, Unity reorders it among the scene's roots, but this stub does
            // nothing.
            if (parentT == null) return;
            parentT.kids.Remove(this);
            parentT.kids.Insert(Math.Max(0, Math.Min(index, parentT.kids.Count)), this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.kids.FirstOrDefault(k => k.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This is a plain field with no link to the position. In Unity, setting anchoredPosition
        /// moves the RectTransform.
        /// </summary>
        public Vector2 anchoredPosition;
    }
}
