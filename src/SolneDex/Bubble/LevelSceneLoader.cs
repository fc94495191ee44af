/*
 * Loads and unloads the level-selection scene. Unloading waits for the scene's async teardown and
 * then calls its finish hook. Loading first runs the game services found under the level scene
 * through priority-ordered setup, then runs the scene's own setup.
 */
using System.Collections;
using System.Collections.Generic;
using SolneDex.Bubble.LevelSelect;

namespace SolneDex.Bubble
{
    public class LevelSceneLoader : SceneLoader
    {
        public override SceneInfo.Type type
        {
            get { return SceneInfo.Type.Level; }
        }

        public override IEnumerator OnUnLoadScene(BaseScene scene)
        {
            yield return StartCoroutine(scene.UnLoadSceneAsync());
            scene.OnFinishUnLoadScene();
        }

        public override IEnumerator OnLoadScene(BaseScene scene, SceneSettings settings = null)
        {
            LevelSelectUI levelSceneLayout = this.FindObjectOfTypeInCache<LevelSelectUI>();

            //setup service
            {
                // Services are gathered from the hierarchy of LevelScene.Instance, not from the
                // scene argument, and the loader waits for all of them before the scene setup
                // starts.
                BaseGameService[] services = LevelScene.Instance.GetComponentsInChildren<BaseGameService>();
                List<BaseGameService> servicesList = new List<BaseGameService>();
                servicesList.AddRange(services);
                yield return StartCoroutine(SetupGameService(scene, servicesList));
            }

            yield return StartCoroutine(scene.SetupSceneAsync(settings));
            scene.OnFinishSetupScene(settings);
        }
    }
}
