using System.Collections.Generic;
using SolneDex.UI.InOut;
using UnityEngine;

namespace SolneDex.UI
{
    /// <summary>
    /// The root of a popup. In Awake it registers itself with UIManager under m_popupName and hides,
    /// so a scene builds its popups active; UIManager then shows and hides them by name.
    /// Show and Hide play the In/Out sets of its UIInOutAnimation; a set with no animation enabled
    /// shows or hides at once and still raises the set's start and complete events.
    /// </summary>
    [RequireComponent(typeof(UIInOutAnimation))]
    public class UIPopup : MonoBehaviour
    {
        public UIPopupNameType m_popupName = UIPopupNameType.Other;

        // hidden when another popup is pushed over it with hidePrev
        public bool m_canHideOnStack = true;

        private LinkedListNode<UIPopup> _stackNode;
        public LinkedListNode<UIPopup> m_stackNode
        {
            get
            {
                if (_stackNode == null)
                {
                    // Made once and kept, so List tells whether this popup is on a stack.
                    _stackNode = new LinkedListNode<UIPopup>(this);
                }
                return _stackNode;
            }
        }

        private UIInOutAnimation _mainAnimation;
        public UIInOutAnimation m_mainAnimation
        {
            get
            {
                if (_mainAnimation == null)
                {
                    _mainAnimation = GetComponent<UIInOutAnimation>();
                }
                return _mainAnimation;
            }
        }

        void Awake()
        {
            if (m_popupName != UIPopupNameType.Other && UIManager.Instance != null)
            {
                UIManager.Instance.AddPopup(this);
            }
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Unlinking from whatever list holds the node keeps the stack from holding a destroyed
            // popup.
            if (m_stackNode.List != null)
            {
                m_stackNode.List.Remove(m_stackNode);
            }
            // The slot is cleared only if it holds this popup, so a duplicate that AddPopup
            // refused does not unregister the original.
            if (m_popupName != UIPopupNameType.Other && UIManager.HasInstance && UIManager.Instance.GetPopupByName(m_popupName) == this)
            {
                UIManager.Instance.RemovePopup(this);
            }
        }

        bool IsShown()
        {
            // A popup playing its Out animation counts as not shown, so Show brings it back in.
            return gameObject.activeSelf && !m_mainAnimation.IsAnimating(UIAnimationType.Out);
        }

        // replay: play the In animation again even when the popup is already shown
        public void Show(bool instant, bool replay)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            else if (!replay && IsShown())
            {
                return;
            }

            if (m_mainAnimation.IsAnimationEnable(UIAnimationType.In))
            {
                // Any running set, such as Out, is stopped before In plays.
                m_mainAnimation.StopAllAnimation(false);
                m_mainAnimation.PlayAnimation(UIAnimationType.In, instant);
                return;
            }

            m_mainAnimation.StopAllAnimation(false);
            var animSet = m_mainAnimation.GetAnimationSet(UIAnimationType.In);
            animSet.m_onAnimtionStartEvent.Invoke(animSet, true);
            animSet.m_onAnimtionCompleteEvent.Invoke(animSet, true);
        }

        public void Hide(bool instant = false)
        {
            // An inactive popup raises no Out events.
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Out is played only when m_disableOnOut is set. Otherwise the popup is deactivated
            // here at once, even if Out is enabled.
            if (m_mainAnimation.IsAnimationEnable(UIAnimationType.Out) && m_mainAnimation.m_disableOnOut)
            {
                m_mainAnimation.PlayAnimation(UIAnimationType.Out, instant);
                return;
            }

            var animSet = m_mainAnimation.GetAnimationSet(UIAnimationType.Out);
            m_mainAnimation.StopAllAnimation(false);
            animSet.m_onAnimtionStartEvent.Invoke(animSet, true);
            // Deactivated between the two events, so complete listeners see the popup inactive.
            gameObject.SetActive(false);
            animSet.m_onAnimtionCompleteEvent.Invoke(animSet, true);
        }
    }
}
