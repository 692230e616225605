/*
 * Action that sets a looping "idle" animation on track 0 of the target skeleton. It first clears
 * every track when ClearAllTracks is set, and a missing target fails.
 */
using Spine;
using Spine.Unity;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Daltetec/Skeleton动画")]
public class PlayIdle : Action
{
    public SharedSkeletonAnim Target;
    public bool  ClearAllTracks;

    public override TaskStatus OnUpdate()
    {
        if (Target.Value == null)
        {
            return TaskStatus.Failure;
        }

        if (ClearAllTracks)
        {
            Target.Value.AnimationState.ClearTracks();
        }

        Target.Value.AnimationState.SetAnimation(0,"idle" ,true);
        return TaskStatus.Success;
    }
}
