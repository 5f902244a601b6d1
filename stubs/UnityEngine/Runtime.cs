// Stand-in for Unity's runtime services the game calls: Time, Input, Debug, Application, Screen,
// PlayerPrefs (kept in a file), Resources (over the Resources/ folder and its plain-text prefab
// format), layers and the physics casts, and the attributes and enums the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Each frame is this many seconds long.</summary>
        public const float FixedFrameTime = 0.02f;
        /// <summary>
        /// This is fixed at 0.02 seconds however much time passes. Unity measures each frame's real
        /// length, so speed here follows frame count, not the clock.
        /// </summary>
        public static float deltaTime { get { return FixedFrameTime; } }
        public static int frameCount { get; private set; }
        /// <summary>
        /// This is derived from frames, so after 100 frames it reads 2 seconds. Unity's value is
        /// wall-clock time that keeps running between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return frameCount * FixedFrameTime; } }
        internal static void Advance() { frameCount++; }
        internal static void Reset() { frameCount = 0; }
    }

    public enum KeyCode { A = 97, D = 100 }

    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        /// <summary>Presses a key for the coming frame (the start's arguments or a test).</summary>
        public static void PressKey(KeyCode key) { _down.Add(key); }
        /// <summary>
        /// A key reads as down from PressKey until the next Frame ends. Calls feed it rather than a
        /// keyboard as in Unity.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        internal static void EndFrame() { _down.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        public static void LogException(Exception e) { Console.WriteLine("[Exception] " + e); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        static string _persistentDataPath;

        public static bool runInBackground;
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>The save folder: UNITY_PERSISTENT_DATA_PATH when set, else a folder in the user's
        /// local application data. Tests set it to a folder of their own.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(_persistentDataPath))
                        _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TrafficRacer");
                }
                return _persistentDataPath;
            }
            // Unity's persistentDataPath is read-only. This setter exists only here, and it also
            // drops the cached PlayerPrefs so they are read again from the new folder.
            set { _persistentDataPath = value; PlayerPrefs.Reload(); }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static int width = 1920;
        public static int height = 1080;
        public static bool fullScreen;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        internal static void Reload() { _values = null; }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        /// <summary>
        /// Changes reach the file only through Save. Unity also writes preferences on application
        /// quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Values));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void ClearCache() { _cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>Loads Resources/&lt;path&gt;.*: a .prefab becomes a template GameObject, a text file a
        /// TextAsset, a sound a blank AudioClip; null when nothing is there.</summary>
        public static Object Load(string path)
        {
            if (_cache.TryGetValue(path, out var cached)) return cached;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, name + ".*").FirstOrDefault();
            if (file == null) return null;
            Object obj;
            switch (Path.GetExtension(file))
            {
                case ".prefab": obj = LoadPrefab(file, name); break;
                case ".wav": case ".ogg": obj = new AudioClip(); break;
                default: obj = new TextAsset(File.ReadAllText(file)); break;
            }
            obj.name = name;
            _cache[path] = obj;
            return obj;
        }

        /// <summary>One object a line: its slash path from the root, then pos=, rot=, scale=, layer=,
        /// tag=, inactive, and the components it carries as Type or Type:field=value:field=value.</summary>
        static GameObject LoadPrefab(string file, string name)
        {
            GameObject root = null;
            foreach (var raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string[] parts = tokens[0].Split('/');
                if (root == null) root = new GameObject(parts[0], true);
                Transform t = root.transform;
                for (int i = 1; i < parts.Length; i++)
                {
                    Transform next = t.Find(parts[i]);
                    if (next == null)
                    {
                        var go = new GameObject(parts[i], true);
                        go.transform.SetParent(t, false);
                        next = go.transform;
                    }
                    t = next;
                }
                foreach (var token in tokens.Skip(1)) Apply(t, token);
            }
            return root;
        }

        static void Apply(Transform t, string token)
        {
            int eq = token.IndexOf('=');
            string key = eq > 0 && token.IndexOf(':') < 0 ? token.Substring(0, eq) : null;
            string value = key != null ? token.Substring(eq + 1) : null;
            switch (key)
            {
                case "pos": t.localPosition = (Vector3)Convert(value, typeof(Vector3)); return;
                case "rot": t.localRotation = Quaternion.Euler((Vector3)Convert(value, typeof(Vector3))); return;
                case "scale": t.localScale = (Vector3)Convert(value, typeof(Vector3)); return;
                case "layer": t.gameObject.layer = int.Parse(value); return;
                case "tag": t.gameObject.tag = value; return;
            }
            if (token == "inactive") { t.gameObject._activeSelf = false; return; }
            string[] fields = token.Split(':');
            Component c = t.gameObject.AddComponent(FindType(fields[0]));
            foreach (var f in fields.Skip(1))
            {
                int i = f.IndexOf('=');
                string member = f.Substring(0, i), v = f.Substring(i + 1);
                var field = c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) { field.SetValue(c, Convert(v, field.FieldType)); continue; }
                var prop = c.GetType().GetProperty(member);
                prop.SetValue(c, Convert(v, prop.PropertyType));
            }
        }

        static object Convert(string v, Type type)
        {
            float[] n() { return v.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); }
            if (type == typeof(Vector3)) { var a = n(); return new Vector3(a[0], a[1], a[2]); }
            if (type == typeof(Color)) { var a = n(); return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f); }
            if (type.IsEnum) return Enum.Parse(type, v);
            if (type == typeof(string)) return v;
            return System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out var type)) return type;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                type = types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (type != null) break;
            }
            if (type == null) throw new InvalidOperationException("No component type " + name);
            _types[name] = type;
            return type;
        }
    }

    public struct LayerMask
    {
        static List<string> _names;

        /// <summary>Layer names in index order, read from ProjectSettings/TagManager.asset.</summary>
        static List<string> Names
        {
            get
            {
                if (_names == null)
                {
                    _names = new List<string>();
                    string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
                    foreach (var line in File.ReadAllLines(file))
                        if (line.TrimStart().StartsWith("-")) _names.Add(line.Trim().Substring(1).Trim());
                }
                return _names;
            }
        }

        public static int NameToLayer(string layerName) { return Names.IndexOf(layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> All = new List<Collider>();
        public bool enabled = true;
        public bool isTrigger;

        public Collider() { All.Add(this); }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return WorldBounds(transform, center, size); } }

        /// <summary>Axis-aligned world bounds of a local box, from its eight corners.</summary>
        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 w = t.TransformPoint(corner);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return Bounds.FromMinMax(min, max);
        }
    }

    /// <summary>
    /// The body is empty, so nothing is simulated: gravity and forces move nothing, unlike Unity's
    /// Rigidbody.
    /// </summary>
    public class Rigidbody : Component
    {
    }

    public static class Physics
    {
        /// <summary>The enabled colliders of active objects on the masked layers whose bounds meet
        /// the region a capsule from point1 to point2 sweeps along direction for maxDistance.</summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 step = direction.normalized * maxDistance;
            Vector3 min = Vector3.Min(Vector3.Min(point1, point2), Vector3.Min(point1 + step, point2 + step)) - Vector3.one * radius;
            Vector3 max = Vector3.Max(Vector3.Max(point1, point2), Vector3.Max(point1 + step, point2 + step)) + Vector3.one * radius;
            // Each collider's bounds are tested against a box around the whole sweep, so hits can
            // include colliders the real capsule would miss. Unity sweeps the exact shape and
            // fills point, normal and distance, which RaycastHit lacks here.
            Bounds swept = Bounds.FromMinMax(min, max);
            var hits = new List<RaycastHit>();
            Collider.All.RemoveAll(c => c._destroyed);
            foreach (var c in Collider.All)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (!swept.Intersects(b)) continue;
                hits.Add(new RaycastHit { collider = c });
            }
            return hits.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here. Unity's RangeAttribute keeps them as min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
