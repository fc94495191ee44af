using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// The boot splash (the game's logo), up while the kernel loads until the first scene is shown.
    /// </summary>
    public class MainLogoUI : MonoBehaviour
    {
        // the logo's root; this object itself when unset
        [SerializeField]
        GameObject m_logoRoot;

        GameObject LogoRoot
        {
            get { return m_logoRoot != null ? m_logoRoot : gameObject; }
        }

        public bool IsShow()
        {
            return LogoRoot.activeSelf;
        }

        public void ShowLogo()
        {
            LogoRoot.SetActive(true);
        }

        public void HideLogo()
        {
            LogoRoot.SetActive(false);
        }
    }
}
