// Stands in for Unity's engine services the game's scripts call: Time, Screen, Application, Input,
// GUI, PlayerPrefs, Resources, Random, Debug, and the texture, skin and audio types. The host sets
// input, screen and platform; the rest keeps plain state.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 and read-only in this stub, unlike Unity, where fixedDeltaTime can be set
		/// and 0.02 is only the default.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		internal static void Reset() { timeScale = 1f; deltaTime = 0f; time = 0f; realtimeSinceStartup = 0f; }
	}

	public static class Screen
	{
		/// <summary>
		/// Plain fields that the host sets, unlike Unity, where Screen.width and Screen.height are
		/// read-only.
		/// </summary>
		public static int width = 480;
		public static int height = 800;
	}

	public enum RuntimePlatform { WindowsPlayer, Android }

	public sealed class AsyncOperation { }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static int targetFrameRate;
		/// <summary>The setting PERSISTENT_DATA_PATH, or a folder under the temp dir.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "persistent-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadLevel(string name) { Player.pendingLevel = name; }
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
		/// <summary>
		/// Only prints the address, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 1, and again on Reset, so every run draws the same numbers, unlike Unity,
		/// which seeds differently at each start.
		/// </summary>
		static System.Random rng = new System.Random(1);
		internal static void Reset() { rng = new System.Random(1); }
		/// <summary>From min up to, not including, max.</summary>
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Player.resources.TryGetValue(path, out Object o) ? o : null; }
		public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
		/// <summary>
		/// Does nothing and returns nothing in this stub, unlike Unity, which unloads assets and
		/// returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Ints and strings, written to a file in persistentDataPath on Save and read back on the next start.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath)) {
						string[] f = line.Split('\t');
						if (f.Length != 3) continue;
						string v = Uri.UnescapeDataString(f[2]);
						data[Uri.UnescapeDataString(f[0])] = f[1] == "i" ? int.Parse(v) : v;
					}
				return data;
			}
		}
		internal static void Forget() { data = null; }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static int GetInt(string key) { return Data.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static string GetString(string key) { return Data.TryGetValue(key, out object v) && v is string s ? s : ""; }
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static void DeleteAll() { Data.Clear(); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Data)
				lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(kv.Value.ToString()));
			File.WriteAllLines(FilePath, lines);
		}
	}

	public enum KeyCode { None, UpArrow, DownArrow, LeftArrow, RightArrow, Z, X, P, S }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public sealed class Gyroscope
	{
		public bool enabled;
		public Quaternion attitude = Quaternion.identity;
	}

	/// <summary>Keys, mouse, touches and gyro as the host sets them each frame; edges against the frame before.</summary>
	public static class Input
	{
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
		static bool mouse, prevMouse;
		static List<Touch> touchList = new List<Touch>();
		static Vector2 lastPoint;
		public static Vector3 mousePosition { get; private set; }
		public static Gyroscope gyro { get; private set; }

		internal static void Reset()
		{
			keys.Clear();
			prevKeys.Clear();
			mouse = prevMouse = false;
			touchList.Clear();
			mousePosition = Vector3.zero;
			gyro = new Gyroscope();
		}
		internal static void EndFrame()
		{
			prevKeys = new HashSet<KeyCode>(keys);
			prevMouse = mouse;
			touchList.Clear();
		}

		/// <summary>Host side: holds or releases a key.</summary>
		public static void SetKey(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }
		/// <summary>Host side: the pointer this frame, in screen pixels from the top left. On Android it is a touch (Stationary while held still), which also counts as the mouse.</summary>
		public static void SetPointer(bool down, float x, float yFromTop)
		{
			Vector2 p = new Vector2(x, Screen.height - yFromTop);
			if (Application.platform == RuntimePlatform.Android && (down || prevMouse)) {
				Touch t = new Touch();
				t.phase = !down ? TouchPhase.Ended : !prevMouse ? TouchPhase.Began : (p - lastPoint).magnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
				t.position = p;
				t.deltaPosition = t.phase == TouchPhase.Began ? Vector2.zero : p - lastPoint;
				touchList.Clear();
				touchList.Add(t);
			}
			lastPoint = p;
			mouse = down;
			mousePosition = new Vector3(p.x, p.y, 0f);
		}

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !prevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && prevKeys.Contains(key); }
		/// <summary>
		/// Only button 0 exists in this stub; buttons 1 and 2, which Unity reports, always read
		/// false.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouse; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !prevMouse; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouse && prevMouse; }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Touch[] touches { get { return touchList.ToArray(); } }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class GUIStyleState { public Texture2D background; }
	public sealed class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }
	public class GUISkin : Object { public GUIStyle button = new GUIStyle(); }

	/// <summary>One GUI call of a frame, as the host's screen command prints it.</summary>
	public sealed class GUICall
	{
		public string kind, name;
		public Rect rect, texCoords;
		public Color color;
		public override string ToString() { return kind + " " + name + " " + rect; }
	}

	/// <summary>Records the frame's GUI calls; a button answers true when the mouse is released inside it.</summary>
	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static int depth;
		public static GUISkin skin = new GUISkin();
		public static readonly List<GUICall> calls = new List<GUICall>();

		internal static void Reset()
		{
			calls.Clear();
			matrix = Matrix4x4.identity;
			color = Color.white;
			depth = 0;
			skin = new GUISkin();
		}
		internal static void Record(string kind, string name, Rect rect, Rect uv)
		{
			calls.Add(new GUICall { kind = kind, name = name, rect = rect, texCoords = uv, color = color });
		}
		static string NameOf(Texture t) { return t == null ? "-" : t.name; }

		public static void DrawTexture(Rect position, Texture image) { Record("draw", NameOf(image), position, new Rect(0, 0, 1, 1)); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { Record("draw", NameOf(image), position, texCoords); }
		public static void Box(Rect position, string text) { Record("box", text, position, new Rect()); }
		public static bool Button(Rect position, string text)
		{
			Record("button", NameOf(skin.button.normal.background), position, new Rect());
			if (!Input.GetMouseButtonUp(0)) return false;
			Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f));
			return position.Contains(new Vector2(p.x, p.y));
		}
	}

	public static class GUILayout
	{
		public static void Label(string text) { GUI.Record("label", text, new Rect(), new Rect()); }
	}

	public class AudioClip : Object { }

	/// <summary>State only: nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop is called, unlike Unity, where it turns false once a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
