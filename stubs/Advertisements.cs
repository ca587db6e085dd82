// Plain stand-in for the Unity Ads plug-in, an ad service that is not rebuilt: each zone holds one
// ad from Initialize with a non-empty id on, and showing it prints and uses it up.
namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		internal static readonly HashSet<string> ready = new HashSet<string>();

		public static bool isSupported => true;
		public static bool allowPrecache;

		public static void Initialize(string appId, bool testMode)
		{
			if (!string.IsNullOrEmpty(appId))
				ready.UnionWith(new[] { "", "rewardedVideoZone" });
		}

		public static bool isReady(string zoneId = null) => ready.Contains(zoneId ?? "");

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			bool shown = ready.Remove(zoneId ?? "");
			if (shown)
				Console.WriteLine("Unity Ads showed an ad" + (zoneId == null ? "" : " in " + zoneId));
			options?.resultCallback?.Invoke(shown ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}
