// Plain stand-in for the StartApp plug-in, an ad service that is not rebuilt: a load holds one ad and
// tells the listener, and showing it prints and uses it up.
namespace StartApp
{
	public static class StartAppWrapper
	{
		public interface AdEventListener
		{
			void onReceiveAd();
			void onFailedToReceiveAd();
		}

		static bool ad;

		public static void loadAd(AdEventListener listener)
		{
			ad = true;
			listener.onReceiveAd();
		}

		public static bool showAd()
		{
			if (!ad)
				return false;
			ad = false;
			Console.WriteLine("StartApp showed an ad");
			return true;
		}
	}
}
