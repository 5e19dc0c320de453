// Stand-in for the Unity engine (Mesh, Material, Shader, Texture, RenderTexture, Sprite, GUISkin): art assets as plain named objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class GUISkin : ScriptableObject
    {
    }

    /// <summary>Keeps the shader properties set on it, by name.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }

        /// <summary>A copy of another material and its properties, named "name (Instance)".</summary>
        public Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (var pair in source.vectors) vectors[pair.Key] = pair.Value;
            foreach (var pair in source.textures) textures[pair.Key] = pair.Value;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var value) ? value : 0f; }

        /// <summary>As in Unity, an int property is kept as a float.</summary>
        public void SetInt(string name, int value) { floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(string name, Vector4 value) { vectors[name] = value; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

        static Shader() { Engine.Resetting += () => globalFloats.Clear(); }

        /// <summary>No shaders ship here: every name gives a placeholder shader of that name.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }
    }
}
