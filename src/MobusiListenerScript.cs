/*
 * Passes three ad callbacks, received by method name, on to MainGame through SendMessage.
 */
using UnityEngine;

public class MobusiListenerScript : MonoBehaviour {

	public GameObject MainGame;

	void didReceiveAd () {
		MainGame.SendMessage ("InterstitialReceived");
	}	
	void didFailToReceiveAd () {
		MainGame.SendMessage ("InterstitialNotReceived");
	}
	
	void didCloseAd () {
		MainGame.SendMessage ("UserClosedInterstitial");
	}

}
