/*
 * Declares an entity type with no members beyond those it inherits from EntityBase.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class IceDissolveEntity : EntityBase
    {
    }
}
