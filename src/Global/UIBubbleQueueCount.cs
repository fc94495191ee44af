/*
 * Shows a remaining-count number on a world-space text, a UI text or both, and replays a pulse
 * animation on each update. It tints the world-space text with a warning colour once the count
 * falls to the threshold. Awake records that text's starting colour as the default to restore
 * later. A background-dim game event hides the parent object while dimming starts and shows it
 * again afterwards.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIBubbleQueueCount:MonoBehaviour
{
    [SerializeField]
    Animation _animation;

    [SerializeField]
    TextMeshPro _queueCountText;

    [SerializeField]
    TextMeshProUGUI _queueCountTextUGUI;

    public void UpdateCount(int count)
    {
        if(_queueCountText != null)
        {
            _queueCountText.text = count.ToString();
        }

        if(_queueCountTextUGUI != null)
        {
            _queueCountTextUGUI.text = count.ToString();
        }

        if(_animation != null)
        {
            _animation.Play();
        }

        UpdateMovesWarningStatus(count);
    }

    [SerializeField] int _warningRemainMoves = 10;
    [SerializeField] Color _warningColor = Color.red;
    Color _defaultColor = Color.white;

    /// <summary>
    /// Only the TextMeshPro text is recoloured; the UGUI text keeps its colour. With the default
    /// threshold of 10, a count of 10 turns the text red and 11 restores the default colour. The
    /// colour is written only when it differs from the target.
    /// </summary>
    void UpdateMovesWarningStatus(int count)
    {
        bool isBelowWarninglimit = count <= _warningRemainMoves;

        if(_queueCountText == null)
        {
            return;
        }

        if(!isBelowWarninglimit)
        {
            if(_queueCountText.color != _defaultColor)
            {
                _queueCountText.color = _defaultColor;
            }
            return;
        }

        bool isSetWarning =_queueCountText.color == _warningColor;
        if(isSetWarning)
        {
            return;
        }

        _queueCountText.color = _warningColor;
    }

    private void Awake() {
        SolneDex.Bubble.GameEvent.m_gameBackgroundDimEvent += OnGameBackgroundDimEvent;

        if(_queueCountText != null)
        {
            _defaultColor = _queueCountText.color;
        }
    }

    private void OnDestroy() {
        SolneDex.Bubble.GameEvent.m_gameBackgroundDimEvent -= OnGameBackgroundDimEvent;    
    }

    void OnGameBackgroundDimEvent(bool isStart)
    {
        base.gameObject.transform.parent.gameObject.SetActive(!isStart);
    }
}
