// Engine stand-in (Unity): time, input, the application, logs, PlayerPrefs, resources, camera,
// sound and textures, as the game's scripts use them on a phone in portrait.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float unscaledTime => time;
        /// <summary>
        /// fixedTime follows time here; Unity's advances in fixed-timestep steps.
        /// </summary>
        public static float fixedTime => time;
        public static int frameCount { get; private set; }

        /// <summary>A negative step starts the clock again from zero.</summary>
        internal static void Advance(float dt)
        {
            if (dt < 0) { time = deltaTime = 0; frameCount = 0; return; }
            frameCount++;
            deltaTime = dt;
            time += dt;
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>Host side: the key reads as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);
        internal static void BeginFrame() { down.UnionWith(pressed); pressed.Clear(); }
        internal static void EndFrame() => down.Clear();
    }

    public enum SystemLanguage { English, Russian }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>The folder named by GAME_DATA_PATH, else ~/.merge-game.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".merge-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Here a LANG starting with "ru" gives Russian and anything else, unset included, gives
        /// English; Unity reports the device language.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English;
        public static bool isEditor => false;
        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        /// <summary>Quits at the end of the current frame (see Engine.Quit).</summary>
        public static void Quit() => Engine.RequestQuit();
        internal static void Log(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Log(text, type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);
        public static void LogException(Exception exception, Object context) => Write(exception, LogType.Exception);
    }

    public class UnityException : Exception { }

    /// <summary>Kept in playerprefs.json under Application.persistentDataPath, written by Save
    /// and when the application quits.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, JsonElement> Values => values ??= System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, JsonElement>();
        internal static void Reload() => values = null;

        static void Set(string key, object value) => Values[key] = JsonSerializer.SerializeToElement(value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        /// <summary>
        /// Either getter reads any JSON number: after SetInt("k", 3), GetFloat gives 3, where Unity
        /// returns the default for a key stored as the other type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size; Unity reports the device's screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; }
    }

    /// <summary>An orthographic camera looking along z; orthographicSize is half the screen's
    /// height in world units.</summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        /// <summary>
        /// Takes the first camera found, with no tag check; Unity's main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        float UnitsPerPixel => orthographicSize * 2 / Screen.height;
        /// <summary>
        /// Neither orthographic nor the camera's rotation is read. With orthographicSize 5 a pixel
        /// is 10 / 1920 world units, and the centre (540, 960) maps to the camera's x and y.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) / UnitsPerPixel, Screen.height / 2f + (p.y - c.y) / UnitsPerPixel, p.z - c.z);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always true here; Unity returns false when the point misses the rect's plane, and
            // with no camera reads the screen point as a world point.
            var world = (cam ?? Camera.main).ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Loads from the Resources folder beside the program; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Only an AudioClip from a .wav file loads; other types give null, unlike Unity.
            if (!loaded.TryGetValue(path, out var asset))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
                if (typeof(T) == typeof(AudioClip) && System.IO.File.Exists(file))
                    loaded[path] = asset = AudioClip.FromWav(Path.GetFileNameWithoutExtension(file), System.IO.File.ReadAllBytes(file));
            }
            return asset as T;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindAll<T>(true);
        /// <summary>
        /// Each call makes a new empty object named by the path; Unity returns the built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>Reads the length from a PCM WAV file's header.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
            int data = BitConverter.ToInt32(wav, 40);
            return new AudioClip { name = name, length = (float)data / (rate * channels * bits / 8) };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true;
        public float volume = 1;
        /// <summary>
        /// No sound is made: a 2-second clip started at time 10 reads as playing until 12.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length);
        public void Play() { startedAt = Time.time; playing = true; }
        /// <summary>
        /// Pause acts as Stop; Unity keeps the position for UnPause.
        /// </summary>
        public void Pause() => playing = false;
        public void Stop() => playing = false;
    }

    public sealed class Font : Object { }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour { public RenderMode renderMode; }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;

        /// <summary>True when an enabled CanvasGroup on t or above it passes the test.</summary>
        internal static bool Above(Transform t, Func<CanvasGroup, bool> test)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && test(g))) return true;
            return false;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public Vector4 border { get; private set; }
        /// <summary>
        /// pivot, pixelsPerUnit, extrude and meshType are ignored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default) =>
            new Sprite { texture = texture, textureRect = rect, border = border, name = texture.name };
    }

    public sealed class Texture2D : Object
    {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        /// <summary>Outside the texture the edge pixel is read, as with Clamp wrapping.</summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        /// <summary>Copies from the screen, which the stand-in leaves blank: opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, new Color(0, 0, 0, 1));
        }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                    foreach (var channel in new[] { pixels[y * width + x].r, pixels[y * width + x].g, pixels[y * width + x].b, pixels[y * width + x].a })
                        raw.WriteByte((byte)Mathf.Clamp((int)(channel * 255 + .5f), 0, 255));
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var b = new byte[4];
            BigEndian(b, 0, data.Length);
            png.Write(b);
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(b, 0, (int)~crc);
            png.Write(b);
        }
    }
}
