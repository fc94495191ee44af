using SolneDex.Bubble;
using UnityEngine;

namespace SolneDex
{
    /// <summary>
    /// The one live instance of a manager in the loaded scenes; null when there is none.
    /// Looked up and cached as CachedMonoBehavior does.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance
        {
            get { return CachedMonoBehavior<T>.Instance; }
        }

        public static bool HasInstance
        {
            get { return Instance != null; }
        }
    }
}
