/*
 * Drives audio through Fabric: music plays through a switch component named "Audio_Music", and
 * sound effects are posted as events named after SfxSoundType values. Awake fills a static table
 * of event names once. Start looks up the music switch and applies the mute settings stored in
 * PlayerPrefs. Each mute setter both applies the mute and stores it. The music methods rely on
 * Start having run and found the component, and events default to being posted from the
 * MainAudioListener object.
 */
using UnityEngine;

namespace SolneDex.Bubble.Audio
{
    //Convert string into Fabric.Event
    public class AudioManager : Singleton<AudioManager>
    {
        Fabric.SwitchComponent _musicSwitchComponent;

        void Awake()
        {
            CacheSfxSoundEventName();
        }

        static void CacheSfxSoundEventName()
        {
            if (_sfxSoundTypeEventName != null) return;
            // The table holds 69 slots filled for enum values 1 to 68, so slot 0 stays null, and
            // the null check above builds it only once.
            _sfxSoundTypeEventName = new string[69];

            for (int i = 1; i < 69; i++)
            {
                var type = (SfxSoundType)i;
                _sfxSoundTypeEventName[i] = type.ToString();
            }
        }

        void Start()
        {
            _musicSwitchComponent = Fabric.GetFabricManager.Instance().GetComponentByName("Audio_Music") as Fabric.SwitchComponent;

            SetMusicMute(IsPrefsMusicMute());
            SetSfxMute(IsPrefsSfxMute());
        }

        public bool IsPrefsMusicMute()
        {
            // A missing key reads as 0, so music is unmuted by default; the sfx setting works the
            // same way.
            return PlayerPrefs.GetInt("Music_Mute") != 0;
        }

        void SetPrefMusicMute(bool mute)
        {
            PlayerPrefs.SetInt("Music_Mute", mute ? 1 : 0);
        }

        public bool IsPrefsSfxMute()
        {
            return PlayerPrefs.GetInt("Sfx_Mute") != 0;
        }

        void SetPrefSfxMute(bool mute)
        {
            PlayerPrefs.SetInt("Sfx_Mute", mute ? 1 : 0);
        }

        public void ResumeMusic()
        {
            // Play is posted only when nothing is playing, so repeated calls do not restart the
            // track.
            if (!_musicSwitchComponent.IsPlaying())
            {
                var fromObject = CachedMonoBehavior<MainAudioListener>.Instance.gameObject;
                Fabric.EventManager.Instance.PostEvent("Music", Fabric.EventAction.PlaySound, fromObject);
            }
        }

        public void StopMusic()
        {
            _musicSwitchComponent.Stop();
        }

        public void PlayMusic(MusicType type)
        {
            var name = MusicTypeToName(type);

            // The switch event is sent only when the selected child differs from the requested
            // name, e.g. a MusicType named X maps to "Music_X".
            if (_musicSwitchComponent._selectedComponent == null || _musicSwitchComponent._selectedComponent.name != name)
            {
                GameObject fromObject = CachedMonoBehavior<MainAudioListener>.Instance.gameObject;
                Fabric.EventManager.Instance.PostEvent("Music", Fabric.EventAction.SetSwitch, name, fromObject);
            }
            ResumeMusic();
        }

        public void PlaySound(SfxSoundType type, GameObject fromObject = null)
        {
            var name = SfxSoundTypeToEventName(type);
            if (fromObject == null)
            {
                fromObject = CachedMonoBehavior<MainAudioListener>.Instance.gameObject;
            }
            Fabric.EventManager.Instance.PostEvent(name, fromObject);
        }

        public void SetSfxMute(bool mute)
        {
            // Each group is muted if found and skipped if missing, and the preference is saved
            // either way.
            var playSceneSfx = Fabric.GetFabricManager.Instance().GetComponentByName("Audio_PlaySceneSfx") as Fabric.GroupComponent;
            if (playSceneSfx != null)
            {
                playSceneSfx.Mute = mute;
            }

            var dialogSfx = Fabric.GetFabricManager.Instance().GetComponentByName("Audio_DialogSfx") as Fabric.GroupComponent;
            if (dialogSfx != null)
            {
                dialogSfx.Mute = mute;
            }
            SetPrefSfxMute(mute);
        }

        static string[] _sfxSoundTypeEventName;
        public static string SfxSoundTypeToEventName(SfxSoundType type)
        {
            // Indexed by the enum's integer value; value 0 returns null, and values outside 0 to
            // 68 throw.
            return _sfxSoundTypeEventName[(int)type];
        }

        public static string MusicTypeToName(MusicType type)
        {
            return "Music_" + type.ToString();
        }

        public void SetMusicVolume(float volume)
        {
            _musicSwitchComponent.SetVolume(volume);
        }

        public void SetMusicMute(bool mute)
        {
            _musicSwitchComponent.Mute = mute;
            SetPrefMusicMute(mute);
        }
    }
}
