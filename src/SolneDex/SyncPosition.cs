/*
 * Copies a target transform's world position onto this object every frame, keeping its own z when
 * m_ignoreZ is set.
 */
using UnityEngine;

namespace SolneDex 
{
    public class SyncPosition : MonoBehaviour 
    {
        public bool m_ignoreZ = false;
        public Transform m_targetTransform;
        private Transform m_transform;

        void Start()
        {
            this.m_transform = this.transform;
        }

        void Update()
        {
            // m_targetTransform must be assigned, or this line throws every frame.
            Vector3 setPos = m_targetTransform.position;
            Vector3 selfPos = m_transform.position;
            if (m_ignoreZ)
            {
                selfPos.x = setPos.x;
                selfPos.y = setPos.y;
            }
            else
            {
                selfPos = setPos;
            }
            m_transform.position = selfPos;
        }
    }    
}
