// Stand-in for Unity's renderers (own code, from what src/ calls): Renderer, SpriteRenderer,
// MeshRenderer and TrailRenderer. They draw nothing; they keep what is set on them (in serialized
// fields, so prefabs and Instantiate carry it).
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;

        private bool m_ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; m_ownMaterial = false; }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_ownMaterial && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_ownMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_ownMaterial = false; }
        }

        /// <summary>A name that is not among the project's sorting layers falls back to "Default", as in Unity.</summary>
        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = ProjectSettings.SortingLayers.Contains(value) ? value : "Default"; }
        }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;

        /// <summary>How many times Clear was called: the trail points are dropped; nothing else to do.</summary>
        internal int m_clears;

        public float time { get { return m_Time; } set { m_Time = value; } }

        public void Clear() { m_clears++; }
    }
}
