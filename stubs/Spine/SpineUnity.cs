// Stand-in for the Spine runtime's Unity components (Spine.Unity): own code, written from the game's calls. The
// components advance their animation state once a frame while enabled; no skeleton is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>A skeleton in the scene: its state advances by the frame's time while the component is enabled.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state = new Spine.AnimationState();

        void Update() => state.Update(Time.deltaTime);
    }

    /// <summary>A skeleton drawn in the UI: the same animation state on a UI graphic.</summary>
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        Spine.AnimationState m_state = new Spine.AnimationState();

        public Spine.AnimationState AnimationState => m_state;

        void Update() => m_state.Update(Time.deltaTime);
    }

    /// <summary>Marks a string field as an animation name of the skeleton named by dataField (editor use only).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
        /// <summary>
        /// Both arguments are ignored here; Spine's attribute keeps them as fields.
        /// </summary>
        public SpineAnimation(string startsWith = "", string dataField = "") { }
    }
}
