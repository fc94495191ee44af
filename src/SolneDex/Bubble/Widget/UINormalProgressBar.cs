/*
 * Progress bar whose fill is a mask Image's fill amount, driven by an integer progress value
 * divided by a float max. As a LayoutGroup it reports the background image's preferred size as its
 * own and sizes the mask to its image's preferred size. It runs in edit mode, so this layout also
 * applies in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Widget
{
    //使用UI image的fill模式实现进度条
	[ExecuteInEditMode]
    public class UINormalProgressBar : LayoutGroup
    {
        [SerializeField] Image _backgroundImage;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        private int _value;
        
        [SerializeField]
        StarProgressBarMask _mask;

        float _max=1f;
        /// <summary>
        /// A max of zero or less is ignored and the previous max (1 by default) is kept, which also
        /// keeps ProgressValue from dividing by zero.
        /// </summary>
        public void setupMax(float max)
        {
            if(max <= 0f)
            {
                return;
            }
            _max = max;
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            SetLayoutInputForAxis(0f,_backgroundImage.preferredWidth,0f,0);
        }

        public override void CalculateLayoutInputVertical()
        {
            SetLayoutInputForAxis(0f,_backgroundImage.preferredHeight,0f,0);
        }

        public override void SetLayoutHorizontal()
        {
            RectTransform maskRectTransform = _mask.GetComponent<RectTransform>();
            Image maskImage = _mask.maskImage;
            maskRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,maskImage.preferredWidth);
            maskRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,maskImage.preferredHeight);
        }

        public override void SetLayoutVertical()
        {
            RectTransform maskRectTransform = _mask.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            maskRectTransform.GetLocalCorners(corners);
        }

        public int ProgressValue
        {
            get
            {
                return _value;
            }
            set
            {
                // Setting the current value again does nothing and raises no event. The fill is
                // value divided by max, clamped to 0–1. With max 200, a value of 50 gives 0.25,
                // and 300 gives 1 while 300 is still stored.
                if(_value == value)
                {
                    return;
                }
                float maskFillValue = value / _max;
                maskFillValue = Mathf.Clamp01(maskFillValue);
                _mask.Value = maskFillValue;
                _value = value;
				if (OnProgressValueChangedEvent != null)
				{
					OnProgressValueChangedEvent(value);
				}
            }
        }

        public event System.Action<float> OnProgressValueChangedEvent;
		
		public void RequestUpdate()
		{

			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

        public void ResetProgress()
        {
            // Resets the value and fill to 0 without raising OnProgressValueChangedEvent.
            _value=0;
            _mask.Value=0;
        }
    }
}
