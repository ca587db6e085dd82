// Plain stand-in for the Chartboost plug-in, an ad service that is not rebuilt: it holds one
// interstitial and one rewarded video once cached, and showing one prints and uses it up.
namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();
	}

	public enum CBImpressionError { NoAdFound }

	public static class Chartboost
	{
		static bool interstitial, rewardedVideo;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didCacheInterstitial, didCacheRewardedVideo, didDismissRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo, didDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void cacheInterstitial(CBLocation location)
		{
			interstitial = true;
			didCacheInterstitial?.Invoke(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			rewardedVideo = true;
			didCacheRewardedVideo?.Invoke(location);
		}

		public static bool hasInterstitial(CBLocation location) => interstitial;

		public static bool hasRewardedVideo(CBLocation location) => rewardedVideo;

		public static void showInterstitial(CBLocation location)
		{
			if (interstitial)
				Console.WriteLine("Chartboost showed an interstitial");
			interstitial = false;
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!rewardedVideo)
				return;
			rewardedVideo = false;
			Console.WriteLine("Chartboost showed a rewarded video");
			didCompleteRewardedVideo?.Invoke(location, 1);
		}
	}
}
