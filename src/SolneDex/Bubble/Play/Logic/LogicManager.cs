/*
 * Collects every BaseGameLogic in its children during Awake and starts them one at a time by type.
 * It also owns the ShootLogic block mask, which is created there. IsLogicRunning scans the list,
 * so RunLogic logs an error and does nothing while any collected logic reports running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

namespace SolneDex.Bubble.Play.Logic
{
    public class LogicManager : MonoBehaviour
    {
        private List<BaseGameLogic> m_cutSceneList = new List<BaseGameLogic>();
        
        public ShootLogic m_shootLogic
        {
            get;
            // Null until Awake runs.
            private set;
        }

        private void Awake()
        {
            CollectLogic();

            m_shootLogic = new ShootLogic();
        }
        
        public bool IsLogicRunning
        {
            get
            {
                BaseGameLogic runningLogic = m_cutSceneList.FirstOrDefault(p => p.IsRunning);
                return runningLogic != null;
            }
        }
        
        private void CollectLogic()
        {
            // Only active children are collected, since includeInactive defaults to false.
            BaseGameLogic[] bases = GetComponentsInChildren<BaseGameLogic>();
            foreach (BaseGameLogic b in bases)
            {
                m_cutSceneList.Add(b);
            }
        }
        
        public void RunLogic<T>(Hashtable args = null) where T : BaseGameLogic
        {
            if (IsLogicRunning)
            {
                Debug.LogError("Cut scene is running");
                return;
            }
            
            BaseGameLogic gameLogic = GetLogic<T>();
            gameLogic.StartLogic(args);
        }
        
        public T GetLogic<T>() where T : BaseGameLogic
        {
            // Returns the first collected logic assignable to T, or null when none matches.
            return m_cutSceneList.FirstOrDefault(p => p is T) as T;
        }
    }
}
