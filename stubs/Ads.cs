// Stand-ins for the Chartboost and PlayHaven ad services: no ad service is here, so each request
// prints one line saying so.
using UnityEngine;

namespace Chartboost
{
	public static class CBBinding
	{
		public static void init () { Say ("init"); }
		public static void cacheInterstitial () { Say ("cacheInterstitial"); }
		public static void cacheMoreApps () { Say ("cacheMoreApps"); }
		public static void showInterstitial () { Say ("showInterstitial"); }
		static void Say (string call) { Debug.Log ("Chartboost " + call + ": no ad service here"); }
	}
}

public class PlayHavenContentRequester : MonoBehaviour
{
	public void RequestPlayHavenContent () { Debug.Log ("PlayHaven content for " + name + ": no ad service here"); }
}
