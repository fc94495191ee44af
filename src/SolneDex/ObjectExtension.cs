/*
 * Lets any MonoBehaviour fetch the cached instance of T through CachedMonoBehavior.
 */
using SolneDex.Bubble;
using UnityEngine;

namespace SolneDex
{
    public static class ObjectExtension
    {
        public static T FindObjectOfTypeInCache<T>(this MonoBehaviour self) where T : MonoBehaviour
        {
            return CachedMonoBehavior<T>.Instance;
        }
    }
}
