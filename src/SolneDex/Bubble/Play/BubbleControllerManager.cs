/*
 * Waits one frame at a time until the GameApp singleton exists and reports its kernel loaded. It
 * then finds every BubbleController among its children and calls Init on each one.
 */
using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class BubbleControllerManager : MonoBehaviour
    {
        BubbleController[] m_bubbleControllers;

        IEnumerator Start()
        {
            while (Singleton<GameApp>.Instance == null || Singleton<GameApp>.Instance.m_isKernelLoaded == false)
            {
                yield return null;
            }

            // GameFactory reads these same children during its own Awake, without waiting for this
            // Init pass.
            m_bubbleControllers = GetComponentsInChildren<BubbleController>();
            foreach (var controller in m_bubbleControllers)
            {
                controller.Init();
            }
        }

        void Update()
        {

        }
    }
}
