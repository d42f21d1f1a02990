// Stand-in for Unity's Application, PlayerPrefs (kept in a file under persistentDataPath), scene
// loading (handed to the host's StandIn.SceneBuilder), Resources, TextAsset and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
    }

    public static partial class Application
    {
        /// <summary>Stand-in only: every URL the game opened.</summary>
        public static readonly List<string> openedUrls = new List<string>();
        static string dataPath_ = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
        public static string persistentDataPath { get { Directory.CreateDirectory(dataPath_); return dataPath_; } set { dataPath_ = value; PlayerPrefs.Reload(); } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.game";
        public static string loadedLevelName => SceneManagement.SceneManager.activeName;
        public static bool isPlaying => true;
        public static void OpenURL(string url) => openedUrls.Add(url);
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> V
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length == 2) values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                    }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        public static void Save() => File.WriteAllLines(FilePath, V.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        /// <summary>
        /// Every set writes the file at once, while Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string k, string v) { V[k] = v; Save(); }
        public static void SetInt(string k, int v) => Set(k, "i" + v);
        public static void SetFloat(string k, float v) => Set(k, "f" + v.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string k, string v) => Set(k, "s" + v);
        public static int GetInt(string k, int d = 0) => V.TryGetValue(k, out var v) && v.StartsWith("i") && int.TryParse(v.Substring(1), out var i) ? i : d;
        public static float GetFloat(string k, float d = 0) => V.TryGetValue(k, out var v) && v.StartsWith("f") ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : d;
        public static string GetString(string k, string d = "") => V.TryGetValue(k, out var v) && v.StartsWith("s") ? v.Substring(1) : d;
        public static bool HasKey(string k) => V.ContainsKey(k);
        public static void DeleteAll() { V.Clear(); Save(); }
    }

    public partial class TextAsset : Object
    {
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }

    public static partial class Resources
    {
        /// <summary>
        /// Stand-in only: the host's resource folder; Load reads "path.txt"/".json"/".xml" as a
        /// TextAsset and ".png"/".jpg" as a Texture2D or Sprite from it.
        /// </summary>
        public static string folder = "Resources";
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            var full = Path.Combine(folder, path);
            foreach (var ext in new[] { ".txt", ".json", ".xml", ".bytes" })
                if ((type == typeof(Object) || type == typeof(TextAsset)) && File.Exists(full + ext)) return new TextAsset(File.ReadAllText(full + ext)) { name = Path.GetFileName(path) };
            foreach (var ext in new[] { ".png", ".jpg" })
                if (File.Exists(full + ext))
                {
                    var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                    tex.LoadImage(File.ReadAllBytes(full + ext));
                    if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    return tex;
                }
            return null;
        }
    }

    public static partial class JsonUtility
    {
        // Like Unity's, it fills fields without calling a constructor that takes arguments.
        static readonly System.Text.Json.JsonSerializerOptions opts = new System.Text.Json.JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver { Modifiers = { ti => { if (ti.Kind == System.Text.Json.Serialization.Metadata.JsonTypeInfoKind.Object && ti.CreateObject == null && !ti.Type.IsValueType) ti.CreateObject = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ti.Type); } } }
        };
        /// <summary>
        /// Unlike Unity's JsonUtility, this reads and writes public properties too, skips private
        /// fields marked SerializeField, and needs no Serializable attribute on nested classes.
        /// </summary>
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, opts);
        public static string ToJson(object o) => System.Text.Json.JsonSerializer.Serialize(o, o.GetType(), opts);
        /// <summary>
        /// The pretty flag is ignored, so the output is never indented, unlike Unity's.
        /// </summary>
        public static string ToJson(object o, bool pretty) => ToJson(o);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public partial struct Scene
    {
        public string name { get; internal set; }
    }
    public static partial class SceneManager
    {
        internal static string activeName = "";
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void ClearListeners() => sceneLoaded = null;
        public static void LoadScene(string name) { Engine.pendingScene = name; }
        /// <summary>
        /// The mode is ignored, so an additive load still destroys every root object not marked to
        /// survive loads, unlike Unity, which keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) => LoadScene(name);
        public static AsyncOperation LoadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.pendingScene = name;
            Engine.pendingOps.Add(op);
            return op;
        }
        internal static void DoLoad(string name)
        {
            foreach (var g in Engine.AllObjects().Where(g => g.transform.parent == null && !g.dontDestroy)) Engine.DestroyNow(g);
            activeName = name;
            Time.levelLoadTime = Time.time;
            StandIn.SceneBuilder?.Invoke(name);
            sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        }
    }
}
