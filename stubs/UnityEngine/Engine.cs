// Plain stand-in for the Unity engine (UnityEngine.dll): not the engine, only what the client's
// scripts call. This file: Debug (printed to the console), Application, Time, Screen, Input
// (settable plain data), Random, Camera and Canvas (math only, nothing is drawn), renderers, meshes,
// materials, textures, sprites, fonts, audio (plain data, no sound), scenes (no scene content:
// the main camera is made when first asked for), the editor attributes, GUI and GL (draw nothing),
// Ping, and AndroidJavaClass/AndroidJavaObject (native calls are logged; a payment answers unpaid).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Debug.Write prints each line to the console under a lock, then hands it to
    /// Application.logMessageReceived: at once on the thread whose id matches
    /// EngineLoop.s_mainThreadId, otherwise queued until FlushThreadedLogs runs it on the main
    /// thread. The thread-static t_inHandler flag drops any line that a logMessageReceived handler
    /// logs itself, so a handler cannot call itself again. Time.Advance, Input.EndFrame,
    /// Debug.FlushThreadedLogs and SceneManager.ProcessPendingLoad are internal and are called from
    /// outside this file, once per frame. Camera turns screen points into world points, and
    /// RectTransformUtility uses Camera.ScreenToPlane for its rectangle tests.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    /// <summary>Log lines go to the console as "[Log] ...", "[Warning] ...", "[Error] ...", "[Exception] ...".</summary>
    public static class Debug
    {
        private static readonly object s_lock = new object();
        private static readonly Queue<Action> s_threaded = new Queue<Action>();
        [ThreadStatic] private static bool t_inHandler;

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        /// <summary>
        /// These overloads have empty bodies, while Unity draws the line in the editor's Scene
        /// view, so nothing appears here.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (stackTrace == null) stackTrace = type == LogType.Log ? string.Empty : new StackTrace(2, true).ToString();
            string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
            lock (s_lock)
            {
                Console.Out.WriteLine(prefix + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : string.Empty));
                Console.Out.Flush();
            }
            if (Thread.CurrentThread.ManagedThreadId == EngineLoop.s_mainThreadId) Raise(text, stackTrace, type);
            else lock (s_threaded) s_threaded.Enqueue(() => Raise(text, stackTrace, type));
        }

        private static void Raise(string text, string stackTrace, LogType type)
        {
            if (t_inHandler) return;
            t_inHandler = true;
            try { Application.RaiseLog(text, stackTrace, type); }
            finally { t_inHandler = false; }
        }

        /// <summary>Hands the lines logged on other threads to Application.logMessageReceived, on the main thread.</summary>
        internal static void FlushThreadedLogs()
        {
            while (true)
            {
                Action a;
                lock (s_threaded)
                {
                    if (s_threaded.Count == 0) return;
                    a = s_threaded.Dequeue();
                }
                a();
            }
        }
    }

    /// <summary>Paths: dataPath = $UNITY_DATA_PATH or &lt;program folder&gt;/Data; persistentDataPath = $UNITY_PERSISTENT_DATA_PATH or &lt;LocalApplicationData&gt;/SnakeClient.</summary>
    public static class Application
    {
        internal static volatile bool s_quitRequested;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h != null) h(condition, stackTrace, type);
        }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only WindowsPlayer, OSXPlayer or LinuxPlayer comes back, chosen from the host OS. Unity
        /// running on a device reports Android or IPhonePlayer, so code that branches on those
        /// values takes its desktop path here.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32NT: return RuntimePlatform.WindowsPlayer;
                    case PlatformID.MacOSX: return RuntimePlatform.OSXPlayer;
                    default: return RuntimePlatform.LinuxPlayer;
                }
            }
        }

        public static string dataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                var path = !string.IsNullOrEmpty(env) ? env : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
                return Path.GetFullPath(path).TrimEnd('/', '\\').Replace('\\', '/');
            }
        }

        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                var path = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SnakeClient");
                path = Path.GetFullPath(path).TrimEnd('/', '\\').Replace('\\', '/');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Asks EngineLoop.Run to stop after this frame.</summary>
        public static void Quit() { s_quitRequested = true; }

        /// <summary>
        /// The URL is only logged. Unity hands it to the system, which opens a browser or the app
        /// that handles the link.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Time
    {
        internal const float MaximumDeltaTime = 0.3333333f;
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = 0f;
            frameCount = 0;
        }
    }

    /// <summary>The screen's size in pixels, settable (1280 x 720 at start).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum KeyCode { None = 0, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// Input as plain data that a test or player sets: mousePosition, touches, the keys and mouse
    /// buttons pressed or released this frame (keysDown, mouseButtonsDown, mouseButtonsUp: cleared at
    /// the end of each frame) and the axes' values.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
        public static readonly HashSet<int> mouseButtonsUp = new HashSet<int>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseButtonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return mouseButtonsUp.Contains(button); }
        /// <summary>
        /// An axis missing from the axes dictionary gives 0 here, unlike Unity, which throws
        /// ArgumentException for an axis not set up in the Input Manager. Any stored value is
        /// reduced to its sign, so 0.4 gives 1.
        /// </summary>
        public static float GetAxisRaw(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? Math.Sign(v) : 0f; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseButtonsDown.Clear();
            mouseButtonsUp.Clear();
        }
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();

        /// <summary>max exclusive.</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
    }

    // ---------------------------------------------------------------- camera, canvas

    /// <summary>Projection math only (orthographic, or perspective with a 60 degree view); nothing is drawn.</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Fixed here, while Unity's Camera.fieldOfView can be set. No member of this stub changes
        /// the perspective angle.
        /// </summary>
        private const float FieldOfView = 60f;

        // Serialized, so a prefab's data sets them and Instantiate copies them.
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        /// <summary>
        /// This is read-only and always follows Screen, for example 1280 / 720 ≈ 1.78, or 1 when
        /// the height is 0. Unity also lets a script set the aspect.
        /// </summary>
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        /// <summary>The enabled camera tagged "MainCamera"; the scene's "Main Camera" (orthographic) is made when there is none.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.AllLiveGameObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.FindComponent(typeof(Camera)) as Camera;
                    if (cam != null && cam.enabled) return cam;
                }
                var main = new GameObject("Main Camera") { tag = "MainCamera" };
                main.transform.position = new Vector3(0f, 0f, -10f);
                var c = main.AddComponent<Camera>();
                c.orthographic = true;
                return c;
            }
        }

        private Vector2 HalfExtentsAt(float distance)
        {
            float h = orthographic ? orthographicSize : distance * (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = HalfExtentsAt(local.z);
            float nx = half.x == 0f ? 0f : local.x / half.x, ny = half.y == 0f ? 0f : local.y / half.y;
            return new Vector3((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var half = HalfExtentsAt(position.z);
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * half.x, (position.y / Screen.height * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>Where the ray through a screen point meets the plane (point, normal); false when parallel.</summary>
        internal bool ScreenToPlane(Vector2 screen, Vector3 planePoint, Vector3 normal, out Vector3 hit)
        {
            Vector3 origin, dir;
            if (orthographic)
            {
                origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
                dir = transform.rotation * Vector3.forward;
            }
            else
            {
                origin = transform.position;
                dir = (ScreenToWorldPoint(new Vector3(screen.x, screen.y, 1f)) - origin).normalized;
            }
            float denom = Vector3.Dot(dir, normal);
            if (Math.Abs(denom) < 1e-6f) { hit = origin; return false; }
            float t = Vector3.Dot(planePoint - origin, normal) / denom;
            hit = origin + dir * t;
            return true;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        private static Vector3 ScreenToRectPlane(RectTransform rect, Vector2 screenPoint, Camera cam, out bool ok)
        {
            ok = true;
            if (cam == null) return new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            Vector3 hit;
            ok = cam.ScreenToPlane(screenPoint, rect.position, rect.rotation * Vector3.forward, out hit);
            return hit;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            bool ok;
            worldPoint = ScreenToRectPlane(rect, screenPoint, cam, out ok);
            return ok;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            bool ok;
            var world = ScreenToRectPlane(rect, screenPoint, cam, out ok);
            localPoint = ok ? (Vector2)rect.InverseTransformPoint(world) : Vector2.zero;
            return ok;
        }
    }

    // ---------------------------------------------------------------- renderers, meshes, art

    public class Renderer : Component
    {
        private Material m_material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// Only one material is kept. The getter returns a one-element array, and the setter keeps
        /// just the first entry. An empty array stores null, so the next get makes a new
        /// "Default-Material". Unity keeps one material per submesh.
        /// </summary>
        public Material[] materials
        {
            get { return new[] { m_material ?? (m_material = new Material((Shader)null) { name = "Default-Material" }) }; }
            set { m_material = value.FirstOrDefault(); }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[0];
        public bool loop { get; set; }
        public float widthMultiplier { get; set; } = 1f;
        public int numPositions
        {
            get { return m_positions.Length; }
            set { Array.Resize(ref m_positions, Math.Max(0, value)); }
        }
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
    }

    public sealed class ParticleSystem : Component
    {
        private int m_maxParticles = 1000;
        private float m_shapeRadius = 1f;

        /// <summary>A view of the system's main settings, as the engine's module is.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public int maxParticles { get { return m_system.m_maxParticles; } set { m_system.m_maxParticles = value; } }
        }

        /// <summary>A view of the system's emitter shape.</summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem m_system;
            internal ShapeModule(ParticleSystem system) { m_system = system; }
            public float radius { get { return m_system.m_shapeRadius; } set { m_system.m_shapeRadius = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
    }

    /// <summary>Mesh data as plain lists.</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private int[] m_triangles = new int[0];
        private Vector2[] m_uv = new Vector2[0];
        private Color32[] m_colors = new Color32[0];

        public Bounds bounds { get; set; }
        public void Clear() { m_vertices = new Vector3[0]; m_triangles = new int[0]; m_uv = new Vector2[0]; m_colors = new Color32[0]; }
        public void SetVertices(List<Vector3> inVertices) { m_vertices = inVertices.ToArray(); }
        /// <summary>
        /// The submesh argument is ignored and the whole triangle list is replaced. Unity writes to
        /// the given submesh and by default recalculates bounds; here bounds changes only when it
        /// is set.
        /// </summary>
        public void SetTriangles(List<int> tris, int submesh) { m_triangles = tris.ToArray(); }
        /// <summary>
        /// The channel argument is ignored, so every channel writes the same single UV array. Unity
        /// keeps a separate array for each channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { m_uv = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) { m_colors = inColors.Select(c => (Color32)c).ToArray(); }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader carrying the given name. Unity returns null when no shader
        /// of that name exists, so a null check after Find never fires here.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>Properties kept as plain data.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        private Material() { }

        public Shader shader { get; private set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string n, Color value) { m_props[n] = value; }
        public Color GetColor(string n) { object v; return m_props.TryGetValue(n, out v) && v is Color ? (Color)v : Color.white; }
        public void SetFloat(string n, float value) { m_props[n] = value; }
        public void SetInt(string n, int value) { m_props[n] = (float)value; }
        /// <summary>
        /// Does nothing and always reports success. Unity activates the given pass for immediate GL
        /// drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public abstract class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A texture's size and encoded bytes; LoadImage reads the size of a PNG or JPEG.</summary>
    public sealed class Texture2D : Texture
    {
        private byte[] m_encoded;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        private Texture2D() : this(2, 2) { }

        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data == null || !ImageSize(data, out w, out h)) return false;
            width = w;
            height = h;
            m_encoded = (byte[])data.Clone();
            return true;
        }

        /// <summary>
        /// Returns a copy of the bytes given to LoadImage, unchanged, so a JPEG comes back as JPEG
        /// bytes, and an empty array comes back when nothing was loaded. Unity encodes the
        /// texture's pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return m_encoded != null ? (byte[])m_encoded.Clone() : new byte[0]; }
        public void Apply() { }

        private static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { rect = new Rect(0f, 0f, 2f, 2f); }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        internal static Sprite Create(Texture2D texture)
        {
            return new Sprite { texture = texture, rect = new Rect(0f, 0f, texture.width, texture.height), name = texture.name };
        }
    }

    public sealed class Font : Object { }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>A color gradient: keys blended linearly (white, opaque, when no key is set).</summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            var c = Blend(m_colorKeys, k => k.time, (a, b, t) => Color.Lerp(a.color, b.color, t), Color.white, time);
            c.a = Blend(m_alphaKeys, k => k.time, (a, b, t) => Mathf.Lerp(a.alpha, b.alpha, t), 1f, time);
            return c;
        }

        private static R Blend<K, R>(K[] keys, Func<K, float> at, Func<K, K, float, R> lerp, R none, float time)
        {
            if (keys == null || keys.Length == 0) return none;
            var sorted = keys.OrderBy(at).ToArray();
            if (time <= at(sorted[0])) return lerp(sorted[0], sorted[0], 0f);
            for (int i = 1; i < sorted.Length; i++)
            {
                if (time <= at(sorted[i]))
                {
                    float span = at(sorted[i]) - at(sorted[i - 1]);
                    return lerp(sorted[i - 1], sorted[i], span <= 0f ? 1f : (time - at(sorted[i - 1])) / span);
                }
            }
            var last = sorted[sorted.Length - 1];
            return lerp(last, last, 0f);
        }
    }

    // ---------------------------------------------------------------- audio (no sound)

    /// <summary>Its length (seconds) may be given in the asset file's JSON as "m_length".</summary>
    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_length = 0f;
        public float length { get { return m_length; } }
    }

    /// <summary>Plays nothing; a clip counts as playing for its length (always, when looping).</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool m_playing;
        private float m_startedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float time { get { return isPlaying ? Time.time - m_startedAt : 0f; } set { m_startedAt = Time.time - value; } }
        public bool isPlaying { get { return m_playing && clip != null && (loop || Time.time - m_startedAt < clip.length); } }

        public void Play() { m_playing = true; m_startedAt = Time.time; }
        public void Stop() { m_playing = false; }
    }

    public sealed class AudioListener : Behaviour { }

    // ---------------------------------------------------------------- GUI, GL (draw nothing)

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    // ---------------------------------------------------------------- ping

    /// <summary>A real ICMP echo, sent on a worker thread: time is the round trip in ms, -1 until done or on failure.</summary>
    public sealed class Ping
    {
        private volatile bool m_done;
        private int m_time = -1;

        public Ping(string address)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    using (var p = new System.Net.NetworkInformation.Ping())
                    {
                        var reply = p.Send(address, 2000);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) m_time = (int)reply.RoundtripTime;
                    }
                }
                catch (Exception) { m_time = -1; }
                m_done = true;
            });
        }

        public bool isDone { get { return m_done; } }
        public int time { get { return m_done ? m_time : -1; } }
    }

    // ---------------------------------------------------------------- attributes

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    /// <summary>AddComponent adds the required components first.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] m_Types;
        public RequireComponent(Type requiredComponent) { m_Types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Types = new[] { requiredComponent, requiredComponent2 }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    // ---------------------------------------------------------------- Android native calls

    /// <summary>
    /// Stands in for a Java object on the device: each call is logged through Debug.Log and answers
    /// a blank value (an AndroidJavaObject for that object type, "" for a string, else the default).
    /// There is no billing here: a call whose name speaks of paying is logged as unpaid.
    /// </summary>
    public class AndroidJavaObject
    {
        private readonly string m_className;

        protected AndroidJavaObject(string className, bool isClass) { m_className = className; }

        private static string Args(object[] args)
        {
            return "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString()).ToArray()) + ")";
        }

        private object Native(string member, object[] args, Type result)
        {
            var call = m_className + "." + member + Args(args);
            if (member.IndexOf("pay", StringComparison.OrdinalIgnoreCase) >= 0) Debug.Log("[AndroidJavaObject] " + call + ": no billing on this machine, unpaid");
            else Debug.Log("[AndroidJavaObject] " + call);
            if (result == typeof(void)) return null;
            if (result == typeof(AndroidJavaObject)) return new AndroidJavaObject(m_className + "." + member, false);
            if (result == typeof(string)) return string.Empty;
            return result.IsValueType ? Activator.CreateInstance(result) : null;
        }

        public void Call(string methodName, params object[] args) { Native(methodName, args, typeof(void)); }
        public T GetStatic<T>(string fieldName) { return (T)Native(fieldName, null, typeof(T)); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>A player's profile on a social platform; none is used here.</summary>
    public class UserProfile { }
}

namespace UnityEngine.Audio
{
    /// <summary>Groups are named by path ("Master", "Master/Ui"...) in the mixer asset's JSON "groups"; parameters are plain data.</summary>
    public sealed class AudioMixer : Object
    {
        [SerializeField] private string[] groups = new string[0];
        private readonly Dictionary<string, AudioMixerGroup> m_groups = new Dictionary<string, AudioMixerGroup>();
        private readonly Dictionary<string, float> m_params = new Dictionary<string, float>();

        /// <summary>The group at subPath and the groups under it.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var result = new List<AudioMixerGroup>();
            foreach (var path in groups)
            {
                if (!string.IsNullOrEmpty(subPath) && path != subPath && !path.StartsWith(subPath + "/")) continue;
                AudioMixerGroup g;
                if (!m_groups.TryGetValue(path, out g))
                {
                    g = new AudioMixerGroup(this) { name = path.Split('/').Last() };
                    m_groups[path] = g;
                }
                result.Add(g);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Any name is stored and true is always returned. Unity returns false for a parameter the
        /// mixer does not expose. GetFloat reports false only for names never set here.
        /// </summary>
        public bool SetFloat(string name, float value) { m_params[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_params.TryGetValue(name, out value); }
    }

    public sealed class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer) { audioMixer = mixer; }
        public AudioMixer audioMixer { get; private set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes have no content here: loading one (at the end of the frame) destroys the objects not kept by DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        private static string s_pending;

        /// <summary>
        /// Any name is accepted and only the last one asked for before the frame ends is loaded.
        /// Unity logs an error for a scene not added to the build settings.
        /// </summary>
        public static void LoadScene(string sceneName) { s_pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }

        internal static void ProcessPendingLoad()
        {
            if (s_pending == null) return;
            var name = s_pending;
            s_pending = null;
            EngineLoop.UnloadScene();
            Debug.Log("Scene loaded: " + name);
        }
    }
}
