/*
 * Scene of type Level that hands its setup and teardown to its LevelGame component and publishes
 * itself through the static Instance in Awake. Setup waits for LevelGame's start coroutine, and
 * unload returns LevelGame's finish coroutine directly. When ready, it notifies LevelGame and
 * shows or hides the banner according to no-ad mode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SolneDex.Bubble.Level;
using UnityEngine.UI;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Audio;
using SolneDex.Advertisement;
using SolneDex.Bubble.LevelSelect;

namespace SolneDex.Bubble
{
    public class LevelScene : BaseScene
    {
        public static LevelScene Instance;
        LevelSceneSettings m_sceneSetting;
        public LevelGame levelGame;
        public override SceneInfo.Type SceneType
        {
            get { return SceneInfo.Type.Level; }
        }

        void Awake()
        {
            Instance = this;
        }

        public override void OnKernelLoaded()
        {
            base.OnKernelLoaded();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override IEnumerator SetupSceneAsync(SceneSettings settings)
        {
            // The as cast yields null for any other settings type, and that null is passed on to
            // LevelGame unchanged.
            m_sceneSetting = settings as LevelSceneSettings;
            yield return levelGame.StartLevelSceneCoroutine(m_sceneSetting);
        }

        public override IEnumerator UnLoadSceneAsync()
        {
            return levelGame.FinishLevelSceneCoroutine();
        }

        void OnApplicationFocus(bool focusStatus)
        {
        }

   
       /// <summary>
       /// Does not call base, so the loading UI is not removed by this method.
       /// </summary>
       internal override void OnSceneReady()
        {
            levelGame.OnSceneReady();
            bool isNoAd = Singleton<Player>.Instance.IsNoAdMode();
            if(isNoAd)
            {
                Singleton<AdvertisementManager>.Instance.HideBanner();
            }
            else
            {
                Singleton<AdvertisementManager>.Instance.ShowBanner();
            }
        }


    }
}
