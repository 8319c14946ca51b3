// Stand-in for the Unity engine (not Unity's code): the player loop that the engine runs and the
// small host side that the start and the tests drive: register scenes, run one frame of a given
// length, press and release the mouse, hold a key, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static bool loading, mouseHeld, mouseDown;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool pressPending, releasePending;
        static GameObject pressed;
        static int pendingScene = -1, frameCount;

        /// <summary>Forgets every object, timer and input, as a new launch has them.</summary>
        public static void Reset()
        {
            objects.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); scenes.Clear(); keys.Clear();
            touching = new HashSet<(Collider2D, Collider2D)>();
            loading = mouseHeld = mouseDown = pressPending = releasePending = false;
            pressed = null; pendingScene = -1; frameCount = 0;
            Time.Reset();
            Input.mousePosition = Vector3.zero;
            Screen.width = 1080; Screen.height = 1920;
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        public static void LoadScene(int index)
        {
            foreach (var g in objects.Where(o => o.transform.parentT == null).ToArray()) DestroyNow(g);
            Time.levelLoadTime = Time.time;
            loading = true;
            try { scenes[index](); } finally { loading = false; }
            foreach (var g in objects.Where(o => o.transform.parentT == null).ToArray()) Activate(g);
        }
        internal static void RequestScene(int index) { pendingScene = index; }

        public static void Press(Vector2 screenPoint) { Input.mousePosition = screenPoint; pressPending = true; }
        public static void Release() { releasePending = true; }
        public static void HoldKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

        public static void Quit()
        {
            foreach (var b in Live<MonoBehaviour>().ToArray()) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Runs one frame of dt unscaled seconds, in the engine's order.</summary>
        public static void Frame(float dt)
        {
            frameCount++;
            Time.Advance(dt);
            foreach (var b in Live<MonoBehaviour>().ToArray())
                if (!b.started && Alive(b)) { b.started = true; Send(b, "Start"); }
            // Unity steps physics in FixedUpdate at a fixed timestep, which can run several times
            // or not at all in one frame. This stub steps each live Rigidbody exactly once per
            // frame by Time.deltaTime and never sends FixedUpdate.
            foreach (var rb in Live<Rigidbody>().ToArray()) rb.Step(Time.deltaTime);
            Triggers();
            Mouse();
            foreach (var b in Live<MonoBehaviour>().ToArray())
                if (b.started && Alive(b)) Send(b, "Update");
            foreach (var i in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
            }
            Resume(false);
            Resume(true);
            for (var due = Due(); due.Length > 0; due = Due())
                foreach (var d in due) { doomed.Remove(d); DestroyNow(d.obj); }
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadScene(s); }
            mouseDown = false;
        }

        static (Object obj, float due)[] Due() { return doomed.Where(d => d.due <= Time.time).ToArray(); }
        static bool Alive(Behaviour b) { return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy; }

        internal static IEnumerable<T> Live<T>() where T : class
        {
            foreach (var g in objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                if (g is T tg) yield return tg;
                foreach (var c in g.components.ToArray())
                    if (c is T t && !c.destroyed) yield return t;
            }
        }

        static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var k in g.transform.kids.ToArray())
                foreach (var x in Subtree(k.gameObject)) yield return x;
        }

        // ---- lifecycle ----

        internal static void Changed(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && !was) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void Activate(GameObject g)
        {
            if (loading || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) Wake(c);
            foreach (var k in g.transform.kids.ToArray()) Activate(k.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !b.live && !c.destroyed && c.go.activeInHierarchy)
            {
                b.live = true;
                Send(b, "OnEnable");
            }
        }

        static void Deactivate(GameObject g)
        {
            foreach (var x in Subtree(g))
                foreach (var c in x.components.ToArray())
                {
                    if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable"); }
                    if (c is MonoBehaviour m) StopRoutines(m);
                }
        }

        internal static void Destroy(Object obj, float t) { doomed.Add((obj, t <= 0 ? float.MinValue : Time.time + t)); }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = Subtree(g).ToList();
                foreach (var x in all)
                    foreach (var c in x.components.ToArray())
                        if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable"); }
                foreach (var x in all)
                    foreach (var c in x.components.ToArray())
                        if (c.awoken) Send(c, "OnDestroy");
                if (g.transform.parentT != null) g.transform.parentT.kids.Remove(g.transform);
                foreach (var x in all)
                {
                    x.destroyed = true;
                    objects.Remove(x);
                    foreach (var c in x.components) End(c);
                }
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.go.components.Remove(c);
                End(c);
            }
            else o.destroyed = true;
        }

        static void End(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) StopRoutines(m);
        }

        // ---- messages ----

        internal static void Send(Component c, string message, object arg = null)
        {
            var m = Method(c.GetType(), message, arg == null ? 0 : 1);
            if (m != null) Run(() => m.Invoke(c, arg == null ? null : new[] { arg }));
        }

        static void SendAll(GameObject g, string message, object arg = null)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour && c.awoken && !c.destroyed) Send(c, message, arg);
        }

        static void Call(MonoBehaviour owner, string method)
        {
            var m = Method(owner.GetType(), method, 0);
            if (m == null) Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
            else Run(() => m.Invoke(owner, null));
        }

        static MethodInfo Method(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[key] = found;
        }

        // An exception in a script is logged and the frame goes on, as in the engine.
        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            Run(() => more = c.routine.MoveNext());
            if (!more || c.done) { c.done = true; routines.Remove(c); return; }
            object y = c.routine.Current;
            c.frame = frameCount;
            c.endOfFrame = y is WaitForEndOfFrame;
            // In Unity, yielding a Coroutine waits until that coroutine finishes. Here any yielded
            // value other than WaitForSeconds or WaitForEndOfFrame, a Coroutine included, resumes
            // on the next frame.
            c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) { routines.Remove(c); continue; }
                if (endOfFrame ? c.endOfFrame : !c.endOfFrame && c.frame < frameCount && Time.time >= c.resumeAt) Step(c);
            }
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (var c in routines) if (c.owner == (object)owner) c.done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) { invokes.Add((owner, method, Time.time + time)); }

        // ---- 2D triggers and the mouse ----

        static void Triggers()
        {
            // Unity sends 2D trigger messages only when one of the pair has a Rigidbody2D, and it
            // also sends OnTriggerStay2D every frame. This stub pairs any two enabled
            // BoxCollider2D on different objects, ignores Rigidbody2D and sends only Enter and
            // Exit.
            var cols = Live<BoxCollider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    BoxCollider2D a = cols[i], b = cols[j];
                    if (a.go != b.go && (a.isTrigger || b.isTrigger) && a.Overlaps(b))
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            var old = touching;
            touching = now;
            foreach (var p in old.Where(p => !now.Contains(p)).ToArray())
            {
                if (!p.Item1.go.destroyed) SendAll(p.Item1.go, "OnTriggerExit2D", p.Item2);
                if (!p.Item2.go.destroyed) SendAll(p.Item2.go, "OnTriggerExit2D", p.Item1);
            }
            foreach (var p in now.Where(p => !old.Contains(p)).ToArray())
            {
                SendAll(p.Item1.go, "OnTriggerEnter2D", p.Item2);
                SendAll(p.Item2.go, "OnTriggerEnter2D", p.Item1);
            }
        }

        /// <summary>
        /// Unity chooses the OnMouseDown target by a physics raycast and also sends OnMouseEnter,
        /// OnMouseOver, OnMouseExit, OnMouseDrag and OnMouseUpAsButton. This stub takes the live
        /// box containing the point with the lowest z and sends only OnMouseDown and OnMouseUp.
        /// </summary>
        static void Mouse()
        {
            // A release given before a press in the same frame ends the earlier hold first.
            if (releasePending)
            {
                releasePending = mouseHeld = false;
                if (pressed) SendAll(pressed, "OnMouseUp");
                pressed = null;
            }
            if (pressPending)
            {
                pressPending = false;
                mouseHeld = mouseDown = true;
                pressed = null;
                var cam = Camera.main;
                if (cam)
                {
                    Vector3 w = cam.ScreenToWorldPoint(Input.mousePosition);
                    // The collider under the point that is nearest the camera gets the press.
                    var hit = Live<BoxCollider2D>().Where(c => c.enabled && c.Contains(w)).OrderBy(c => c.transform.position.z).FirstOrDefault();
                    if (hit) { pressed = hit.go; SendAll(pressed, "OnMouseDown"); }
                }
            }
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            Activate(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<object, object> map)
        {
            var d = new GameObject(s.name, (Transform)Activator.CreateInstance(s.transform.GetType(), true));
            d.tag = s.tag;
            d.m_Active = s.m_Active;
            d.transform.lp = s.transform.lp; d.transform.ls = s.transform.ls; d.transform.le = s.transform.le;
            map[s] = d;
            map[s.transform] = d.transform;
            foreach (var c in s.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                d.Attach(n);
                map[c] = n;
            }
            foreach (var k in s.transform.kids)
            {
                var kid = CopyTree(k.gameObject, map);
                kid.transform.parentT = d.transform;
                d.transform.kids.Add(kid.transform);
            }
            return d;
        }

        // Copies what the engine serializes: public and [SerializeField] fields. References into the
        // copied hierarchy point at the copy; lists and serializable classes are copied anew.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // Unity fills a null field of a serializable class with a fresh instance when it
            // copies. Here null stays null in the clone.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            var type = v.GetType();
            if (v is IList list && type.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && type.Assembly != typeof(object).Assembly)
            {
                // Unity copies plain serializable classes by value, so two fields sharing one
                // instance end up with two separate copies. This map makes them share a single
                // copy instead.
                if (map.TryGetValue(v, out var done)) return done;
                var n = RuntimeHelpers.GetUninitializedObject(type);
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) n = ctor.Invoke(null);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
