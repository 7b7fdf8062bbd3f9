// Stand-in for the Unity engine's player loop (UnityEngine): frames, time, input, immediate-mode GUI
// buttons, PlayerPrefs, Application and Debug, plus the small host API (Engine) through which the
// example and the tests play the part of the device: run frames, press the pointer, click buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The host: runs the scene's frames and feeds it input.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        internal static int frames, guiButton, guiClick = -1;

        /// <summary>One frame: pending Starts, FixedUpdate, physics, Update, due Invokes, LateUpdate, OnGUI, then destruction.</summary>
        public static void Frame()
        {
            Time.time = ++frames * Time.deltaTime;
            foreach (MonoBehaviour mb in live(false))
            {
                mb.started = true;
                mb.send("Start");
            }
            send("FixedUpdate");
            Physics.step(Time.deltaTime);
            send("Update");
            foreach (MonoBehaviour mb in live(true)) mb.runInvocations();
            send("LateUpdate");
            guiButton = 0;
            send("OnGUI");
            guiClick = -1;
            foreach (GameObject go in toDestroy.ToArray()) destroy(go);
            toDestroy.Clear();
            Input.down = Input.up = false;
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = Mathf.FloorToInt(seconds / Time.deltaTime + 0.5f); i > 0; i--) Frame();
        }

        /// <summary>Clicks the index-th GUILayout.Button drawn in the next frame, and runs that frame.</summary>
        public static void ClickGuiButton(int index)
        {
            guiClick = index;
            Frame();
        }

        public static void PointerDown(Vector2 position)
        {
            Input.mousePosition = position;
            Input.held = Input.down = true;
        }

        public static void PointerMove(Vector2 position) => Input.mousePosition = position;

        public static void PointerUp()
        {
            Input.held = false;
            Input.up = true;
        }

        /// <summary>Empties the scene, as loading a new one does.</summary>
        public static void Clear()
        {
            foreach (GameObject go in objects.ToArray()) destroy(go);
            toDestroy.Clear();
            Physics.contacts.Clear();
            Input.held = Input.down = Input.up = false;
            Time.time = frames = 0;
        }

        static void destroy(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) go.disable();
            foreach (Transform child in go.transform.children.ToArray()) destroy(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        /// <summary>The scripts on active objects, started or still waiting for Start.</summary>
        static MonoBehaviour[] live(bool started) => objects.Where(go => go.activeInHierarchy)
            .SelectMany(go => go.components).OfType<MonoBehaviour>().Where(mb => mb.awoken && mb.started == started).ToArray();

        static void send(string message)
        {
            foreach (MonoBehaviour mb in live(true))
                if (mb.gameObject.activeInHierarchy) mb.send(message);
        }
    }

    public static class Time
    {
        /// <summary>Each frame is a fixed 0.02 s.</summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static bool held, down, up;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class GUILayout
    {
        /// <summary>True in the frame the host clicks this button, counted in drawing order.</summary>
        public static bool Button(string text) => Engine.guiButton++ == Engine.guiClick;
    }

    public static class Application
    {
        /// <summary>The build's identifier: the name of the program that runs, unless set.</summary>
        public static string identifier { get; set; } = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>Whole numbers kept by key in PlayerPrefs.txt in the working folder, so they outlast the program.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> load() => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => load().TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            load()[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, int>();
            File.Delete(file);
        }
    }
}
