// Stand-in for the Unity engine (not Unity): UI components and the scene manager.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
    public class Text : Graphic { public string text { get; set; } = string.Empty; }
    public class Image : Graphic { }

    /// <summary>Setting a value that changes raises onValueChanged, as the engine does.</summary>
    public class Selectable<T> : MonoBehaviour
    {
        T current;
        public UnityEvent<T> onValueChanged { get; } = new UnityEvent<T>();
        protected T Value
        {
            get { return current; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, current)) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
    public class Slider : Selectable<float> { public float value { get { return Value; } set { Value = Mathf.Clamp01(value); } } }
    public class Toggle : Selectable<bool> { public bool isOn { get { return Value; } set { Value = value; } } }
    public class Dropdown : Selectable<int> { public int value { get { return Value; } set { Value = value; } } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static event UnityAction<Scene> sceneUnloaded;
        public static Scene GetActiveScene() { return active; }
        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Host.RequestLoad(sceneName); }
        internal static void Unloaded(Scene scene) { sceneUnloaded?.Invoke(scene); }
        internal static void Reset() { sceneUnloaded = null; active = default(Scene); }
    }
}
