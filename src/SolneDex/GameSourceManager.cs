/*
 * Defines GameDataManager, which reads and writes PlayerPrefs values by enum key or by name, and
 * GameServiceManager, which starts the app's child system services. StartLoadServices first
 * initialises and pre-sets up the manager itself. It then collects the enabled child services,
 * sorts them by InitPriority and makes two passes: every PreSetupAsync in priority batches, then
 * every SetupAsync the same way, publishing a loaded event per service. In each pass, services of
 * one priority start together, and the next priority starts only after all of them report
 * complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fabric;
using System.Linq;
using SolneDex.Bubble;
using System;

namespace SolneDex
{
    /// <summary>
    /// 游戏数据类
    /// </summary>
    public class GameDataManager : Singleton<GameDataManager>
    {
        /// <summary>
        /// Each key is stored under its enum member name, so Keys.OpenMode is saved as "OpenMode",
        /// and renaming a member changes which saved value it reads.
        /// </summary>
        public enum Keys
        {
            PlayCount,
            LastShowAdPlayCount,
            UnlimitedLifeTime,
            OpenMode,
            LastShowFreeVideoPlayCount,
        }

        string[] m_keyNames;

        void Awake()
        {
            // Key-based accessors index this array, so they need Awake to have run first.
            m_keyNames = System.Enum.GetNames(typeof(Keys));
        }

        internal bool GetBool(Keys key, bool value = false)
        {
            var name = m_keyNames[(int)key];
            return GetBool(name, value);
		}

        internal bool GetBool(string name, bool value = false)
        {
            // Bools are stored as 1 or 0; any positive stored int reads as true, and zero or a
            // negative value reads as false.
            return PlayerPrefs.GetInt(name, value ? 1 : 0) > 0;
        }

        internal void SetBool(Keys key, bool value)
        {
            var name = m_keyNames[(int)key];
            SetBool(name, value);
        }
        internal void SetBool(string name, bool value)
        {
            PlayerPrefs.SetInt(name, value ? 1 : 0);
        }


        internal int GetInt(Keys key, int value = 0)
		{
            var name = m_keyNames[(int)key];
            return GetInt(name, value);
		}

        internal int GetInt(string name, int value = 0)
        {
            return PlayerPrefs.GetInt(name, value);
        }

        internal void SetInt(Keys key, int value)
        {
            var name = m_keyNames[(int)key];
            SetInt(name, value);
        }

        internal void SetInt(string name, int value)
        {
            PlayerPrefs.SetInt(name, value);
            // Only SetInt writes to disk at once; SetBool and SetFloat wait for Save or for
            // Unity's own save when the app quits.
            PlayerPrefs.Save();
        }

        internal float GetFloat(Keys key, float value = 0f)
        {
            var name = m_keyNames[(int)key];
            return GetFloat(name, value);
        }

        internal float GetFloat(string name, float value = 0f)
        {
            return PlayerPrefs.GetFloat(name, value);
        }

        internal void SetFloat(Keys key, float value)
        {
            var name = m_keyNames[(int)key];
            SetFloat(name, value);
        }

        internal void SetFloat(string name, float value)
        {
            PlayerPrefs.SetFloat(name, value);
        }

        internal void Save()
        {
            PlayerPrefs.Save();
        }

    }

    /// <summary>
    /// Loads the system services that are its children, after its own pre-setup.
    /// </summary>
    public class GameServiceManager : SystemService
    {
        public GameServiceManager()
        {

        }
        public GameApp GameApplication { get; private set; }

        /// <summary>
        /// Sorts by ascending InitPriority; the batching is the same as in
        /// SceneLoader.SetupGameService.
        /// </summary>
        public IEnumerator SetupGameService(List<SystemService> services)
        {
            services.Sort((left, right) =>
            {
                return left.InitPriority - right.InitPriority;
            });


            // Every service is initialised with this manager's dispatcher before any pre-setup
            // starts.
            for (int i = 0; i < services.Count; ++i)
            {
                SystemService s = services[i];
                s.Init(this.EventDispatcher);
            }


            //all service is ready now  we just check is all is preSetup and done
            LinkedList<SystemService> waitList = new LinkedList<SystemService>();
            int lastPriority = 0;
            if (services.Count > 0)
            {
                lastPriority = services[0].InitPriority;
            }

            // First pass; the extra step past the end flushes the last batch. For example,
            // priorities 0, 0, 5 start two PreSetupAsync calls, wait frame by frame until both
            // report PreSetupIsComplete, then start the third.
            for (int i = 0; i <= services.Count; ++i)
            {
                SystemService s = null;
                int priority = 0;
                if (i < services.Count)
                {
                    s = services[i];
                    priority = s.InitPriority;
                }
                if (null == s || priority != lastPriority)
                {
                    while (waitList.Count > 0)
                    {
                        LinkedListNode<SystemService> nextNode = waitList.First;
                        while (nextNode != null)
                        {
                            var node = nextNode;
                            nextNode = node.Next;
                            SystemService eachS = node.Value;
                            if (eachS.PreSetupIsComplete)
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
                    lastPriority = priority;
                }

                waitList.AddLast(s);
                StartCoroutine(s.PreSetupAsync());
            }
            //force to call setup
            for (int i = 0; i <= services.Count; ++i)
            {
                // Second pass: the same batching with SetupAsync, begun only after every pre-setup
                // has finished.
                SystemService s = null;
                int priority = 0;
                if (i < services.Count)
                {
                    s = services[i];
                    priority = s.InitPriority;
                }
                if (null == s || priority != lastPriority)
                {
                    while (waitList.Count > 0)
                    {
                        LinkedListNode<SystemService> nextNode = waitList.First;
                        while (nextNode != null)
                        {
                            var node = nextNode;
                            nextNode = node.Next;
                            SystemService eachS = node.Value;
                            if (eachS.SetupIsComplete)
                            {
                                // A service's loaded event goes out in the first frame its
                                // SetupIsComplete is seen true, so events follow batch order but
                                // not always the order within a batch.
                                this.Publish(new Bubble.Event.OnSystemServiceLoadedEvent() { service = eachS }, false, false);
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
                    lastPriority = priority;
                }
                waitList.AddLast(s);
                StartCoroutine(s.SetupAsync());
            }
        }

        public IEnumerator StartLoadServices(GameApp application)
        {
            // The manager initialises and pre-sets up itself, checking once per frame, before it
            // looks at its children.
            Init(application.MainEventDispatcher);
            StartCoroutine(PreSetupAsync());
            while (!PreSetupIsComplete)
                yield return null;

            this.GameApplication = application;

            // Disabled services are skipped. GetComponentsInChildren also returns the manager's
            // own component, which is removed below so it is not set up again as a child.
            IEnumerable<SystemService> services = GetComponentsInChildren<SystemService>().Where(s => s.enabled);

            List<SystemService> sl = new List<SystemService>();
            sl.AddRange(services);
            sl.Remove(this);

            yield return StartCoroutine(SetupGameService(sl));

            CachedData();
            
            Debug.Log("all service is loaded");
        }

        /// <summary>
        /// Only the reads of each Instance matter here; the if bodies are empty.
        /// </summary>
        private void CachedData()
        {
            if (!CachedMonoBehavior<GameServiceManager>.Instance) { }
            if (!CachedMonoBehavior<TextureManager>.Instance) { }
            if (!CachedMonoBehavior<MainAudioListener>.Instance) { }
        }
    }
}
