// Plain stand-in for the AdMob plug-in, an ad service that is not rebuilt: a load with an ad unit id
// holds one ad, a load without one fails, and showing prints.
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public enum AdPosition { Bottom }

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> AdLoaded, AdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			// Loads at once here for any non-empty id; the real plug-in loads over the network.
			loaded = !string.IsNullOrEmpty(adUnitId);
			if (loaded)
				AdLoaded?.Invoke(this, EventArgs.Empty);
			else
				AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
		}

		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			Console.WriteLine("AdMob showed interstitial " + adUnitId);
			// Raised at once here; a real ad raises it when the user closes it.
			AdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			loaded = false;
		}
	}

	public class BannerView
	{
		readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> AdLoaded;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = !string.IsNullOrEmpty(adUnitId);
			if (!loaded)
				return;
			Show();
			AdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (loaded)
				Console.WriteLine("AdMob banner " + adUnitId + " shown");
		}

		public void Hide()
		{
			if (loaded)
				Console.WriteLine("AdMob banner " + adUnitId + " hidden");
		}
	}
}
