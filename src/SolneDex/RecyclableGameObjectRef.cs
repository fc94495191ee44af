namespace SolneDex
{
    /// <summary>
    /// A handle on a pooled object that turns invalid once the object is despawned or destroyed.
    /// </summary>
    public struct RecyclableGameObjectRef
    {
        public RecyclableGameObject m_refObject;

        public RecyclableGameObjectRef(RecyclableGameObject refObject)
        {
            m_refObject = refObject;
        }

        public bool IsValid()
        {
            return m_refObject != null && (m_refObject.m_isSpawned || m_refObject.m_poolPrefab == null);
        }
    }
}
