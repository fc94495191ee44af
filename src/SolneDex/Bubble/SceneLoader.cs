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
            services.Sort((left, right) =>
            {
                return left.InitPriority - right.InitPriority;
            });


            for (int i = 0; i < services.Count; ++i)
            {
                BaseGameService s = services[i];
                s.Init(scene.KernelEventDispatcher);
            }

            LinkedList<BaseGameService> waitList = new LinkedList<BaseGameService>();
            int lastP = 0;
            if (services.Count > 0)
            {
                lastP = services[0].InitPriority;
            }

            for (int i = 0; i <= services.Count; ++i)
            {
                BaseGameService s = null;
                int p = 0;
                if (i < services.Count)
                {
                    s = services[i];
                    p = s.InitPriority;
                }
                if (null == s || (p != lastP))
                {
                    while (waitList.Count > 0)
                    {
                        LinkedListNode<BaseGameService> nextNode = waitList.First;
                        while (nextNode != null)
                        {
                            var node = nextNode;
                            nextNode = node.Next;
                            BaseGameService eachS = node.Value;
                            if (eachS.SetupIsComplete)
                            {
                                waitList.Remove(node);
                            }
                        }
                        if (waitList.Count > 0)
                        {
                            yield return null;
                        }
                    }

                    if (null == s)
                    {
                        //we are done
                        break;
                    }
                    lastP = p;
                }

                waitList.AddLast(s);
                scene.StartCoroutine(s.SetupAsync());
            }
        }
    }
}
