// Stand-in for spine-unity's SkeletonRenderer and SkeletonAnimation components: own code, the
// members src/ calls. Initialize builds the Skeleton from skeletonDataAsset (with initialSkinName)
// and, for SkeletonAnimation, a fresh AnimationState that plays AnimationName on track 0 when one
// is set. SkeletonAnimation's Update advances the state by Time.deltaTime times timeScale, so the
// tracks' events, completions and ends come with game time. Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";

        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] internal bool valid;

        /// <summary>The skeleton, made on first use.</summary>
        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>Builds the skeleton from the data asset; overwrite rebuilds it when one exists.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            skeleton = null;
            valid = false;
            if (skeletonDataAsset == null) return;
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            if (data == null) return;
            valid = true;
            skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public Spine.AnimationState state;
        public bool loop;
        public float timeScale = 1f;
        [SerializeField] protected string _animationName;

        public Spine.AnimationState AnimationState { get { return state; } }

        /// <summary>Track 0's animation; setting another name plays it (with loop), an empty one clears the track.</summary>
        public string AnimationName
        {
            get
            {
                if (!valid) return _animationName;
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value && valid)
                {
                    TrackEntry current = state.GetCurrent(0);
                    if (current != null && current.Animation.Name == value && current.Loop == loop) return;
                }
                _animationName = value;
                if (!valid) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = null;
            if (!valid) return;
            state = new Spine.AnimationState(skeleton.Data);
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!valid || state == null) return;
            state.Update(deltaTime * timeScale);
        }
    }
}
