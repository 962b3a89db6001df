// Stand-in for the Chartboost ad service's binding: no ads are fetched or shown. Each call prints
// what it does; an interstitial stays showing until the back key closes it.
using UnityEngine;

namespace Chartboost {

	public static class CBBinding {
		static bool isAdShowing;

		public static void init() { Debug.Log("Chartboost init"); }

		public static void showInterstitial(string location) {
			isAdShowing = true;
			Debug.Log("Chartboost showInterstitial");
		}

		public static void cacheInterstitial(string location) { Debug.Log("Chartboost cacheInterstitial"); }

		// True when a showing ad took the back key and closed.
		public static bool onBackPressed() {
			bool closed = isAdShowing;
			isAdShowing = false;
			Debug.Log(closed ? "Chartboost onBackPressed: ad closed" : "Chartboost onBackPressed: no ad");
			return closed;
		}

		public static void showMoreApps() { Debug.Log("Chartboost showMoreApps"); }
	}
}
