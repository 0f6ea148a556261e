// The player loop of the plain stand-in for the Unity engine: frames of a fixed time step, scene
// loads, coroutines, and typed commands in place of the mouse, the keyboard and the renderer.
// It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame adds exactly this Step, 0.02 s, to Time.time, so 50 frames make one second
        /// whatever the real time. Unity's Time.time follows the real length of each frame.
        /// </summary>
        public const float Step = 0.02f;

        internal class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Steps;
            public float At;
            public int Frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<Routine> _routines = new List<Routine>();
        static int _frame;
        internal static float time;
        internal static bool loading, fullScreen;
        internal static bool? nextFullScreen;
        internal static string nextScene;
        internal static KeyCode key;

        // Set by Application.Quit: the loop ends after this frame.
        public static bool Ended { get; internal set; }

        // Starts afresh with the registered scene.
        public static void Load(string scene)
        {
            _frame = 0;
            time = 0;
            Ended = fullScreen = false;
            nextFullScreen = null;
            key = KeyCode.None;
            Build(scene);
        }

        static void Build(string scene)
        {
            foreach (var g in objects.ToArray()) { Kill(g); }
            _routines.Clear();
            loading = true;
            SceneManager.scenes[scene]();
            loading = false;
            foreach (var g in objects.Where(g => g.transform.parent == null && g.activeSelf).ToArray()) { g.Changed(true); }
        }

        /// <summary>
        /// Destroying an object calls OnDisable on its active behaviours but never OnDestroy, which
        /// Unity calls on each destroyed behaviour that had awoken.
        /// </summary>
        static void Kill(GameObject g)
        {
            if (g.destroyed) { return; }
            if (g.activeInHierarchy) { g.Changed(false); }
            g.transform.parent?.children.Remove(g.transform);
            MarkDestroyed(g);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (var child in g.transform.children) { MarkDestroyed(child.gameObject); }
        }

        static IEnumerable<MonoBehaviour> Active() =>
            objects.ToArray().SelectMany(g => g.comps.OfType<MonoBehaviour>().ToArray()).Where(b => b.gameObject.activeInHierarchy);

        static void Frame()
        {
            time = ++_frame * Step;
            foreach (var b in Active().Where(b => !b.started).ToArray())
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in Active()) { b.Call("Update"); }
            foreach (var r in _routines.ToArray())
            {
                if (!r.Owner || !r.Owner.gameObject.activeInHierarchy) { _routines.Remove(r); }
                else if (_frame > r.Frame && time >= r.At) { Resume(r); }
            }

            foreach (var g in doomed.ToArray()) { Kill(g); }
            doomed.Clear();
            fullScreen = nextFullScreen ?? fullScreen;
            nextFullScreen = null;
            if (nextScene != null) { Build(nextScene); }
            nextScene = null;
            key = KeyCode.None;
        }

        // Runs a coroutine up to its next yield; WaitForSeconds waits game time, null one frame.
        internal static void Resume(Routine r)
        {
            if (!r.Steps.MoveNext())
            {
                _routines.Remove(r);
                return;
            }
            r.Frame = _frame;
            r.At = time + (r.Steps.Current is WaitForSeconds w ? w.seconds : 0f);
            if (!_routines.Contains(r)) { _routines.Add(r); }
        }

        public static GameObject Find(string name) => objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        // A click on the named active object: its button, else OnMouseDown; then one frame.
        public static bool Click(string name)
        {
            var g = Find(name);
            if (g == null) { return false; }
            var button = g.GetComponent<Button>();
            if (button != null) { button.onClick.Invoke(); }
            else { g.SendMessage("OnMouseDown"); }
            Frame();
            return true;
        }

        // The key is released in the next frame, which runs.
        public static void Key(KeyCode k)
        {
            key = k;
            Frame();
        }

        public static void Wait(float seconds)
        {
            for (var n = (int)Math.Round(seconds / Step); n > 0 && !Ended; n--) { Frame(); }
        }

        // The stand-in renderer: every active object under its parent, and the screen mode.
        public static void Look()
        {
            Console.WriteLine("fullscreen: " + (fullScreen ? "on" : "off"));
            foreach (var g in objects.Where(g => g.transform.parent == null)) { Draw(g, ""); }
        }

        static void Draw(GameObject g, string indent)
        {
            if (!g.activeSelf) { return; }
            Console.WriteLine(indent + g.name + " " + g.transform.position + string.Concat(g.comps.Select(c => c.Show()).Where(s => s != null).Select(s => "  " + s)));
            foreach (var child in g.transform.children) { Draw(child.gameObject, indent + "  "); }
        }

        // Reads typed commands, one a line, until Application.Quit or the end of input.
        public static void Run(TextReader input)
        {
            string line;
            while (!Ended && (line = input.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2);
                var arg = words.Length > 1 ? words[1].Trim() : "";
                if (words[0] == "click")
                {
                    if (!Click(arg)) { Console.WriteLine("No active object named " + arg); }
                }
                else if (words[0] == "key" && Enum.TryParse<KeyCode>(arg, out var k)) { Key(k); }
                else if (words[0] == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) { Wait(s); }
                else if (words[0] == "look") { Look(); }
                else if (words[0] != "") { Console.WriteLine("Unknown command: " + line); }
            }
        }
    }
}
