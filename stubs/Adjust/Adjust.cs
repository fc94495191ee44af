// Stand-in for the Adjust analytics SDK (com.adjust.sdk): own code, written from the game's calls. Nothing is
// sent anywhere: its start is logged ("adjust: start app ...").
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel { Verbose = 1, Info = 3 }

    public enum AdjustEnvironment { Sandbox, Production }

    /// <summary>The SDK's scene object: set up from its fields when it wakes, as the real one starts itself.</summary>
    public class Adjust : MonoBehaviour
    {
        public string appToken = "";
        public AdjustLogLevel logLevel = AdjustLogLevel.Info;
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;

        void Awake()
        {
            Debug.Log("adjust: start app " + appToken + " " + environment + " log " + logLevel);
        }
    }
}
