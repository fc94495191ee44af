/*
 * Collider proxy whose reported entity type comes from the serialized type field and whose entity
 * is assigned from code through SetEntity.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public class CustomColliderProxy : EntityColliderProxy
    {
        public EntityType.Type type;

        public override EntityType.Type entityType
        {
            get
            {
                return type;
            }
        }

        public void SetEntity(EntityBase entity)
        {
            _Entity = entity;
        }
    }
}
