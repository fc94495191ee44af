/*
 * Popup with cancel and login buttons: cancel asks UIManager to hide it, login only disables both
 * buttons, and OnEnable makes both interactable again each time it is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using SolneDex;
using SolneDex.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UIFacebookLoginPopup : MonoBehaviour 
    {
        [SerializeField]
        private Button m_buttonCancel;

        [SerializeField]
        private Button m_buttonLogin;

        void Start()
        {
            m_buttonCancel.onClick.AddListener(OnButtonCancelClick);
            m_buttonLogin.onClick.AddListener(OnButtonLoginClick);
        }

        void OnEnable()
        {
            m_buttonLogin.interactable = true;
            m_buttonCancel.interactable = true;
        }

        void OnButtonCancelClick()
        {
            UIManager.Instance.HidePopup(this.GetComponent<UIPopup>());
        }

        void OnButtonLoginClick()
        {
            m_buttonCancel.interactable = false;
            // Both stay disabled until the object is disabled and enabled again.
            m_buttonLogin.interactable = false;
        }

        public void ResetEvent()
        {
           
        }
    }
}
