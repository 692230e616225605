using System.Collections.Generic;

namespace VelroVia
{
    /// <summary>
    /// 对象池
    /// Get hands out a pooled object or a new one; Release calls the object's own Release and keeps
    /// it for the next Get.
    /// </summary>
    public class ObjectPool<T> where T : ICollectable, new()
    {
        private Stack<T> m_stack = new Stack<T>();

        public T Get()
        {
            if (m_stack.Count > 0)
            {
                return m_stack.Pop();
            }
            return new T();
        }

        /// <summary>
        /// A null or an object already in the pool is ignored, so one object is never handed out
        /// twice.
        /// </summary>
        public void Release(T element)
        {
            if (element == null || m_stack.Contains(element))
            {
                return;
            }
            element.Release();
            m_stack.Push(element);
        }
    }
}
