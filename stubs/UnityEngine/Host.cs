// Stand-in for the Unity engine (Unity 4): the player loop. Host is not a Unity type: it is the
// host side that the example and the tests use to run frames and to give what a device, a user or
// the inspector would give.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Host {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static List<Action> later = new List<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static long stamp;
		internal static string pendingLevel;
		internal static bool loading;
		internal static bool mouseDownPending;
		internal static readonly HashSet<KeyValuePair<Collider, Collider>> ignoredCollisions = new HashSet<KeyValuePair<Collider, Collider>>();
		internal static event Action resetting;

		internal class Invocation {
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		/// <summary>Seconds each frame lasts.</summary>
		public static float frameTime = 1f / 30f;

		/// <summary>Exceptions that scripts threw; the engine logs them and goes on, as Unity does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>Movies asked of the device and vibrations made.</summary>
		public static readonly List<string> movies = new List<string>();
		public static int vibrations;

		/// <summary>The materials blitted in the last frame's rendering, in order; null for a straight copy.</summary>
		public static readonly List<Material> blits = new List<Material>();

		/// <summary>Clears every object, timer and setting, as a fresh start of the player.</summary>
		public static void Reset() {
			foreach (GameObject g in objects) g.destroyed = true;
			foreach (GameObject g in objects) foreach (Component c in g.components) c.destroyed = true;
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			operations.Clear();
			resources.Clear();
			later.Clear();
			exceptions.Clear();
			movies.Clear();
			blits.Clear();
			ignoredCollisions.Clear();
			vibrations = 0;
			pendingLevel = null;
			loading = mouseDownPending = false;
			Random.rng = new System.Random(0);
			Time.Reset();
			Screen.width = 1024;
			Screen.height = 768;
			Input.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			if (resetting != null) resetting();
		}

		public static void SetScreen(int width, int height) {
			Screen.width = width;
			Screen.height = height;
		}

		public static RuntimePlatform platform { set { Application.platformField = value; } }
		public static NetworkReachability reachability { set { Application.reachabilityField = value; } }
		public static string persistentDataPath { set { Application.persistentPath = value; } }
		public static string streamingAssetsPath { set { Application.streamingPath = value; } }
		public static bool supportsGyroscope { set { SystemInfo.gyroField = value; } }
		public static Quaternion gyroAttitude { set { Input.gyro.attitudeField = value; } }

		/// <summary>Puts the pointer there; a press also counts as the button going down in the next frame.</summary>
		public static void Pointer(Vector2 position, bool press) {
			Input.mousePositionField = position;
			if (press) mouseDownPending = true;
		}

		/// <summary>A resource for Resources.Load; a GameObject given here leaves the scene.</summary>
		public static void Register(string path, Object resource) {
			GameObject g = resource as GameObject;
			if (g != null) g.asset = true;
			resources[path] = resource;
		}

		/// <summary>
		/// Builds a scene as Unity loads one: objects made inside take no messages until the whole
		/// scene stands, then Awake and OnEnable run on every active one.
		/// </summary>
		public static void Scene(Action build) {
			int first = objects.Count;
			loading = true;
			try {
				build();
			} finally {
				loading = false;
			}
			GameObject[] made = objects.Skip(first).ToArray();
			foreach (GameObject g in made) g.building = false;
			foreach (GameObject g in made)
				if (!g.destroyed && (g.transform.parent == null || !made.Contains(g.transform.parent.gameObject)))
					Refresh(g);
		}

		/// <summary>An empty GameObject that is a resource from the start, so no messages reach what is added to it.</summary>
		public static GameObject Prefab(string name) {
			GameObject g = new GameObject(name);
			g.asset = true;
			return g;
		}

		public static AnimationClip Clip(string name, float length) {
			return new AnimationClip { name = name, lengthField = length };
		}

		public static AudioClip Sound(string name, float length) {
			return new AudioClip { name = name, lengthField = length };
		}

		public static bool Ignored(Collider a, Collider b) {
			return ignoredCollisions.Contains(new KeyValuePair<Collider, Collider>(a, b));
		}

		public static void Frames(int count) {
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Runs frames until the given game time has passed.</summary>
		public static void Seconds(float seconds) {
			float end = Time.time + seconds - frameTime * 0.5f;
			while (Time.time < end) Frame();
		}

		/// <summary>One frame: Start, Update, coroutines and timers, LateUpdate, rendering, end of frame, destroys.</summary>
		public static void Frame() {
			Time.Advance(frameTime);
			Input.mouseDown = mouseDownPending;
			mouseDownPending = false;
			List<Action> due = later;
			later = new List<Action>();
			foreach (Action a in due) Guard(a);

			foreach (Component c in Live())
				if (!c.started && c.isOn) {
					c.started = true;
					Send(c, "Start");
				}
			foreach (Component c in Live())
				if (c.started && c.isOn) Send(c, "Update");
			foreach (IEngineTick t in Live().Where(c => c.isOn).OfType<IEngineTick>())
				t.Tick(Time.deltaTime);
			foreach (AsyncOperation op in operations.ToArray()) {
				op.progress = Math.Min(1f, op.progress + 0.25f);
				if (op.isDone) {
					operations.Remove(op);
					op.onDone();
				}
			}
			ResumeCoroutines(false);
			foreach (Invocation inv in invokes.ToArray()) {
				if (inv.owner == null) { invokes.Remove(inv); continue; }
				if (Time.time + 1e-4f < inv.at) continue;
				if (inv.repeat < 0) invokes.Remove(inv);
				else inv.at += inv.repeat;
				Call(inv.owner, inv.method);
			}
			foreach (Component c in Live())
				if (c.started && c.isOn) Send(c, "LateUpdate");
			blits.Clear();
			foreach (Camera cam in Live().OfType<Camera>().Where(c => c.isOn).ToArray())
				foreach (Component c in cam.gameObject.components.ToArray())
					if (c is MonoBehaviour && c.isOn)
						Send(c, "OnRenderImage", new RenderTexture(), new RenderTexture());
			ResumeCoroutines(true);
			foreach (var d in pendingDestroys.ToArray())
				if (d.Value <= Time.time + 1e-4f) {
					pendingDestroys.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingLevel != null) LoadNow();
			Input.mouseDown = false;
		}

		/// <summary>Runs on the next frame, never inside the call that asks for it.</summary>
		internal static void Later(Action a) { later.Add(a); }

		static void Guard(Action a) {
			try { a(); } catch (Exception e) { Log(e); }
		}

		static void Log(Exception e) {
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		static Component[] Live() {
			return objects.Where(g => g.inScene).SelectMany(g => g.components).ToArray();
		}

		internal static IEnumerable<Object> Everything() {
			foreach (GameObject g in objects.ToArray()) {
				yield return g;
				foreach (Component c in g.components.ToArray()) yield return c;
			}
		}

		internal static GameObject GameObjectOf(Object o) {
			Component c = o as Component;
			return c != null ? c.gameObject : o as GameObject;
		}

		/// <summary>
		/// Brings every component under the object in line with its active state: Awake on first
		/// activation, OnEnable / OnDisable on each change, coroutines stopped on deactivation.
		/// </summary>
		internal static void Refresh(GameObject root) {
			foreach (Transform t in root.transform.Subtree().ToArray())
				foreach (Component c in t.gameObject.components.ToArray())
					Refresh(c);
		}

		internal static void Refresh(Component c) {
			GameObject g = c.gameObject;
			if (c.destroyed) return;
			bool active = g.inScene && g.activeInHierarchy;
			if (active && !c.awoken) {
				c.awoken = true;
				Send(c, "Awake");
				active = g.inScene && g.activeInHierarchy;
			}
			bool on = active && c.isEnabled && !c.destroyed;
			if (on && !c.isOn) {
				c.isOn = true;
				Guard(c.OnEngineEnable);
				Send(c, "OnEnable");
			} else if (!on && c.isOn) {
				c.isOn = false;
				Send(c, "OnDisable");
			}
			if (!active) StopCoroutines(c);
		}

		static void StopCoroutines(Component c) {
			foreach (Coroutine co in coroutines)
				if (co.owner == c) co.done = true;
		}

		internal static void DestroyNow(Object o) {
			if (o == null) return;
			GameObject g = o as GameObject;
			Component comp = o as Component;
			if (g != null) {
				foreach (Transform t in g.transform.Subtree().ToArray())
					foreach (Component c in t.gameObject.components.ToArray())
						DestroyComponent(c);
				g.transform.AttachTo(null);
				foreach (Transform t in g.transform.Subtree().ToArray()) {
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
			} else if (comp != null && !(comp is Transform)) {
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			} else if (comp == null) {
				o.destroyed = true;
			}
		}

		static void DestroyComponent(Component c) {
			if (c.isOn) {
				c.isOn = false;
				Send(c, "OnDisable");
			}
			if (c.awoken) Send(c, "OnDestroy");
			StopCoroutines(c);
			c.destroyed = true;
		}

		/// <summary>Finishes Application.LoadLevel: everything not kept by DontDestroyOnLoad goes.</summary>
		static void LoadNow() {
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && !g.asset && g.transform.parent == null && !g.keepOnLoad)
					DestroyNow(g);
			Application.loadedLevelName = level;
			Time.timeSinceLevelLoad = 0;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c) {
			try {
				if (!c.routine.MoveNext()) {
					Finish(c);
					return;
				}
			} catch (Exception e) {
				Log(e);
				Finish(c);
				return;
			}
			c.wait = c.routine.Current;
			c.waitStamp = ++stamp;
			c.waitFrame = Time.frameCount;
			WaitForSeconds w = c.wait as WaitForSeconds;
			if (w != null) c.resumeAt = Time.time + w.seconds;
		}

		static void Finish(Coroutine c) {
			c.done = true;
			coroutines.Remove(c);
			foreach (Coroutine outer in coroutines.ToArray())
				if (outer.wait == c && !outer.done) Step(outer);
		}

		static void ResumeCoroutines(bool endOfFrame) {
			long before = stamp;
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.waitStamp > before) continue;
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy) c.done = true;
				if (c.done) {
					coroutines.Remove(c);
					continue;
				}
				if ((c.wait is WaitForEndOfFrame) != endOfFrame || !endOfFrame && c.waitFrame >= Time.frameCount) continue;
				if (c.wait is WaitForSeconds && Time.time + 1e-4f < c.resumeAt) continue;
				Coroutine inner = c.wait as Coroutine;
				if (inner != null && !inner.done) continue;
				AsyncOperation op = c.wait as AsyncOperation;
				if (op != null && !op.isDone) continue;
				WWW www = c.wait as WWW;
				if (www != null && !www.isDone) continue;
				Step(c);
			}
		}

		/// <summary>Calls the named method declared by the script's own classes, with as many of the arguments as it takes.</summary>
		internal static bool Send(Component target, string name, params object[] args) {
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m == null) return false;
			Guard(() => m.Invoke(target, args.Take(m.GetParameters().Length).ToArray()));
			return true;
		}

		/// <summary>Invoke and StartCoroutine by name: a method without parameters, its result returned.</summary>
		internal static object Call(Component target, string name) {
			MethodInfo m = Find(target.GetType(), name, 0);
			object result = null;
			if (m == null) Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
			else Guard(() => result = m.Invoke(target, null));
			return result;
		}

		/// <summary>Skips the engine's own base classes; prefers the overload taking the most of the arguments.</summary>
		static MethodInfo Find(Type type, string name, int maxParams) {
			string key = type.FullName + "." + name + "/" + maxParams;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && !(t.Namespace == "UnityEngine" && t.Assembly == typeof(Host).Assembly); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= maxParams && !x.IsGenericMethod)
					.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			methods[key] = found;
			return found;
		}
	}

	/// <summary>Engine components that move with time: animations and sounds.</summary>
	internal interface IEngineTick {
		void Tick(float deltaTime);
	}
}
