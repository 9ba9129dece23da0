// Ads stand-in: there is no ad network here. No ad is ever ready and Show shows nothing, unless a
// test's own call to SetReady makes one ready.
namespace UnityEngine.Advertisements {
	public static class Advertisement {
		static bool ready;

		public static bool isShowing => false;
		public static void Initialize (string gameId, bool testMode) { }
		public static bool IsReady () { return ready; }
		public static bool IsReady (string placementId) { return ready; }
		public static void Show () { }
		public static void Show (string placementId) { }
		/// <summary>For tests only.</summary>
		public static void SetReady (bool value) { ready = value; }
	}
}
