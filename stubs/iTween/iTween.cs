// Replacement for the iTween animation library: ValueTo and MoveTo tweens that run on the engine's
// frames as a component on the target, Stop, Hash and the easing the scripts use. Own code, written
// from its callers.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, spring }

	Hashtable args;
	float elapsed, duration;
	EaseType ease;
	bool moving;
	Vector3 moveFrom, moveTo;

	/// <summary>Name and value pairs; names are matched ignoring case.</summary>
	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>Sends "onupdate" with the eased value to "onupdatetarget" each frame, ending exactly at "to".</summary>
	public static void ValueTo(GameObject target, Hashtable args) {
		Launch(target, args, false);
	}

	/// <summary>Moves the target to "position", in local space when "islocal" is set.</summary>
	public static void MoveTo(GameObject target, Hashtable args) {
		Launch(target, args, true);
	}

	static void Launch(GameObject target, Hashtable args, bool moving) {
		iTween t = target.AddComponent<iTween>();
		t.args = args;
		t.moving = moving;
		t.duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		t.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		if (moving) {
			t.moveFrom = t.local ? target.transform.localPosition : target.transform.position;
			t.moveTo = (Vector3)args["position"];
		}
	}

	public static void Stop(GameObject target) {
		foreach (iTween t in target.GetComponents<iTween>()) Destroy(t);
	}

	bool local { get { return args.Contains("islocal") && (bool)args["islocal"]; } }

	/// <summary>Overshoots the end, swings back and settles on it: 0 at the start, 1 at the end.</summary>
	static float Spring(float t) {
		return 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * (1f - t) * (1f - t);
	}

	void Update() {
		elapsed += Time.deltaTime;
		float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
		float k = t == 1f ? 1f : (ease == EaseType.spring ? Spring(t) : t);
		if (moving) {
			Vector3 p = moveFrom + (moveTo - moveFrom) * k;
			if (local) transform.localPosition = p;
			else transform.position = p;
		} else {
			float from = Convert.ToSingle(args["from"]), to = Convert.ToSingle(args["to"]);
			GameObject receiver = args.Contains("onupdatetarget") ? (GameObject)args["onupdatetarget"] : gameObject;
			receiver.SendMessage((string)args["onupdate"], from + (to - from) * k, SendMessageOptions.DontRequireReceiver);
		}
		if (t == 1f) Destroy(this);
	}
}
