// Stand-in for Google Mobile Ads (GoogleMobileAds), written from the game's calls; not Google's
// code. Nothing is shown: the banner logs its state, a rewarded ad loads at once and, shown,
// reports its reward, then its close.
using System;

namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
    }
}

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private string adUnitId;
        private bool shown;

        public BannerView(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void Show()
        {
            SetShown(true);
        }

        public void Hide()
        {
            SetShown(false);
        }

        // Logged when it changes.
        private void SetShown(bool shown)
        {
            if (this.shown != shown)
            {
                this.shown = shown;
                Console.WriteLine("Ad: banner " + adUnitId + (shown ? " shown" : " hidden"));
            }
        }
    }

    public class Reward : EventArgs
    {
    }

    public class RewardedAd
    {
        private string adUnitId;
        private bool loaded;

        public RewardedAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd()
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            loaded = false;
            Console.WriteLine("Ad: rewarded ad " + adUnitId + " watched");
            OnUserEarnedReward?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
