// A plain stand-in for Unity's events, UI button, scene manager and TextMesh Pro texts: only the
// members that the game's scripts, the example and the player loop call. It is not Unity.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction _listeners;

        public void AddListener(UnityAction call) => _listeners += call;
        public void Invoke() => _listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        // The stand-in's own: the code that builds a scene, as Unity would load it from its asset.
        public static void Register(string name, Action build) => scenes[name] = build;

        // At the end of the frame every object is destroyed and the scene is built afresh.
        public static void LoadScene(string name) => Engine.nextScene = name;
    }
}

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text;

        internal override string Show() => text == null ? null : "\"" + text + "\"";
    }

    public class TextMeshProUGUI : TextMeshPro
    {
    }
}
