using System;
using GoogleMobileAds.Android;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The ranking screen's banner and the result screen's rewarded ad, whose reward is extra
/// starting balance for Config.rewardedAdResetHours.
/// </summary>
public class Advertisements : MonoBehaviour
{
    private const string lastRewardKey = "lastRewardedAdTime";

    private MainScript mainScript;
    private BannerView bannerView;
    private RewardedAd rewardedAd;

    public void Initialize(MainScript mainScript)
    {
        this.mainScript = mainScript;
        MobileAdsClient.Instance.Initialize(Config.adMobAppId);

        this.bannerView = new BannerView(Config.bannerAdUnitId);
        this.rewardedAd = new RewardedAd(Config.rewardedAdUnitId);
        this.rewardedAd.OnUserEarnedReward += OnUserEarnedReward;
        this.rewardedAd.OnAdClosed += OnAdClosed;
        this.rewardedAd.LoadAd();
    }

    public void ShowBanner()
    {
        this.bannerView.Show();
    }

    public void HideBanner()
    {
        this.bannerView.Hide();
    }

    /// <summary>
    /// While a bonus runs the button counts down its time left; otherwise it is offered once an
    /// ad is ready.
    /// </summary>
    public void LoadAdButtonIfEnabled()
    {
        TimeSpan sinceReward = TimeFromRewarderAdWatch();
        if (sinceReward.TotalHours < Config.rewardedAdResetHours)
        {
            this.mainScript.controller.resultScreenController.HideWatchAnAdButton(TimeSpan.FromHours(Config.rewardedAdResetHours) - sinceReward);
        }
        else if (this.rewardedAd.IsLoaded())
        {
            this.mainScript.controller.resultScreenController.ShowWatchAnAdButton();
        }
    }

    public void ShowAdMobRewardedAdvertisement()
    {
        if (this.rewardedAd.IsLoaded())
        {
            this.rewardedAd.Show();
        }
    }

    /// <summary>
    /// Time since the last reward; TimeSpan.MaxValue when none was ever given.
    /// </summary>
    public TimeSpan TimeFromRewarderAdWatch()
    {
        if (!PlayerPrefs.HasKey(lastRewardKey))
        {
            return TimeSpan.MaxValue;
        }
        return DateTime.UtcNow - new DateTime(long.Parse(PlayerPrefs.GetString(lastRewardKey)), DateTimeKind.Utc);
    }

    private void OnUserEarnedReward(object sender, Reward reward)
    {
        PlayerPrefs.SetString(lastRewardKey, DateTime.UtcNow.Ticks.ToString());
        PlayerPrefs.Save();
        this.mainScript.currentUser.AddBalanceForAd();
    }

    private void OnAdClosed(object sender, EventArgs args)
    {
        this.rewardedAd.LoadAd();
        LoadAdButtonIfEnabled();
    }
}
