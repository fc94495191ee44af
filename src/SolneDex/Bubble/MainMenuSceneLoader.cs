/*
 * Loader for the main menu scene: unloading waits for the scene's async teardown before calling
 * its finish hook, and loading runs only the scene's async setup and then its finish hook, with no
 * game services.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace SolneDex.Bubble
{
    public class MainMenuSceneLoader : SceneLoader
    {
        public override SceneInfo.Type type
        {
            get { return SceneInfo.Type.MainMenu; }
        }

        public override IEnumerator OnUnLoadScene(BaseScene scene)
        {
            yield return StartCoroutine(scene.UnLoadSceneAsync());
            scene.OnFinishUnLoadScene();
        }

        public override IEnumerator OnLoadScene(BaseScene scene, SceneSettings settings = null)
        {
            yield return StartCoroutine(scene.SetupSceneAsync(settings));
            scene.OnFinishSetupScene(settings);
        }
    }
}
