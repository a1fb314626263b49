// Stand-in for UnityEngine's runtime services: Time (60 frames a second), Screen (1334 x 750),
// Input (taps and keys the host injects), Debug, Application (save folder from the
// GAME_SAVE_DIR setting), QualitySettings, Resources, scenes, JsonUtility and WWW.EscapeURL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            // Each frame advances by a fixed 1/60 s scaled by timeScale; Unity measures the real
            // time since the previous frame.
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            unscaledTime += FrameStep;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = 0;
            time = 0;
            unscaledTime = 0;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here; Unity reports the actual display or window size.
        /// </summary>
        public static int width => 1334;
        public static int height => 750;
    }

    public static class Input
    {
        internal static bool pendingTap, tapThisFrame;
        internal static readonly HashSet<string> pendingKeys = new HashSet<string>();
        internal static readonly HashSet<string> keysThisFrame = new HashSet<string>();

        /// <summary>
        /// Only button 0 can report a press here; Unity reports the other mouse buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && tapThisFrame;

        public static bool GetKeyDown(string name) => keysThisFrame.Contains(name);

        internal static void BeginFrame()
        {
            tapThisFrame = pendingTap;
            pendingTap = false;
            keysThisFrame.Clear();
            keysThisFrame.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void EndFrame()
        {
            tapThisFrame = false;
            keysThisFrame.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => StandIn.Host.Print("[log] " + message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isEditor => false;

        /// <summary>
        /// The save folder: the GAME_SAVE_DIR setting, or a folder under the user's local data.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TurtleRunner");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// This stub only prints the URL; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => StandIn.Host.Print("[open url] " + url);
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public sealed class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored here, unlike Unity, which stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; protected set; }
        public bool isDone { get; protected set; }
        public bool allowSceneActivation { get; set; } = true;
        internal string scene;

        /// <summary>
        /// A scene load takes two frames to reach 0.9, then waits for allowSceneActivation and
        /// loads at the end of that frame.
        /// </summary>
        internal void Advance()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(0.9f, progress + 0.45f);
                return;
            }
            if (!allowSceneActivation) return;
            Engine.pendingAsync = null;
            Engine.LoadSceneNow(scene);
            progress = 1f;
            isDone = true;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        /// <summary>
        /// The request is done at once in this stub, whereas Unity finishes an async load on a
        /// later frame.
        /// </summary>
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            progress = 1f;
            isDone = true;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Text assets are read from Resources/&lt;path&gt;.bytes beside the program; everything else
        /// is what the host registered under the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                // Only .bytes files are found here; Unity also loads text assets from .txt, .json,
                // .csv, .xml and other text extensions.
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
                if (!File.Exists(file)) return null;
                return (T)(Object)new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
            }
            return Engine.resources.TryGetValue(path, out Object asset) ? asset as T : null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));
    }

    public sealed class WWW
    {
        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }

    /// <summary>
    /// JSON over the public fields of [Serializable] classes; malformed text throws
    /// ArgumentException, as Unity's does.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            return ToNode(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver() });
        }

        public static T FromJson<T>(string json)
        {
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (!(node is JsonObject obj)) throw new ArgumentException("JSON must represent an object type.");
            return (T)FromNode(obj, typeof(T));
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized) yield return f;
            }
        }

        static JsonNode ToNode(object v)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is string || t.IsPrimitive) return JsonValue.Create(v);
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt32(v));
            if (v is System.Collections.IList list)
            {
                JsonArray a = new JsonArray();
                foreach (object item in list) a.Add(ToNode(item));
                return a;
            }
            JsonObject o = new JsonObject();
            foreach (FieldInfo f in Fields(t)) o[f.Name] = ToNode(f.GetValue(v));
            return o;
        }

        static object FromNode(JsonNode node, Type t)
        {
            try
            {
                if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
                if (t == typeof(string) || t.IsPrimitive) return node.Deserialize(t);
                if (t.IsEnum) return Enum.ToObject(t, node.GetValue<int>());
                // Only arrays are rebuilt here. A List<T> field falls through to the object path
                // below, where AsObject on a JSON array ends in ArgumentException, while Unity's
                // JsonUtility fills such lists.
                if (t.IsArray)
                {
                    JsonArray a = node.AsArray();
                    Array arr = Array.CreateInstance(t.GetElementType(), a.Count);
                    for (int i = 0; i < a.Count; i++) arr.SetValue(FromNode(a[i], t.GetElementType()), i);
                    return arr;
                }
                object result = Activator.CreateInstance(t, true);
                JsonObject o = node.AsObject();
                foreach (FieldInfo f in Fields(t))
                {
                    if (o.TryGetPropertyValue(f.Name, out JsonNode value)) f.SetValue(result, FromNode(value, f.FieldType));
                }
                return result;
            }
            catch (Exception e) when (e is InvalidOperationException || e is JsonException || e is FormatException)
            {
                throw new ArgumentException("JSON value does not fit " + t.Name + ": " + e.Message);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The load happens at the end of the current frame, as in Unity.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            StandIn.Host.Print("[scene] load " + sceneName);
            Engine.pendingScene = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            StandIn.Host.Print("[scene] load async " + sceneName);
            AsyncOperation op = new AsyncOperation { scene = sceneName };
            Engine.pendingAsync = op;
            return op;
        }
    }
}
