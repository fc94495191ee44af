/*
 * Plays configurable enter and exit animations on a UI element by tweening its anchored position,
 * rotation, scale and CanvasGroup alpha with DOTween. Awake reshapes the serialized set list so
 * that each UIAnimationType owns one set and each set holds one entry per UIBaseAnimationType. It
 * then records the element's current pose as the resting pose. An In animation snaps each enabled
 * property to its configured target and tweens it back to the resting pose, while an Out animation
 * tweens from wherever the element is to the target. Each finished tween reports back; when a set
 * has no running tween left, its completion event fires and an Out may deactivate the object.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace SolneDex.UI.InOut
{
	[RequireComponent(typeof(CanvasGroup))]
	[RequireComponent(typeof(RectTransform))]
	public class UIInOutAnimation : MonoBehaviour
	{
		/// <summary>
		/// Raised with the set and an instant flag. The flag is true when PlayAnimation applied the
		/// result immediately, and false when the event fires after the set's last tween ends.
		/// </summary>
		[Serializable]
		public class TriggerEventSet : UnityEvent<InOutAnimationSetInfo, bool>
		{

		}

		/// <summary>
		/// Raised for a single property animation, when its tween starts and when it completes.
		/// </summary>
		[Serializable]
		public class TriggerEventBase : UnityEvent<InOutAnimationInfo>
		{

		}

		[Serializable]
		public class InOutAnimationRawInfo
		{
			public bool enabled;
			public MoveType moveType;
			/// <summary>
			/// Read per property: a position for the LocalPosition move type, Euler angles for
			/// rotation, a scale for scaling, or, for fade, only its x as the alpha.
			/// </summary>
			public Vector3 targetValue;
			/// <summary>
			/// Only move animations read this, adding its x and y to the computed target; its z is
			/// not used.
			/// </summary>
			public Vector3 targetValueAdjust = Vector3.zero; //Add to target value.
			/// <summary>
			/// Duration and start delay are passed straight to DOTween for this property's tween.
			/// </summary>
			public float time = 0.5f;
			public float delay;
			/// <summary>
			/// OutBack overshoots the end value slightly before settling on it.
			/// </summary>
			public Ease easeType = Ease.OutBack;
		};

		[Serializable]
		public class InOutAnimationInfo : InOutAnimationRawInfo
		{
			/// <summary>
			/// Holds the running tween. IsAnimating treats a non-null value as still animating, and
			/// the field is cleared when the tween completes or is stopped.
			/// </summary>
			[NonSerialized]
			public Tweener tweener;
			/// <summary>
			/// Rewritten from the array index in EnsureAnimationInfoIsValid, so it always matches
			/// the entry's position in its set.
			/// </summary>
			public UIBaseAnimationType m_baseAnimType;
			/// <summary>
			/// Back-reference to the owning set, rebuilt in Awake because it is not serialized; the
			/// tween methods read its m_type to choose the direction.
			/// </summary>
			[NonSerialized]
			public InOutAnimationSetInfo m_animSet;
			public TriggerEventBase m_onStartTriggerEvent = new TriggerEventBase();
			public TriggerEventBase m_onCompleteTriggerEvent = new TriggerEventBase();
		};

		/// <summary>
		/// Looked up by indexing m_animationSetList with the UIAnimationType value.
		/// </summary>
		[Serializable]
		public class InOutAnimationSetInfo
		{
			public UIAnimationType m_type;
			public TriggerEventSet m_onAnimtionStartEvent = new TriggerEventSet();
			public TriggerEventSet m_onAnimtionCompleteEvent = new TriggerEventSet();
			/// <summary>
			/// One entry per UIBaseAnimationType, indexed by that value; SetTransformFromAnimation
			/// depends on this ordering.
			/// </summary>
			public InOutAnimationInfo[] m_animations;
		};

		/// <summary>
		/// When set, Start plays the In animation with tweens rather than instantly.
		/// </summary>
		public bool m_animOnStart;
		public InOutAnimationSetInfo[] m_animationSetList;
		/// <summary>
		/// When set, finishing an Out animation deactivates the game object, whether the Out was
		/// instant or tweened.
		/// </summary>
		public bool m_disableOnOut = true;
		/// <summary>
		/// Null until Awake fills it, so any method that reads it needs Awake to have run first.
		/// </summary>
		private InitialData m_initialData = null;

		private RectTransform _rectTransform;
		/// <summary>
		/// Cached on first access; RequireComponent keeps the component present on the object.
		/// </summary>
		public RectTransform m_rectTransform
		{
			get
			{
				if (_rectTransform == null)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}

		private CanvasGroup _canvasGroup;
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

		/// <summary>
		/// Relies on Awake having normalized the list, so that each index equals its type value.
		/// </summary>
		public InOutAnimationSetInfo GetAnimationSet(UIAnimationType type)
		{
			return m_animationSetList[(int)type];
		}

		/// <summary>
		/// The list must be normalized before anything indexes it, and the resting pose must be
		/// captured before any animation moves the element.
		/// </summary>
		void Awake()
		{
			EnsureAnimationInfoIsValid();
			SetupStartTransform();
		}

		void Start()
		{
			if (m_animOnStart)
			{
				PlayAnimation(UIAnimationType.In, false);
			}
		}

		/// <summary>
		/// Records the pose at Awake as the one that In animations return to and
		/// SetTransformToStart restores. The rotation is the world-space eulerAngles, which is also
		/// what the rotate paths write.
		/// </summary>
		protected virtual void SetupStartTransform()
		{
			m_initialData = new InitialData();
			m_initialData.startAnchoredPosition = m_rectTransform.anchoredPosition3D;
			m_initialData.startRotation = m_rectTransform.eulerAngles;
			m_initialData.startScale = m_rectTransform.localScale;
			m_initialData.startFadeAlpha = m_canvasGroup.alpha;
		}

		/// <summary>
		/// True when at least one entry in the set is enabled; a set with none makes PlayAnimation
		/// do nothing.
		/// </summary>
		public bool IsAnimationEnable(UIAnimationType type)
		{
			var animSet = m_animationSetList[(int)type];
			for (int i = 0; i < animSet.m_animations.Length; ++i)
			{
				var animInfo = animSet.m_animations[i];
				if (animInfo.enabled)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A set counts as animating while any of its entries still holds a tweener.
		/// </summary>
		public bool IsAnimating(UIAnimationType type)
		{
			var animSet = m_animationSetList[(int)type];
			for (int i = 0; i < animSet.m_animations.Length; ++i)
			{
				var animInfo = animSet.m_animations[i];
				if (animInfo.tweener != null)
				{
					return true;
				}
			}
			return false;
		}

		public void FinishAllAnimation()
		{
			StopAllAnimation(true);
		}

		/// <summary>
		/// The complete flag is passed to DOTween's Kill: true jumps each tween to its end value
		/// first, while false leaves the property where it stopped.
		/// </summary>
		public void StopAllAnimation(bool complete)
		{
			for (int i = 0; i < m_animationSetList.Length; ++i)
			{
				StopAnimation((UIAnimationType)i, complete);
			}
		}

		public void StopAnimation(UIAnimationType type, bool complete)
		{
			var animSet = m_animationSetList[(int)type];
			for (int i = 0; i < animSet.m_animations.Length; ++i)
			{
				var animInfo = animSet.m_animations[i];
				if (animInfo.tweener != null)
				{
					animInfo.tweener.Kill(complete);
					animInfo.tweener = null;
				}
			}
		}

		/// <summary>
		/// Snaps one property to its entry's target pose, or back to the resting pose when the
		/// entry is disabled. A move entry gets its target from GetTargetPosForMoveAnimation, and a
		/// fade entry uses only targetValue.x.
		/// </summary>
		private void SetTransformFromAnimation(UIBaseAnimationType type, InOutAnimationSetInfo animSet)
		{
			switch (type)
			{
				case UIBaseAnimationType.Move:
					{
						InOutAnimationInfo moveAnimInfo = animSet.m_animations[(int)type];
						if (moveAnimInfo.enabled)
						{
							m_rectTransform.anchoredPosition3D = GetTargetPosForMoveAnimation(moveAnimInfo);
						}
						else
						{
							m_rectTransform.anchoredPosition3D = m_initialData.startAnchoredPosition;
						}
					}
					break;
				case UIBaseAnimationType.Rotate:
					{
						InOutAnimationInfo rotateAnimInfo = animSet.m_animations[(int)type];
						if (rotateAnimInfo.enabled)
						{
							m_rectTransform.eulerAngles = rotateAnimInfo.targetValue;
						}
						else
						{
							m_rectTransform.eulerAngles = m_initialData.startRotation;
						}
					}
					break;
				case UIBaseAnimationType.Scale:
					{
						InOutAnimationInfo scaleAnimInfo = animSet.m_animations[(int)type];
						if (scaleAnimInfo.enabled)
						{
							m_rectTransform.localScale = scaleAnimInfo.targetValue;
						}
						else
						{
							m_rectTransform.localScale = m_initialData.startScale;
						}
					}
					break;
				case UIBaseAnimationType.Fade:
					{
						InOutAnimationInfo fadeAnimInfo = animSet.m_animations[(int)type];
						if (fadeAnimInfo.enabled)
						{
							m_canvasGroup.alpha = fadeAnimInfo.targetValue.x;
						}
						else
						{
							m_canvasGroup.alpha = m_initialData.startFadeAlpha;
						}
					}
					break;

			}
		}

		public void SetTransformToStart()
		{
			m_rectTransform.anchoredPosition3D = m_initialData.startAnchoredPosition;
			m_rectTransform.eulerAngles = m_initialData.startRotation;
			m_rectTransform.localScale = m_initialData.startScale;
			m_canvasGroup.alpha = m_initialData.startFadeAlpha;
		}

		/// <summary>
		/// Returns without effect when the set has no enabled entry or is already running, so a
		/// repeated call does not restart it. Every running tween of every set is killed in place
		/// first, so switching from In to Out midway continues from the current pose.
		/// </summary>
		public void PlayAnimation(UIAnimationType type, bool instant)
		{
			if (!IsAnimationEnable(type))
			{
				return;
			}
			if (IsAnimating(type))
			{
				return;
			}
			StopAllAnimation(false);

			// An inactive object is switched on so that it can be seen and tweened. If a parent is
			// still inactive, the method stops here and no event fires.
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			var animSet = m_animationSetList[(int)type];
			animSet.m_onAnimtionStartEvent.Invoke(animSet, instant);

			// An instant In restores the whole resting pose. An instant Out moves no property and
			// only deactivates the object when m_disableOnOut is set.
			if (instant)
			{
				if (type == UIAnimationType.In)
				{
					SetTransformToStart();
					animSet.m_onAnimtionCompleteEvent.Invoke(animSet, true);
				}
				else
				{
					if (m_disableOnOut)
					{
						gameObject.SetActive(false);
					}
					animSet.m_onAnimtionCompleteEvent.Invoke(animSet, true);
				}
			}
			else
			{
				//Set value first
				for (int i = 0; i < animSet.m_animations.Length; ++i)
				{
					// For In, each enabled property is snapped to its target before its tween
					// starts, so the tween runs from the target back to the resting pose. Disabled
					// entries get no tween, so completion is judged over enabled entries only.
					var animInfo = animSet.m_animations[i];
					if (!animInfo.enabled)
					{
						continue;
					}
					if (type == UIAnimationType.In)
					{
						SetTransformFromAnimation(animInfo.m_baseAnimType, animSet);
					}
					switch (animInfo.m_baseAnimType)
					{
						case UIBaseAnimationType.Move:
							DoMoveInOutAnimation(animInfo);
							break;
						case UIBaseAnimationType.Rotate:
							DoRotateInOutAnimation(animInfo);
							break;
						case UIBaseAnimationType.Scale:
							DoScaleInOutAnimation(animInfo);
							break;
						case UIBaseAnimationType.Fade:
							DoFadeInOutAnimation(animInfo);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Called from each tween's OnComplete. It clears that entry's tweener and returns until
		/// the set's last running tween has finished; only then can an Out deactivate the object,
		/// and the set's completion event fires with instant false.
		/// </summary>
		private void OnAnimationComplete(InOutAnimationInfo info)
		{
			info.tweener = null;
			var type = info.m_animSet.m_type;
			if (IsAnimating(type))
			{
				return;
			}
			Debug.Log("OnAnimationComplete " + type);
			if (type == UIAnimationType.Out && m_disableOnOut)
			{
				gameObject.SetActive(false);
			}
			info.m_animSet.m_onAnimtionCompleteEvent.Invoke(info.m_animSet, false);
		}

		/// <summary>
		/// In tweens to the resting anchored position and Out tweens to the computed move target.
		/// DOAnchorPos takes a Vector2, so z is not tweened. SetUpdate with true makes the tween
		/// ignore Time.timeScale.
		/// </summary>
		private void DoMoveInOutAnimation(InOutAnimationInfo animInfo)
		{
			var targetPos = animInfo.m_animSet.m_type == UIAnimationType.In ? m_initialData.startAnchoredPosition : GetTargetPosForMoveAnimation(animInfo);
			var time = animInfo.time;
			var delay = animInfo.delay;
			var tweener = m_rectTransform.DOAnchorPos(targetPos, time)
							.SetDelay(delay)
							.SetEase(animInfo.easeType)
							.SetUpdate(UpdateType.Normal, true)
							.OnStart(() => { animInfo.m_onStartTriggerEvent.Invoke(animInfo); })
							.OnComplete(() => { animInfo.m_onCompleteTriggerEvent.Invoke(animInfo); OnAnimationComplete(animInfo); });
			// Play returns the same tweener, which is stored so that IsAnimating and StopAnimation
			// can find it.
			animInfo.tweener = tweener.Play();
		}

		private void DoRotateInOutAnimation(InOutAnimationInfo animInfo)
		{
			// Follows the move tween's pattern. FastBeyond360 lets the rotation pass 360 degrees
			// instead of taking the shortest path.
			var targetRotate = animInfo.m_animSet.m_type == UIAnimationType.In ? m_initialData.startRotation : animInfo.targetValue;
			var time = animInfo.time;
			var delay = animInfo.delay;
			var tweener = m_rectTransform.DORotate(targetRotate, time, RotateMode.FastBeyond360)
							.SetDelay(delay)
							.SetEase(animInfo.easeType)
							.SetUpdate(UpdateType.Normal, true)
							.OnStart(() => { animInfo.m_onStartTriggerEvent.Invoke(animInfo); })
							.OnComplete(() => { animInfo.m_onCompleteTriggerEvent.Invoke(animInfo); OnAnimationComplete(animInfo); });
			animInfo.tweener = tweener.Play();
		}

		private void DoScaleInOutAnimation(InOutAnimationInfo animInfo)
		{
			// Follows the same pattern, tweening localScale between the resting scale and
			// targetValue.
			var targetScale = animInfo.m_animSet.m_type == UIAnimationType.In ? m_initialData.startScale : animInfo.targetValue;
			var time = animInfo.time;
			var delay = animInfo.delay;
			var tweener = m_rectTransform.DOScale(targetScale, time)
							.SetDelay(delay)
							.SetEase(animInfo.easeType)
							.SetUpdate(UpdateType.Normal, true)
							.OnStart(() => { animInfo.m_onStartTriggerEvent.Invoke(animInfo); })
							.OnComplete(() => { animInfo.m_onCompleteTriggerEvent.Invoke(animInfo); OnAnimationComplete(animInfo); });
			animInfo.tweener = tweener.Play();
		}

		private void DoFadeInOutAnimation(InOutAnimationInfo animInfo)
		{
			// Tweens the CanvasGroup alpha; the Out target is targetValue.x, so y and z of
			// targetValue are not used here.
			var targetFadeAlpha = animInfo.m_animSet.m_type == UIAnimationType.In ? m_initialData.startFadeAlpha : animInfo.targetValue.x;
			var time = animInfo.time;
			var delay = animInfo.delay;
			var tweener = m_canvasGroup.DOFade(targetFadeAlpha, time)
							.SetDelay(delay)
							.SetEase(animInfo.easeType)
							.SetUpdate(UpdateType.Normal, true)
							.OnStart(() => { animInfo.m_onStartTriggerEvent.Invoke(animInfo); })
							.OnComplete(() => { animInfo.m_onCompleteTriggerEvent.Invoke(animInfo); OnAnimationComplete(animInfo); });
			animInfo.tweener = tweener.Play();
		}


		/// <summary>
		/// Walks up the parents recursively to the first Canvas whose isRootCanvas is set and
		/// returns that canvas's RectTransform, or null if the chain ends without one.
		/// </summary>
		private RectTransform GetRootCanvasTransform(Transform tr)
		{
			if (tr == null)
			{
				return null;
			}
			var canvas = tr.GetComponent<Canvas>();
			if (canvas != null && canvas.isRootCanvas)
			{
				return canvas.GetComponent<RectTransform>();
			}
			return GetRootCanvasTransform(tr.parent);
		}

		/// <summary>
		/// Gives the Out target, which is also the In starting point, as an anchored position with
		/// z set to 0. Edge types offset the resting position by one root-canvas width or height:
		/// with a 1920 by 1080 canvas and a resting position of (100, 50), TopScreenEdge gives
		/// (100, 1130) plus the adjustment. Corner and center types ignore the resting position,
		/// and unlisted values fall to BottomRight.
		/// </summary>
		private Vector3 GetTargetPosForMoveAnimation(InOutAnimationInfo animInfo)
		{
			var animTransform = m_rectTransform;
			// This value is returned unchanged, keeping its z, when a parent-based type finds no
			// RectTransform on the parent.
			Vector3 targetPos = animTransform.localPosition;
			var canvasTransform = GetRootCanvasTransform(animTransform);
			switch (animInfo.moveType)
			{
				case MoveType.ParentPosition:
					{
						var parentTransform = animTransform.parent.GetComponent<RectTransform>();
						if (parentTransform == null)
						{
							break;
						}
						// Uses the parent's anchoredPosition value, plus the adjustment, as this
						// element's anchored target.
						targetPos = new Vector2(parentTransform.anchoredPosition.x + animInfo.targetValueAdjust.x, parentTransform.anchoredPosition.y + animInfo.targetValueAdjust.y);
					}
					break;
				case MoveType.LocalPosition:
					{
						var parentTransform = animTransform.parent.GetComponent<RectTransform>();
						if (parentTransform == null)
						{
							break;
						}
						// The parent is only checked for a RectTransform here; the target itself
						// is targetValue plus the adjustment.
						targetPos = new Vector2(animInfo.targetValue.x + animInfo.targetValueAdjust.x, animInfo.targetValue.y + animInfo.targetValueAdjust.y);
					}
					break;
				case MoveType.TopScreenEdge:
					targetPos = new Vector2(m_initialData.startAnchoredPosition.x + animInfo.targetValueAdjust.x,
											m_initialData.startAnchoredPosition.y + canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.RightScreenEdge:
					targetPos = new Vector2(m_initialData.startAnchoredPosition.x + canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											m_initialData.startAnchoredPosition.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.BottomScreenEdge:
					targetPos = new Vector2(m_initialData.startAnchoredPosition.x + animInfo.targetValueAdjust.x,
											m_initialData.startAnchoredPosition.y - canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.LeftScreenEdge:
					targetPos = new Vector2(m_initialData.startAnchoredPosition.x - canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											m_initialData.startAnchoredPosition.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.TopLeft:
					targetPos = new Vector2(-canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.TopCenter:
					targetPos = new Vector2(animInfo.targetValueAdjust.x,
											canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.TopRight:
					targetPos = new Vector2(canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.MiddleLeft:
					targetPos = new Vector2(-canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											animInfo.targetValueAdjust.y);
					break;
				case MoveType.MiddleCenter:
					targetPos = new Vector2(animInfo.targetValueAdjust.x,
											animInfo.targetValueAdjust.y);
					break;
				case MoveType.MiddleRight:
					targetPos = new Vector2(canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											animInfo.targetValueAdjust.y);
					break;
				case MoveType.BottomLeft:
					targetPos = new Vector2(-canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											-canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.BottomCenter:
					targetPos = new Vector2(animInfo.targetValueAdjust.x,
											-canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
				case MoveType.BottomRight:
				default:
					targetPos = new Vector2(canvasTransform.rect.size.x + animInfo.targetValueAdjust.x,
											-canvasTransform.rect.size.y + animInfo.targetValueAdjust.y);
					break;
			}
			return targetPos;
		}

		/// <summary>
		/// Forces a fixed layout of one set per UIAnimationType value and one entry per
		/// UIBaseAnimationType value. An array of the wrong length is replaced by a new one, which
		/// drops all its configured entries, and null slots get default objects. Each set's type
		/// and each entry's base type are then written from their index, and each entry is linked
		/// to its set.
		/// </summary>
		private void EnsureAnimationInfoIsValid()
		{
			int typeLength = System.Enum.GetValues(typeof(UIAnimationType)).Length;
			int baseTypeLength = System.Enum.GetValues(typeof(UIBaseAnimationType)).Length;
			if (m_animationSetList == null || m_animationSetList.Length != typeLength)
			{
				m_animationSetList = new InOutAnimationSetInfo[typeLength];
			}
			for (int i = 0; i < typeLength; ++i)
			{
				if (m_animationSetList[i] == null)
				{
					m_animationSetList[i] = new InOutAnimationSetInfo();
				}
				var setInfo = m_animationSetList[i];
				setInfo.m_type = (UIAnimationType)i;
				if (setInfo.m_animations == null || setInfo.m_animations.Length != baseTypeLength)
				{
					setInfo.m_animations = new InOutAnimationInfo[baseTypeLength];
				}
				for (int j = 0; j < baseTypeLength; ++j)
				{
					if (setInfo.m_animations[j] == null)
					{
						setInfo.m_animations[j] = new InOutAnimationInfo();
					}
					setInfo.m_animations[j].m_baseAnimType = (UIBaseAnimationType)j;
					setInfo.m_animations[j].m_animSet = setInfo;
				}
			}
		}

		/// <summary>
		/// The defaults describe an untouched element: at the origin, unrotated, at unit scale and
		/// opaque. SetupStartTransform overwrites all four.
		/// </summary>
		private class InitialData
		{
			public Vector3 startAnchoredPosition = Vector3.zero;
			public Vector3 startRotation = Vector3.zero;
			public Vector3 startScale = Vector3.one;
			public float startFadeAlpha = 1;
		};
	}
}
