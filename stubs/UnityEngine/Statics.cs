// Plain stand-in for the Unity engine: Time, Input, Debug, Application, Screen, Resources, PlayerPrefs,
// Physics2D, LayerMask, Random, Gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    // realtimeSinceStartup is the host's real time (the sum of EngineHost.Step's steps), not the wall clock.
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    /// <summary>
    /// Only four key codes exist in this stub; Unity's enum has many more, and these four keep
    /// Unity's numbers.
    /// </summary>
    public enum KeyCode { Escape = 27, Space = 32, RightArrow = 275, LeftArrow = 276 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static bool mouse, mousePressed;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
        /// <summary>
        /// Only the left button (0) is tracked, so any other button always reads as not held,
        /// unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mousePressed; }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) pressed.Add(key);
            if (!down && held.Remove(key)) released.Add(key);
        }
        internal static void SetMouse(bool down, Vector3 position)
        {
            mousePosition = position;
            mousePressed |= down && !mouse;
            mouse = down;
        }
        internal static void EndFrame() { pressed.Clear(); released.Clear(); mousePressed = false; }
        internal static void Clear() { held.Clear(); EndFrame(); mouse = false; mousePosition = Vector3.zero; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log(Text(message)); }
        /// <summary>
        /// Unity records warnings and errors with a log type; here the level is only a text prefix
        /// on the host's log line.
        /// </summary>
        public static void LogWarning(object message) { EngineHost.Log("Warning: " + Text(message)); }
        public static void LogError(object message) { EngineHost.Log("Error: " + Text(message)); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public static class Application
    {
        public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
        public static AsyncOperation LoadLevelAsync(string name) { Engine.RequestLoad(name, false); return new AsyncOperation(); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { Engine.RequestLoad(name, true); return new AsyncOperation(); }
        // The last scene loaded non-additively.
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only logs the URL; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Log("OpenURL " + url); }
        /// <summary>
        /// Only logs the file name; Unity writes a screenshot file.
        /// </summary>
        public static void CaptureScreenshot(string filename) { EngineHost.Log("CaptureScreenshot " + filename); }
    }

    // A portrait phone screen.
    public static class Screen
    {
        /// <summary>
        /// Fixed sizes in this stub; Unity's follow the real window or device screen.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Resources
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // A host-registered prefab; else the data asset Resources/<path>.json beside the program; else, for Sprite
        // and AudioClip, a blank placeholder named after the path. Each asset is made once (until EngineHost.Reset;
        // a prefab until a single scene load).
        public static Object Load(string path, Type type)
        {
            if (!Engine.assets.TryGetValue(path, out var asset))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (Engine.prefabs.TryGetValue(path, out var build))
                {
                    bool outer = Engine.buildingPrefab;
                    Engine.buildingPrefab = true;
                    try { asset = build(); }
                    finally { Engine.buildingPrefab = outer; }
                }
                else if (File.Exists(file)) asset = LoadData(file, path);
                if (asset != null) Engine.assets[path] = asset;
            }
            if (asset != null) return type.IsInstanceOfType(asset) ? asset : null;
            if (type != typeof(Sprite) && type != typeof(AudioClip)) return null;
            var key = type.Name + ":" + path;
            if (!Engine.assets.TryGetValue(key, out asset))
            {
                asset = type == typeof(Sprite) ? new Sprite(new Rect(0, 0, 100, 100)) : new AudioClip(1);
                asset.name = path;
                Engine.assets[key] = asset;
            }
            return asset;
        }

        // {"$type": "ClassName", "field": value, ...}: the ScriptableObject made with its parameterless
        // constructor, then the named fields (public or [SerializeField]) filled by System.Text.Json.
        static Object LoadData(string file, string path)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var typeName = doc.RootElement.GetProperty("$type").GetString();
            Type type = null;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) type ??= a.GetType(typeName);
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                System.Reflection.FieldInfo f = null;
                for (var t = type; f == null; t = t.BaseType)
                    f = t.GetField(p.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                f.SetValue(asset, p.Value.Deserialize(f.FieldType, json));
            }
            return asset;
        }
    }

    // Kept in memory; read from <persistentDataPath>/PlayerPrefs.json on first use, written by Save.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var e in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                        prefs[e.Key] = e.Value[0] == "int" ? int.Parse(e.Value[1], CultureInfo.InvariantCulture)
                            : e.Value[0] == "float" ? float.Parse(e.Value[1], CultureInfo.InvariantCulture) : (object)e.Value[1];
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { Prefs.Remove(key); }
        public static void DeleteAll() { Prefs.Clear(); }
        public static void Save()
        {
            var data = new Dictionary<string, string[]>();
            foreach (var e in Prefs)
                data[e.Key] = new[] { e.Value is int ? "int" : e.Value is float ? "float" : "string", Convert.ToString(e.Value, CultureInfo.InvariantCulture) };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
        }
    }

    public static class Physics2D
    {
        // The project's layer collision matrix: ProjectSettings/IgnoreLayerCollision.txt beside the program, a pair
        // of layer names a line that do not collide ("*": every layer); every other pair collides.
        static string[][] ignored;

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            ignored ??= Array.ConvertAll(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "IgnoreLayerCollision.txt")),
                line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            bool Is(string name, int layer) { return name == "*" || LayerMask.NameToLayer(name) == layer; }
            return Array.Exists(ignored, p => p.Length == 2 && (Is(p[0], layer1) && Is(p[1], layer2) || Is(p[0], layer2) && Is(p[1], layer1)));
        }

        // The first enabled BoxCollider2D on an active object in the mask's layers whose box holds the point.
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (var go in Engine.All())
                if ((layerMask & (1 << go.layer)) != 0)
                    foreach (var c in go.components)
                        if (c is Collider2D col && col.OverlapPoint(point)) return col;
            return null;
        }
    }

    // Layer names from ProjectSettings/Layers.txt beside the program: line index = layer number.
    public struct LayerMask
    {
        static string[] names;
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        static string[] Names { get { return names ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt")); } }

        public static int NameToLayer(string layerName) { return Array.FindIndex(Names, n => n.Trim() == layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < Names.Length ? Names[layer].Trim() : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int layer = NameToLayer(n); if (layer >= 0) mask |= 1 << layer; }
            return mask;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        // max included, as in Unity.
        public static float Range(float min, float max) { return min + (max - min) * (random.Next(0x1000001) / (float)0x1000000); }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Both Gizmos calls draw nothing here; in Unity they draw in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
