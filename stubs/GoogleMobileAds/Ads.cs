// Stand-in for the Google Mobile Ads (AdMob) plug-in, written from AdmobService's calls. No network:
// an ad is loaded once LoadAd is called for it; Show plays it (one console line) and unloads it,
// and a rewarded video is always watched to its end, which raises OnAdRewarded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>One shared instance, as on a phone.</summary>
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        string loadedUnit;

        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { loadedUnit = adUnitId ?? ""; }
        public bool IsLoaded() { return loadedUnit != null; }
        public void Show()
        {
            if (loadedUnit == null) return;
            Debug.Log("Ad: rewarded video " + loadedUnit + " watched to its end");
            loadedUnit = null;
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Show()
        {
            if (!loaded) return;
            Debug.Log("Ad: interstitial " + adUnitId + " shown");
            loaded = false;
        }
    }
}
