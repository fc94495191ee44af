/*
 * Base for the per-scene-type loaders that SceneManager looks up by type and runs as coroutines.
 * Subclasses report their scene type and override load and unload. SetupGameService starts scene
 * services in batches by priority.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace SolneDex.Bubble
{
    public abstract class SceneLoader : MonoBehaviour
    {
        public abstract SceneInfo.Type type { get; }

        public virtual void Reset()
        {

        }

        public virtual IEnumerator OnUnLoadScene(BaseScene scene)
        {
            yield break;
        }

        public virtual IEnumerator OnLoadScene(BaseScene scene, SceneSettings settings)
        {
            yield break;
        }

        public IEnumerator SetupGameService(BaseScene scene, List<BaseGameService> services)
        {
            // Sorts by ascending InitPriority; List.Sort is not stable, so services with equal
            // priority may end up in any order.
            services.Sort((left, right) =>
            {
                return left.InitPriority - right.InitPriority;
            });


            // Every service is initialised with the scene's dispatcher before any setup coroutine
            // starts.
            for (int i = 0; i < services.Count; ++i)
            {
                BaseGameService service = services[i];
                service.Init(scene.KernelEventDispatcher);
            }

            LinkedList<BaseGameService> waitList = new LinkedList<BaseGameService>();
            int lastPriority = 0;
            if (services.Count > 0)
            {
                lastPriority = services[0].InitPriority;
            }

            // Runs one step past the end, and that step has no service, so it flushes the last
            // batch. Services of equal priority start together. When the priority changes, the
            // loop checks each frame until every started service reports SetupIsComplete. For
            // example, priorities 1, 1, 2 start two services, wait for both, then start the third
            // and wait for it.
            for (int i = 0; i <= services.Count; ++i)
            {
                BaseGameService service = null;
                int priority = 0;
                if (i < services.Count)
                {
                    service = services[i];
                    priority = service.InitPriority;
                }
                if (null == service || (priority != lastPriority))
                {
                    while (waitList.Count > 0)
                    {
                        LinkedListNode<BaseGameService> nextNode = waitList.First;
                        while (nextNode != null)
                        {
                            var node = nextNode;
                            nextNode = node.Next;
                            BaseGameService waitingService = node.Value;
                            if (waitingService.SetupIsComplete)
                            {
                                waitList.Remove(node);
                            }
                        }
                        if (waitList.Count > 0)
                        {
                            yield return null;
                        }
                    }

                    if (null == service)
                    {
                        //we are done
                        break;
                    }
                    lastPriority = priority;
                }

                waitList.AddLast(service);
                // Setup coroutines run on the scene object, so Unity stops them if that object is
                // destroyed or deactivated.
                scene.StartCoroutine(service.SetupAsync());
            }
        }
    }
}
