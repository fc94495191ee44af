using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// Keeps a list of items, each with a probability, and picks one of them at random.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class ShuffleRandom<T>
    {
        internal class RandomInfo
        {
            public T userItem;
            public float probability;

            public float proStart;
            public float proEnd;

            public float scale; // The scale of base on start index with 1
        }

        public List<RandomInfo> m_probabilites { get; private set; }

        int m_cursor;

        public ShuffleRandom()
        {
            m_probabilites = new List<RandomInfo>();  
        }

        internal RandomInfo AddItem(T userItem, float probability)
        {
            RandomInfo info = m_probabilites.FirstOrDefault(p => p.userItem.Equals(userItem));
            if (info == null)
            {
                info = new RandomInfo();
                m_probabilites.Add(info);
            }
            info.probability = probability;
            info.userItem = userItem;
            info.scale = 1;
            
            return info;
        }
        public bool RemoveItem(T userItem)
        {
            RandomInfo info = m_probabilites.FirstOrDefault(p => p.userItem.Equals(userItem));
            if (info != null)
            {
                return m_probabilites.Remove(info);
            }
            return false;
        }

        internal void UpdateProbability()
        {
            
        }

        public T NextItem()
        {
            float r = UnityEngine.Random.Range(0f, m_probabilites.Sum(p => p.probability));

            RandomInfo info = m_probabilites.FirstOrDefault(p => (r -= p.probability) < 0) ?? m_probabilites[m_probabilites.Count - 1];

            return info.userItem;
        }
        public bool HasUserItem(T userItem)
        {
            RandomInfo info = m_probabilites.FirstOrDefault(p => p.userItem.Equals(userItem));

            return info != null;
        }


    }
}
