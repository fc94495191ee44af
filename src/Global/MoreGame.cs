/*
 * Hides itself unless the ad layer reports a more-games entry, and shows m_oneImg only while
 * MoreGameHelper reports a count above zero. A click consumes one entry, updates the image, then
 * opens the more-games screen.
 */
using UnityEngine;
using UnityEngine.UI;
public class MoreGame : MonoBehaviour
{
	[SerializeField]
	Image m_oneImg;
	// Use this for initialization
	void Start ()
	{
		var count = SolneDex.Advertisement.MoreGameHelper.Instance.GetMoreGameCount();

		var enabled = SolneDex.Advertisement.AdvertisementManager.Instance.HasMoreGame();

		gameObject.SetActive(enabled);

		if (m_oneImg != null)
			m_oneImg.gameObject.SetActive(count>0);

	}
	
	public void OnMoreBtnClicked()
	{
		// The count is read again after ConsumeMoreGame, so the image reflects whatever count that
		// call leaves.
		SolneDex.Advertisement.MoreGameHelper.Instance.ConsumeMoreGame();
        if (m_oneImg != null)
        {
            m_oneImg.gameObject.SetActive(SolneDex.Advertisement.MoreGameHelper.Instance.GetMoreGameCount() > 0);
        }

		SolneDex.Advertisement.AdvertisementManager.Instance.ShowMoreGame();
	}
}
