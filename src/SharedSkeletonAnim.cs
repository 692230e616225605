/*
 * Behavior tree shared variable holding a SkeletonAnimation, which can be implicitly created from
 * one.
 */
using BehaviorDesigner.Runtime;
using Spine.Unity;

[System.Serializable]
public class SharedSkeletonAnim:SharedVariable<SkeletonAnimation>
{
    public static implicit operator SharedSkeletonAnim(SkeletonAnimation value) { return new SharedSkeletonAnim {Value = value}; }
}
