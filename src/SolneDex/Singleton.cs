using UnityEngine;

namespace SolneDex
{
    /// <summary>
    /// The one live instance of a manager in the loaded scenes; null when there is none.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                }
                return s_instance;
            }
        }

        public static bool HasInstance
        {
            get { return Instance != null; }
        }
    }
}
