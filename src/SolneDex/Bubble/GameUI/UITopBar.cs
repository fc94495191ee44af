/*
 * Top bar that shows the player's coin count, moved in and out by a UIInOutAnimation. Show and
 * Hide ignore redundant calls, and each finishes any opposite animation in progress before playing
 * its own. The coin text is first filled when the kernel-loaded event fires, and inventory change
 * events keep it current after that.
 */
using TMPro;
using SolneDex.UI.InOut;
using UnityEngine;
using SolneDex.Bubble.Audio;
using SolneDex.UI;

namespace SolneDex.Bubble.GameUI {
    public class UITopBar : MonoBehaviour {
        [SerializeField] UIInOutAnimation m_topBarAnim;
        [SerializeField] TextMeshProUGUI m_coinText;

        public void Show(bool instant) {
            // Returns when In is already playing, or when the bar is visible and not leaving. For
            // example, a visible idle bar stays as it is, while a bar in mid-Out jumps to the end
            // of Out and then plays In.
            if (m_topBarAnim.IsAnimating(UIAnimationType.In) || (m_topBarAnim.gameObject.activeInHierarchy && !m_topBarAnim.IsAnimating(UIAnimationType.Out))) {
                return;
            }

            if (m_topBarAnim.IsAnimating(UIAnimationType.Out)) {
                m_topBarAnim.FinishAllAnimation();
            }

            m_topBarAnim.PlayAnimation(UIAnimationType.In, instant);
        }

        public void Hide(bool instant) {
            // Returns when the bar is already leaving or is inactive in the hierarchy.
            if (m_topBarAnim.IsAnimating(UIAnimationType.Out) || !m_topBarAnim.gameObject.activeInHierarchy) {
                return;
            }

             if (m_topBarAnim.IsAnimating(UIAnimationType.In)) {
                m_topBarAnim.FinishAllAnimation();
            }

            m_topBarAnim.PlayAnimation(UIAnimationType.Out, instant);
        }

        void Start() {
            GameEvent.m_onkernelLoadedEvent += OnKernelLoaded;
        }

        void OnKernelLoaded() {
            // Writes the current count first, because change events only report later changes.
            OnGameItemChange(GameItem.Type.Coin, Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin));
            Player.Instance.m_inventory.m_onGameItemChangeEvent += OnGameItemChange;
        }

        void OnDestroy()
        {
            GameEvent.m_onkernelLoadedEvent -= OnKernelLoaded;
            // Skips unsubscribing when no Player instance exists any more.
            if (Player.HasInstance)
            {
                Player.Instance.m_inventory.m_onGameItemChangeEvent -= OnGameItemChange;
            }
        }

        private void OnGameItemChange(GameItem.Type type, int count)
        {
            if(type == GameItem.Type.Coin)
            {
                m_coinText.text = count.ToString();
            }
        }

        public void SetWorldName(int episodeName) {
        }
    }
}
