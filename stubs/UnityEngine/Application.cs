// Stand-in for the Unity engine (Unity 4): application, time, screen, input, device, log,
// PlayerPrefs, Resources and WWW (local files only), and the attributes and enums the scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { LinuxPlayer = 13, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }

	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public static class Application {
		internal static RuntimePlatform platformField;
		internal static NetworkReachability reachabilityField;
		internal static string persistentPath, streamingPath;

		internal static void Reset() {
			platformField = RuntimePlatform.LinuxPlayer;
			// Always not reachable here, whereas Unity reports the device's actual connection.
			reachabilityField = NetworkReachability.NotReachable;
			persistentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-host");
			streamingPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			loadedLevel = 0;
			loadedLevelName = string.Empty;
		}

		static Application() { Reset(); }

		public static RuntimePlatform platform { get { return platformField; } }
		public static NetworkReachability internetReachability { get { return reachabilityField; } }

		public static string persistentDataPath {
			get {
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
		}

		public static string streamingAssetsPath { get { return streamingPath; } }

		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		/// <summary>The scene changes at the end of the frame; scenes themselves are not written.</summary>
		public static void LoadLevel(string name) {
			Host.pendingLevel = name;
		}

		/// <summary>
		/// Unity changes loadedLevel only once the new scene has loaded; this overload sets it at
		/// once.
		/// </summary>
		public static void LoadLevel(int index) {
			loadedLevel = index;
			Host.pendingLevel = string.Empty;
		}

		/// <summary>Progress grows over four frames; the scene changes when it is done.</summary>
		public static AsyncOperation LoadLevelAsync(string name) {
			AsyncOperation op = new AsyncOperation();
			op.onDone = () => {
				Host.pendingLevel = name;
			};
			Host.operations.Add(op);
			return op;
		}

		/// <summary>Writes a blank PNG of the screen's size.</summary>
		public static void CaptureScreenshot(string filename) {
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), Png.Blank(Screen.width, Screen.height));
		}
	}

	static class Png {
		public static byte[] Blank(int width, int height) {
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 3], 0, 1 + width * 3);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, width);
			BigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Width and height from the IHDR chunk.</summary>
		public static bool Size(byte[] data, out int width, out int height) {
			width = height = 0;
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}

		static void BigEndian(byte[] b, int at, int v) {
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] b = new byte[12 + data.Length];
			BigEndian(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Advances by each simulated frame's dt in Advance, not by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		internal static int frameCount;

		internal static void Reset() {
			time = deltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
			frameCount = 0;
		}

		internal static void Advance(float dt) {
			frameCount++;
			deltaTime = dt;
			time += dt;
			realtimeSinceStartup += dt;
			timeSinceLevelLoad += dt;
		}
	}

	public static class Screen {
		public static int width { get; internal set; }
		public static int height { get; internal set; }

		public static ScreenOrientation orientation {
			// Derived from the screen size, unlike Unity, which reports the device's orientation.
			// A square screen counts as Portrait.
			get { return width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
		}
	}

	public sealed class Gyroscope {
		internal Quaternion attitudeField = Quaternion.identity;

		public Quaternion attitude { get { return attitudeField; } }
		public bool enabled { get; set; }
	}

	public static class Input {
		internal static Vector3 mousePositionField;
		internal static bool mouseDown;

		public static Gyroscope gyro { get; private set; }
		public static Vector3 mousePosition { get { return mousePositionField; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

		internal static void Reset() {
			mousePositionField = Vector3.zero;
			mouseDown = false;
			gyro = new Gyroscope();
		}
	}

	public static class SystemInfo {
		internal static bool gyroField;

		public static bool supportsGyroscope { get { return gyroField; } }
	}

	/// <summary>The device: what is asked of it is remembered for the host.</summary>
	public static class Handheld {
		public static void Vibrate() { Host.vibrations++; }

		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) {
			Host.movies.Add(path);
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	/// <summary>Kept in memory, written to a file under persistentDataPath by Save and read back on first use.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Reset() { values = null; }

		static Dictionary<string, object> Values() {
			if (values == null) {
				values = new Dictionary<string, object>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file)) {
						string[] f = line.Split('\t');
						values[Uri.UnescapeDataString(f[1])] = f[0] == "i" ? (object)int.Parse(f[2]) : Uri.UnescapeDataString(f[2]);
					}
			}
			return values;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue) {
			object v;
			return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue) {
			object v;
			return Values().TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values()[key] = value; }
		public static void SetString(string key, string value) { Values()[key] = value; }

		public static void Save() {
			File.WriteAllLines(file, Values().Select(p => (p.Value is int ? "i\t" : "s\t") + Uri.EscapeDataString(p.Key) + "\t" +
				(p.Value is int ? p.Value.ToString() : Uri.EscapeDataString((string)p.Value))));
		}
	}

	/// <summary>What the host registered; nothing else is found.</summary>
	public static class Resources {
		public static Object Load(string path) {
			Object o;
			return Host.resources.TryGetValue(path, out o) ? o : null;
		}

		public static Object Load(string path, Type systemTypeInstance) {
			Object o = Load(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		public static AsyncOperation UnloadUnusedAssets() {
			// Finishes at once with progress 1 and unloads nothing, whereas Unity unloads assets
			// over later frames.
			return new AsyncOperation { progress = 1f };
		}
	}

	/// <summary>Reads local files ("file://" URLs or plain paths) at once; there is no network.</summary>
	public sealed class WWW : YieldInstruction {
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return true; } }

		public WWW(string url) {
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			try {
				bytes = File.ReadAllBytes(path);
			} catch (Exception e) {
				error = e.Message;
				bytes = new byte[0];
			}
		}

		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		/// <summary>Sizes the texture from the PNG; its pixels stay blank.</summary>
		public void LoadImageIntoTexture(Texture2D tex) {
			int width, height;
			// Only PNG data resizes the texture. JPEG or unreadable bytes leave it as it was,
			// whereas Unity also decodes JPEG and fills in the pixels.
			if (Png.Size(bytes, out width, out height)) tex.Resize(width, height);
		}
	}
}
