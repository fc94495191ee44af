/*
 * Holds one star marker of a progress bar: an inspector-set index, position and value slots for
 * other code to fill, and a reached flag. A toggle switches the star image on or off independently
 * of that flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Widget
{
	public class StarProgressBarStar : MonoBehaviour
	{
		[SerializeField] int _index;
		[SerializeField] Toggle imageToggle;
		[SerializeField] private GameObject _starGameObject;

		public float position { get; set; }
		public float value { get; set; }
		public int index{get { return _index; }}

		public GameObject m_starGameObject
		{
			get { return _starGameObject; }
		}

		public bool m_isReached { get; protected set; }

		public void SetStarImageOn(bool isOn)
		{
			imageToggle.isOn = isOn;
		}

		public void SetReached(bool reached)
		{
			m_isReached = reached;
		}

		public bool IsImageOn
		{
			get
			{
				return imageToggle.isOn;
			}
		}
	}
}
