// Stand-in for TextMesh Pro's text components (TMPro): own code, written from the game's calls. They hold their text
// and colour; nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>The text of a TextMesh Pro component, UI or 3D.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        public void SetText(string sourceText) => text = sourceText;
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text placed in the world (a mesh in Unity).</summary>
    public class TextMeshPro : TMP_Text { }
}
