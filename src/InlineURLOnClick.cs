/*
 * When clicked, opens url in an in-app web view through the EtceteraAndroid plugin.
 */
using UnityEngine;

public class InlineURLOnClick : MonoBehaviour {

	public string url = "http://www.toymaker.example";

	void OnClick() {
		EtceteraAndroid.showCustomWebView( url, false, false);
	}
	
}
