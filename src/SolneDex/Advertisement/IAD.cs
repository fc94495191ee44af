/*
 * Declares the calls the game makes on an ad service without knowing the platform behind it:
 * interstitials, banners, native and icon-push placements, rewarded video, more-games and exit
 * dialogs, offers and analytics events. It holds no code of its own; each implementation decides
 * what every call does. Callers can ask with the Can, Is and Has methods before showing.
 */
using System;

namespace SolneDex.Advertisement
{
    /// <summary>
    /// One platform's ad, offer and rating service (DummyAdImpl, AndroidAdImpl, IOSAdImpl);
    /// page types are AdvertisementManager.NgsType values.
    /// </summary>
    public interface IAD
    {
        void ShowInterstitial(int order, int pageType);
        void ShowMoreGame();
        void ShowBanner();
        void HideBanner();

        void PlayVideo(Action cb);
        void OnVideoComplete(string msg);
        void SetResumeAdOffNextTime();

        bool CanShowMoreGame();
        bool IsVideoAvailable();
        void ShowExitDialog();

        bool IsNativeLoaded(int pageName);
        void ShowNative(int pageName, int w, int h, int x, int y);
        void HideNative();
        bool CanShowNativeWithBanner();
        bool CanShowNativeWithInterstitial();

        bool CanShowIconPush();
        void ShowIconPush(float screenX, float screenY, float pixelW, float pixelH);
        void HideIconPush();

        bool IsGiftboxAvailable();
        void SendAdjustEvent(string eventName);
        bool HasOffer(int taskType);
        void ShowOffer(int taskType);
        void ExeActiveTaskReward();
    }
}
