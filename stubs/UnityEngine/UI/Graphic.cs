// Stand-in for Unity's UI graphics: Graphic, MaskableGraphic, Image and Text (UnityEngine.UI): own code, written from
// the game's calls. They hold what they would draw (sprite, fill, colour, text); nothing is rendered.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_defaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_color = Color.white;

        /// <summary>The material used when none is set: one shared placeholder.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_defaultMaterial == null) s_defaultMaterial = new Material { name = "Default UI Material" };
                return s_defaultMaterial;
            }
        }

        public virtual Color color { get => m_color; set => m_color = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] Sprite m_sprite;
        [SerializeField] float m_fillAmount = 1f;
        [SerializeField] bool m_fillClockwise = true;
        Sprite m_overrideSprite;

        public Sprite sprite { get => m_sprite; set => m_sprite = value; }
        /// <summary>A sprite shown instead of <see cref="sprite"/> while set.</summary>
        public Sprite overrideSprite { get => m_overrideSprite != null ? m_overrideSprite : m_sprite; set => m_overrideSprite = value; }
        /// <summary>How much of a Filled image shows, 0..1.</summary>
        public float fillAmount { get => m_fillAmount; set => m_fillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get => m_fillClockwise; set => m_fillClockwise = value; }

        // Layout input: the sprite's own size in pixels (one canvas unit a pixel).
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float preferredWidth => overrideSprite == null ? 0f : overrideSprite.rect.width;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => overrideSprite == null ? 0f : overrideSprite.rect.height;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }
}
