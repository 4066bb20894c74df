// Stand-in for the Unity engine's platform services: Time, Screen, Input, Application,
// PlayerPrefs (kept in a file), Resources (files in Resources/ beside the program), WWW (real
// HTTP and file:// in the background), GUILayout (controls recorded for the host), Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, time, timeScale = 1f;
        public static int frameCount;
        public static float realtimeSinceStartup { get { return Host.RealTime; } }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width = 800, height = 480, sleepTimeout = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public static class Input
    {
        static readonly Dictionary<string, bool> down = new Dictionary<string, bool>();
        static readonly Dictionary<string, int> upFrame = new Dictionary<string, int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 acceleration { get; internal set; }

        internal static void Set(string name, bool state)
        {
            if (GetButton(name) && !state) upFrame[name] = Time.frameCount + 1;
            down[name] = state;
        }

        public static bool GetButton(string name) { bool d; return down.TryGetValue(name, out d) && d; }
        public static bool GetButtonUp(string name) { int f; return upFrame.TryGetValue(name, out f) && f == Time.frameCount; }
        public static bool GetMouseButton(int button) { return GetButton("mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return GetButtonUp("mouse" + button); }
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
    }

    public enum RuntimePlatform { Android }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// True from the start, unlike Unity, where isDone stays false until the operation
        /// finishes.
        /// </summary>
        public bool isDone = true;
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor, isWebPlayer;
        public static int loadedLevel, targetFrameRate = -1;

        public static AsyncOperation LoadLevelAsync(int index)
        {
            Host.LoadLevel(index);
            return new AsyncOperation();
        }

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != Host.prefsPath)
                {
                    loadedFrom = Host.prefsPath;
                    values = File.Exists(loadedFrom)
                        ? File.ReadAllLines(loadedFrom).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            File.WriteAllLines(Host.prefsPath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Resources
    {
        static readonly string[] images = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            var dir = Path.Combine(Host.resourcesPath, Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
            if (file == null) return null;
            // An image gives an empty 0 by 0 Texture2D and its pixels are never read, unlike
            // Unity, which loads the image into a texture of its size.
            Object asset = images.Contains(Path.GetExtension(file).ToLowerInvariant())
                ? (Object)new Texture2D(0, 0)
                : new TextAsset { text = File.ReadAllText(file) };
            asset.name = name;
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class WWWForm
    {
        internal readonly StringBuilder data = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (data.Length > 0) data.Append('&');
            data.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
    }

    public class WWW : IDisposable
    {
        volatile bool done;
        public readonly string url;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var body = form == null ? null : Encoding.ASCII.GetBytes(form.data.ToString());
            ThreadPool.QueueUserWorkItem(_ => Fetch(body));
        }

        void Fetch(byte[] body)
        {
            try
            {
                if (url.StartsWith("file://")) { bytes = File.ReadAllBytes(new Uri(url).LocalPath); return; }
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Proxy = null;
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (var s = request.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                using (var ms = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(ms);
                    bytes = ms.ToArray();
                }
            }
            catch (WebException e)
            {
                var r = e.Response as HttpWebResponse;
                error = r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
            }
            catch (Exception e) { error = e.Message; }
            finally { done = true; }
        }

        public bool isDone { get { return done; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// An empty 0 by 0 texture named after the URL, not the downloaded image; Unity decodes the
        /// bytes into the texture.
        /// </summary>
        public Texture2D texture { get { return error == null && bytes != null && bytes.Length > 0 ? new Texture2D(0, 0) { name = url } : null; } }
        public void Dispose() { }
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { Host.guiDrawing.Add("Label: " + text); }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            if (Host.typed != null) { text = Host.typed; Host.typed = null; }
            Host.guiDrawing.Add("TextField: " + text);
            return text;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            Host.guiDrawing.Add("TextArea: " + text);
            return text;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Host.guiDrawing.Add("Button: " + text);
            return Host.clicks.Remove(text);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }

        static void Write(string line)
        {
            lock (Host.log) Host.log.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs, unlike Unity, which vibrates the device.
        /// </summary>
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
