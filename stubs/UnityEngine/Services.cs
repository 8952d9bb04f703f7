// Stand-in for the Unity engine (not Unity's code): time, input, screen, application, logging, resources and
// saved preferences, as the game calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; } = Host.FrameSeconds;
		public static float timeScale = 1;
		public static float time { get { return Host.time; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 here, whereas Unity reports the current screen or window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
		public static int graphicsMemorySize { get { return 1024; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>The mouse (and the one touch a tap makes), as the host sets it frame by frame.</summary>
	public static class Input
	{
		internal enum Kind { Down, Move, Up, Text }
		struct Pending { public Kind kind; public Vector3 pos; public GameObject target; public string text; }
		static readonly Queue<Pending> queue = new Queue<Pending>();
		static bool held, down, up, moved;
		static GameObject pressed, forced;
		static string text = "";
		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get { return text; } }

		internal static void Reset() { queue.Clear(); held = down = up = moved = false; pressed = forced = null; text = ""; mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0); }
		internal static void Queue(Kind kind, Vector3 pos, GameObject target = null, string text = null) { queue.Enqueue(new Pending { kind = kind, pos = pos, target = target, text = text }); }
		public static void MouseDown(float x, float y) { Queue(Kind.Down, new Vector3(x, y, 0)); }
		public static void MouseMove(float x, float y) { Queue(Kind.Move, new Vector3(x, y, 0)); }
		public static void MouseUp(float x, float y) { Queue(Kind.Up, new Vector3(x, y, 0)); }
		/// <summary>Text from the on-screen keyboard, seen in inputString for one frame ('\b' deletes).</summary>
		public static void Type(string s) { Queue(Kind.Text, mousePosition, null, s); }

		internal static void BeginFrame()
		{
			if (queue.Count == 0) return;
			Pending p = queue.Dequeue();
			if (p.kind == Kind.Text) { text = p.text; return; }
			mousePosition = p.pos;
			forced = p.target;
			if (p.kind == Kind.Down) { down = held = true; }
			else if (p.kind == Kind.Up) { up = true; held = false; }
			else moved = true;
		}
		internal static void EndFrame() { down = up = moved = false; text = ""; }

		/// <summary>Unity's OnMouseDown/OnMouseDrag/OnMouseUp/OnMouseUpAsButton to the object under the mouse.</summary>
		internal static void SendMouseEvents()
		{
			if (!down && !up && !held) return;
			GameObject hit = forced ?? HitTest();
			if (down) { pressed = hit; if (hit != null) hit.SendMessage("OnMouseDown"); }
			else if (held && moved && pressed != null && pressed.activeInHierarchy) pressed.SendMessage("OnMouseDrag");
			if (up)
			{
				GameObject p = pressed; pressed = null;
				if (p != null && p.activeInHierarchy)
				{
					p.SendMessage("OnMouseUp");
					if (p == hit) p.SendMessage("OnMouseUpAsButton");
				}
			}
		}

		/// <summary>The nearest collider under the mouse: the smallest z, then the last made.</summary>
		static GameObject HitTest()
		{
			Vector2 world = Camera.main.ScreenToWorldPoint(mousePosition);
			Collider2D best = null;
			foreach (Collider2D c in Host.Live<Collider2D>())
				if (c.enabled && c.OverlapPoint(world) && (best == null || c.transform.position.z <= best.transform.position.z)) best = c;
			return best == null ? null : best.gameObject;
		}

		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always read false here. Unity reports them
		/// for the right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		/// <summary>
		/// Reports the mouse as one touch while it is pressed or released, whereas Unity on a
		/// desktop counts no touches for the mouse.
		/// </summary>
		public static int touchCount { get { return down || held || up ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
			return new Touch { position = mousePosition, phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : moved ? TouchPhase.Moved : TouchPhase.Stationary };
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { Host.LoadLevel(name); }
		public static string dataPath { get { return Path.Combine(Host.Root, "Assets"); } }
		public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
		public static NetworkReachability internetReachability
		{
			get { return Host.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
		/// <summary>
		/// Only prints the address to the host's output, whereas Unity opens it in the system
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Print("open", url); }
		/// <summary>Writes a blank picture of the screen under persistentDataPath.</summary>
		public static void CaptureScreenshot(string fileName)
		{
			string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(persistentDataPath, fileName);
			File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
			Host.Print("screenshot", path);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print("log", "" + message); }
		public static void LogWarning(object message) { Host.Print("warning", "" + message); }
		public static void LogError(object message) { Host.Print("error", "" + message); }
	}

	public class AsyncOperation : YieldInstruction { }

	/// <summary>Prefabs come from skeletons under stubs/Resources; sounds, textures and sprite collections the code
	/// names are blank placeholders made on demand.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static void Clear() { prefabs.Clear(); }

		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type type)
		{
			if (type == null || type == typeof(GameObject) || type == typeof(Object))
			{
				if (prefabs.TryGetValue(path, out GameObject g)) return g;
				string file = Path.Combine(Host.Root, "stubs", "Resources", path + ".txt");
				if (File.Exists(file)) return prefabs[path] = Skeleton.Build(file, false).First();
				if (type == typeof(GameObject)) { Host.Print("warning", "Resources.Load: no prefab " + path); return null; }
			}
			if (type == typeof(AudioClip) || type == null) return new AudioClip(path);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = path };
			if (typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				Object o = (Object)Activator.CreateInstance(type);
				o.name = path;
				return o;
			}
			return null;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	/// <summary>Kept in a file under persistentDataPath, so it lasts from one run to the next.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Host.DataPath, "PlayerPrefs.txt"); } }

		internal static void Reload() { values = null; }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Every change is written to the file at once, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save is called or the application quits.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }

		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Host.DataPath);
			File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
		}
	}

	public class WWW
	{
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}
}
