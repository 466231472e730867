/*
 * Wraps FacebookAndroid plugin calls: the plugin is initialized on Start, and static helpers check
 * the session, log in, test for the publish_actions permission and request it for an Everyone
 * audience.
 */
using UnityEngine;

public class SocialController : MonoBehaviour {

	private const string TWITTER_CONSUMER_KEY = "";
	private const string TWITTER_CONSUMER_SECRET = "";
	
	void Start()
	{
		FacebookAndroid.init (true);
	}
	
	public static bool IsFacebookValid()
	{
		return FacebookAndroid.isSessionValid ();
	}
	
	public static void ShowLoginFacebook()
	{
		FacebookAndroid.login ();
	}
	
	public static bool HasPublishPermissionFacebook()
	{
		// The permission collection is cast to List<object>, and each entry's string form is
		// compared with "publish_actions"; an empty list returns false.
		foreach (object perm in (System.Collections.Generic.List<object>)FacebookAndroid.getSessionPermissions()) {
			if (perm.ToString() == "publish_actions")
				return true;
		}
		return false;
	}
	
	public static void ReauthPublishFacebook()
	{
		FacebookAndroid.reauthorizeWithPublishPermissions (new string[] { "publish_actions" }, FacebookSessionDefaultAudience.Everyone);
	}


}
