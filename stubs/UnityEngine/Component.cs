// Stand-in for the Unity engine (Unity 4): Component, Behaviour and MonoBehaviour with coroutines
// and Invoke, and the yield instructions the scripts use.
using System;
using System.Collections;

namespace UnityEngine {

	public class Component : Object {
		internal bool awoken, isOn, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag {
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		/// <summary>Whether the component counts as enabled; only behaviours can be switched off.</summary>
		internal virtual bool isEnabled { get { return true; } }

		/// <summary>Engine components react here to becoming active and enabled.</summary>
		internal virtual void OnEngineEnable() { }
	}

	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				Host.Refresh(this);
			}
		}

		internal override bool isEnabled { get { return m_Enabled; } }
	}

	public class MonoBehaviour : Behaviour {

		public Coroutine StartCoroutine(IEnumerator routine) {
			return Host.StartCoroutine(this, routine, null);
		}

		/// <summary>Starts the named IEnumerator method; StopCoroutine with the same name stops it.</summary>
		public Coroutine StartCoroutine(string methodName) {
			return Host.StartCoroutine(this, (IEnumerator)Host.Call(this, methodName), methodName);
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in Host.coroutines)
				if (c.owner == this && c.name == methodName)
					c.done = true;
		}

		public void Invoke(string methodName, float time) {
			Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke(string methodName) {
			Host.invokes.RemoveAll(inv => inv.owner == this && inv.method == methodName);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal object wait;
		internal long waitStamp;
		internal int waitFrame;
		internal float resumeAt;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction {
		float m_Progress;

		public float progress { get { return m_Progress; } internal set { m_Progress = value; } }
		public bool isDone { get { return m_Progress >= 1f; } }

		/// <summary>Advances once a frame until done; a finished load then swaps the scene.</summary>
		internal Action onDone;
	}
}
