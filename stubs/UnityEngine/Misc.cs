// Stand-in for the Unity engine (UnityEngine): Camera, Renderer, ParticleSystem, Texture2D, Shader, Material, WWW, AudioClip, AudioSource, ScriptableObject, UnityException, attributes.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Orthographic: centred on the object's position, orthographicSize = half the height in world units.
    public class Camera : Behaviour
    {
        /// <summary>
        /// The default here is 3.2, whereas a new Unity camera starts with an orthographic size of
        /// 5.
        /// </summary>
        public float orthographicSize = 3.2f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// This stub ignores tags and returns the first enabled camera on an active object, whereas
        /// Unity's Camera.main returns only an enabled camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine._objects)
                    if (!g._destroyed && g.activeInHierarchy)
                        foreach (Component c in g._comps)
                            if (c is Camera && ((Camera)c).enabled && !c._destroyed) return (Camera)c;
                return null;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (2 * v.x - 1) * orthographicSize * aspect, p.y + (2 * v.y - 1) * orthographicSize, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3(((w.x - p.x) / (orthographicSize * aspect) + 1) / 2, ((w.y - p.y) / orthographicSize + 1) / 2, w.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
    }

    // Art is not drawn: a renderer's bounds are one world unit scaled by the object's scale.
    public class Renderer : Behaviour
    {
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class ParticleSystem : Component
    {
        bool _paused;
        public bool isPaused { get { return _paused; } }
        public void Play() { _paused = false; }
        public void Stop() { _paused = false; }
        public void Pause() { _paused = true; }
        /// <summary>
        /// Does nothing in this stub, since no particles are simulated, whereas Unity's Clear
        /// removes all existing particles.
        /// </summary>
        public void Clear() { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; }

        /// <summary>
        /// This stub stores no pixels, so SetPixel and Apply have no effect, unlike Unity, which
        /// writes the colour into the texture.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Reads a PNG's width from its header; anything else gives the engine's 8x8 "bad image".
        public bool LoadImage(byte[] data)
        {
            bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            width = png ? BigEndian(data, 16) : 8;
            return png;
        }

        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new Shader with that name, even for an unknown name, whereas
        /// Unity returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { var s = new Shader(); s.name = name; return s; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    // A real HTTP GET (HttpClient's default handler, so http_proxy applies).
    public class WWW
    {
        static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task _task;
        byte[] _bytes = new byte[0];
        string _error;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            _task = Fetch();
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage r = await _http.GetAsync(url).ConfigureAwait(false))
                {
                    _bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { _error = e.Message; }
        }

        internal void Wait() { _task.Wait(); }

        public string error { get { Wait(); return _error; } }
        public byte[] bytes { get { Wait(); return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }
    }

    // Sounds are not heard: a clip is a name and a length in seconds.
    public class AudioClip : Object
    {
        readonly float _length;
        public AudioClip(string name, float length) { this.name = name; _length = length; }
        public float length { get { return _length; } }
    }

    // Playing lasts the clip's length in game time (for ever when looping).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        bool _playing;
        double _start;

        public bool isPlaying { get { return _playing && clip != null && (loop || Time._time - _start < clip.length); } }
        public void Play() { _playing = true; _start = Time._time; }
        public void Stop() { _playing = false; }
        /// <summary>
        /// Does nothing in this stub and leaves isPlaying unchanged, whereas Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This stub only constructs the object, whereas Unity's CreateInstance also calls the new
        /// object's Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
