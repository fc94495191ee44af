using System.Collections.Generic;

namespace SolneDex
{
    /// <summary>
    /// Keeps released objects for reuse; Get makes a new one when none is kept.
    /// </summary>
    public class ObjectPool<T> where T : new()
    {
        readonly Stack<T> m_stack = new Stack<T>();

        public T Get()
        {
            return m_stack.Count > 0 ? m_stack.Pop() : new T();
        }

        public void Release(T element)
        {
            m_stack.Push(element);
        }
    }
}
