/*
 * Plays a fixed two-dialog cutscene built on a SequenceActionManager. Start first hides every
 * dialog and resets the manager, then queues both dialogs' actions in order and runs them. Each
 * dialog fades in image01 and shows the panel, types text01, fades in image02, types text02, then
 * waits for a skip and hides the panel. Panel clicks set the skip flag on whichever action is
 * running. Finish is reached either from the skip button or when the whole sequence completes; it
 * fires onCompleted, fades the CanvasGroup out over 0.5 s and destroys the object. Dialogs needs
 * at least two entries because indexes 0 and 1 are used.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using SolneDex.SeqAction;

public class SImpleCutScene : MonoBehaviour
{
    /// <summary>
    /// Inspector-set references for one dialog panel. Each image is faded in through the
    /// CanvasGroup on its own object, and each text is typed out from its paired string. imageHelp
    /// is optional and is only ever hidden, by Init.
    /// </summary>
    [System.Serializable]
    public class DialogInfo
    {
        public GameObject Dialog;
        public UnityEngine.UI.Image image01;
        public UnityEngine.UI.Image image02;
        public UnityEngine.UI.Text text01;
        public string textStr01;
        public UnityEngine.UI.Text text02;
        public string textStr02;
        public UnityEngine.UI.Image imageHelp;
    }

    [SerializeField]
    private DialogInfo[] Dialogs;
    
    [SerializeField]
    private SequenceActionManager _actionManager;

    [System.Serializable]
    public class OnStoryLineCompete:UnityEngine.Events.UnityEvent
    {
    }

    public OnStoryLineCompete onCompleted;

    /// <summary>
    /// Init must run before the Make methods, because it resets the manager before new actions are
    /// queued. The actions start only once the whole sequence is built.
    /// </summary>
    IEnumerator Start()
    {
        
        Init();
        MakeDialog01();
        MakeDialog02();

        _actionManager.RunActions();
        yield break;
    }

	/// <summary>
	/// Everything starts disabled so that the fade-in start events are what turn each image and
	/// panel on. imageHelp is null-checked because it may be left unassigned.
	/// </summary>
	void Init () {
        foreach (var dialog in Dialogs)
        {
            dialog.Dialog.SetActive(false);
            dialog.image01.enabled = false;
            dialog.image02.enabled = false;
            dialog.text01.enabled = false;
            dialog.text02.enabled = false;
            if (dialog.imageHelp != null)
            {
                dialog.imageHelp.enabled = false;
            }
              
        }
        _actionManager.Reset();
    }

    /// <summary>
    /// Ends the cutscene at once, wherever the sequence is.
    /// </summary>
    public void OnSkipButtonClick()
    {
        Finish();
    }

    /// <summary>
    /// Requires a CanvasGroup on this object. Interaction is turned off before the fade so the skip
    /// button and panel clicks are ignored during the 0.5 s fade-out. onCompleted fires
    /// immediately, not after the fade.
    /// </summary>
    void Finish()
    {
        var cg = base.GetComponent<CanvasGroup>();
        cg.interactable = false;
        if (onCompleted != null)
        {
            onCompleted.Invoke();
        }
        cg.DOFade(0, 0.5f).OnComplete(
                    () =>
                    {
                        Destroy(base.gameObject);
                    });
    }

    /// <summary>
    /// Only flags the currently running action; nothing happens if no action is running.
    /// </summary>
    public void OnPanelClick()
    {
        var runAction = _actionManager.RunningAction;
        if (runAction != null)
        {
            runAction.IsSkipRequest = true;
        }
    }

    /// <summary>
    /// The queue opens with a 2-second delay before the first image fades in; the second dialog has
    /// no such delay.
    /// </summary>
    void MakeDialog01()
    {
        var actionManager = _actionManager;
        actionManager.AddAction( new DelayAction{ m_delay=2});

        var dia = Dialogs[0];
        var action = new CanvasGroupFadeInAction();
        action.m_canvasGroup = dia.image01.GetComponent<CanvasGroup>();
        // Init hid both the image and the panel, so this start event enables them just as the fade
        // begins.
        action.m_eventOnStart += () =>
        {
            dia.image01.enabled = true;
            dia.Dialog.SetActive(true);
        };
        action.m_duration=1.0f;
        actionManager.AddAction( action);
 
        var action2 = new TextTypeWriteEffectAction();
        action2.m_text = dia.text01;
        action2.m_content = dia.textStr01;
        actionManager.AddAction(action2);


        action = new CanvasGroupFadeInAction();
        action.m_canvasGroup = dia.image02.GetComponent<CanvasGroup>();
        action.m_eventOnStart += () =>
        {
            dia.image02.enabled = true;
        };
        action.m_duration= 1.0f;
        actionManager.AddAction(action);

        action2 = new TextTypeWriteEffectAction();
        action2.m_text = dia.text02;
        action2.m_content = dia.textStr02;
        actionManager.AddAction(action2);

        // The completion handler hides this dialog's panel before the next dialog's actions begin.
        var waitSkipAction = new WaitSkipAction();
        actionManager.AddAction(waitSkipAction);
        waitSkipAction.m_eventOnComplete += () =>
        {
            dia.Dialog.SetActive(false);
        };

    }

    /// <summary>
    /// Mirrors MakeDialog01 for Dialogs[1] and also hooks the manager's overall completion.
    /// </summary>
    void MakeDialog02()
    {
        var actionManager = _actionManager;
        var dia = Dialogs[1];
        var action = new CanvasGroupFadeInAction();
        action.m_canvasGroup = dia.image01.GetComponent<CanvasGroup>();
        action.m_eventOnStart += () =>
        {
            dia.image01.enabled = true;
            dia.Dialog.SetActive(true);
        };
        action.m_duration = 1.0f;
        actionManager.AddAction(action);

        // type write effect for text
        var action2 = new TextTypeWriteEffectAction();
        action2.m_text = dia.text01;
        action2.m_content = dia.textStr01;
        actionManager.AddAction(action2);



        action = new CanvasGroupFadeInAction();
        action.m_canvasGroup = dia.image02.GetComponent<CanvasGroup>();
        action.m_eventOnStart += () =>
        {
            dia.image02.enabled = true;
        };
        actionManager.AddAction(action);
        action.m_duration = 1.0f;

        action2 = new TextTypeWriteEffectAction();
        action2.m_text = dia.text02;
        action2.m_content = dia.textStr02;
        actionManager.AddAction(action2);
        // wait click event

        var waitSkipAction = new WaitSkipAction();
        actionManager.AddAction(waitSkipAction);
        waitSkipAction.m_eventOnComplete += () =>
        {
             dia.Dialog.SetActive(false);
        };

        // When the last queued action completes, the cutscene closes itself through Finish, just
        // as the skip button does.
        actionManager.m_eventOnComplete += () =>
        {
            this.Finish();
        };

    }
}
