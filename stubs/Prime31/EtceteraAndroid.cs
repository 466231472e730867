// Stand-in for Prime31's Etcetera Android plugin (the device's web view and gallery). Web views
// only remember their address for the host; the gallery is a folder under persistentDataPath.
using System.IO;
using UnityEngine;

public static class EtceteraAndroid {
	/// <summary>The last address a web view was asked to show.</summary>
	public static string lastWebViewUrl;

	static EtceteraAndroid() {
		Host.resetting += () => lastWebViewUrl = null;
	}

	public static void showWebView(string url) { lastWebViewUrl = url; }

	public static void showCustomWebView(string url, bool disableTitle, bool disableBackButton) { lastWebViewUrl = url; }

	/// <summary>Copies the image into the Gallery folder.</summary>
	public static bool saveImageToGallery(string pathToPhoto, string title) {
		string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
		Directory.CreateDirectory(gallery);
		File.Copy(pathToPhoto, Path.Combine(gallery, Path.GetFileName(pathToPhoto)), true);
		return true;
	}
}
