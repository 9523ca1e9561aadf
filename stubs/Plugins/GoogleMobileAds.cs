// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), the ads plug-in: ads load at once; Show raises, at the
// next frame, the events of a watched ad (opening, or started for the rewarded video; rewarded; closed) and
// leaves the ad unloaded until it is loaded again; an interstitial stays open for a second of frames before it
// closes. Nothing is shown.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs { }

    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = true; }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            EngineLoop.NextFrame(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                CloseAfter(60);
            });
        }

        private void CloseAfter(int frames)
        {
            EngineLoop.NextFrame(() => { if (frames > 1) CloseAfter(frames - 1); else OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        private bool loaded;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId) { loaded = true; }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            EngineLoop.NextFrame(() =>
            {
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
