/*
 * Behavior tree action that succeeds only when no listed object is active in the hierarchy. A null
 * or empty list also succeeds, and the first active object found fails the task.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Daltetec/GameObject")]
public class CheckGameObjectsActive : Action {
    public SharedGameObjectList Target;
    public override TaskStatus OnUpdate()
    {
        if (Target.Value == null || Target.Value.Count == 0)
        {
            return TaskStatus.Success;
        }

        foreach (var go in Target.Value)
        {
            if (go.activeInHierarchy)
            {
                return TaskStatus.Failure;

            }
        }
        return TaskStatus.Success;
    }
}
