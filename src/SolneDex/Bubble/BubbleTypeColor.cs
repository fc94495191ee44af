/*
 * Pairs a bubble type with a color as a serializable value with value equality. The pair is
 * encoded as one integer (type plus color times 128), which serves as both its ID and its hash
 * code. ToString joins the type and color names.
 */
using System;
using UnityEngine;

namespace SolneDex.Bubble
{
	[Serializable]
	public struct BubbleTypeColor
	{
		[SerializeField]
		public BubbleType.Type type;
		[SerializeField]
		public BubbleColor.Color color;

		public static readonly BubbleTypeColor None = new BubbleTypeColor(BubbleType.Type.None, BubbleColor.Color.None);

		public BubbleTypeColor(BubbleType.Type type, BubbleColor.Color color)
		{
			this.type = type;
			this.color = color;
		}
		
		public BubbleTypeColor(BubbleType.Type type)
		{
			this.type = type;
			this.color = BubbleColor.Color.None;
		}

		internal int ToID256()
		{
			return ToID256(type, color);
		}

		/// <summary>
		/// Example: RegularBubble (2) in Blue (2) gives 2 + 2 * 128 = 258, and End (105) in Pink
		/// (7) gives 105 + 896 = 1001.
		/// </summary>
		internal static int ToID256(BubbleType.Type type, BubbleColor.Color color)
		{
			UInt16 typeId = (UInt16)type;
			UInt16 colorId = (UInt16)color;
			int id = typeId + (colorId * BubbleType.MAX_BUBBLE_TYPE);
			return id;
		}

		public override int GetHashCode()
		{
			return ToID256(type, color);
		}

		public override bool Equals(object other)
		{
			// Null or a boxed value of any other type is never equal, so the unboxing cast below
			// cannot fail.
			if (other == null || other.GetType() != typeof(BubbleTypeColor)) {
				return false;
			}

			return Equals((BubbleTypeColor)other);
		}

		public bool Equals(BubbleTypeColor other)
		{
			return color == other.color && type == other.type;
		}
		
		public static bool operator==(BubbleTypeColor left, BubbleTypeColor right)
		{
			return left.Equals(right);
		}
		
		public static bool operator!=(BubbleTypeColor left, BubbleTypeColor right)
		{
			return !left.Equals(right);
		}

		public override string ToString()
		{
			string typeString = BubbleType.TypeToName(type);
			string colorString = BubbleColor.ColorToName(color);
			if (typeString == null) {
				return "None";
			}
			// Colorless pairs print only the type name, e.g. "FireBubble". Colored pairs append
			// the color, e.g. "RegularBubbleRed".
			if (colorString == null) {
				return typeString;
			}
			return typeString + colorString;
		}
	}
}
