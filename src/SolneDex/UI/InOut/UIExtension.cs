/*
 * Drives a UI button's press feedback and idle animations with DOTween, working on its
 * RectTransform and CanvasGroup. Awake normalizes the animation tables set in the Inspector so
 * that each set and each entry sits at the index of its enum value. It then records the starting
 * pose and routes the Button's clicks into a coroutine. A click plays a sound and runs punch
 * tweens from the Click set, can lock the button until they end, and then either hides the
 * enclosing popup or fires the click event. Other sets run looping tweens, and a set counts as
 * busy while any of its entries holds a non-null tween.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;
using SolneDex.Bubble.Audio;

namespace SolneDex.UI.InOut
{
	[RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasGroup))]
    public class UIButton : MonoBehaviour
    {
        #region Define Class

        /// <summary>
        /// UnityEvent carrying a whole animation set, used for set-level start and complete
        /// notifications.
        /// </summary>
        [Serializable]
        public class TriggerEventSet : UnityEvent<ButtonAnimationSetInfo> { };

        /// <summary>
        /// UnityEvent carrying a single animation entry, fired by that entry's own tween chain.
        /// </summary>
        [Serializable]
        public class TriggerEventBase : UnityEvent<ButtonAnimationInfo> { };


        [Serializable]
        public class ButtonAnimationRawInfo
        {
            /// <summary>
            /// Disabled entries are skipped when playing and do not make IsAnimationEnable return
            /// true.
            /// </summary>
            public bool enabled;
            public bool autoStart;
            /// <summary>
            /// Seconds before the first tween starts; for yoyo loops it delays only the opening
            /// half-swing.
            /// </summary>
            public float delay;           
            public bool punchSnapping;
            /// <summary>
            /// Meaning depends on the tween kind: punch strength for click punches, swing amplitude
            /// around the start for yoyo move and rotate loops, a relative offset per loop for
            /// other move and rotate loops, the absolute end scale for scale loops, and (x only)
            /// the starting alpha for fade loops.
            /// </summary>
            public Vector3 targetValue = Vector3.zero;
            /// <summary>
            /// Only its x component is read, as the alpha a fade loop tweens toward.
            /// </summary>
            public Vector3 targetValueAdjust = Vector3.zero;
            public Ease easeType = Ease.OutBack;
            /// <summary>
            /// Passed straight to DOTween's SetLoops, where -1 means loop forever; such a tween
            /// never completes on its own, so the entry stays animating until StopAnimation kills
            /// it.
            /// </summary>
            public int loops = -1;
            public LoopType loopType = LoopType.Yoyo;
            public float time = 0.5f;
            /// <summary>
            /// Punch-only settings, read by the click punch tweens and ignored by the looping ones.
            /// </summary>
            public int punchVibrato = 4;
            public float punchElasticity = 0.5f;
        }

        [Serializable]
        public class ButtonAnimationInfo : ButtonAnimationRawInfo
        {
            /// <summary>
            /// Runtime handle of the tween currently driving this entry, where null means idle;
            /// completion callbacks may swap it for a follow-up tween.
            /// </summary>
            [NonSerialized]
            public Tween tween;
            /// <summary>
            /// Overwritten by EnsureAnimationInfoIsValid with the entry's array index, so the
            /// entry's position in m_animations decides its kind, not the Inspector value.
            /// </summary>
            public UIBaseAnimationType m_baseAnimType;   
            /// <summary>
            /// Back-reference to the owning set, rebuilt on every Awake because it is not
            /// serialized; OnAnimationComplete reads it to find which set to notify.
            /// </summary>
            [NonSerialized]
            public ButtonAnimationSetInfo m_animSet;

            //Trigger Event
            public TriggerEventBase m_onStartTriggerEvent = new TriggerEventBase();
            /// <summary>
            /// Fired when the entry's chain ends, just before OnAnimationComplete clears its tween.
            /// </summary>
            public TriggerEventBase m_onCompleteTriggerEvent = new TriggerEventBase();
        }


        /// <summary>
        /// After EnsureAnimationInfoIsValid there is one set per UIButtonAnimType value, each
        /// holding one entry per UIBaseAnimationType value.
        /// </summary>
        [Serializable]
        public class ButtonAnimationSetInfo
        {
            public UIButtonAnimType m_type;
            /// <summary>
            /// Fired once when the set begins, before any of its tweens are created.
            /// </summary>
            public TriggerEventSet m_onAnimtionStartEvent = new TriggerEventSet();
            /// <summary>
            /// Fired by OnAnimationComplete only after the last running entry of the set finishes.
            /// </summary>
            public TriggerEventSet m_onAnimtionCompleteEvent = new TriggerEventSet();            
            public ButtonAnimationInfo[] m_animations;
        }

        /// <summary>
        /// Pose captured in Awake before any tween runs; punch tweens settle back to it and yoyo
        /// loops swing around it.
        /// </summary>
        private class InitialData 
        {
            public Vector3 startAnchoredPosition = Vector3.zero;
            public Vector3 startRotation = Vector3.zero;
            public Vector3 startScale = Vector3.one;
            public float startFadeAlpha = 1.0f;
        }
        #endregion
        #region ObjectReference
        /// <summary>
        /// Cached lazily; Unity's overloaded null check also makes it fetch again if the cached
        /// component has been destroyed.
        /// </summary>
        public RectTransform m_rectTransform
		{
			get 
			{
				if(_rectTransform == null)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}
        public CanvasGroup m_canvasGroup
        {
            get
            {
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }
        #endregion

        #region Main
        /// <summary>
        /// Invoked after a click, once any awaited click animation ends, unless m_hideUIPopup
        /// diverts the click to the popup.
        /// </summary>
        public UnityEngine.UI.Button.ButtonClickedEvent m_onClickEvent;
        public ButtonAnimationSetInfo[] m_animationSetList;
        /// <summary>
        /// When true, Start plays the Normal set, after Awake has already recorded the untouched
        /// pose.
        /// </summary>
        public bool m_animOnStart = false;
        /// <summary>
        /// When true, the button is non-interactable until the Click set's tweens finish, and the
        /// click event waits for them.
        /// </summary>
        public bool m_waitClickAnimFinsh;
        /// <summary>
        /// When true, a click hides the nearest parent UIPopup and m_onClickEvent is not invoked.
        /// </summary>
        public bool m_hideUIPopup = false;
        InitialData m_initialData;
		private RectTransform _rectTransform;
        private CanvasGroup _canvasGroup;
        #endregion

        #region Animation Control

        /// <summary>
        /// Indexing by the enum's integer value depends on Awake having sized and ordered the list.
        /// </summary>
        public ButtonAnimationSetInfo GetAnimationSet(UIButtonAnimType type)
        {
            return m_animationSetList[(int)type];
        }

        /// <summary>
        /// Order matters: the tables are normalized before anything indexes them, and the pose is
        /// recorded before Start can begin a tween that moves the button.
        /// </summary>
        private void Awake()
        {
            EnsureAnimationInfoIsValid();
            SetupStartTransform();
			GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void Start()
        {
            if (m_animOnStart)
                PlayAnimation(UIButtonAnimType.Normal);
        }

        private void OnClick()
        {
            // The sound plays on every click, even when PlayClickAnim skips the punch because one
            // is already running.
            Singleton<AudioManager>.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1, null);
            this.StartCoroutine(ButtonClickCoroutine(UIButtonAnimType.Click));
        }

        /// <summary>
        /// Without m_waitClickAnimFinsh everything here runs in the same frame, so the click event
        /// fires while the punch has only just started.
        /// </summary>
        private IEnumerator ButtonClickCoroutine(UIButtonAnimType type)
        {
            Button button = GetComponent<Button>();
            if (m_waitClickAnimFinsh) 
            {
                button.interactable = false;
            }
            // Returns at once if the set has no enabled entry or is already animating; if nothing
            // ends up running, the wait below ends on its first check.
            PlayClickAnim(m_animationSetList[(int)type]);
            
			if (m_waitClickAnimFinsh) 
            {
                // Polled once per frame until every Click entry's handle is cleared; a punch with
                // delay 0 and time 0.5 keeps the button locked for about 0.6s, counting the 0.1s
                // settle tween.
                while (IsAnimating(type))
                {
                    yield return null;
                }

                button.interactable = true;
            }
            
            if (m_hideUIPopup)
            {
				UIPopup uiPopup = GetComponentInParent<UIPopup>();
                // Handlers on the popup object run before HidePopup is called; DontRequireReceiver
                // lets the message go unhandled without error.
                uiPopup.gameObject.SendMessage("OnHideByButton", this, SendMessageOptions.DontRequireReceiver);
				Singleton<UIManager>.Instance.HidePopup(uiPopup, false);
                // Leaves here, so m_onClickEvent below runs only for buttons that do not hide a
                // popup.
                yield break;
            }
			m_onClickEvent.Invoke();
			Debug.Log("Click");
        }

        protected virtual void SetupStartTransform()
        {
            m_initialData = new InitialData();
            m_initialData.startAnchoredPosition = m_rectTransform.anchoredPosition3D;
            // Rotation is read as world euler angles, the same space SetTransformToStart and the
            // rotate tweens write back to.
            m_initialData.startRotation = m_rectTransform.eulerAngles;
            m_initialData.startScale = m_rectTransform.localScale;

            if (m_canvasGroup != null)
            {
                m_initialData.startFadeAlpha = m_canvasGroup.alpha;
            }
        }

        #region Animation State
        /// <summary>
        /// True when at least one entry in the set is enabled; a set with every entry disabled is
        /// never started.
        /// </summary>
        public bool IsAnimationEnable(UIButtonAnimType type)
        {
            ButtonAnimationSetInfo animSet = m_animationSetList[(int)type];

            for (int i = 0; i < animSet.m_animations.Length; ++i)
            {
                ButtonAnimationInfo animInfo = animSet.m_animations[i];
                if (animInfo.enabled)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True while any entry of the set holds a tween, whether enabled or not.
        /// </summary>
        public bool IsAnimating(UIButtonAnimType type)
        {
            ButtonAnimationSetInfo animSet = m_animationSetList[(int)type];

            for (int i = 0; i < animSet.m_animations.Length; ++i)
            {
                ButtonAnimationInfo animInfo = animSet.m_animations[i];
                if (animInfo.tween != null)
                    return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Kills every set with completion, so completion callbacks fire and targets jump to their
        /// end values.
        /// </summary>
        public void FinishAllAnimation()
        {
            StopAllAnimation(true);
        }

        public void StopAllAnimation(bool complete)
        {
            // Casts each index to UIButtonAnimType, relying on the list holding exactly one set
            // per enum value.
            for (int i = 0; i < m_animationSetList.Length; ++i)
            {
                StopAnimation((UIButtonAnimType)i, complete);
            }
        }

        public void StopAnimation(UIButtonAnimType type, bool complete)
        {
            ButtonAnimationSetInfo animSet = m_animationSetList[(int)type];
            for (int i = 0; i < animSet.m_animations.Length; ++i)
            {
                ButtonAnimationInfo animInfo = animSet.m_animations[i];

                // A loop rather than a single kill: killing with complete=true runs OnComplete,
                // where punch and yoyo chains store a follow-up tween in the handle. Nulling the
                // handle before Kill lets the next pass find and kill that new tween too.
                while (animInfo.tween != null)
                {
                    Tween tween = animInfo.tween;
                    animInfo.tween = null;
                    tween.Kill(complete);
                }
            }
        }

        /// <summary>
        /// Applies a set's end state instantly, without tweening: the entry's targetValue when
        /// enabled, otherwise the recorded start value. Casting the base type to an index is valid
        /// because each entry sits at its enum's index.
        /// </summary>
        private void SetTransformFromAnimation(UIBaseAnimationType type, ButtonAnimationSetInfo animSet)
        {
            switch (type)
            {
                case UIBaseAnimationType.Move:
                    {
                        ButtonAnimationInfo animInfo = animSet.m_animations[(int)type];
                        if (animInfo.enabled == true)
                        {
                            m_rectTransform.anchoredPosition3D = animInfo.targetValue;
                        }
                        else
                        {
							m_rectTransform.anchoredPosition3D = m_initialData.startAnchoredPosition;
                        }
                    }
                    break;
                case UIBaseAnimationType.Rotate:
                    {
                        ButtonAnimationInfo animInfo = animSet.m_animations[(int)type];
                        if (animInfo.enabled == true)
                        {
                            m_rectTransform.eulerAngles = animInfo.targetValue;
                        }
                        else
                        {
                            m_rectTransform.eulerAngles = m_initialData.startRotation;
                        }
                    }
                    break;
                case UIBaseAnimationType.Scale:
                    {
                        ButtonAnimationInfo animInfo = animSet.m_animations[(int)type];
                        if (animInfo.enabled == true)
                        {
                            m_rectTransform.localScale = animInfo.targetValue;
                        }
                        else
                        {
                            m_rectTransform.localScale = m_initialData.startScale;
                        }
                    }
                    break;
                case UIBaseAnimationType.Fade:
                    {
                        ButtonAnimationInfo animInfo = animSet.m_animations[(int)type];
                        if (animInfo.enabled == true)
                        {
                            // Fade keeps alpha in targetValue.x, matching the convention the fade
                            // loop uses for its start alpha.
                            m_canvasGroup.alpha = animInfo.targetValue.x;
                        }
                        else
                        {
                            m_canvasGroup.alpha = m_initialData.startFadeAlpha;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores the pose recorded in Awake but leaves running tweens alive, and those keep
        /// overwriting it.
        /// </summary>
        public void SetTransformToStart()
        {
            m_rectTransform.anchoredPosition3D = m_initialData.startAnchoredPosition;
            m_rectTransform.eulerAngles = m_initialData.startRotation;
            m_rectTransform.localScale = m_initialData.startScale;
            m_canvasGroup.alpha = m_initialData.startFadeAlpha;
        }

        /// <summary>
        /// Click sets run only Move, Rotate and Scale punches, so an enabled Fade entry is skipped
        /// here. Per-entry start events are not fired for punches.
        /// </summary>
        public void PlayClickAnim(ButtonAnimationSetInfo animSet)
        {
            if (!IsAnimationEnable(animSet.m_type))
                return;

            // A click during a running punch is ignored rather than restarting it.
            if (IsAnimating(animSet.m_type))
                return;

            animSet.m_onAnimtionStartEvent.Invoke(animSet);
            for (int i = 0; i < animSet.m_animations.Length; ++i)
            {
                ButtonAnimationInfo animInfo = animSet.m_animations[i];
                if (animInfo.enabled == false)
                    continue;

                switch (animInfo.m_baseAnimType)
                {
                    case UIBaseAnimationType.Move:
                        DoPunchMove(animInfo);
                        break;
                    case UIBaseAnimationType.Rotate:
                        DoPunchRotate(animInfo);
                        break;
                    case UIBaseAnimationType.Scale:
                        DoPunchScale(animInfo);
                        break;
                }
            }
        }

        /// <summary>
        /// Click goes to the punch path; every other set runs looping tweens, fade included.
        /// </summary>
        public void PlayAnimation(UIButtonAnimType type)
        {
            if (type == UIButtonAnimType.Click)
            {
                PlayClickAnim(m_animationSetList[(int)UIButtonAnimType.Click]);
                return;
            }
            
            if (!IsAnimationEnable(type))
                return;

            // Playing a set that is already running does nothing, so StopAnimation must come first
            // to restart it.
            if (IsAnimating(type))
                return;

            ButtonAnimationSetInfo animSet = m_animationSetList[(int)type];
            animSet.m_onAnimtionStartEvent.Invoke(animSet);

            for (int i = 0; i < animSet.m_animations.Length; ++i)
            {
                ButtonAnimationInfo animInfo = animSet.m_animations[i];
                if (animInfo.enabled == false)
                    continue;

                switch (animInfo.m_baseAnimType)
                {
                    case UIBaseAnimationType.Move:
                        DoMoveLoopAnimation(animInfo);
                        break;
                    case UIBaseAnimationType.Rotate:
                        DoRotateLoopAnimation(animInfo);
                        break;
                    case UIBaseAnimationType.Scale:
                        DoScaleLoopAnimation(animInfo);
                        break;
                    case UIBaseAnimationType.Fade:
                        DoFadeLoopAnimation(animInfo);
                        break;
                }
            }
        }

        /// <summary>
        /// Called as each entry's chain ends; only the last entry to finish sees the set idle, so
        /// the set's complete event fires once per play.
        /// </summary>
        private void OnAnimationComplete(ButtonAnimationInfo info)
        { 
            info.tween = null;
            UIButtonAnimType type = info.m_animSet.m_type;
            if (IsAnimating(type))
                return;

            Debug.Log("OnAnimationComplete " + type);
            info.m_animSet.m_onAnimtionCompleteEvent.Invoke(info.m_animSet);
        }

        /// <summary>
        /// Two-stage chain: the punch shakes around the current position, then a 0.1s tween returns
        /// to the recorded start to remove any leftover offset. The handle moves to the second
        /// tween when the first completes.
        /// </summary>
        private void DoPunchMove(ButtonAnimationInfo animInfo)
        {
            animInfo.tween = null;
            // DOPunchAnchorPos works in 2D, so the z of targetValue is dropped; SetUpdate with
            // true makes the tween ignore Time.timeScale, so it still plays while the game is
            // paused.
            Tween tween = m_rectTransform
                .DOPunchAnchorPos(animInfo.targetValue, animInfo.time, animInfo.punchVibrato, animInfo.punchElasticity, animInfo.punchSnapping)
                .SetDelay(animInfo.delay)
                .SetUpdate(UpdateType.Normal, true)
                .OnComplete(() =>
                {
                    Tween tween2 = m_rectTransform.DOAnchorPos3D(m_initialData.startAnchoredPosition, 0.1f)
                    .OnComplete(() =>
                    {
                        animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                        OnAnimationComplete(animInfo);
                    });
                    animInfo.tween = tween2;
                });

            // Stores the punch only if its completion callback has not already stored the settle
            // tween, so the handle never points back to a finished tween.
            if (animInfo.tween == null)
            {
                animInfo.tween = tween; 
            }
                
        }

        /// <summary>
        /// Same two-stage chain as DoPunchMove, for rotation, settling to the recorded world euler
        /// angles.
        /// </summary>
        private void DoPunchRotate(ButtonAnimationInfo animInfo)
        {
            animInfo.tween = null;
            Tween tween = m_rectTransform
                .DOPunchRotation(animInfo.targetValue, animInfo.time, animInfo.punchVibrato, animInfo.punchElasticity)
                .SetDelay(animInfo.delay)
                .SetUpdate(UpdateType.Normal, true)
                .OnComplete(() =>
                {
                    Tween tween2 = m_rectTransform.DORotate(m_initialData.startRotation, 0.1f)
                    .OnComplete(() =>
                    {
                        animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                        OnAnimationComplete(animInfo);
                    });
                    animInfo.tween = tween2;
                });

            if (animInfo.tween == null)
            {
                animInfo.tween = tween;
            }
        }

        /// <summary>
        /// Same two-stage chain, for scale, punching by targetValue and settling to the recorded
        /// local scale.
        /// </summary>
        private void DoPunchScale(ButtonAnimationInfo animInfo)
        {
            animInfo.tween = null;
            Tween tween = m_rectTransform
                .DOPunchScale(animInfo.targetValue, animInfo.time, animInfo.punchVibrato, animInfo.punchElasticity)
                .SetDelay(animInfo.delay)
                .SetUpdate(UpdateType.Normal, true)
                .OnComplete(() =>
                {
                    Tween tween2 = m_rectTransform.DOScale(m_initialData.startScale, 0.1f)
                    .OnComplete(() =>
                    {
                        animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                        OnAnimationComplete(animInfo);
                    });
                    animInfo.tween = tween2;
                });

            if (animInfo.tween == null)
            {
                animInfo.tween = tween;
            }
        }

        private void DoMoveLoopAnimation(ButtonAnimationInfo animInfo)
        {
            Vector3 targetValue = animInfo.targetValue;
            float totalTime = animInfo.time;
            float delay = animInfo.delay;
            if (animInfo.loopType == LoopType.Yoyo)
            {
                // Centers the swing on the start: with start (0,0), target (0,10) and time 1, it
                // moves to (0,-10) in 0.5s, then swings between (0,-10) and (0,10) at 1s per leg;
                // the 2D DOAnchorPos drops z.
                Vector3 animStartPosition = m_initialData.startAnchoredPosition - targetValue;
                Vector3 animEndPosition = m_initialData.startAnchoredPosition + targetValue;

                Tween tween = m_rectTransform
                    .DOAnchorPos(animStartPosition, totalTime * 0.5f)
                    .SetDelay(delay)
                    .SetEase(animInfo.easeType)
                    .SetUpdate(UpdateType.Normal, true)
                    .OnStart(() =>
                    {
                        // Fires once, when the first half-swing starts after the delay; the
                        // looping follow-up has no start callback.
                        animInfo.m_onStartTriggerEvent.Invoke(animInfo);
                    })
                    .OnComplete(() =>
                    {
                        Tween tween2 = m_rectTransform.DOAnchorPos(animEndPosition, totalTime)
                        .SetEase(animInfo.easeType)
                        .SetLoops(animInfo.loops, animInfo.loopType)
                        .SetUpdate(UpdateType.Normal, true)
                        .OnComplete(() =>
                        {
                            animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                            OnAnimationComplete(animInfo);
                        });
                        // The handle switches to the looping tween; with loops of -1 its
                        // completion never fires.
                        animInfo.tween = tween2;
                    });

                animInfo.tween = tween;
            }
            else
            {
                // The offset is relative to where the button is when the tween starts, so with
                // Incremental each loop moves it further, and with Restart it jumps back.
                Tween tween = m_rectTransform
                    .DOAnchorPos(targetValue, totalTime)
                    .SetRelative(true)
                    .SetDelay(delay)
                    .SetLoops(animInfo.loops, animInfo.loopType)
                    .SetEase(animInfo.easeType)
                    .SetUpdate(UpdateType.Normal, true)
                    .OnStart(() =>
                    {
                        animInfo.m_onStartTriggerEvent.Invoke(animInfo);
                    })
                    .OnComplete(() =>
                    {
                        animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                        OnAnimationComplete(animInfo);
                    });

                animInfo.tween = tween.Play();
            }
        }

        private void DoRotateLoopAnimation(ButtonAnimationInfo animInfo)
        {
            Vector3 targetValue = animInfo.targetValue;
            float totalTime = animInfo.time;
            float delay = animInfo.delay;
            if (animInfo.loopType == LoopType.Yoyo)
            {
                // Same centering for rotation: start z 0 and target z 15 swing between -15 and 15
                // degrees.
                Vector3 animStartRotation = m_initialData.startRotation - targetValue;
                Vector3 animEndRotation = m_initialData.startRotation + targetValue;

                Tween tween = m_rectTransform
                    .DORotate(animStartRotation, totalTime * 0.5f)
                    .SetDelay(delay)
                    .SetEase(animInfo.easeType)
                    .SetUpdate(UpdateType.Normal, true)
                    .OnStart(() =>
                    {
                        animInfo.m_onStartTriggerEvent.Invoke(animInfo);
                    })
                    .OnComplete(() =>
                    {
                        Tween tween2 = m_rectTransform.DORotate(animEndRotation, totalTime)
                        .SetEase(animInfo.easeType)
                        .SetLoops(animInfo.loops, animInfo.loopType)
                        .SetUpdate(UpdateType.Normal, true)
                        .OnComplete(() =>
                        {
                            animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                            OnAnimationComplete(animInfo);
                        });
                        animInfo.tween = tween2;
                    });

                animInfo.tween = tween;
            }
            else
            {
                // Relative FastBeyond360 allows whole turns, so a target of (0,0,360) spins once
                // per loop instead of collapsing to no rotation.
                Tween tween = m_rectTransform
                    .DORotate(targetValue, totalTime, RotateMode.FastBeyond360)
                    .SetRelative(true)
                    .SetDelay(delay)
                    .SetLoops(animInfo.loops, animInfo.loopType)
                    .SetEase(animInfo.easeType)
                    .SetUpdate(UpdateType.Normal, true)
                    .OnStart(() =>
                    {
                        animInfo.m_onStartTriggerEvent.Invoke(animInfo);
                    })
                    .OnComplete(() =>
                    {

                        animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                        OnAnimationComplete(animInfo);
                    });

                animInfo.tween = tween;
            }
        }

        /// <summary>
        /// Scale loops treat targetValue as an absolute end scale; with start 1, target 1.1, time
        /// 0.5 and yoyo, the button pulses 1 to 1.1 and back, 0.5s per leg.
        /// </summary>
        private void DoScaleLoopAnimation(ButtonAnimationInfo animInfo)
        {
            Vector3 targetValue = animInfo.targetValue;
            float totalTime = animInfo.time;
            float delay = animInfo.delay;
            Vector3 scaleStart = m_initialData.startScale;
            Vector3 scaleEnd = animInfo.targetValue;
            // Snapping to the recorded scale first means each play begins from the same size,
            // whatever an earlier tween left behind.
            m_rectTransform.localScale = scaleStart;

            Tween tween = m_rectTransform
                .DOScale(scaleEnd, totalTime)
                .SetDelay(delay)
                .SetEase(animInfo.easeType)
                .SetLoops(animInfo.loops, animInfo.loopType)
                .SetUpdate(UpdateType.Normal, true)
                .OnStart(() =>
                {
                    animInfo.m_onStartTriggerEvent.Invoke(animInfo);
                })
                .OnComplete(() =>
                {
                    animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                    OnAnimationComplete(animInfo);
                });

            animInfo.tween = tween;
        }

        /// <summary>
        /// Fades from targetValue.x to targetValueAdjust.x; for example, 1 and 0.3 with yoyo blink
        /// between full and 30% opacity.
        /// </summary>
        private void DoFadeLoopAnimation(ButtonAnimationInfo animInfo)
        {
            Vector3 targetValue = animInfo.targetValue;
            float totalTime = animInfo.time;
            float delay = animInfo.delay;
            float startFade = targetValue.x;
            float endFade = animInfo.targetValueAdjust.x;
            // Alpha jumps to the start value at once, so the button already shows it during the
            // delay.
            m_canvasGroup.alpha = startFade;

            Tween tween = m_canvasGroup
                .DOFade(endFade, totalTime)
                .SetDelay(delay)
                .SetEase(animInfo.easeType)
                .SetLoops(animInfo.loops, animInfo.loopType)
                .SetUpdate(UpdateType.Normal, true)
                .OnStart(() =>
                {
                    animInfo.m_onStartTriggerEvent.Invoke(animInfo);
                })
                .OnComplete(() =>
                {
                    animInfo.m_onCompleteTriggerEvent.Invoke(animInfo);
                    OnAnimationComplete(animInfo);
                });

            animInfo.tween = tween;
        }
        #endregion
        #region HelpFunction
        /// <summary>
        /// Walks up the parents recursively until it finds a root Canvas, returning its
        /// RectTransform, or null once it passes the top of the hierarchy.
        /// </summary>
        private RectTransform GetRootCanvasTransform(Transform tr)
        {
            if (tr == null)
                return null;

            Canvas canvas = tr.GetComponent<Canvas>();
            if (canvas != null && canvas.isRootCanvas)
                return canvas.GetComponent<RectTransform>();

            return GetRootCanvasTransform(tr.parent);
        }

        /// <summary>
        /// Gives the set list, and each set's entry array, exactly one slot per enum value. Arrays
        /// of the wrong length are replaced with new ones, losing everything configured in them,
        /// and null slots get default entries.
        /// </summary>
        private void EnsureAnimationInfoIsValid()
        {
            int animSetCnt = Enum.GetValues(typeof(UIButtonAnimType)).Length;
            int animCnt = Enum.GetValues(typeof(UIBaseAnimationType)).Length;

            if (m_animationSetList == null || m_animationSetList.Length != animSetCnt)
            {
                m_animationSetList = new ButtonAnimationSetInfo[animSetCnt];
            }

            for (int i = 0; i < animSetCnt; ++i)
            {
                if (m_animationSetList[i] == null)
                {
                    m_animationSetList[i] = new ButtonAnimationSetInfo();
                }

                ButtonAnimationSetInfo animSet = m_animationSetList[i];
                // Overwriting the type fields makes array position the only source of truth, which
                // lets other methods index with (int)type.
                animSet.m_type = (UIButtonAnimType)i;

                if (animSet.m_animations == null || animSet.m_animations.Length != animCnt)
                {
                    animSet.m_animations = new ButtonAnimationInfo[animCnt];
                }

                for (int j = 0; j < animCnt; ++j)
                {
                    if (animSet.m_animations[j] == null)
                    {
                        animSet.m_animations[j] = new ButtonAnimationInfo();
                    }

                    animSet.m_animations[j].m_baseAnimType = (UIBaseAnimationType)j;
                    animSet.m_animations[j].m_animSet = animSet;
                }
            }
        }

        /// <summary>
        /// Sums the delays and durations of the enabled entries; a move with delay 0.1 and time 0.5
        /// plus a scale with delay 0 and time 0.3 gives 0.9. Loops and settle tweens are not
        /// counted.
        /// </summary>
        private float GetAnimationTime(UIButtonAnimType type)
        {
            ButtonAnimationSetInfo animSet = m_animationSetList[(int)type];
            float delay = 0.0f;
            float time = 0.0f;
            for (int i = 0; i < animSet.m_animations.Length; i++)
            {
                ButtonAnimationInfo animInfo = animSet.m_animations[i];
                if (animInfo.enabled == false)
                    continue;

                delay += animInfo.delay;
                time += animInfo.time;
            }

            return delay + time;
        }

        #endregion
    }
}
