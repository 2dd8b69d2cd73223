// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader: named shader properties held as values (a new material's colour is white); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object { }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _values.Clear();
            foreach (var p in other._values) _values[p.Key] = p.Value;
        }

        internal T Get<T>(string name) { return _values.TryGetValue(name, out var v) && v is T t ? t : default(T); }

        public void SetColor(string name, Color value) { _values[name] = value; }
        public void SetTexture(string name, Texture value) { _values[name] = value; }
        internal void SetFloat(string name, float value) { _values[name] = value; }
        internal void SetInt(string name, int value) { _values[name] = (float)value; }
        internal void SetVector(string name, Vector4 value) { _values[name] = value; }
        internal void SetMatrix(string name, Matrix4x4 value) { _values[name] = value; }
    }

    public class Material : Object
    {
        private readonly MaterialPropertyBlock _properties = new MaterialPropertyBlock();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
            color = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties.CopyFrom(source._properties);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>True once the property was set, or for any name when the material has a shader.</summary>
        public bool HasProperty(string name) { return shader != null || _properties._values.ContainsKey(name); }

        public void SetColor(string name, Color value) { _properties.SetColor(name, value); }
        public void SetFloat(string name, float value) { _properties.SetFloat(name, value); }
        public void SetInt(string name, int value) { _properties.SetInt(name, value); }
        public void SetTexture(string name, Texture value) { _properties.SetTexture(name, value); }
        public void SetVector(string name, Vector4 value) { _properties.SetVector(name, value); }
        public void SetMatrix(string name, Matrix4x4 value) { _properties.SetMatrix(name, value); }
        public void SetTextureOffset(string name, Vector2 value) { _properties._values[name + "_Offset"] = value; }

        public Color GetColor(string name) { return _properties.Get<Color>(name); }
        public float GetFloat(string name) { return _properties.Get<float>(name); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        internal Texture GetTexture(string name) { return _properties.Get<Texture>(name); }
    }
}
