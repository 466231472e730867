// Stand-in for Prime31's Facebook plugin (sign-in and posting). There is no network: login always
// succeeds, permissions are granted as asked, and a post of a JPEG with publish permission gets a
// new id. Events and answers come on a later frame, never inside the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public class P31Error {
		public string message;
	}
}

public enum FacebookSessionDefaultAudience { None, OnlyMe, Friends, Everyone }

public static class FacebookManager {
#pragma warning disable 67
	public static event Action<Prime31.P31Error> loginFailedEvent;
	public static event Action<Prime31.P31Error> reauthorizationFailedEvent;
#pragma warning restore 67
	public static event Action preLoginSucceededEvent;
	public static event Action reauthorizationSucceededEvent;

	internal static void LoggedIn() {
		if (preLoginSucceededEvent != null) preLoginSucceededEvent();
	}

	internal static void Reauthorized() {
		if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent();
	}
}

public static class FacebookAndroid {
	internal static bool session;
	internal static readonly List<object> permissions = new List<object>();

	static FacebookAndroid() {
		Host.resetting += () => {
			session = false;
			permissions.Clear();
		};
	}

	public static void init(bool printDebugOutput) { }

	public static bool isSessionValid() { return session; }

	public static void login() {
		Host.Later(() => {
			session = true;
			FacebookManager.LoggedIn();
		});
	}

	public static object getSessionPermissions() { return new List<object>(permissions); }

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience) {
		Host.Later(() => {
			FacebookAndroid.permissions.AddRange(permissions);
			FacebookManager.Reauthorized();
		});
	}
}

public class Facebook {
	public static readonly Facebook instance = new Facebook();
	int posts;

	/// <summary>Answers (null, {"id": a new id}) for a JPEG with publish permission, else an error.</summary>
	public void postImage(byte[] image, string message, Action<string, object> completionHandler) {
		bool jpeg = image != null && image.Length > 2 && image[0] == 0xFF && image[1] == 0xD8;
		string error = !FacebookAndroid.session || !FacebookAndroid.permissions.Contains("publish_actions") ? "no publish permission"
			: !jpeg ? "not a JPEG image" : null;
		string id = "post" + ++posts;
		Host.Later(() => completionHandler(error, error != null ? null : new Dictionary<string, object> { { "id", id } }));
	}
}
