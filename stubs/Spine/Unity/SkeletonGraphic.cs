// Stand-in for spine-unity's SkeletonGraphic (the UI version of SkeletonAnimation): own code, the
// members src/ calls. Here it is a plain MonoBehaviour that keeps its color and material; it builds
// its Skeleton and AnimationState like SkeletonAnimation (see SkeletonRenderer.cs), starts
// startingAnimation on track 0, and its Update advances the state by Time.deltaTime times
// timeScale. Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        [NonSerialized] private Skeleton m_skeleton;
        [NonSerialized] private Spine.AnimationState m_state;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>The material it would draw with (a placeholder with the Spine UI shader by default).</summary>
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    Shader shader = new Shader();
                    shader.name = "Spine/SkeletonGraphic";
                    m_Material = new Material(shader);
                    m_Material.name = "SkeletonGraphicDefault";
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        internal bool IsValid { get { return m_skeleton != null; } }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return m_skeleton;
            }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return m_state;
            }
        }

        protected virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>Builds the skeleton and state from the data asset; overwrite rebuilds them.</summary>
        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            m_skeleton = null;
            m_state = null;
            if (skeletonDataAsset == null) return;
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            if (data == null) return;
            m_skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") m_skeleton.SetSkin(initialSkinName);
            m_state = new Spine.AnimationState(data);
            if (!string.IsNullOrEmpty(startingAnimation)) m_state.SetAnimation(0, startingAnimation, startingLoop);
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!IsValid) return;
            m_state.Update(deltaTime * timeScale);
        }
    }
}
