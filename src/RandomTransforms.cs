/*
 * Action that picks a random transform from a shared list into Result. When ResIncludeOri is set,
 * exactly one pick is taken. Otherwise it rerolls until the pick differs from the previous Result.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Daltetec/随机Transforms")]
public class RandomTransforms : Action
{
    public SharedTransformList Transforms;
    public SharedTransform Result;
    [BehaviorDesigner.Runtime.Tasks.Tooltip("随机结果是否有可能与原Result相同")]
    public bool ResIncludeOri;
    public override TaskStatus OnUpdate()
    {
        if (Transforms.Value == null || Transforms.Value.Count == 0)
        {
            return TaskStatus.Failure;
        }

        // A one-entry list that equals the current Result can never produce a different pick, so
        // the task fails at once.
        if(!ResIncludeOri && Transforms.Value.Count == 1 && Transforms.Value[0]==Result.Value)
        {
            return TaskStatus.Failure;
        }
        int tries = 0;
        Transform tr = Result.Value;
        // Repicks until the result differs from the previous Result, unless it may stay the same.
        while (tr==Result.Value && (tries == 0 || !ResIncludeOri))
        {
            Result.Value = Transforms.Value[UnityEngine.Random.Range(0, Transforms.Value.Count)];
            tries++;
            // This cap stops an endless loop, for example when every entry equals the previous
            // Result.
            if (tries >= 10000)
            {
                Debug.Log("循环次数超限10000次");
                return TaskStatus.Failure;
            }
        }
        return TaskStatus.Success;
    }
}
