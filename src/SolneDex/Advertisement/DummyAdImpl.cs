/*
 * Implements IAD with no platform behind it; AdvertisementManager uses it when neither the Android
 * nor the iOS implementation was created. Actions do nothing and queries return fixed answers.
 */
namespace SolneDex.Advertisement
{
	using System;

	public class DummyAdImpl : IAD
	{
		public void ShowInterstitial(int order, int pageType)
		{
			
		}

		public void ShowMoreGame()
		{
			
		}

		public void ShowBanner()
		{
			
		}

		public void HideBanner()
		{

		}

		public void SetBannerSize(bool isSmall)
		{
			
		}

		/// <summary>
		/// The callback is dropped, so PlayVideo callers never get a completion.
		/// </summary>
		public void PlayVideo(Action cb)
		{
			
		}

		public void OnVideoComplete(string msg)
		{
			
		}

		public void SetResumeAdOffNextTime()
		{
			
		}

		/// <summary>
		/// Returning true keeps the MoreGame object active.
		/// </summary>
		public bool CanShowMoreGame()
		{
			return true;
		}

		public bool IsVideoAvailable()
		{
			return false;
		}

		public void ShowExitDialog()
		{
			
		}

		public void ShowRate()
		{
		}



		/// <summary>
		/// Because native ads report loaded while both CanShowNative checks return false,
		/// NeedShowNativeAd returns true and hides the banner when no interstitial is requested,
		/// and returns false when one is.
		/// </summary>
		public bool IsNativeLoaded(int pageName)
		{
			return true;
		}

		public void ShowNative(int pageName, int w, int h, int x, int y)
		{
		}

		public void HideNative()
		{
		}

		public bool CanShowNativeWithBanner()
		{
			return false;
		}

		public bool CanShowNativeWithInterstitial()
		{
			return false;
		}

		public bool CanShowIconPush()
		{
			return false;
		}

		public void ShowIconPush(float screenX, float screenY, float pixelW, float pixelH)
		{
			
		}

		public void HideIconPush()
		{
			
		}

		public bool IsGiftboxAvailable()
		{
			return true;
		}


		public void SendAdjustEvent(string eventName)
		{}

		public bool HasOffer(int taskType)
		{
			return false;
		}
		public void ShowOffer(int taskType)
		{
			
		}
		public void ExeActiveTaskReward()
		{
			
		}
	}

}
