// Stand-in for the Unity engine (not Unity): value types, maths, time, logging, settings and immediate-mode GUI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [Serializable] public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } }
    [Serializable] public struct Vector3 { public float x, y, z; public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; } }
    [Serializable] public struct Rect { public float x, y, width, height; public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; } }

    [Serializable] public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a); }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0, 1); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        /// <summary>Excludes max, as the engine's int overload does.</summary>
        public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
        /// <summary>Includes both ends, as the engine's float overload does.</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)(random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// These change only when code in this assembly sets them, whereas Unity's engine advances
        /// them each frame.
        /// </summary>
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 here, whereas Unity reports the current window or display size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isPlaying { get; internal set; }
        public static void Quit() { Host.QuitRequested = true; }
        internal static void Log(string text, LogType type)
        {
            Console.Error.WriteLine(type + ": " + text);
            logMessageReceived?.Invoke(text, string.Empty, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message?.ToString(), LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message?.ToString(), LogType.Warning); }
        public static void LogError(object message) { Application.Log(message?.ToString(), LogType.Error); }
        public static void LogException(Exception exception) { Application.Log(exception.ToString(), LogType.Exception); }
    }

    /// <summary>Kept in a file (Host's PrefsPath), so saved values are there on the next start.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static string PrefsPath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, string> Values()
        {
            if (loadedFrom != PrefsPath)
            {
                loadedFrom = PrefsPath;
                values.Clear();
                if (File.Exists(PrefsPath))
                    foreach (var line in File.ReadAllLines(PrefsPath).Where(l => l.Contains('\t')))
                        values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
            }
            return values;
        }
        static void Set(string key, string value)
        {
            Values()[key] = value;
            // Rewrites the whole file on every set, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            File.WriteAllLines(PrefsPath, values.Select(p => p.Key + "\t" + p.Value));
        }
        public static bool HasKey(string key) { return Values().ContainsKey(key); }
        public static int GetInt(string key) { return Values().TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0; }
        public static float GetFloat(string key) { return Values().TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
    }

    public static class GUI
    {
        public static void Box(Rect position, string text) { Host.Draw("Box", text, 0); }
        /// <summary>
        /// The rectangle is ignored here, unlike Unity's GUI, which draws and hit-tests within it;
        /// the result comes from Host.Pressed for this label.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            Host.Draw("Button", text, 0);
            return Host.Pressed(text);
        }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            // The rectangle is ignored and the value passes through Host.Slider before clamping,
            // whereas Unity reads the pointer over the drawn slider.
            value = Mathf.Clamp(Host.Slider(value), leftValue, rightValue);
            Host.Draw("Slider", string.Empty, value);
            return value;
        }
    }
}
