/*
 * Drives AdManager through a scene built by Scene.Build or GameTests.Fresh, and checks what the
 * stub ad networks print and report. GameTests.Output captures those prints so they can be
 * compared line by line. The platform test sets AdManager.platformkey to ios and puts android back
 * in a finally block, so a failed assert leaves the default for later tests.
 */
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>AdManager's public calls, made by a script of the start's scene.</summary>
public class AdManagerTests
{
	[Fact]
	public void StartReadsItsIdsAndStartsEveryNetworkAndTheBanner()
	{
		// Fresh runs the first frame, and the banner line is printed by the stub's
		// BannerView.LoadAd.
		string output = GameTests.Output(() => GameTests.Fresh(0));

		Assert.Contains("AdMob banner placeholder-banner-id shown", output);
		Assert.True(Advertisement.isReady() && Advertisement.isReady("rewardedVideoZone"));
		Assert.True(Chartboost.hasInterstitial(CBLocation.Default) && Chartboost.hasRewardedVideo(CBLocation.Default));
	}

	[Fact]
	public void AnInterstitialComesFromTheFirstNetworkThatHasOne()
	{
		Scene scene = Scene.Build();
		Assert.False(scene.Ads.ShowInterstitialAd());
		PlayerLoop.Frame();

		string output = GameTests.Output(() =>
		{
			// Unity Ads holds one ad and Chartboost one interstitial, and each show uses its ad
			// up. The AdMob stub prints only while loaded and clears that on each show, so the
			// fourth line shows the interstitial was loaded again after the third.
			for (int i = 0; i < 4; i++)
				Assert.True(scene.Ads.ShowInterstitialAd());
		});
		Assert.Equal(new[] { "Unity Ads showed an ad", "Chartboost showed an interstitial", "AdMob showed interstitial placeholder-interstitial-id", "AdMob showed interstitial placeholder-interstitial-id" },
			output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
	}

	[Fact]
	public void WithoutIdsForItsPlatformUnityAdsAndAdMobStayOff()
	{
		AdManager.platformkey = "ios";
		try
		{
			string output = GameTests.Output(() =>
			{
				Scene scene = GameTests.Fresh(0);
				// HasRewardVideo gives 2 at once here. In the next test it gives 1 first, while
				// the Unity Ads zone is ready, then 2 for Chartboost and 0 for none.
				Assert.Equal(2, scene.Ads.HasRewardVideo());
				for (int i = 0; i < 3; i++)
					Assert.True(scene.Ads.ShowInterstitialAd());
			});
			// The first line is the notice with an empty id. After Chartboost's one interstitial,
			// StartApp supplies the others.
			Assert.Equal(new[] { "UnityAds is not supported. UnityADSiD is ", "Chartboost showed an interstitial", "StartApp showed an ad", "StartApp showed an ad" },
				output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
		}
		finally
		{
			AdManager.platformkey = "android";
		}
	}

	[Fact]
	public void ARewardedVideoTellsItsCallbackWhetherItWasWatched()
	{
		AdManager ads = GameTests.Fresh(0).Ads;
		var watched = new List<bool>();

		Assert.Equal(1, ads.HasRewardVideo());
		ads.ShowRewardVideo(1, watched.Add);
		Assert.Equal(2, ads.HasRewardVideo());
		ads.ShowRewardVideo(2, watched.Add);
		Assert.Equal(0, ads.HasRewardVideo());
		// No network has a video left, so the callback gets false.
		ads.ShowRewardVideo(1, watched.Add);
		Assert.Equal(new[] { true, true, false }, watched);
	}

	[Fact]
	public void TheBannerHidesAndShowsAndAdRemovalLastsAcrossRuns()
	{
		AdManager ads = GameTests.Fresh(0).Ads;
		// AdRemoved lives in PlayerPrefs, which outlive Scene.Build, so it is cleared first to
		// keep the banner on.
		PlayerPrefs.SetInt("AdRemoved", 0);

		Assert.Equal("AdMob banner placeholder-banner-id hidden\nAdMob banner placeholder-banner-id shown\n", GameTests.Output(() =>
		{
			ads.HideBanner();
			ads.ShowBanner();
		}).Replace("\r", ""));
		Assert.Contains("hidden", GameTests.Output(AdManager.RemoveAd));
		// A new scene that still reports removal shows the flag was saved, not held by the old
		// AdManager.
		Scene.Build();
		Assert.True(AdManager.IsAdRemoved());
	}
}
