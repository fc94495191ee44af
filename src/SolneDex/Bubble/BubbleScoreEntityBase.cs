/*
 * Base for floating score labels: each spawn puts the text back at its local origin with full
 * alpha, and Score reads and writes the number through the text itself.
 */
using TMPro;
using UnityEngine;

namespace SolneDex.Bubble
{
    public abstract class BubbleScoreEntityBase : EntityBase
    {
        [SerializeField]
        protected TextMeshPro textMesh;

        public override void OnSpawn()
        {
            base.OnSpawn();
            textMesh.transform.localPosition = Vector3.zero;
            var color = textMesh.color;
            textMesh.color = new Color(color.r, color.g, color.b, 1);
        }

        public int Score
        {
            get
            {
                // int.Parse throws if the text is not a plain integer, so only values set through
                // Score read back safely.
                return int.Parse(textMesh.text);
            }
            set
            {
                textMesh.text = value.ToString();
            }
        }
    }
}
