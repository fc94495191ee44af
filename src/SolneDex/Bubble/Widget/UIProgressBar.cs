/*
 * A progress bar implemented as a layout group. It sizes itself from the background image, places
 * the mask and star markers, and maps an integer progress value onto a 0–1 mask fill. Stars hold a
 * threshold and a fractional position set via SetStarValue. UpdateStarState flips each star's
 * reached flag when progress crosses its threshold and raises an event for each flip.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace SolneDex.Bubble.Widget
{
    [ExecuteInEditMode()]
    public class UIProgressBar : LayoutGroup
    {
        [SerializeField]
        Image _backgroundImage;

        [SerializeField]
        List<StarProgressBarStar> _starsList;

        public List<StarProgressBarStar> starsList
        {
            get
            {
                return _starsList;
            }
        }

        int _value;
        [SerializeField]
        StarProgressBarMask _mask;
        /// <summary>
        /// Reports a star and its new reached state on each transition.
        /// </summary>
        public System.Action<StarProgressBarStar,bool> OnStarStateChangedEvent;
        /// <summary>
        /// Divisor for both progress and star positions; it must be set before ProgressValue or
        /// SetStarValue is used.
        /// </summary>
        public int m_maxValue
        {
            get;
            set;
        }
        public event System.Action<float> OnProgressValueChangedEvent;

        /// <summary>
        /// Clears both events, so any handler attached before Start runs is dropped.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            _value = 0;

            OnStarStateChangedEvent = null;
            OnProgressValueChangedEvent = null;
        }


        /// <summary>
        /// Axis 0 is horizontal; the preferred width is the background's, with zero minimum and
        /// flexible size.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            float min = 0f;
            float preferred = _backgroundImage.preferredWidth;
            float flexible = 0f;
            SetLayoutInputForAxis(min, preferred, flexible, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            float min = 0f;
            float preferred = _backgroundImage.preferredHeight;
            float flexible = 0f;
            SetLayoutInputForAxis(min, preferred, flexible, 1);
        }

        /// <summary>
        /// The mask is sized to its image's preferred size. Each star's X is interpolated between
        /// 11.7 and 195 by its position fraction, with size 20. For example, position 0.5 gives
        /// 183.3 × 0.5 + 11.7 = 103.35.
        /// </summary>
        public override void SetLayoutHorizontal()
        {
            var maskTransform = _mask.GetComponent<RectTransform>();
            var image = _mask.maskImage;
            maskTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, image.preferredWidth);
            maskTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, image.preferredHeight);

            float startX = 11.7f;
            float maxX = 195f;
            for (int i = 0; i < _starsList.Count; i++)
            {
                var star = _starsList[i];
                var starTransform = star.GetComponent<RectTransform>();
                float x = (maxX - startX) * star.position + startX;
                SetChildAlongAxis(starTransform, 0, x, 20);
            }
        }

        /// <summary>
        /// Every star gets the same vertical offset of 7 and size 20.
        /// </summary>
        public override void SetLayoutVertical()
        {
            var maskTransform = _mask.GetComponent<RectTransform>();
            var corners = new Vector3[4];
            maskTransform.GetLocalCorners(corners);

            float centerPosY = 7f;
            for (int i = 0; i < _starsList.Count; i++)
            {
                var star = _starsList[i];
                var starTransform = star.GetComponent<RectTransform>();
                SetChildAlongAxis(starTransform, 1, centerPosY, 20);
            }
        }

        /// <summary>
        /// Setting the same value does nothing. Otherwise the fill is value / m_maxValue clamped to
        /// 0–1; for example, 150 of 300 gives 0.5, and 400 of 300 clamps to 1. The change event
        /// receives the raw value, not the fraction, and star states update last.
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return _value;
            }

            set
            {
                if (_value == value)
                {
                    return;
                }

                int maxValue = m_maxValue;
                float percentValue = (float)value / maxValue;
                percentValue = Mathf.Clamp01(percentValue);
                _mask.Value = percentValue;
                _value = value;
                if (OnProgressValueChangedEvent != null)
                {
                    OnProgressValueChangedEvent(value);
                }

                UpdateStarState();
            }
        }

        /// <summary>
        /// Sets a star's threshold and its clamped fractional position. It does not relayout, so
        /// call RequestUpdate to move the star.
        /// </summary>
        public void SetStarValue(int starIndex,int value)
        {
            var item = _starsList[starIndex];
            item.value = value;

            int maxValue = m_maxValue;
            float percentValue = (float)value / maxValue;
            percentValue = Mathf.Clamp01(percentValue);
            item.position = percentValue;
        }

        /// <summary>
        /// Raises events only on transitions. For example, a star at 100 becomes reached when
        /// progress goes from 90 to 120 and is unreached again if progress drops to 80; repeated
        /// values fire nothing.
        /// </summary>
        public void UpdateStarState()
        {
            for (int i = 0; i < _starsList.Count; i++)
            {
                var item = _starsList[i];
                if (item.value <= _value && !item.m_isReached)
                {
                    item.SetReached(true);
                    if(OnStarStateChangedEvent != null)
                    {
                        OnStarStateChangedEvent(item, true);
                    }
                }
                else
                {
                    if(item.value > _value && item.m_isReached)
                    {
                        item.SetReached(false);
                        if (OnStarStateChangedEvent != null)
                        {
                            OnStarStateChangedEvent(item, false);
                        }
                    }
                }
            }
        }

        public int GetNumStarReached()
        {
            int reachedCount = 0;
            for (int i = 0; i < _starsList.Count; i++)
            {
                var item = _starsList[i];
                if (item.m_isReached)
                {
                    reachedCount++;
                }
            }
            return reachedCount;
        }

        public void RequestUpdate()
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        /// <summary>
        /// Bypasses the ProgressValue setter, so neither the progress event nor star events fire.
        /// </summary>
        public void ResetProgress()
        {
            for (int i = 0; i < _starsList.Count; i++)
            {
                var item = _starsList[i];
                item.SetReached(false);
                item.SetStarImageOn(false);
            }
            _value = 0;
            _mask.Value = 0;
        }
    }
}
