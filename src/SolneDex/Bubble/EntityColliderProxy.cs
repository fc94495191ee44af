using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// A collider's link to the entity it belongs to, with the entity's type.
    /// </summary>
    public class EntityColliderProxy : MonoBehaviour
    {
        protected EntityBase _Entity;

        public virtual EntityType.Type entityType
        {
            get { return EntityType.Type.None; }
        }
    }
}
