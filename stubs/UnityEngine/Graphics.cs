// Stand-in for the Unity engine (not Unity): animator, shaders, materials, renderers, textures and curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Records the last state played.</summary>
    public class Animator : Behaviour
    {
        public string state = string.Empty;
        public void Play(string stateName) { state = stateName; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader.name; }
        public Material(Material source) { shader = source.shader; name = source.name; }
    }

    /// <summary>materials gives the renderer its own copies of its materials on first use, as the engine does.</summary>
    public class SkinnedMeshRenderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        bool ownCopies;
        public Material[] materials
        {
            get
            {
                if (!ownCopies) sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                ownCopies = true;
                return sharedMaterials;
            }
        }
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set
            {
                if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
                sharedMaterials[0] = value;
            }
        }
    }

    public enum TextureFormat { RGB24 = 3 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public int anisoLevel { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && x < width && y >= 0 && y < height) pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)]; }
        public void Apply() { }
    }

    [Serializable] public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Keys sorted by time; Evaluate interpolates linearly and clamps outside the first and last key.</summary>
    public class AnimationCurve
    {
        readonly List<Keyframe> list = new List<Keyframe>();
        public Keyframe[] keys { get { return list.ToArray(); } }
        public int length { get { return list.Count; } }
        public int AddKey(float time, float value)
        {
            if (list.Any(k => k.time == time)) return -1;
            int i = list.Count(k => k.time < time);
            list.Insert(i, new Keyframe(time, value));
            return i;
        }
        public void RemoveKey(int index) { if (index >= 0 && index < list.Count) list.RemoveAt(index); }
        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0;
            if (time <= list[0].time) return list[0].value;
            int i = list.FindIndex(k => k.time >= time);
            if (i < 0) return list[list.Count - 1].value;
            Keyframe a = list[i - 1], b = list[i];
            return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
        }
    }
}
