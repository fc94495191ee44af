/*
 * Implements IAD on Android by forwarding each member to a same-purpose static method of one Java
 * class, passing the arguments through. Where IAD expects a result, the member returns that Java
 * method's value. Video completion is the one callback path: PlayVideo stores the C# delegate, and
 * OnVideoComplete, reached through AdvertisementManager.AdsVideoPlayCompletedCallback, invokes it.
 */
using SolneDex.Advertisement;

namespace SolneDex.Advertisement
{
	using System;
	using UnityEngine;

	public class AndroidAdImpl : IAD
	{
		/// <summary>
		/// Created by whichever CallMethod overload runs first, then shared by both for the life of
		/// this instance.
		/// </summary>
		private AndroidJavaClass m_mainClass;
		private readonly string CLASS_NAME = "com.soldevo.main.lib.UnityAdvertisement";
		/// <summary>
		/// Overload for Java methods that return a value; T must match the Java return type for
		/// CallStatic to convert it.
		/// </summary>
		private T CallMethod<T>(string methodName, params object[] args)
		{
			if (m_mainClass == null)
			{
				m_mainClass = new AndroidJavaClass(CLASS_NAME);
			}
			return m_mainClass.CallStatic<T>(methodName, args);
		}
		private void CallMethod(string methodName, params object[] args)
		{
			if (m_mainClass == null)
			{
				m_mainClass = new AndroidJavaClass(CLASS_NAME);
			}
			m_mainClass.CallStatic(methodName, args);	
		}
		public bool CanShowIconPush()
		{
			return CallMethod<bool>("getDevAdSwtich");
		}

		public bool CanShowMoreGame()
		{
			return CallMethod<bool>("canShowMoreGame");
		}

		public bool CanShowNativeWithBanner()
		{
			return CallMethod<bool>("getNativeWithBanner");
		}

		public bool CanShowNativeWithInterstitial()
		{
			return CallMethod<bool>("getNativeWithNgs");
		}

		public void HideBanner()
		{
			CallMethod("hideBanner");
		}

		public void HideNative()
		{
			this.CallMethod("nativeAdHide");
		}

		public bool IsGiftboxAvailable()
		{
			return CallMethod<bool>("isGiftboxAdsAvailabled");
		}

		public bool IsNativeLoaded(int pageName)
		{
			return CallMethod<bool>("getNativeLoaded", pageName);
		}

		public bool IsVideoAvailable()
		{
			return CallMethod<bool>("getVideoAdAvailable");
		}

		/// <summary>
		/// Static, so all instances share one stored callback. Each PlayVideo replaces it, and
		/// running it in OnVideoComplete leaves it set.
		/// </summary>
		static Action onVideoPlayCompleted = null;
		public void PlayVideo(Action cb)
		{
			onVideoPlayCompleted = cb;
			CallMethod("playVideoAds");
		}
		/// <summary>
		/// msg is not inspected here; any completion message runs the stored callback.
		/// </summary>
		public void OnVideoComplete(string msg)
		{
			if (onVideoPlayCompleted != null)
				onVideoPlayCompleted();
		}

		public void SetBannerSize(bool isSmall)
		{
			CallMethod("setSmallBanner", isSmall);
		}

		public void SetResumeAdOffNextTime()
		{
			CallMethod("setResumeAdOffNextTime");
		}

		public void ShowBanner()
		{
			CallMethod("showBanner");
		}

		public void ShowExitDialog()
		{
			CallMethod("showExitDialog");
		}

		public void ShowIconPush(float screenX, float screenY, float pixelW, float pixelH)
		{
			// Position and size are truncated to int before crossing to Java, e.g. 47.8 becomes
			// 47.
			CallMethod("showDevAds", (int)screenX ,
				(int)screenY ,
				 (int)pixelW ,
				 (int)pixelH);
		}

		public void HideIconPush()
		{
			CallMethod("hideDevAds");
		}

		public void ShowInterstitial(int order, int pageType) 
		{
			CallMethod("showGameAd", order, pageType);

		}

		public void ShowMoreGame()
		{
			CallMethod("showMoreGameScene");
		}

		public void ShowNative(int pageName, int w, int h, int x, int y)
		{
			CallMethod("nativeAdShow", pageName, w, h, x, y);
		}

		public void ShowRate()
		{
			CallMethod("showRate");
		}

		public void SendAdjustEvent(string eventName)
		{
			CallMethod("sendAdjustEvent", eventName);
		}

		public bool HasOffer(int taskType)
		{
			return CallMethod<bool>("hasOffer", taskType);
		}
		public void ShowOffer(int taskType)
		{
			CallMethod("showOffer", taskType);
		}
		public void ExeActiveTaskReward()
		{
			CallMethod("exeActiveTaskReward");
		}
	}

}
