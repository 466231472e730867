// Stand-in for the Unity engine (Unity 4): cameras, lights, animations, sounds, particles,
// renderers and materials. Nothing is drawn or heard: clips only keep time, materials only keep
// their properties.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum LightShadows { None, Hard, Soft }
	/// <summary>
	/// Unity also has PingPong and ClampForever, which are missing here, and the Animation class
	/// below treats every mode other than Loop as ending the clip once its time reaches the length.
	/// </summary>
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		/// <summary>The first enabled camera tagged MainCamera, or null.</summary>
		public static Camera main {
			get { return FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		float tanHalf { get { return Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2); } }
		float aspect { get { return (float)pixelWidth / pixelHeight; } }

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 dir = new Vector3((position.x / pixelWidth * 2 - 1) * tanHalf * aspect, (position.y / pixelHeight * 2 - 1) * tanHalf, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}

		/// <summary>Pixels from the bottom left; z is the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((v.x / (v.z * tanHalf * aspect) * 0.5f + 0.5f) * pixelWidth, (v.y / (v.z * tanHalf) * 0.5f + 0.5f) * pixelHeight, v.z);
		}
	}

	public class Light : Behaviour {
		public LightShadows shadows;
	}

	public sealed class AnimationClip : Object {
		internal float lengthField;
		public WrapMode wrapMode;

		public float length { get { return lengthField; } }
	}

	public sealed class AnimationState {
		internal AnimationClip clip;
		internal bool playing;
		public string name;
		public float speed = 1f;
		public float time;

		public float length { get { return clip.length; } }
	}

	/// <summary>Plays one clip at a time; a clip plays until its time passes its length, or forever when it loops.</summary>
	public class Animation : Behaviour, IEnumerable, IEngineTick {
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		[SerializeField] List<string> m_Names = new List<string>();
		public bool playAutomatically = true;
		Dictionary<string, AnimationState> states;

		public AnimationClip clip {
			get { return m_Clip; }
			set {
				m_Clip = value;
				if (this[value.name] == null) AddClip(value, value.name);
			}
		}

		public void AddClip(AnimationClip clip, string newName) {
			m_Clips.Add(clip);
			m_Names.Add(newName);
			states = null;
		}

		Dictionary<string, AnimationState> States() {
			if (states == null) {
				states = new Dictionary<string, AnimationState>();
				for (int i = 0; i < m_Clips.Count; i++)
					states[m_Names[i]] = new AnimationState { clip = m_Clips[i], name = m_Names[i] };
			}
			return states;
		}

		public AnimationState this[string name] {
			get {
				AnimationState s;
				return States().TryGetValue(name, out s) ? s : null;
			}
		}

		public IEnumerator GetEnumerator() { return States().Values.ToList().GetEnumerator(); }

		public bool isPlaying {
			get { return States().Values.Any(Playing); }
		}

		/// <summary>Whether the named clip is the one playing.</summary>
		public bool IsPlaying(string name) {
			AnimationState s = this[name];
			return s != null && Playing(s);
		}

		static bool Playing(AnimationState s) {
			return s.playing && (s.clip.wrapMode == WrapMode.Loop || s.time < s.length);
		}

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }

		/// <summary>Stops the others and starts the clip from the beginning; false for an unknown name.</summary>
		public bool Play(string animation) {
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in States().Values) s.playing = false;
			state.playing = true;
			state.time = 0;
			return true;
		}

		/// <summary>
		/// Unity fades the named clip in over a blend time while the others fade out, but this stub
		/// switches to the clip at once, exactly as Play does, with no blending.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		internal override void OnEngineEnable() {
			if (playAutomatically && !isPlaying) Play();
		}

		void IEngineTick.Tick(float deltaTime) {
			foreach (AnimationState s in States().Values)
				if (s.playing) {
					s.time += deltaTime * s.speed;
					if (s.clip.wrapMode != WrapMode.Loop && s.time >= s.length) s.playing = false;
				}
		}
	}

	public sealed class AudioClip : Object {
		internal float lengthField;

		public float length { get { return lengthField; } }
	}

	/// <summary>Keeps time for its clip and for one-shots; isPlaying while either still runs.</summary>
	public class AudioSource : Behaviour, IEngineTick {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float time;
		bool playing, paused;
		readonly List<float> oneShots = new List<float>();

		public bool isPlaying { get { return playing && clip != null || oneShots.Count > 0; } }

		public void Play() {
			if (!paused) time = 0;
			paused = false;
			playing = true;
		}

		public void Pause() {
			paused = playing;
			playing = false;
		}

		public void Stop() {
			playing = paused = false;
			time = 0;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		/// <summary>
		/// The volumeScale argument is ignored; in Unity it scales the one-shot's volume. Only the
		/// clip length is queued, so a null clip adds nothing.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip != null) oneShots.Add(clip.length);
		}

		void IEngineTick.Tick(float deltaTime) {
			if (playing && clip != null) {
				// Time advances at real speed regardless of pitch, whereas in Unity the pitch
				// changes the playback rate, so a clip at pitch 2 would end in half the time there
				// but not here.
				time += deltaTime;
				if (time >= clip.length) Stop();
			}
			for (int i = oneShots.Count - 1; i >= 0; i--)
				if ((oneShots[i] -= deltaTime) <= 0) oneShots.RemoveAt(i);
		}
	}

	public class ParticleSystem : Component {
		bool playing, paused;

		public bool isPlaying { get { return playing; } }
		public bool isPaused { get { return paused; } }

		public void Play() {
			playing = true;
			paused = false;
		}

		public void Pause() {
			paused = playing;
			playing = false;
		}

		public void Stop() { playing = paused = false; }
	}

	public class Renderer : Component {
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Shared;
		Material m_Own;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>This renderer's own copy, made on first access.</summary>
		public Material material {
			get {
				if (m_Own == null) m_Shared = m_Own = m_Shared != null ? new Material(m_Shared) : new Material((Shader)null);
				return m_Own;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class Shader : Object { }

	public class Material : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			renderQueue = source.renderQueue;
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public float GetFloat(string propertyName) {
			float v;
			return floats.TryGetValue(propertyName, out v) ? v : 0f;
		}

		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }

		public Vector4 GetVector(string propertyName) {
			Vector4 v;
			return vectors.TryGetValue(propertyName, out v) ? v : new Vector4();
		}
	}

	public class Texture : Object {
		internal int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture {
		Color[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }

		internal void Resize(int width, int height) {
			w = width;
			h = height;
			pixels = new Color[width * height];
		}

		/// <summary>Rows from the bottom up, as Unity gives them.</summary>
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
	}

	public sealed class RenderTexture : Texture { }

	/// <summary>The renderer is not rebuilt: nothing is drawn; each blit's material is kept for the host (null for a straight copy).</summary>
	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest) { Host.blits.Add(null); }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Host.blits.Add(mat); }
		/// <summary>
		/// The pass index is ignored and the blit is recorded just like the three-argument
		/// overload; in Unity it selects which shader pass of the material is drawn, with -1
		/// meaning all passes.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { Host.blits.Add(mat); }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}
}
