// Stand-in for Unity's engine assets and plain components (no rendering, audio output or physics):
// Sprite, Texture2D, AudioClip, AudioSource, Animation, AnimationClip, Animator, CanvasGroup,
// SpriteRenderer, Material, Shader, Collider2D, Camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
        public TextureWrapMode wrapMode;
        public float mipMapBias;
    }

    /// <summary>Raw RGBA32 bytes; nothing is drawn.</summary>
    public class Texture2D : Texture
    {
        [SerializeField] byte[] data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            data = new byte[Math.Max(0, width * height * 4)];
        }

        public int width { get; }
        public int height { get; }
        public byte[] GetRawTextureData() => (byte[])data.Clone();
        /// <summary>
        /// Bytes of any length are taken as they are here, while Unity rejects data too small for
        /// the texture's size and format.
        /// </summary>
        public void LoadRawTextureData(byte[] bytes) => data = (byte[])bytes.Clone();
        /// <summary>
        /// Nothing happens here; in Unity, Apply uploads the changed pixel data to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {

        /// <summary>A blank placeholder sprite.</summary>
        public static Sprite Create() => new Sprite { name = "Blank" };
    }

    public class AudioClip : Object
    {
        float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>
        /// The stream argument is ignored here, so every clip holds its whole sample buffer in
        /// memory.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip
            {
                name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                data = new float[lengthSamples * channels]
            };

        /// <summary>Copies interleaved samples starting at sample offsetSamples into data.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(this.data, start, data, 0, Math.Max(0, Math.Min(data.Length, this.data.Length - start)));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(data, 0, this.data, start, Math.Max(0, Math.Min(data.Length, this.data.Length - start)));
            return true;
        }
    }

    /// <summary>Plays nothing; isPlaying holds from Play until Stop, or until the clip length has passed in
    /// Time.time unless loop.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;
        float startTime;

        public bool isPlaying => playing && clip && (loop || Time.time - startTime < clip.length);

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;

        void OnEnable()
        {
            if (playOnAwake && clip)
                Play();
        }
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length;

        public AnimationEvent[] events
        {
            get => m_Events.ToArray();
            set => m_Events = value.ToList();
        }

        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
    }

    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; }
        public AnimationClip clip { get; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float length => clip.length;

        // Moves the time by dt*speed, sends the events passed (each once), and stops at either end.
        internal void Advance(float dt, GameObject go)
        {
            float prev = time, next = prev + dt * speed;
            bool fwd = speed >= 0, end = fwd ? next >= length : next <= 0;
            time = end ? (fwd ? length : 0) : next;
            var passed = clip.events.Where(e => fwd
                ? e.time >= prev && (e.time < next || (end && e.time <= length))
                : e.time <= prev && (e.time > next || (end && e.time >= 0)));
            foreach (var e in fwd ? passed.OrderBy(e => e.time) : passed.OrderByDescending(e => e.time))
                go.Send(e.functionName, null, e);
            if (end && enabled)
            {
                enabled = false;
                time = 0;
            }
        }
    }

    /// <summary>Legacy animation: plays clips by advancing their states each frame (EngineLoop) and sends
    /// their events by name to this GameObject.</summary>
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public bool playAutomatically = true;

        public AnimationClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public bool isPlaying => states.Values.Any(s => s.enabled);

        /// <summary>
        /// Only the clip assigned to clip can be found by name here, while Unity's indexer finds
        /// any clip added to the component.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                if (states.TryGetValue(name, out var s))
                    return s;
                var c = m_Clip && m_Clip.name == name ? m_Clip : null;
                return c ? states[name] = new AnimationState(name, c) : null;
            }
        }

        public bool Play() => m_Clip && Play(m_Clip.name);

        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null)
                return false;
            foreach (var o in states.Values)
                if (o != s)
                    o.enabled = false;
            s.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (var s in states.Values)
            {
                s.enabled = false;
                s.time = 0;
            }
        }

        internal void Advance(float dt)
        {
            foreach (var s in states.Values.Where(s => s.enabled).ToList())
                if (s.enabled)
                    s.Advance(dt, go);
        }

        void OnEnable()
        {
            if (playAutomatically && m_Clip && !isPlaying)
                Play();
        }
    }

    /// <summary>Records the triggers set, in order, in Triggers.</summary>
    public class Animator : Behaviour
    {
        public readonly List<string> Triggers = new List<string>();

        public void SetTrigger(string name) => Triggers.Add(name);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Renderer : Behaviour
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new Shader with that name, while Unity returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) => this.shader = shader;

        public Shader shader;
    }

    public class Collider2D : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The position comes back unchanged here, while Unity maps it through the camera's
        /// projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
