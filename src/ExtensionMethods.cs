using UnityEngine;

/// <summary>
/// Small helpers the scripts call on engine types.
/// </summary>
public static class ExtensionMethods {

	public static Vector3 WithX(this Vector3 v, float x) {
		v.x = x;
		return v;
	}

	public static Vector3 WithY(this Vector3 v, float y) {
		v.y = y;
		return v;
	}

	/// <summary>
	/// The T on this transform or on the nearest parent that holds one; null when none does.
	/// </summary>
	public static T GetComponentInParents<T>(this Transform t) where T : Component {
		for (; t != null; t = t.parent) {
			T found = t.GetComponent<T>();
			if (found != null)
				return found;
		}
		return null;
	}

	public static void SetLayerRecursively(this GameObject go, int layer) {
		go.layer = layer;
		foreach (Transform child in go.transform)
			child.gameObject.SetLayerRecursively(layer);
	}
}
