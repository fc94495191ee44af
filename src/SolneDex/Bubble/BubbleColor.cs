/*
 * Defines the seven playable bubble colors plus None, the Red-to-Pink range bounds, and a
 * color-to-name mapping whose result BubbleTypeColor.ToString appends after the type name.
 */
using System;
using UnityEngine;

namespace SolneDex.Bubble
{
	[Serializable]
	public struct BubbleColor
	{
		public enum Color
		{
			None			= 0,
			Red				= 1,
			Blue			= 2,
			Yellow			= 3,
			Green			= 4,
			Purple			= 5,
			Orange			= 6,
			Pink			= 7,
		}

		public static readonly Color StartColor = Color.Red;
		public static readonly Color EndColor = Color.Pink;
		/// <summary>
		/// Equals 7, the value of Pink, so it is also the number of playable colors.
		/// </summary>
		public static readonly int MAX_BUBBLE_COLOR = (int)EndColor;

		internal static string ColorToName(Color c)
		{
			switch (c) {
			case Color.Red:
				return "Red";
			case Color.Blue:
				return "Blue";
			case Color.Yellow:
				return "Yellow";
			case Color.Green:
				return "Green";
			case Color.Purple:
				return "Purple";
			case Color.Orange:
				return "Orange";
			case Color.Pink:
				return "Pink";
			// None and any unlisted value yield null, which ToString reads as "no color suffix".
			default:
				return null;
			}
		}
	}
}
