using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// The first live T in the loaded scenes, looked up again once the cached one is gone.
    /// </summary>
    public static class CachedMonoBehavior<T> where T : MonoBehaviour
    {
        static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = Object.FindObjectOfType<T>();
                }
                return s_instance;
            }
        }
    }
}
