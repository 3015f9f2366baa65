// Stand-in for Unity's player loop and small engine services (engine not available here): Time on a fixed
// 1/30 s step, FrameLoop (the driver the host and tests call: lifecycle, ticks, deferred scene loads),
// Debug (prints to stdout), Application, Screen, PlayerPrefs (a key=value file) and SceneManager
// (scenes are builders registered by the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime = FrameLoop.Step, time;
        public static int frameCount;
    }

    public static class FrameLoop
    {
        public const float Step = 1f / 30f;
        /// <summary>Every exception thrown by game code called from the loop (tests assert it stays empty).</summary>
        public static readonly List<Exception> Errors = new();
        internal static readonly List<Component> Components = new();
        internal static readonly List<GameObject> Objects = new();
        internal static bool dirty;
        static readonly List<Func<bool>> ticks = new(), newTicks = new();

        /// <summary>Called every frame after the Updates, from the next frame on, until it returns false.</summary>
        public static void AddTick(Func<bool> tick) => newTicks.Add(tick);

        /// <summary>Runs as many frames as fit in that much game time (at least one for seconds > 0).</summary>
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / Step - 1e-3); n > 0; n--) RunFrame();
        }

        public static void RunFrame()
        {
            Time.time += Time.deltaTime;
            Time.frameCount++;
            ticks.AddRange(newTicks);
            newTicks.Clear();
            // Start phase; components made by a Start are started in this same pass.
            for (int i = 0; i < Components.Count; i++)
                if (Components[i] is MonoBehaviour b && b.awoken && !b.started && !b.destroyed && b.enabled && b.go.activeInHierarchy)
                {
                    b.started = true;
                    Invoke(b, LifeOf(b.GetType()).Start);
                }
            foreach (var c in Components.ToArray())
                if (c is MonoBehaviour b && b.started && !b.destroyed && b.enabled && b.go.activeInHierarchy)
                    Invoke(b, LifeOf(b.GetType()).Update);
            for (int i = 0; i < ticks.Count;)
            {
                bool keep;
                try { keep = ticks[i](); } catch (Exception e) { Report(e); keep = false; }
                if (keep) i++; else ticks.RemoveAt(i);
            }
            Input.Clear();
            if (SceneManager.pending != null)
            {
                var name = SceneManager.pending;
                SceneManager.pending = null;
                try { SceneManager.LoadNow(name); } catch (Exception e) { Report(e); }
            }
            Compact();
        }

        /// <summary>Destroys every object and clears ticks, pending loads, errors and input; the clock restarts at 0.</summary>
        public static void Reset()
        {
            DestroyAll();
            Components.Clear();
            Objects.Clear();
            ticks.Clear();
            newTicks.Clear();
            SceneManager.pending = null;
            Input.Clear();
            Input.mousePosition = default;
            Errors.Clear();
            Time.time = 0;
            Time.frameCount = 0;
        }

        internal static void DestroyAll()
        {
            foreach (var g in Objects.ToArray())
                if (!g.destroyed && g.tr?.par is null) Object.DestroyTree(g);
            Compact();
        }

        static void Compact()
        {
            if (!dirty) return;
            dirty = false;
            Components.RemoveAll(c => c.destroyed);
            Objects.RemoveAll(o => o.destroyed);
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Debug.LogException(e);
            Errors.Add(e);
        }

        internal static void Invoke(Component c, MethodInfo m)
        {
            if (m == null) return;
            try { m.Invoke(c, null); } catch (Exception e) { Report(e); }
        }

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Invoke(c, LifeOf(c.GetType()).Awake);
        }

        /// <summary>Awakes the not yet awoken components of an object that has become active, and of its active children.</summary>
        internal static void AwakeTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (!c.destroyed && g.activeInHierarchy) Awake(c);
            foreach (var k in g.tr.kids.ToArray())
                if (k.go.activeInHierarchy) AwakeTree(k.go);
        }

        internal sealed class Life { internal MethodInfo Awake, Start, Update, OnDestroy; }
        static readonly Dictionary<Type, Life> lives = new();

        internal static Life LifeOf(Type t)
        {
            if (lives.TryGetValue(t, out var l)) return l;
            l = new Life();
            if (typeof(MonoBehaviour).IsAssignableFrom(t))
                l = new Life { Awake = Find(t, "Awake"), Start = Find(t, "Start"), Update = Find(t, "Update"), OnDestroy = Find(t, "OnDestroy") };
            return lives[t] = l;
        }

        static MethodInfo Find(Type t, string name)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, f, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        public static bool isMobilePlatform;
    }

    /// <summary>Screen size in pixels, settable by the host.</summary>
    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    /// <summary>Kept in a key=value file: PLAYERPREFS_PATH, or ~/.gamehost/playerprefs.txt; written on every set.</summary>
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, string> data;

        public static string FilePath
        {
            get => path ??= Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is { Length: > 0 } p ? p
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gamehost", "playerprefs.txt");
            set { path = value; data = null; }
        }

        static Dictionary<string, string> Data()
        {
            if (data != null) return data;
            data = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) data[Unescape(line[..i])] = Unescape(line[(i + 1)..]);
                }
            return data;
        }

        public static string GetString(string key, string defaultValue = "") => Data().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Data()[key] = value ?? ""; Save(); }

        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            var lines = new List<string>();
            foreach (var kv in Data()) lines.Add(Escape(kv.Key) + "=" + Escape(kv.Value));
            File.WriteAllLines(FilePath, lines);
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");

        static string Unescape(string s)
        {
            var b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char n = s[++i];
                b.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n == 'e' ? '=' : n);
            }
            return b.ToString();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are builders the host registers by name; LoadScene happens at the end of the frame.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new();
        static string active = "";
        internal static string pending;

        public static void Register(string name, Action build) => builders[name] = build;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Loads at once: destroys every object, then runs the named builder.</summary>
        public static void LoadNow(string name)
        {
            if (!builders.TryGetValue(name, out var build))
                throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been registered.");
            FrameLoop.DestroyAll();
            active = name;
            build();
        }
    }
}
