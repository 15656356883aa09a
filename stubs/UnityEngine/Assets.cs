// Plain stand-in for the Unity engine (UnityEngine.dll): not the engine, only what the client's
// scripts call. This file: assets and the files they are read from.
//
// Data files (one simple scheme):
//   Application.dataPath         = $UNITY_DATA_PATH, else <folder of the program>/Data
//   Application.persistentDataPath = $UNITY_PERSISTENT_DATA_PATH, else <LocalApplicationData>/SnakeClient
//   Resources.Load("a/b")        reads <dataPath>/Resources/a/b.<any extension> (names matched without
//                                regard to case; ".meta" files ignored)
//   AssetBundle.LoadFromFile/Memory: a bundle is a zip archive whose entries are its assets, named by
//                                their asset path (e.g. "assets/audio/audioconfig.asset"); LoadAsset(name)
//                                matches the entry's path, its path without extension, or its file name.
//   PlayerPrefs                  <persistentDataPath>/PlayerPrefs.json
//
// What an asset file becomes, by the type asked for (or, untyped, by its extension):
//   TextAsset                    the file's bytes/text (.txt .bytes .xml .json .csv ...)
//   ScriptableObject subclass T  ScriptableObject.CreateInstance(T), its serialized fields read from
//                                the file's JSON (.asset or .json), as JsonUtility does
//   GameObject or a component    a blank placeholder prefab GameObject named after the path (.prefab);
//                                the file may be empty, or JSON that describes it:
//                                  {"ComponentType": {"field": value, "arrayField": 3},
//                                   "children": {"ChildName": { ...the same... }}}
//                                the components named are added with those field values (a number
//                                for an array or list of objects gives that many placeholders), and
//                                the children named are made (listed before the component; a child
//                                named after a field, "m_grid" -> "grid", anywhere below, fills it);
//                                "Transform": {"m_LocalPosition": {...}} places the object
//   other art (Sprite, Texture2D, Material, AudioClip, AudioMixer, Font, Shader...)
//                                a blank object named after the path; a JSON file fills its fields
//                                (e.g. an AudioMixer's "groups"); a .png gives its size
// A path that has no file gives null, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        private static readonly Dictionary<string, Type> s_kinds = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { ".txt", typeof(TextAsset) }, { ".bytes", typeof(TextAsset) }, { ".xml", typeof(TextAsset) },
            { ".json", typeof(TextAsset) }, { ".csv", typeof(TextAsset) }, { ".html", typeof(TextAsset) },
            { ".htm", typeof(TextAsset) }, { ".yaml", typeof(TextAsset) },
            { ".asset", typeof(ScriptableObject) },
            { ".prefab", typeof(GameObject) },
            { ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".jpeg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) },
            { ".mat", typeof(Material) }, { ".shader", typeof(Shader) },
            { ".mixer", typeof(Audio.AudioMixer) },
            { ".wav", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) },
            { ".ttf", typeof(Font) }, { ".otf", typeof(Font) },
        };

        private static Type Kind(string extension)
        {
            Type t;
            return s_kinds.TryGetValue(extension ?? string.Empty, out t) ? t : null;
        }

        /// <summary>Whether a file with this extension can be loaded as the requested type.</summary>
        public static bool Compatible(string extension, Type requested)
        {
            var kind = Kind(extension);
            if (kind == null || requested == typeof(Object)) return kind != null || requested != typeof(Object);
            if (requested == typeof(TextAsset)) return kind == typeof(TextAsset);
            if (typeof(ScriptableObject).IsAssignableFrom(requested)) return kind == typeof(ScriptableObject) || kind == typeof(TextAsset);
            if (requested == typeof(GameObject) || typeof(Component).IsAssignableFrom(requested)) return kind == typeof(GameObject);
            if (requested == typeof(Sprite)) return kind == typeof(Texture2D);
            return requested.IsAssignableFrom(kind);
        }

        /// <summary>Makes the asset named name from a file's bytes, as the requested type.</summary>
        public static Object Create(string name, string extension, byte[] bytes, Type requested)
        {
            var type = requested == typeof(Object) ? Kind(extension) : requested;
            // Loaded without a type, an .asset file gives null and a warning in this stub, unlike
            // Unity, whose Resources.Load and LoadAsset give the asset as the ScriptableObject
            // type it was saved as.
            if (type == null || type == typeof(ScriptableObject))
            {
                Debug.LogWarning("Cannot tell the type of asset " + name + extension + ": load it with its type");
                return null;
            }
            if (type == typeof(TextAsset)) return new TextAsset(bytes) { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                var json = Text(bytes);
                if (json.Trim().Length > 0) FieldSerializer.Populate(json, so);
                FieldSerializer.FillDefaults(so);
                return so;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = Placeholders.Prefab(name);
                var json = Text(bytes).Trim();
                if (json.StartsWith("{")) Placeholders.Build(go, JObject.Parse(json));
                return type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
            }
            if (type.IsAbstract) type = type == typeof(Texture) ? typeof(Texture2D) : null;
            if (type == null) return null;
            Object obj;
            if (type == typeof(Sprite))
            {
                var tex = new Texture2D(2, 2) { name = name };
                tex.LoadImage(bytes);
                obj = Sprite.Create(tex);
            }
            else
            {
                obj = (Object)Activator.CreateInstance(type, true);
                var tex = obj as Texture2D;
                if (tex != null) tex.LoadImage(bytes);
                else
                {
                    var json = Text(bytes).Trim();
                    if (json.StartsWith("{")) FieldSerializer.Populate(json, obj);
                }
            }
            obj.name = name;
            return obj;
        }

        private static string Text(byte[] bytes)
        {
            return bytes == null ? string.Empty : new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        }

        private static readonly Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>();

        internal static Type FindComponentType(string name)
        {
            lock (s_componentTypes)
            {
                Type found;
                if (s_componentTypes.TryGetValue(name, out found)) return found;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    found = types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name));
                    if (found != null) break;
                }
                s_componentTypes[name] = found;
                return found;
            }
        }

        /// <summary>Finds path's files under root, any extension, matching names without regard to case.</summary>
        public static List<string> FindFiles(string root, string path)
        {
            var result = new List<string>();
            var parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !Directory.Exists(root)) return result;
            var dir = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                var exact = Path.Combine(dir, parts[i]);
                if (Directory.Exists(exact)) { dir = exact; continue; }
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null) return result;
            }
            var last = parts[parts.Length - 1];
            foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                var file = Path.GetFileName(f);
                // A name given with its extension also matches here, unlike Unity's
                // Resources.Load, which takes the path without its extension and gives null when
                // one is given.
                if (string.Equals(Path.GetFileNameWithoutExtension(file), last, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file, last, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(f);
                }
            }
            return result;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        private static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = path.ToLowerInvariant() + "|" + systemTypeInstance.FullName;
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && cached != null) return cached;
            foreach (var file in AssetFiles.FindFiles(Root, path))
            {
                var ext = Path.GetExtension(file);
                if (!AssetFiles.Compatible(ext, systemTypeInstance)) continue;
                var obj = AssetFiles.Create(Path.GetFileNameWithoutExtension(path.Replace('\\', '/').Split('/').Last()), ext, File.ReadAllBytes(file), systemTypeInstance);
                if (obj == null) continue;
                s_cache[key] = obj;
                return obj;
            }
            return null;
        }


        /// <summary>
        /// Unloads nothing in this stub and only reports done on the next frame, unlike Unity,
        /// which frees the assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void ClearCache() { s_cache.Clear(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        private readonly int m_doneAfterFrame;

        /// <summary>Done on the frame after it was started, as the engine's loads report.</summary>
        public AsyncOperation() { m_doneAfterFrame = Time.frameCount; }

        internal virtual bool Done { get { return Time.frameCount > m_doneAfterFrame; } }
        public bool isDone { get { return Done; } }
        /// <summary>
        /// In this stub, progress is only 0 or 1, and it turns to 1 on the frame after the
        /// operation began; in Unity, progress rises between them while the work runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }


    }


    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly AssetBundle m_bundle;
        internal AssetBundleCreateRequest(AssetBundle bundle) { m_bundle = bundle; }
        public AssetBundle assetBundle { get { return m_bundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object[] m_assets;
        internal AssetBundleRequest(Object[] assets) { m_assets = assets; }
        public Object asset { get { return m_assets.Length > 0 ? m_assets[0] : null; } }
    }

    /// <summary>A bundle is a zip archive; each entry is one asset, named by its asset path.</summary>
    public class AssetBundle : Object
    {
        private Dictionary<string, byte[]> m_entries;
        private readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        private AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var b = LoadFromMemory(File.ReadAllBytes(path));
            if (b != null) b.name = Path.GetFileNameWithoutExtension(path);
            return b;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (var s = e.Open())
                        using (var m = new MemoryStream())
                        {
                            s.CopyTo(m);
                            entries[e.FullName.Replace('\\', '/')] = m.ToArray();
                        }
                    }
                }
                return new AssetBundle { m_entries = entries, name = "Memory" };
            }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException || e is NullReferenceException)
            {
                Debug.LogError("Failed to read data for the AssetBundle: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Both async loads read the whole bundle before the request returns in this stub, unlike
        /// Unity, which reads it in the background.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(LoadFromMemory(binary)); }

        private string FindEntry(string assetName)
        {
            if (m_entries == null || assetName == null) return null;
            var n = assetName.Replace('\\', '/');
            if (m_entries.ContainsKey(n)) return m_entries.Keys.First(k => string.Equals(k, n, StringComparison.OrdinalIgnoreCase));
            foreach (var k in m_entries.Keys)
            {
                var noExt = k.Substring(0, k.Length - Path.GetExtension(k).Length);
                if (string.Equals(noExt, n, StringComparison.OrdinalIgnoreCase)) return k;
            }
            foreach (var k in m_entries.Keys)
            {
                var file = Path.GetFileName(k);
                if (string.Equals(file, n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(file), n, StringComparison.OrdinalIgnoreCase)) return k;
            }
            return null;
        }

        private Object LoadEntry(string entry, Type type)
        {
            var key = entry + "|" + type.FullName;
            Object obj;
            if (m_loaded.TryGetValue(key, out obj) && obj != null) return obj;
            var ext = Path.GetExtension(entry);
            if (!AssetFiles.Compatible(ext, type)) return null;
            obj = AssetFiles.Create(Path.GetFileNameWithoutExtension(entry), ext, m_entries[entry], type);
            if (obj != null) m_loaded[key] = obj;
            return obj;
        }


        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            var entry = FindEntry(name);
            return entry == null ? null : LoadEntry(entry, type);
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        /// <summary>
        /// The asset is made before the request returns in this stub, unlike Unity, which loads it
        /// in the background and completes it later.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var a = LoadAsset(name, type);
            return new AssetBundleRequest(a == null ? new Object[0] : new[] { a });
        }

        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type)
        {
            if (m_entries == null) return new Object[0];
            return m_entries.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => LoadEntry(k, type)).Where(o => o != null).ToArray();
        }

        /// <summary>Frees the bundle; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var o in m_loaded.Values) EngineLoop.DestroyNow(o);
            }
            m_loaded.Clear();
            m_entries = null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? string.Empty)) { }
        internal TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }

        public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
        public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    /// <summary>Values kept in &lt;persistentDataPath&gt;/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, object> s_values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                var path = FilePath;
                if (File.Exists(path))
                {
                    try
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                        {
                            switch (p.Value.Type)
                            {
                                case JTokenType.Integer: s_values[p.Name] = p.Value.Value<int>(); break;
                                case JTokenType.Float: s_values[p.Name] = p.Value.Value<float>(); break;
                                default: s_values[p.Name] = p.Value.ToString(); break;
                            }
                        }
                    }
                    catch (JsonException e)
                    {
                        Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
                    }
                }
                return s_values;
            }
        }

        /// <summary>
        /// Each Set writes the whole file at once in this stub, unlike Unity, which keeps changes
        /// in memory until PlayerPrefs.Save or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            lock (s_lock)
            {
                Values[key] = value;
                Save();
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock)
            {
                object v;
                return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static void Save()
        {
            lock (s_lock)
            {
                if (s_values == null) return;
                var o = new JObject();
                foreach (var kv in s_values) o[kv.Key] = JToken.FromObject(kv.Value);
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, o.ToString());
            }
        }

        internal static void Reload() { lock (s_lock) s_values = null; }
    }

    /// <summary>JSON with the engine's field rules (public and [SerializeField] fields), read and written by Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var obj = JsonConvert.DeserializeObject(json, type, FieldSerializer.JsonSettings);
            FieldSerializer.FillDefaults(obj);
            return obj;
        }
    }
}
