// Stand-in for the Unity engine (not Unity's code): the built-in components and assets that the
// scripts use. There is no renderer and no sound: drawing and playing are state that can be read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main { get { return Host.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }
        /// <summary>
        /// This handles orthographic cameras only and ignores the camera's rotation; Unity also
        /// handles perspective and rotated cameras.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) / PixelsPerUnit + c.x, (s.y - Screen.height / 2f) / PixelsPerUnit + c.y, s.z + c.z);
        }
    }

    public class Canvas : Behaviour { }

    public class Sprite : Object { }

    public class Shader : Object
    {
        static readonly string[] builtIn = { "Standard", "Sprites/Default", "UI/Default", "Unlit/Color" };
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Only these four names are found here; Unity finds any shader included in the build.
        /// </summary>
        public static Shader Find(string name) { return builtIn.Contains(name) ? new Shader { name = name } : null; }
        public static int PropertyToID(string name)
        {
            lock (ids) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader.name; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.floats) floats[kv.Key] = kv.Value; }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out var v) ? v : 0f; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
    }

    public class Renderer : Behaviour
    {
        bool instanced;
        public Material sharedMaterial;

        /// <summary>The first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        void Box(out Vector3 c, out Vector2 half)
        {
            Vector3 s = transform.lossyScale;
            c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
            half = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
        }
        internal bool Overlaps(BoxCollider2D o)
        {
            Box(out var a, out var ha);
            o.Box(out var b, out var hb);
            return Math.Abs(a.x - b.x) < ha.x + hb.x && Math.Abs(a.y - b.y) < ha.y + hb.y;
        }
        internal bool Contains(Vector3 p)
        {
            Box(out var c, out var h);
            return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 pending;
        public float maxAngularVelocity = 7f;
        public float angularDrag = 0.05f;
        public Vector3 angularVelocity;

        /// <summary>
        /// The mode is ignored here and the torque is added in world axes; Unity applies relative
        /// torque in the body's local axes.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { pending += torque; }

        // The engine's physics step: torque integrated over the frame, drag, and the spin cap.
        internal void Step(float dt)
        {
            angularVelocity = (angularVelocity + pending * dt) * Mathf.Clamp01(1f - angularDrag * dt);
            pending = Vector3.zero;
            float m = angularVelocity.magnitude;
            if (m > maxAngularVelocity) angularVelocity = angularVelocity * (maxAngularVelocity / m);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play() { playing = true; startedAt = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; }
        public bool isPlaying
        {
            get { return playing && clip && (loop || Time.realtimeSinceStartup - startedAt < clip.length); }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly HashSet<string> triggers = new HashSet<string>();

        /// <summary>
        /// Triggers are only recorded here and never consumed, as there is no state machine; Unity
        /// resets a trigger when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
    }

    public class Gradient { }

    public class ParticleSystem : Component
    {
        Gradient gradient;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        /// <summary>A handle: setting its colour sets the system's.</summary>
        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public Gradient color { get { return system.gradient; } set { system.gradient = value; } }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted here and true is returned; Unity returns false for a name that is
        /// not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
