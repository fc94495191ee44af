/*
 * Exposes a mask image's fill amount as Value, so setting Value changes how much of the image is
 * drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Widget
{
	public class StarProgressBarMask : MonoBehaviour
	{
		[SerializeField] private Image _maskImage;
		
		public Image maskImage
		{
			get { return _maskImage; }
		}

		public float Value
		{
			get { return maskImage.fillAmount; }
			set { maskImage.fillAmount = value; }
		}
	}
}
