/*
 * Conditional that writes the 3D distance between two transforms into Distance. It copies that
 * value into the comparison's first operand and returns the comparison's own result. A missing
 * transform fails, and resetting the task zeroes Distance.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Basic.Math;
using UnityEngine;


[TaskCategory("Daltetec/计算")]
public class GetDistance : Conditional 
{
    public SharedTransform Target1;
    public SharedTransform Target2;
    public SharedFloat Distance;
    public FloatComparison FC;
    
    public override TaskStatus OnUpdate()
    {
        if (Target1.Value == null || Target2.Value == null)
        {
            return TaskStatus.Failure;
        }

        Distance.Value = Vector3.Distance(Target1.Value.position, Target2.Value.position);
        FC.float1.Value = Distance.Value;
        return FC.OnUpdate();
    }

    public override void OnReset()
    {
        Distance.Value = 0;
    }
}
