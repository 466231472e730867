// Stand-in for the Unity engine (Unity 4): GameObject with its components, active state, messages
// and the Unity 4 component shortcuts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool asset;
		internal bool building;
		internal bool keepOnLoad;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			building = Host.loading;
			Attach(new Transform());
			Host.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy {
			get {
				if (!activeSelfField || destroyed) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		/// <summary>False for resources and for objects while Instantiate builds them.</summary>
		internal bool inScene {
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.asset || t.gameObject.building) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value) {
			if (activeSelfField == value) return;
			activeSelfField = value;
			Host.Refresh(this);
		}

		internal Component Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds what RequireComponent asks for first; Awake and OnEnable run at once when active.</summary>
		public Component AddComponent(Type type) {
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			Host.Refresh(this);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public T[] GetComponents<T>() where T : Component {
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component {
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			return GetComponentsInChildren<T>(false);
		}

		/// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			return transform.Subtree().Select(t => t.gameObject)
				.Where(g => includeInactive || g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the method on every MonoBehaviour here, whatever its visibility.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour && !c.destroyed)
						received |= Host.Send(c, methodName, value == null ? new object[0] : new object[] { value });
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) {
			// A name containing slashes is compared here as one whole name, so it finds only an
			// object called exactly that, whereas Unity reads it as a path from parent to child.
			return Host.objects.FirstOrDefault(g => g.name == name && g.inScene && g.activeInHierarchy);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}
