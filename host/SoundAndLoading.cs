// The kernel's sound effects (one Fabric component a sound, in the dialog or the play-scene group) and the loading
// overlay's spinner.
using System;
using SolneDex.Bubble;
using SolneDex.Bubble.Audio;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Each sound effect's component, listening for its event: buttons, dialogs and results in
        /// Audio_DialogSfx, the rest in Audio_PlaySceneSfx (AudioManager mutes both groups).</summary>
        static void BuildSfx(GameObject fabric)
        {
            Transform dialog = fabric.transform.Find("Audio_DialogSfx"), play = fabric.transform.Find("Audio_PlaySceneSfx");
            foreach (SfxSoundType type in Enum.GetValues(typeof(SfxSoundType)))
            {
                if (type == SfxSoundType.End) continue;
                string name = type.ToString();
                bool isDialog = name.StartsWith("Sfx_Generic_") || name.StartsWith("Sfx_Show_") || name.StartsWith("Sfx_Game_");
                var sfx = Go(name, isDialog ? dialog : play);
                sfx.AddComponent<Fabric.Component>();
                sfx.AddComponent<Fabric.EventListener>()._eventName = name;
            }
        }

        /// <summary>The turning wheel on the loading overlay.</summary>
        static void LoadingSpinner(Transform loadingUI)
        {
            var image = Image("Spinner", loadingUI, "UI/LoadingSpinner", 0, -300, 80, 80);
            Set(image.gameObject.AddComponent<SimpleLoadingProgress>(), "_loadingImage", image);
        }
    }
}
