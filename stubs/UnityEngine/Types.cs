// A plain stand-in for the Unity engine's values, timing, input, sound, animation and logging:
// only the members that the game's scripts, the example and the player loop call. It is not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(float f, Vector3 v) => new Vector3(f * v.x, f * v.y, f * v.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + Mathf.Clamp01(t) * (b - a);

        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public static float Clamp01(float t) => Math.Clamp(t, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = t * t * (3f - 2f * t);
            return from + (to - from) * t;
        }
    }

    public static class Random
    {
        static readonly System.Random _random = new System.Random();

        public static int Range(int min, int max) => _random.Next(min, max);
    }

    public static class Time
    {
        public static float time => Engine.time;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum KeyCode { None, Escape, T }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) => Engine.key == key;
    }

    public static class Screen
    {
        // A new mode takes effect at the end of the frame; until then the old one is read.
        public static bool fullScreen
        {
            get => Engine.fullScreen;
            set => Engine.nextFullScreen = value;
        }
    }

    public static class Application
    {
        public static void Quit() => Engine.Ended = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public static class Gizmos
    {
        // Gizmos are drawn only in the editor, never in a player.
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, unlike Unity, which adds the required component along with the
        /// script.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    public class Animator : Component
    {
        static readonly List<string> _names = new List<string>();

        Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        public string State { get; private set; }

        // Stands in for the controller: a bool's name and the message that its clip's event sends.
        public Dictionary<string, string> Events = new Dictionary<string, string>();

        /// <summary>
        /// Gives each new name the next index from 0, not a hash of the name as in Unity.
        /// </summary>
        public static int StringToHash(string name)
        {
            if (!_names.Contains(name)) { _names.Add(name); }
            return _names.IndexOf(name);
        }

        public void Play(string state, int layer) => State = state;

        /// <summary>
        /// Sends the message at once when the bool turns true, whereas Unity sends an animation
        /// event only when the playing clip reaches it.
        /// </summary>
        public void SetBool(int id, bool value)
        {
            _bools.TryGetValue(id, out var was);
            _bools[id] = value;
            if (value && !was && Events.TryGetValue(_names[id], out var message)) { gameObject.SendMessage(message); }
        }

        internal override Component Clone(GameObject owner)
        {
            var a = (Animator)base.Clone(owner);
            a._bools = new Dictionary<int, bool>(_bools);
            return a;
        }

        internal override string Show() => State == null && _bools.Count == 0 ? null : "animator " + State + string.Concat(_bools.Select(b => " " + _names[b.Key] + "=" + b.Value));
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;

        internal override string Show() => enabled ? null : "sprite hidden";
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying then stays true, whereas Unity's turns false when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;

        internal override string Show() => isPlaying ? FormattableString.Invariant($"playing {clip.name} volume {volume:0.00}") : null;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;

        internal override string Show() => FormattableString.Invariant($"alpha {alpha:0.00}");
    }
}
