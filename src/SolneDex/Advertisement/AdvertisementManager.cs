namespace SolneDex.Advertisement
{
	using UnityEngine;

	using System;
	using SolneDex.Bubble.DB;


	public class AdvertisementManager : Singleton<AdvertisementManager>
	{
		public enum NgsType
		{
			GIFT = 1,
			HOME = 2,
			MAIN = 3,
			PAUSE = 4,
			EXIT = 5,
			SWITCH = 6,
			APPOUT = 7,
			SUCCESS = 8,
			FAIL = 9,
			LOADING = 10
		}
		// interstitial order (position) of the pause page: one on opening, one 0.5 s later
		public static class GameInterstitialAds { public const int Paused = 0; public const int PausedDelayed = 1; }
		public event Action m_onBannerVisibleChanged;

		private Action<int> m_onOfferAdRewardCompleted;

		private IAD m_adInstance;

		private bool m_hasBanner = false;


		#region AD
		public IAD GetAdInstance()
		{
			if (m_adInstance == null)
			{
#if !UNITY_EDITOR && UNITY_ANDROID
				m_adInstance = new AndroidAdImpl();
#endif

#if !UNITY_EDITOR && UNITY_IOS
				m_adInstance = new IOSAdImpl();
#endif

				if (m_adInstance == null)
				{
					m_adInstance = new DummyAdImpl();
				}
				m_hasBanner = false;
			}
			return m_adInstance;
		}
		public bool HasBanner()
		{
			return m_hasBanner;
		}
		public void HideBanner()
		{
			m_hasBanner = false;
			GetAdInstance().HideBanner();

			if (m_onBannerVisibleChanged != null)
				m_onBannerVisibleChanged();
		}
		public void ShowBanner()
		{
			GetAdInstance().ShowBanner();
			m_hasBanner = true;

			if (m_onBannerVisibleChanged != null)
				m_onBannerVisibleChanged();
		}

		public void ShowGameAd(int order, NgsType pageType)
		{
			Debug.Log("ADS:ShowGameAd:===========>order=" + order + " pageType=" + pageType);
			GetAdInstance().ShowInterstitial(order, (int)pageType);
		}

		public bool GetNativeLoaded(NgsType pageType)
		{
			return GetAdInstance().IsNativeLoaded((int)pageType);
		}
		public void NativeAdShow(NgsType pageType, int width, int height, int x, int y)
		{
			GetAdInstance().ShowNative((int)pageType, width, height, x, y);
		}
		public void NativeAdHide()
		{
			GetAdInstance().HideNative();
		}
		public bool GetNativeWithBanner()
		{
			return GetAdInstance().CanShowNativeWithBanner();
		}
		public bool GetNativeWithNgs()
		{
			return GetAdInstance().CanShowNativeWithInterstitial();
		}
		public bool IsGiftboxAvailable()
		{
			return GetAdInstance().IsGiftboxAvailable();
		}

		public bool NeedShowNativeAd(NgsType type, bool requestNgs)
		{
			var nativeLoaded = GetNativeLoaded(type);
			if (requestNgs)//need ngs 
			{
				HideBanner();
				nativeLoaded = GetNativeWithNgs() && nativeLoaded;
			}
			else
			{
				if (nativeLoaded)//has native
				{
					if (GetNativeWithBanner())
					{
						ShowBanner();
					}
					else
					{
						HideBanner();
					}
				}
				else//no native
				{
					ShowBanner();
				}
			}
			return nativeLoaded;
		}

		public void AdsVideoPlayCompletedCallback(string msg)
		{
			Debug.Log("AdsVideoPlayCompletedCallback:================>called msg =" + msg);
			GetAdInstance().OnVideoComplete(msg);
		}


		public void PlayVideo(Action cb)
		{
			GetAdInstance().PlayVideo(cb);
		}
		public bool IsVideoAdAvailable()
		{
			return GetAdInstance().IsVideoAvailable();
		}

		public void ShowDevIconAd(float screenX, float screenY, float pixelW = 96, float pixelH = 96)
		{
			screenX -= pixelW * 0.5f;
			screenY -= pixelH * 0.5f;
			GetAdInstance().ShowIconPush(screenX, screenY, pixelW, pixelH);
		}
		public bool HaveIconAd()
		{
			return GetAdInstance().CanShowIconPush();
		}
		public void HideDevIconAd()
		{
			GetAdInstance().HideIconPush();
		}

		public void SendAdjustEvent(string eventId)
		{
			if (string.IsNullOrEmpty(eventId))
			{
				Debug.LogWarning("set event id is empty!");
				return ;
			}

			GetAdInstance().SendAdjustEvent(eventId);
		}

		public void SetResumeAdOffNextTime()
		{
			GetAdInstance().SetResumeAdOffNextTime();
		}
		public void ShowExitDialog()
		{
			GetAdInstance().ShowExitDialog();
		}

		public bool HasMoreGame()
		{
			return GetAdInstance().CanShowMoreGame();
		}
		public void ShowMoreGame()
		{
			GetAdInstance().ShowMoreGame();
		}

		public bool HasOffer(OfferAdTaskType taskType)
		{
			return GetAdInstance().HasOffer((int)taskType);
		}
		public void ShowOffer(OfferAdTaskType taskType, Action<int> rewardCallback)
		{
			m_onOfferAdRewardCompleted = rewardCallback;
			GetAdInstance().ShowOffer((int)taskType);
		}

		public void ExeActiveTaskReward()
		{
			GetAdInstance().ExeActiveTaskReward();
		}

		public void AdsOfferCoinRewardCompletedCallback(string msg)
		{
			Debug.Log("AdsOfferCoinRewardCompletedCallback:================>called coins =" + msg);
			int coin = 0;
			int.TryParse(msg, out coin);

			if (m_onOfferAdRewardCompleted != null && coin > 0)
			{
				m_onOfferAdRewardCompleted(coin);
			}

		}

		public enum OfferAdTaskType
		{
			ALL = 0,
			INSTALL = 1,
			FOCUS = 2
		};


		#endregion

		#region AdjustEvent

		public void SendOnceEvent(string eventName)
		{
			if (string.IsNullOrEmpty(eventName))
			{
				Debug.LogWarning("set event name is empty!");
				return;
			}

			bool hasSent = PlayerPrefs.GetInt(eventName, 0) == 1;
			if (!hasSent)
			{
				SendAdjustEvent(eventName);
				PlayerPrefs.SetInt(eventName, 1);
			}
		}

		public void SendSpecialLevelEvent(int level)
		{
			string eventId = string.Empty;

			switch (level)
			{
				case 1:
					eventId = AdjustEventInfo.Instance.m_android_Event_Pass_Guid_Level;
					break;
				case 10:
					eventId = AdjustEventInfo.Instance.m_android_Event_Pass_10_Level_Guid;
					break;
				case 30:
					eventId = AdjustEventInfo.Instance.m_android_Event_Pass_30_Level_Guid;
					break;
				case 75:
					eventId = AdjustEventInfo.Instance.m_android_Event_Passed_Hard_Level;
					break;
				default:
					break;
			}
			if (!string.IsNullOrEmpty(eventId))
			{
				SendOnceEvent(eventId);
			}
		}


		#endregion
	}

}
