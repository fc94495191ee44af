/*
 * Subscribes a no-op handler to a private event struct on its own dispatcher in Start, then
 * publishes that event 200 times every frame from Update.
 */
using UnityEngine;
using SolneDex;

public class TestEventDispatch : MonoBehaviour
{
    private struct DumpyEvent
    {
        public string name;
    }

    private EventDispatcher dispatcher = new EventDispatcher();

    // Use this for initialization
    void Start ()
    {
        dispatcher.OnEvent<DumpyEvent>().Subscribe(OnReceiveEvent);
    }

    void OnReceiveEvent(DumpyEvent e)
    {
        
    }

    void SendEvent()
    {
        DumpyEvent dumpy = new DumpyEvent();
        dumpy.name = string.Empty;

        dispatcher.Publish(dumpy);
    }
	
	// Update is called once per frame
	void Update ()
    {
        int loopCount = 200;
        // Post-decrement gives exactly 200 passes, for counts 200 down to 1.
        while (loopCount-- > 0)
        {
            SendEvent();
        }
    }
}
