/*
 * Action that stores the shared list's count in Result. It fails and leaves Result unchanged when
 * the list is null.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;


[TaskCategory("Daltetec/GameObject")]
public class GetGameObjectsCount : Action
{
    public SharedGameObjectList Target;
    public SharedInt Result;

    public override TaskStatus OnUpdate()
    {
        if (Target.Value == null)
        {
            return TaskStatus.Failure;
        }

        Result.Value = Target.Value.Count;
        return TaskStatus.Success;
    }
}
