/*
 * Game service that adds nothing to BaseGameService beyond calling the base constructor and the
 * base OnFinishSetup.
 */
using DG.Tweening;
using SolneDex.Bubble.Play;
using UnityEngine;
using UnityEngine.UI;


namespace SolneDex.Bubble
{
    public class UIViewDecorService : BaseGameService
    {
        public UIViewDecorService() : base()
        {
           
        }

        public override void OnFinishSetup()
        {
            base.OnFinishSetup();
        }

       

    }
}
