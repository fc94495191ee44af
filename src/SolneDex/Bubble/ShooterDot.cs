/*
 * Recyclable game object that carries a single public distance value.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public class ShooterDot : RecyclableGameObject
    {
        public float distance;

    }
}
