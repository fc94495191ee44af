/*
 * Shield graphic that can hold one dragon actor. AddDragon parents the dragon under the container,
 * zeroes its local z and shows the shield sprite for the bubble's color. Color changes swap that
 * sprite and show it only while a dragon is held. RemoveDragonAndKeepUI hands the dragon back
 * without hiding the shield.
 */
using UnityEngine;
using SolneDex.Bubble.Play.Movement;

namespace SolneDex.Bubble.Play
{
	public class BubbleGraphic_DragonShield : BubbleGraphic
	{
		public Sprite m_shieldSprite_red;
		public Sprite m_shieldSprite_blue;
		public Sprite m_shieldSprite_yellow;
		public Sprite m_shieldSprite_green;
		public Sprite m_shieldSprite_purple;
		public SpriteRenderer m_shieldColorRenderer;
		public Transform m_dragonContainerTr;

		public DragonActorEntity m_dragon { get; private set; }

		public void AddDragon ( DragonActorEntity dragon ) {
			// A second dragon is refused with an error, and the first one stays.
			if ( m_dragon != null ) {
				Debug.LogError("Dragon is exist");
				return;
			}
			m_dragon = dragon;
			// worldPositionStays true keeps the dragon's world placement; only its z is then reset
			// to 0.
			dragon.m_cachedTr.SetParent(m_dragonContainerTr, true);
			GameUtil.SetLocalZ(dragon.m_cachedTr, 0f);
			m_shieldColorRenderer.enabled = true;
			m_shieldColorRenderer.sprite = ColorToSprite(m_bubbleColor);
		}

		public DragonActorEntity RemoveDragonAndKeepUI () {
			var dragon = m_dragon;
			m_dragon = null;
			return dragon;
		}

		public override void OnChangeColor (BubbleColor.Color newColor , bool withAnim ) {
			base.OnChangeColor ( newColor, withAnim );
			// After the dragon is removed, the next color change hides the shield.
			m_shieldColorRenderer.enabled = m_dragon != null;
			m_shieldColorRenderer.sprite = ColorToSprite(newColor);
		}

		private Sprite ColorToSprite ( BubbleColor.Color color ) {
			switch (color) {
				case BubbleColor.Color.Red: return m_shieldSprite_red;
				case BubbleColor.Color.Blue: return m_shieldSprite_blue;
				case BubbleColor.Color.Yellow: return m_shieldSprite_yellow;
				case BubbleColor.Color.Green: return m_shieldSprite_green;
				case BubbleColor.Color.Purple: return m_shieldSprite_purple;
				// A color outside the five logs an error and gives a null sprite.
				default: Debug.LogError("Unknow shield color");
				return null;
			}
		}
	}
}
