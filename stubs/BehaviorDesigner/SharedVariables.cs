// Stand-in for Behavior Designer's shared variables (BehaviorDesigner.Runtime.SharedVariable and
// the Shared* types src/ uses): own code. A shared variable is a named box for a value; a tree's
// tasks that name the same variable hold the same box, so what one task writes the next reads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public abstract class SharedVariable
    {
        /// <summary>The name it has in its tree (empty for a task's own value).</summary>
        internal string Name { get; set; }

        internal abstract object GetValue();
        internal abstract void SetValue(object value);

        internal abstract Type ValueType { get; }

        public override string ToString() { return (Name ?? string.Empty) + "=" + GetValue(); }
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        public T Value { get { return mValue; } set { mValue = value; } }

        internal override object GetValue() { return mValue; }

        internal override void SetValue(object value) { mValue = value == null ? default(T) : (T)value; }

        internal override Type ValueType { get { return typeof(T); } }
    }

    [Serializable]
    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) { return new SharedFloat { Value = value }; }
    }

    [Serializable]
    public class SharedInt : SharedVariable<int>
    {
        public static implicit operator SharedInt(int value) { return new SharedInt { Value = value }; }
    }

    [Serializable]
    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) { return new SharedTransform { Value = value }; }
    }

    [Serializable]
    public class SharedTransformList : SharedVariable<List<Transform>>
    {
        public static implicit operator SharedTransformList(List<Transform> value) { return new SharedTransformList { Value = value }; }
    }

    [Serializable]
    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { Value = value }; }
    }

    [Serializable]
    public class SharedGameObjectList : SharedVariable<List<GameObject>>
    {
        public static implicit operator SharedGameObjectList(List<GameObject> value) { return new SharedGameObjectList { Value = value }; }
    }
}
