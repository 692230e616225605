/*
 * Action that copies the list entry at Index into Result. It fails on a null list or an index past
 * the end, for example Index 3 with three entries.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;


[TaskCategory("Daltetec/GameObject")]
public class GetGameObjectInList : Action
{
    public SharedGameObjectList Target;
    public SharedInt Index = 0;
    public SharedGameObject Result;


    public override TaskStatus OnUpdate()
    {
        if (Target.Value == null)
        {
            return TaskStatus.Failure;
        }

        if(Index.Value>Target.Value.Count-1)
        {
            return TaskStatus.Failure;
        }

        Result.Value = Target.Value[Index.Value];
        return TaskStatus.Success;
    }
}
