// Stand-in for the Unity engine (not Unity): the player loop, scene loading and the host's input, driven by
// the example program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What one OnGUI call drew this frame: "Box", "Button" or "Slider", its text and value.</summary>
    public struct Drawn
    {
        public string kind, text;
        public float value;
        public override string ToString() { return kind == "Slider" ? "Slider " + value.ToString("0.##") : kind + " \"" + text + "\""; }
    }

    public static class Host
    {
        public const float FrameTime = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<int, float> slides = new Dictionary<int, float>();
        static bool building, assets;
        static string sceneToLoad, pressed;
        static int sliderCount, pressedSkip;
        static GameObject hovered;

        public static int frameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>What OnGUI drew in the last frame, in drawing order.</summary>
        public static readonly List<Drawn> Screen = new List<Drawn>();

        /// <summary>Registers the code that builds a scene; LoadScene(name) runs it.</summary>
        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Enters play mode and loads the first scene.</summary>
        public static void Play(string scene)
        {
            Application.isPlaying = true;
            Load(scene);
        }

        /// <summary>Forgets every object, scene, coroutine and loaded asset: edit mode again.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToList()) Remove(g, false);
            objects.Clear(); scriptables.Clear(); coroutines.Clear(); pendingDestroy.Clear(); pendingAwake.Clear(); slides.Clear();
            builders.Clear(); Screen.Clear();
            Resources.cache.Clear();
            SceneManager.Reset();
            Application.isPlaying = false;
            QuitRequested = false;
            sceneToLoad = pressed = null; hovered = null; frameCount = 0;
            Time.time = 0; Time.deltaTime = 0; AudioSettings.dspTime = 0;
        }

        /// <summary>Makes assets (prefabs): GameObjects made inside are not in the scene and get no messages.</summary>
        public static T AsAsset<T>(Func<T> make)
        {
            bool was = assets;
            assets = true;
            try { return make(); } finally { assets = was; }
        }

        /// <summary>The live GameObjects of the scene (and those kept across loads), in creation order.</summary>
        public static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }

        public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
        public static void Wait(float seconds) { Frames((int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

        public static void Click(GameObject g) { foreach (var b in g.GetComponents<MonoBehaviour>()) if (Active(b)) Send(b, "OnMouseDown"); }
        /// <summary>Puts the pointer over g (null: over nothing); OnMouseOver is sent each frame, OnMouseExit on leaving.</summary>
        public static void Hover(GameObject g)
        {
            if (hovered != null && hovered != g) foreach (var b in hovered.GetComponents<MonoBehaviour>()) if (Active(b)) Send(b, "OnMouseExit");
            hovered = g;
        }
        /// <summary>The nth OnGUI button (from 1) with this label returns true in the next frame.</summary>
        public static void Press(string label, int nth = 1)
        {
            pressed = label;
            pressedSkip = nth - 1;
        }
        /// <summary>The n-th OnGUI slider (from 0, in drawing order) returns value in the next frame.</summary>
        public static void Slide(int n, float value) { slides[n] = value; }

        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            AudioSettings.dspTime += FrameTime;
            foreach (var s in Live().SelectMany(g => g.components.OfType<AudioSource>()).ToList()) s.Advance(FrameTime);
            var scripts = Scripts();
            foreach (var b in scripts) if (!b.started && Active(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in scripts) if (Active(b)) Send(b, "Update");
            foreach (var c in coroutines.ToList()) if (c.frame < frameCount) Resume(c);
            if (hovered != null && hovered.activeInHierarchy) foreach (var b in hovered.GetComponents<MonoBehaviour>()) if (Active(b)) Send(b, "OnMouseOver");
            Screen.Clear();
            sliderCount = 0;
            foreach (var b in Scripts()) if (Active(b)) Send(b, "OnGUI");
            pressed = null;
            slides.Clear();
            foreach (var o in pendingDestroy.ToList()) Destroy(o, true);
            pendingDestroy.Clear();
            if (sceneToLoad != null)
            {
                string s = sceneToLoad;
                sceneToLoad = null;
                Load(s);
            }
        }

        internal static void RequestLoad(string scene) { sceneToLoad = scene; }

        static void Load(string name)
        {
            if (!builders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded."); return; }
            Scene old = SceneManager.GetActiveScene();
            foreach (var g in Live().Where(g => g.transform.parent == null && !g.keep)) Remove(g, true);
            SceneManager.active = new Scene(name);
            building = true;
            try { builders[name](); }
            finally { building = false; }
            foreach (var c in pendingAwake.ToList()) Added(c);
            pendingAwake.Clear();
            if (old.name != null) SceneManager.Unloaded(old);
        }

        internal static void Register(GameObject g)
        {
            if (assets) g.isAsset = true;
            else objects.Add(g);
        }

        internal static void Added(Component c)
        {
            if (building) { pendingAwake.Add(c); return; }
            if (c is MonoBehaviour b && !b.awoken && !c.go.isAsset && !c.destroyed && c.go.activeInHierarchy && Allowed(b))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        internal static void AwakeTree(GameObject g)
        {
            foreach (var c in g.components.ToList()) Added(c);
            foreach (Transform t in g.transform.children.ToList()) if (t.gameObject.active) AwakeTree(t.gameObject);
        }

        /// <summary>An object that has just gone inactive, and its active children: their coroutines stop and their
        /// awake scripts get OnDisable.</summary>
        internal static void DisableTree(GameObject g)
        {
            foreach (var c in coroutines.Where(c => c.owner.go == g)) c.stopped = true;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) if (b.awoken && !b.destroyed && Allowed(b)) Send(b, "OnDisable");
            foreach (Transform t in g.transform.children.ToList()) if (t.gameObject.active) DisableTree(t.gameObject);
        }

        static bool Allowed(MonoBehaviour b) { return Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), true); }
        static bool Active(MonoBehaviour b) { return b.awoken && !b.destroyed && !b.go.destroyed && b.go.activeInHierarchy && Allowed(b); }
        static List<MonoBehaviour> Scripts() { return Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList(); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message on a script if it has it; an exception is logged, as the engine does.</summary>
        internal static bool Send(MonoBehaviour b, string message)
        {
            var m = FindMethod(b.GetType(), message);
            if (m == null) return false;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            bool alive = !c.stopped && !c.owner.destroyed && c.owner.go.activeInHierarchy;
            if (alive && c.until != null) { if (!c.until()) return; c.until = null; }
            if (alive && Time.time + 1e-4f < c.resumeAt) return;
            c.frame = frameCount;
            try { alive = alive && c.routine.MoveNext() && !c.stopped; }
            catch (Exception e) { Debug.LogException(e); alive = false; }
            if (!alive) { coroutines.Remove(c); return; }
            object y = c.routine.Current;
            c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
            c.until = (y as WaitUntil)?.predicate;
        }

        internal static void Destroy(Object obj, bool now)
        {
            if (obj == null) return;
            if (!now) { pendingDestroy.Add(obj); return; }
            if (obj is GameObject g) Remove(g, true);
            else if (obj is Component c) { Goodbye(c); c.go.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void Remove(GameObject g, bool messages)
        {
            if (g.destroyed) return;
            foreach (Transform t in g.transform.children.ToList()) Remove(t.gameObject, messages);
            foreach (var c in g.components.ToList()) if (messages) Goodbye(c); else c.destroyed = true;
            g.transform.parent = null;
            g.destroyed = true;
            objects.Remove(g);
        }

        static void Goodbye(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b && b.awoken && Allowed(b)) Send(b, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>Copies a GameObject with its children, the engine's components' settings and the scripts'
        /// serialized fields; references into the copied hierarchy are pointed at their copies. Returns the map
        /// from originals to copies.</summary>
        internal static Dictionary<Object, Object> Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool was = building;
            building = true;
            GameObject root;
            try { root = Shell(source, null, map); }
            finally { building = was; }
            root.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (t.Assembly == typeof(Object).Assembly) f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                        else CopySerialized(f, pair.Key, pair.Value, map);
            if (!building)
            {
                pendingAwake.RemoveAll(c => map.ContainsKey(c));
                AwakeTree(root);
            }
            return map;
        }

        static GameObject Shell(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { active = source.active, tag = source.tag };
            g.transform.position = source.transform.position;
            g.transform.parent = parent;
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (var c in source.components.Where(c => !c.destroyed)) map[c] = g.AddComponent(c.GetType());
            foreach (Transform t in source.transform.children.ToList()) Shell(t.gameObject, g.transform, map);
            return g;
        }

        /// <summary>A script's field as the engine serializes it: public or [SerializeField], not readonly or
        /// [NonSerialized], of a serializable type; the copy gets its own deep copy. Other fields stay as on a new object.</summary>
        static void CopySerialized(FieldInfo f, object from, object to, Dictionary<Object, Object> map)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType)) return;
            object value = Copy(f.GetValue(from), map);
            if (value != null) f.SetValue(to, value);
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(AnimationCurve) || typeof(Object).IsAssignableFrom(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly);
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: case string _: return value;
                case Object o: return Remap(o, map);
                case AnimationCurve curve:
                    var newCurve = new AnimationCurve();
                    foreach (var k in curve.keys) newCurve.AddKey(k.time, k.value);
                    return newCurve;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Copy(item, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            object copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    CopySerialized(f, value, copy, map);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var n) ? n : o;
            var type = value?.GetType();
            if (value is Array a && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        internal static void Draw(string kind, string text, float value) { Screen.Add(new Drawn { kind = kind, text = text, value = value }); }
        internal static bool Pressed(string label)
        {
            if (pressed != label || pressedSkip-- > 0) return false;
            pressed = null;
            return true;
        }
        internal static float Slider(float value)
        {
            return slides.TryGetValue(sliderCount++, out var v) ? v : value;
        }
    }
}
