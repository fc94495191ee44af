/*
 * Implements IAD on iOS by sending numeric command codes with small JSON payloads to
 * MetaUnity.invokeMeta. Queries parse the returned string with bool.TryParse, so any result other
 * than "true" or "false" (case-insensitive) yields false. PlayVideo stores a static callback, and
 * OnVideoComplete runs it only when the native side reports "true", clearing it in either case.
 */
using SolneDex.Advertisement;

namespace SolneDex.Advertisement
{
	using System;

	public class IOSAdImpl : IAD
	{

		/// <summary>
		/// Static and shared by all instances; holds at most one pending video callback.
		/// </summary>
		static Action onVideoPlayCompleted = null;
		public bool CanShowMoreGame()
		{
			bool isCan = false;
			string result = MetaUnity.invokeMeta(17, "{\"page\":\"main\",\"entry\":\"\"}");
			bool.TryParse(result, out isCan);

			return isCan;
		}

		public bool CanShowNativeWithBanner()
		{
			return false;
		}

		public bool CanShowNativeWithInterstitial()
		{
			return false;
		}

		public void HideBanner()
		{
			MetaUnity.invokeMeta(3, string.Empty);
		}

		public void HideNative()
		{
			MetaUnity.invokeMeta(11, string.Empty);
		}

		public bool IsGiftboxAvailable()
		{
			bool isLoaded = false;
			string result = MetaUnity.invokeMeta(32, "{\"page\":\"main\"}");
			bool.TryParse(result, out isLoaded);

			return isLoaded;
		}

		public bool IsNativeLoaded(int pageName)
		{
			bool isLoaded = false;
			string result = MetaUnity.invokeMeta(9, "{\"page\":\"main\",\"entry\":\"\"}");
			bool.TryParse(result, out isLoaded);

			return isLoaded;
		}

		public bool IsVideoAvailable()
		{
			bool isLoaded = false;
			string result = MetaUnity.invokeMeta(6, "{\"page\":\"main\",\"entry\":\"\"}");
			bool.TryParse(result, out isLoaded);

			return isLoaded;
		}

		public void OnVideoComplete(string msg)
		{
			// Any message other than exactly "true" discards the callback without running it.
			if (msg != "true")
			{
				onVideoPlayCompleted = null;
				return;
			}


			if (onVideoPlayCompleted != null)
				onVideoPlayCompleted();
			// Cleared after running so a repeated completion message cannot invoke it a second
			// time.
			onVideoPlayCompleted = null;
		}

		public void PlayVideo(Action cb)
		{
			onVideoPlayCompleted = cb;
			MetaUnity.invokeMeta(7, "{\"page\":\"main\",\"entry\":\"\"}");
		}

		public void SetBannerSize(bool isSmall)
		{
		}

		public void SetResumeAdOffNextTime()
		{

		}

		public void ShowBanner()
		{
			MetaUnity.invokeMeta(2, "{\"page\":\"main\",\"entry\":\"\"}");
		}

		public void ShowExitDialog()
		{

		}

		public bool CanShowIconPush()
		{
			bool isLoaded = false;
			string result = MetaUnity.invokeMeta(13, "{\"page\":\"main\",\"entry\":\"\"}");
			bool.TryParse(result, out isLoaded);

			return isLoaded;
		}

		public void ShowIconPush(float screenX, float screenY, float pixelW, float pixelH)
		{
			// Position and size are sent as string fields in one command, then a second command
			// follows with the page payload.
			MetaUnity.invokeMeta(12, "{\"x\":\"" + screenX + "\", \"y\":\"" + screenY + "\",\"width\":\"" + pixelW + "\", \"height\":\"" + pixelH + "\"}");
			MetaUnity.invokeMeta(14, "{\"page\":\"main\",\"entry\":\"\"}");
		}

		public void HideIconPush()
		{
			MetaUnity.invokeMeta(15, string.Empty);
		}

		public void ShowInterstitial(int order, int pageType)
		{
			int orderTemp = order;
			// A negative order is sent as a separate command without a position and skips the
			// positioned call.
			if (order < 0)
			{
				MetaUnity.invokeMeta(33, "{\"page\":\"main\"}");
				return;
			}
			// Positions go out 1-based: order 0 (GameInterstitialAds.Paused) is sent as "1" and
			// order 1 (PausedDelayed) as "2".
			orderTemp++;
			MetaUnity.invokeMeta(5, "{\"page\":\"main\",\"position\":\"" + orderTemp + "\",\"gapEnable\":\"false\"}");

		}

		public void ShowMoreGame()
		{
			MetaUnity.invokeMeta(18, "{\"page\":\"main\",\"entry\":\"\"}");
		}

		public void ShowNative(int pageName, int w, int h, int x, int y)
		{
			// The payload carries the fixed page value plus x, y, width and height as strings;
			// pageName is not included.
			MetaUnity.invokeMeta(10, "{\"page\":\"main\",\"entry\":\"\",\"x\":\"" + x + "\", \"y\":\"" + y + "\",\"width\":\"" + w + "\", \"height\":\"" + h + "\"}");
		}

		public void ShowRate()
		{

		}

		public void SendAdjustEvent(string eventName)
		{
		}

		/// <summary>
		/// Not support in ios
		/// </summary>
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
