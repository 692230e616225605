// Stand-in for the members of Unity's Material, Shader, ShaderVariantCollection that src/ calls
// (own code; partial classes of AssetTypes.cs). A material keeps the properties set on it by name;
// shaders are named placeholders; warming up only marks a collection as warmed up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material
    {
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        private void CopyPropertiesFrom(Material source)
        {
            foreach (KeyValuePair<string, Vector4> p in source.m_vectors) m_vectors[p.Key] = p.Value;
            foreach (KeyValuePair<string, float> p in source.m_floats) m_floats[p.Key] = p.Value;
            foreach (KeyValuePair<string, Texture> p in source.m_textures) m_textures[p.Key] = p.Value;
        }

        /// <summary>The "_Color" property; white until set.</summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>The "_MainTex" offset, kept as Unity does in the property "_MainTex_ST" (z, w).</summary>
        public Vector2 mainTextureOffset
        {
            get { Vector4 st = GetVector("_MainTex_ST", new Vector4(1, 1, 0, 0)); return new Vector2(st.z, st.w); }
            set { Vector4 st = GetVector("_MainTex_ST", new Vector4(1, 1, 0, 0)); SetVector("_MainTex_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        }

        public void SetColor(string name, Color value) { m_vectors[name] = value; }

        public Color GetColor(string name)
        {
            Vector4 v;
            return m_vectors.TryGetValue(name, out v) ? new Color(v.x, v.y, v.z, v.w) : Color.white;
        }

        public void SetVector(string name, Vector4 value) { m_vectors[name] = value; }

        public Vector4 GetVector(string name) { return GetVector(name, Vector4.zero); }

        private Vector4 GetVector(string name, Vector4 fallback)
        {
            Vector4 v;
            return m_vectors.TryGetValue(name, out v) ? v : fallback;
        }

        public void SetFloat(string name, float value) { m_floats[name] = value; }

        public float GetFloat(string name)
        {
            float f;
            return m_floats.TryGetValue(name, out f) ? f : 0f;
        }

        private void SetTexture(string name, Texture value) { m_textures[name] = value; }

        private Texture GetTexture(string name)
        {
            Texture t;
            return m_textures.TryGetValue(name, out t) ? t : null;
        }
    }

    public partial class Shader
    {
        private static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();

        /// <summary>Every shader is a placeholder: Find gives the one of that name (the same each time).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_found.TryGetValue(name, out s) || Object.IsNull(s))
            {
                s = new Shader { name = name };
                s_found[name] = s;
            }
            return s;
        }
    }

    public partial class ShaderVariantCollection
    {
        private bool m_warmedUp;

        public bool isWarmedUp { get { return m_warmedUp; } }

        public void WarmUp() { m_warmedUp = true; }
    }
}
