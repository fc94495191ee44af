using System.Collections.Generic;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Reusable lists: Get an empty one, Release it when done.
    /// </summary>
    public static class ListPool<T>
    {
        static readonly Stack<List<T>> s_pool = new Stack<List<T>>();

        public static List<T> Get()
        {
            return s_pool.Count > 0 ? s_pool.Pop() : new List<T>();
        }

        public static void Release(List<T> list)
        {
            if (list == null || s_pool.Contains(list))
            {
                return;
            }
            list.Clear();
            s_pool.Push(list);
        }
    }
}
