/*
 * Stack of inactive gadget instances: CreatePool fills it once with max copies of m_prefab, and
 * Get pops one or instantiates a new one when it is empty. Put deactivates a gadget and reparents
 * it under the pool, and it needs CreatePool to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class GadgetPool : MonoBehaviour
	{
		private Stack<GadgetEntity> m_pool;

		public GadgetEntity m_prefab;

		public void CreatePool(int max)
		{
			if (m_pool != null)
			{
				return;
			}
			m_pool = new Stack<GadgetEntity>(max);
			while (max-- > 0)
			{
				GadgetEntity newEntity = Instantiate(m_prefab);
				Put(newEntity);
			}
		}

		public GadgetEntity Get()
		{
			return m_pool.Count > 0 ? m_pool.Pop() : Instantiate(m_prefab);
		}

		public void Put(GadgetEntity gadget)
		{
			gadget.gameObject.SetActive(false);
			gadget.transform.SetParent(transform, false);
			m_pool.Push(gadget);
		}
	}
}
