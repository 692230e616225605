// Stand-in for Unity's art asset types (own code): blank placeholders that keep their name and the
// values set on them and draw nothing. Partial, so the rendering and audio stand-ins add members.
using System;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public partial class Sprite : Object
    {
        private Texture2D m_texture;
        private Rect m_rect;
        private Vector2 m_pivot;

        public Texture2D texture { get { return m_texture; } }
        public Rect rect { get { return m_rect; } }
        public Vector2 pivot { get { return m_pivot; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_texture = texture, m_rect = rect, m_pivot = pivot, name = texture == null ? "Sprite" : texture.name };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot);
        }
    }

    public partial class AudioClip : Object
    {
        private float m_length = 1f;

        public float length { get { return m_length; } }

        internal static AudioClip Placeholder(string name)
        {
            return new AudioClip { name = name };
        }
    }

    public partial class Shader : Object
    {
    }

    public partial class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFrom(source); }
        private Shader m_shader;
        /// <summary>A material always has a shader: a placeholder one named "Default" when none was given.</summary>
        public Shader shader { get { return m_shader ?? (m_shader = Shader.Find("Default")); } set { m_shader = value; } }
    }

    public partial class ShaderVariantCollection : Object
    {
    }
}
