using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble.LevelSelect
{
    /// <summary>
    /// Turns its target on or off after a delay (at once for 0); a later call replaces a pending one.
    /// </summary>
    public class GameObjectEnabler : MonoBehaviour
    {
        public GameObject m_targetGameObject;

        public void EnableWithDelay(float delay)
        {
            SetActiveWithDelay(true, delay);
        }

        public void DisableWithDelay(float delay)
        {
            SetActiveWithDelay(false, delay);
        }

        void SetActiveWithDelay(bool active, float delay)
        {
            StopAllCoroutines();
            if (delay <= 0f || !gameObject.activeInHierarchy)
            {
                m_targetGameObject.SetActive(active);
                return;
            }
            StartCoroutine(SetActiveCoroutine(active, delay));
        }

        IEnumerator SetActiveCoroutine(bool active, float delay)
        {
            yield return new WaitForSeconds(delay);
            m_targetGameObject.SetActive(active);
        }
    }
}
