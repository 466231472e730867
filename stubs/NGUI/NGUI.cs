// Replacement for the NGUI user-interface library: widgets that keep their values, toggles and
// sliders that run their callbacks on change, and the few helpers the scripts call. Own code,
// written from its callers; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget {
	public string text = string.Empty;
}

public class UISprite : UIWidget { }

public class UIDrawCall {
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour {
	public float alpha = 1f;
	public int depth;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	/// <summary>Centre x, y and size z, w of the clipped area.</summary>
	public Vector4 clipRange;
}

public class UIDraggablePanel : MonoBehaviour {
	Vector3 start;

	void Awake() { start = transform.localPosition; }

	/// <summary>Puts the dragged content back where it first stood.</summary>
	public void ResetPosition() { transform.localPosition = start; }
}

public class UIToggle : MonoBehaviour {
	/// <summary>The toggle whose callbacks are running.</summary>
	public static UIToggle current;
	/// <summary>Run when the value changes, as the inspector wires them.</summary>
	public List<System.Action> onChange = new List<System.Action>();
	[SerializeField] bool m_Value;

	public bool value {
		get { return m_Value; }
		set {
			if (m_Value == value) return;
			m_Value = value;
			UIToggle previous = current;
			current = this;
			foreach (System.Action callback in onChange.ToArray()) callback();
			current = previous;
		}
	}
}

public class UISlider : MonoBehaviour {
	public static UISlider current;
	public List<System.Action> onChange = new List<System.Action>();
	[SerializeField] float m_Value;

	public float value {
		get { return m_Value; }
		set {
			value = Mathf.Clamp01(value);
			if (m_Value == value) return;
			m_Value = value;
			UISlider previous = current;
			current = this;
			foreach (System.Action callback in onChange.ToArray()) callback();
			current = previous;
		}
	}
}

public class UIInput : MonoBehaviour {
	public UILabel label;
	public string value = string.Empty;
}

public class UIRoot : MonoBehaviour {
	/// <summary>Height of the screen in UI units.</summary>
	public int activeHeight = 768;
}

public class UICamera : MonoBehaviour {
	/// <summary>The camera of the first enabled UICamera.</summary>
	public static Camera mainCamera {
		get {
			foreach (UICamera c in FindObjectsOfType(typeof(UICamera)))
				if (c.enabled && c.camera != null) return c.camera;
			return null;
		}
	}
}

public static class NGUITools {
	public static void PlaySound(AudioClip clip) { PlaySound(clip, 1f); }

	/// <summary>Plays on an AudioSource of the UI camera's object; nothing for a null clip.</summary>
	public static void PlaySound(AudioClip clip, float volume) {
		Camera cam = UICamera.mainCamera;
		if (clip == null || cam == null) return;
		AudioSource source = cam.audio ?? cam.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(clip, volume);
	}
}
