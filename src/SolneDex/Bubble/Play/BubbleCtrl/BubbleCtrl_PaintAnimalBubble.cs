/*
 * Paints an animal bubble. It sets the serialized base sprite if one is given, and enables the
 * renderer whenever a sprite is present. On the first paint it also spawns the configured Spine
 * entity under the graphic's root, using the inspector position and scale. That spine is despawned
 * through the graphic's destroy event.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_PaintAnimalBubble : MonoBehaviour {

		BubbleController m_bubbleCtl;
		[SerializeField] PrefabName m_spineName;
		[SerializeField] Sprite m_gridSprite; //该颗动物泡泡的底图
		[SerializeField] Vector3 m_spineLocalPosition;
		[SerializeField] Vector3 m_spineLocalScale = Vector3.one;

		void Start () {
			m_bubbleCtl = GetComponent<BubbleController>();
			m_bubbleCtl.m_onPaintBubbleEvent += OnPaintBubble;
		}

		public void OnPaintBubble ( BubbleEntity bubble ) {
			var graphic = bubble.m_bubbleGraphic;
			if(m_gridSprite!=null)
				graphic.m_spriteRenderer_1.sprite = m_gridSprite;
			if(graphic.m_spriteRenderer_1.sprite!=null)
				graphic.m_spriteRenderer_1.enabled = true;
			// The null check on m_spineEntity stops repeated paints from spawning a second spine.
			if (m_spineName != PrefabName.Invalid && graphic.m_spineEntity==null) {
				SpineEntity spine = m_bubbleCtl.m_bubbleFactory.CreateEntity<SpineEntity> ( m_spineName ) ;
				spine.m_cachedTr.SetParent(graphic.m_rootObjectTr,false);
				spine.m_cachedTr.localPosition = m_spineLocalPosition;
				spine.m_cachedTr.localScale = m_spineLocalScale;
				// Places the spine after the root's other children.
				spine.m_cachedTr.SetAsLastSibling();
				graphic.m_spineEntity = spine;
				// DestroyBubble invokes and then clears m_onDestroyEvent, so this registration
				// lasts one life of the graphic, matching the spine spawned with it.
				graphic.m_onDestroyEvent += RemoveSpine;
			}
		}

		void RemoveSpine ( BubbleGraphic bubbleUI ) {
			var spineEntity = bubbleUI.m_spineEntity;
			if ( spineEntity == null ) {
				return;
			}
			spineEntity.Despawn();
			bubbleUI.m_spineEntity = null;
		}
	}
}
