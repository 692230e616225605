// Stand-in for spine-unity's SkeletonGraphic (the UI version of SkeletonAnimation): own code, the
// members src/ calls. A UI graphic (its color and material are the Graphic's); it builds its
// Skeleton and AnimationState like SkeletonAnimation (see SkeletonRenderer.cs), starts
// startingAnimation on track 0, and its Update advances the state by Time.deltaTime times
// timeScale. Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;

        [NonSerialized] private Skeleton m_skeleton;
        [NonSerialized] private Spine.AnimationState m_state;

        private static Material s_defaultMaterial;

        /// <summary>Starts with a placeholder material with the Spine UI shader (a prefab may set its own).</summary>
        public SkeletonGraphic()
        {
            if (s_defaultMaterial == null)
            {
                Shader shader = new Shader();
                shader.name = "Spine/SkeletonGraphic";
                s_defaultMaterial = new Material(shader);
                s_defaultMaterial.name = "SkeletonGraphicDefault";
            }
            material = s_defaultMaterial;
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

        protected override void Awake()
        {
            base.Awake();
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
