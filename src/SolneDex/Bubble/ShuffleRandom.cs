/*
 * Picks an item with chance proportional to its weight. NextItem draws a number between zero and
 * the total weight, then subtracts the weights in list order until the remainder goes negative.
 */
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

        public List<RandomInfo> m_probabilities { get; private set; }

        int m_cursor;

        public ShuffleRandom()
        {
            m_probabilities = new List<RandomInfo>();  
        }

        internal RandomInfo AddItem(T userItem, float probability)
        {
            // Items are matched with Equals, so adding an existing item replaces its weight and
            // resets its scale instead of adding a duplicate.
            RandomInfo info = m_probabilities.FirstOrDefault(p => p.userItem.Equals(userItem));
            if (info == null)
            {
                info = new RandomInfo();
                m_probabilities.Add(info);
            }
            info.probability = probability;
            info.userItem = userItem;
            info.scale = 1;
            
            return info;
        }
        public bool RemoveItem(T userItem)
        {
            RandomInfo info = m_probabilities.FirstOrDefault(p => p.userItem.Equals(userItem));
            if (info != null)
            {
                return m_probabilities.Remove(info);
            }
            return false;
        }

        internal void UpdateProbability()
        {
            
        }

        public T NextItem()
        {
            float r = UnityEngine.Random.Range(0f, m_probabilities.Sum(p => p.probability));

            // Example: weights 1 and 3 with r = 2.5 leave 1.5 after the first item and -1.5 after
            // the second, so the second is chosen. If r equals the total, nothing goes negative
            // and the last item is returned; an empty list makes that fallback index -1.
            RandomInfo info = m_probabilities.FirstOrDefault(p => (r -= p.probability) < 0) ?? m_probabilities[m_probabilities.Count - 1];

            return info.userItem;
        }
        public bool HasUserItem(T userItem)
        {
            RandomInfo info = m_probabilities.FirstOrDefault(p => p.userItem.Equals(userItem));

            return info != null;
        }


    }
}
