using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Fire effect over the play background, shown only while this component is enabled (super mode).
    /// </summary>
    public class FX_Fire : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_fireEffect;

        void OnEnable()
        {
            SetFireVisible(true);
        }

        void OnDisable()
        {
            SetFireVisible(false);
        }

        void SetFireVisible(bool visible)
        {
            if (m_fireEffect != null)
            {
                m_fireEffect.SetActive(visible);
            }
        }
    }
}
