// Stand-in for the Unity engine (UnityEngine): Application, Debug, PlayerPrefs, Resources, JSON, WWW, attributes; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Web;

namespace UnityEngine
{
    public static class Application
    {
        // Version of the loaded assembly named "Game".
        public static string version
        {
            get
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if (a.GetName().Name == "Game") return a.GetName().Version?.ToString(3) ?? "0.0.0";
                return "0.0.0";
            }
        }

        /// <summary>
        /// This is the program's base directory, where Unity gives the project's Assets folder or
        /// the player's data folder.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        /// <summary>
        /// This only raises Engine.IsQuitting, and the caller's loop must check it; Unity's player
        /// closes instead.
        /// </summary>
        public static void Quit() => Engine.IsQuitting = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    // Kept as JSON in FilePath: read at first use or when FilePath is set, written on every change.
    public static class PlayerPrefs
    {
        static string filePath = Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json");
        static Dictionary<string, object> values;

        // Stand-in only.
        public static string FilePath
        {
            get => filePath;
            set { filePath = value; values = Read(); }
        }

        static Dictionary<string, object> Values => values ??= Read();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(filePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        static Dictionary<string, object> Read()
        {
            var read = new Dictionary<string, object>();
            if (!File.Exists(filePath)) return read;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(filePath));
                foreach (var p in doc.RootElement.EnumerateObject())
                    read[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
            }
            catch (Exception e) { Console.Error.WriteLine($"PlayerPrefs: cannot read {filePath}: {e.Message}"); }
            return read;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    // Text files from <app directory>/Resources/<name>.txt.
    public static class Resources
    {
        public static Object Load(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
    }

    // On System.Text.Json with public fields; nulls are kept.
    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are written too and private [SerializeField] fields are skipped, the
        /// reverse of Unity's JsonUtility, which uses only serializable fields.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, options);
    }

    public class WWW
    {
        public static string EscapeURL(string s, Encoding e) => HttpUtility.UrlEncode(s, e);
        public static string UnEscapeURL(string s, Encoding e) => HttpUtility.UrlDecode(s, e);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
}

namespace UnityEngine.TestTools
{
    // Marks a test that runs over frames (an IEnumerator); the test runner drives it.
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : Attribute { }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}
