// Stand-in for Unity's ad service: no ad is fetched; Show prints that an ad shows, and the ad
// stays on screen for a few seconds of game time. The platform supports ads, as a phone does.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		private const double AD_SECONDS = 3;
		private static double s_showEnd = double.MinValue;

		public static bool isSupported { get; internal set; } = true;

		public static bool isInitialized { get; private set; }

		public static bool isShowing { get { return Player.Now < s_showEnd; } }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool IsReady()
		{
			return isInitialized;
		}

		public static void Show()
		{
			Console.WriteLine("ad: showing");
			s_showEnd = Player.Now + AD_SECONDS;
		}
	}
}
