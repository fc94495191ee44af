/*
 * Lists bubble kinds with explicit integer values, tests for the animal group range, and converts
 * between names and values. BubbleTypeColor packs these values with a color into one integer,
 * using MAX_BUBBLE_TYPE as the stride.
 */
using System;
using UnityEngine;

namespace SolneDex.Bubble
{
	[Serializable]
	public struct BubbleType
	{
		public enum Type
		{
			None					= 0,

			Start					= 1,
			/// <summary>
			/// RandomBubble has the same value as Start, so the two names denote one value when
			/// parsed, compared or printed.
			/// </summary>
			RandomBubble			= 1,
			RegularBubble			= 2,
			GhostBubble				= 4,
			IceBubble				= 10,
			LightBubble				= 11,
			ZombieBubble			= 12,
			WoodBubble				= 14,
			BrickBubble				= 15,
			SmallBombBubble			= 16,
			BlackHoleBubble			= 17,
			BombBubble				= 18,
			Award3Bubble			= 20,
			WindMillBubble			= 21,
			GeneratorBubble			= 22,
			ChameleonBubble			= 23,
			EmptyBubble				= 24,
			ColorRemoverBubble		= 25,
			GoldenStoneBubble		= 26,

			RainbowBubble			= 40,
			FireBubble				= 41,
			LavaBubble				= 42,

			Grid1AnimalBubble		= 50,
			Grid3AnimalBubble		= 51,
			DragonShieldBubble		= 52,
			Grid7AnimalBubble		= 53,

			GroupBody				= 100,
			AssimilateBubble		= 101,
			BurnBubble				= 102,
			IceCrackBubble			= 103,
			DevilBubble				= 104,
			End						= 105,
		}

		/// <summary>
		/// Every enum value, up to End at 105, is below 128, so type + color * 128 in
		/// BubbleTypeColor.ToID256 gives each pair a distinct integer.
		/// </summary>
		public static readonly int MAX_BUBBLE_TYPE = 128;

		internal static bool IsGroup(Type type)
		{
			int start = (int)Type.Grid1AnimalBubble;
			int end = (int)Type.Grid7AnimalBubble;
			int typeInt = (int)type;
			// The inclusive range 50..53 covers Grid1AnimalBubble, Grid3AnimalBubble,
			// DragonShieldBubble and Grid7AnimalBubble.
			if (typeInt >= start && typeInt <= end) {
				return true;
			}
			return false;
		}

		internal static Type NameToType(string name)
		{
			// An unknown name returns None, so Enum.Parse below is never reached with a name that
			// would make it throw.
			if(!Enum.IsDefined(typeof(Type), name))
			{
				return Type.None;
			}

			return (Type)Enum.Parse(typeof(Type), name);
		}

		internal static string TypeToName(Type type)
		{
			return type.ToString();
		}
	}
}
