// Stand-in for Behavior Designer's tasks (BehaviorDesigner.Runtime.Tasks): own code, the members
// src/ uses. A task is a plain object that a BehaviorTree makes from its external tree's data; the
// tree calls OnAwake once, then for each run of the task OnStart, OnUpdate every frame until it
// returns Success or Failure, and OnEnd. Owner is the tree, gameObject and transform its object's.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive = 0, Failure = 1, Success = 2, Running = 3 }

    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        private Behavior m_owner;

        public Behavior Owner
        {
            get { return m_owner; }
            set
            {
                m_owner = value;
                gameObject = value == null ? null : value.gameObject;
                transform = value == null ? null : value.transform;
            }
        }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnReset() { }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = false)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Basic.Math
{
    using BehaviorDesigner.Runtime;

    /// <summary>Compares float1 with float2 by operation: Success when it holds, else Failure.</summary>
    public class FloatComparison : Conditional
    {
        public enum Operation { LessThan, LessThanOrEqualTo, EqualTo, NotEqualTo, GreaterThanOrEqualTo, GreaterThan }

        public Operation operation;
        public SharedFloat float1;
        public SharedFloat float2;

        public override TaskStatus OnUpdate()
        {
            float a = float1.Value, b = float2.Value;
            bool result;
            switch (operation)
            {
                case Operation.LessThan: result = a < b; break;
                case Operation.LessThanOrEqualTo: result = a <= b; break;
                case Operation.EqualTo: result = Mathf.Approximately(a, b); break;
                case Operation.NotEqualTo: result = !Mathf.Approximately(a, b); break;
                case Operation.GreaterThanOrEqualTo: result = a >= b; break;
                default: result = a > b; break;
            }
            return result ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityAnimator
{
    // src/ViscidityBomb.cs imports this namespace of the package's Animator tasks but uses none of
    // them; this marker only lets the namespace exist.
    internal static class NamespaceMarker { }
}
