// Stand-in for the Unity engine (not Unity's code): the headless host that runs frames, loads scene skeletons,
// calls the MonoBehaviour messages, runs coroutines and feeds input. The player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Where printed lines go besides <see cref="Lines"/>; null prints nowhere.</summary>
		public static TextWriter Out = Console.Out;
		public static readonly List<string> Lines = new List<string>();
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>
		/// Each frame moves on by this fixed 1/30 s times Time.timeScale, where Unity's deltaTime
		/// follows the real time the frame took; so Wait(1) runs 30 frames.
		/// </summary>
		public const float FrameSeconds = 1f / 30f;
		/// <summary>The setting behind Application.internetReachability.</summary>
		public static bool Online = true;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static string pendingLevel;
		internal static GameObject sceneRoot;
		internal static float time;

		static string _root, _dataPath;
		/// <summary>The checkout: the folder that holds stubs/ and Assets/.</summary>
		public static string Root
		{
			get
			{
				if (_root != null) return _root;
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "stubs", "Scenes"))) return _root = d.FullName;
				throw new DirectoryNotFoundException("no stubs/Scenes above " + Directory.GetCurrentDirectory());
			}
		}
		/// <summary>Application.persistentDataPath: PLAYER_DATA, or .data in the checkout.</summary>
		public static string DataPath
		{
			get { return _dataPath ?? (_dataPath = Environment.GetEnvironmentVariable("PLAYER_DATA") ?? Path.Combine(Root, ".data")); }
			set { _dataPath = value; PlayerPrefs.Reload(); }
		}

		public static void Print(string kind, string text)
		{
			string line = "[" + kind + "] " + text;
			Lines.Add(line);
			Out?.WriteLine(line);
		}

		// ---------------------------------------------------------------- start and frames

		/// <summary>Clears the world, then loads the first scene at once.</summary>
		public static void Boot(string scene)
		{
			Reset();
			LoadNow(scene);
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToList()) DestroyNow(g, false);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
			Lines.Clear(); Errors.Clear();
			pendingLevel = null; sceneRoot = null; time = 0; Time.timeScale = 1;
			Application.loadedLevelName = "";
			Input.Reset();
			Resources.Clear();
			// Random is reseeded to 1 on each reset, so runs repeat exactly; Unity seeds it
			// differently on each launch.
			Random.seed = 1;
			PlayerPrefs.Reload();
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.persistent = true;
			cam.AddComponent<Camera>();
			cam.AddComponent<tk2dCamera>();
		}

		public static void Frame()
		{
			if (pendingLevel != null) { string l = pendingLevel; pendingLevel = null; LoadNow(l); }
			Time.deltaTime = FrameSeconds * Time.timeScale;
			Input.BeginFrame();
			Input.SendMouseEvents();
			StartPending();
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.started && Runs(mb)) Call(mb, "Update", null, false);
			RunCoroutines(false);
			foreach (GameObject g in objects.ToList())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToList())
					if (c is ITick t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) t.Tick(Time.deltaTime);
			}
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.started && Runs(mb)) Call(mb, "LateUpdate", null, false);
			RunCoroutines(true);
			foreach (Object o in destroyQueue.ToList()) DestroyNow(o, true);
			destroyQueue.Clear();
			time += Time.deltaTime;
			Input.EndFrame();
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameSeconds - 1e-4))); }

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		static void StartPending()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToList())
				{
					if (mb.started || !Runs(mb)) continue;
					mb.started = true; any = true;
					Call(mb, "Start", null, false);
				}
			}
		}

		// ---------------------------------------------------------------- scenes

		internal static void LoadLevel(string name)
		{
			Print("scene", "load " + name);
			pendingLevel = name;
		}

		static void LoadNow(string name)
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.persistent).ToList()) DestroyNow(g, true);
			Application.loadedLevelName = name;
			sceneRoot = null;
			string file = Path.Combine(Root, "stubs", "Scenes", name + ".txt");
			if (!File.Exists(file))
			{
				// Unity logs an error and keeps the current scene when the name isn't found; here
				// the old scene's non-persistent roots are already destroyed and loadedLevelName
				// holds the missing name, leaving only persistent objects such as the camera.
				Print("scene", "no scene named " + name + " (stubs/Scenes/" + name + ".txt is missing)");
				return;
			}
			List<GameObject> roots = Skeleton.Build(file, true);
			sceneRoot = roots.FirstOrDefault();
			Print("scene", "loaded " + name);
			foreach (GameObject r in roots) Register(r);
		}

		internal static IEnumerable<GameObject> Roots() { return objects.Where(g => g.transform.parent == null).ToList(); }
		public static GameObject SceneRoot { get { return sceneRoot; } }

		/// <summary>Puts the scripts of a new live hierarchy into the frame loop and wakes the active ones.</summary>
		internal static void Register(GameObject root)
		{
			List<MonoBehaviour> added = new List<MonoBehaviour>();
			Walk(root.transform, t =>
			{
				if (!objects.Contains(t.gameObject)) objects.Add(t.gameObject);
				foreach (Component c in t.gameObject.components)
					if (c is MonoBehaviour mb && !behaviours.Contains(mb)) { behaviours.Add(mb); added.Add(mb); }
			});
			foreach (MonoBehaviour mb in added) Refresh(mb, false);
		}

		static void Walk(Transform t, Action<Transform> f)
		{
			f(t);
			foreach (Transform c in t.children.ToList()) Walk(c, f);
		}

		internal static void Added(Component c)
		{
			if (c.gameObject.isAsset || !(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			Refresh(mb, false);
		}

		internal static List<MonoBehaviour> ActiveBehaviours(GameObject go)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			if (go.isAsset) return list;
			Walk(go.transform, t => { foreach (Component c in t.gameObject.components) if (c is MonoBehaviour mb && Runs(mb)) list.Add(mb); });
			return list;
		}

		internal static void ActivationChanged(GameObject go, List<MonoBehaviour> before)
		{
			if (go.isAsset) return;
			Walk(go.transform, t =>
			{
				foreach (Component c in t.gameObject.components.ToList())
					if (c is MonoBehaviour mb && behaviours.Contains(mb)) Refresh(mb, before.Contains(mb));
			});
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (behaviours.Contains(mb)) Refresh(mb, !mb.enabled && mb.gameObject.activeInHierarchy);
		}

		static void Refresh(MonoBehaviour mb, bool wasRunning)
		{
			if (mb.destroyed) return;
			if (!mb.awoken && mb.gameObject.activeInHierarchy) { mb.awoken = true; Call(mb, "Awake", null, false); }
			bool runs = Runs(mb);
			if (runs && !wasRunning) Call(mb, "OnEnable", null, false);
			if (!runs && wasRunning)
			{
				Call(mb, "OnDisable", null, false);
				if (!mb.gameObject.activeInHierarchy) StopCoroutines(mb, null);
			}
		}

		// ---------------------------------------------------------------- create and destroy

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("Instantiate: the object to clone is null");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(source, null, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (GameObject g in map.Values.OfType<GameObject>())
				foreach (Component c in g.components) Remap(c, map);
			Register(copy);
			return original is Component oc ? map[oc] : copy;
		}

		static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, false);
			g.isAsset = false;
			g._activeSelf = src._activeSelf; g.tag = src.tag;
			Transform t = g.transform, st = src.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (parent != null) { t._parent = parent; parent.children.Add(t); }
			map[src] = g; map[st] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = CloneComponent(c);
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in st.children) Clone(child.gameObject, t, map);
			return g;
		}

		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>Engine components are copied whole; the game's scripts are made new and get their serialized fields
		/// (public or [SerializeField]), as Unity's Instantiate does.</summary>
		static Component CloneComponent(Component c)
		{
			// MemberwiseClone shares every reference field with the original, so only what a
			// component's OnCloned replaces, such as a Renderer's material or a polygon's points,
			// is separate in the copy; Unity copies engine components whole.
			if (c.GetType().Assembly == typeof(Host).Assembly)
			{
				Component n = (Component)memberwise.Invoke(c, null);
				n.destroyed = false;
				n.OnCloned();
				return n;
			}
			Component copy = (Component)Activator.CreateInstance(c.GetType());
			if (c is Behaviour b) ((Behaviour)copy).enabledRaw = b.enabled;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsStatic) continue;
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				// Values are copied one level deep: arrays and generic lists get new containers
				// holding the same items, but a field holding any other class instance is shared
				// by original and copy, where Unity copies the fields of a serializable class.
				object v = f.GetValue(c);
				if (v is Array a) v = a.Clone();
				else if (v is IList l && v.GetType().IsGenericType) { IList nl = (IList)Activator.CreateInstance(v.GetType()); foreach (object o in l) nl.Add(o); v = nl; }
				f.SetValue(copy, v);
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.IsStatic || f.IsInitOnly || f.IsLiteral) continue;
				object v = f.GetValue(c);
				if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
				else if (v is IList l && !(v is Array && v.GetType().GetElementType().IsValueType))
					for (int i = 0; i < l.Count; i++) if (l[i] is Object e && map.TryGetValue(e, out Object m)) l[i] = m;
			}
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		internal static List<FieldInfo> Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[type] = list;
		}

		internal static void Destroy(Object o, bool immediate)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (immediate) DestroyNow(o, true);
			else if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		static void DestroyNow(Object o, bool messages)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
				g.transform._parent = null;
				List<GameObject> all = new List<GameObject>();
				Walk(g.transform, t => all.Add(t.gameObject));
				foreach (GameObject x in all)
					foreach (Component c in x.components.ToList()) Kill(c, messages);
				foreach (GameObject x in all) { x.destroyed = true; objects.Remove(x); }
			}
			else if (o is Component c)
			{
				// Unity refuses to destroy a Transform and logs an error; here the whole
				// GameObject is destroyed instead.
				if (c is Transform) { Destroy(c.gameObject, true); return; }
				Kill(c, messages);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Kill(Component c, bool messages)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				bool wasRunning = Runs(mb);
				if (messages && wasRunning) Call(mb, "OnDisable", null, false);
				if (messages && mb.awoken) Call(mb, "OnDestroy", null, false);
				behaviours.Remove(mb);
				StopCoroutines(mb, null);
			}
			c.destroyed = true;
		}

		// ---------------------------------------------------------------- messages

		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The most derived method of that name, of any access, taking no argument or one.</summary>
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (methodCache.TryGetValue((type, name, args), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
				if (m != null) break;
			}
			return methodCache[(type, name, args)] = m;
		}

		/// <summary>Calls a message on a script as Unity does; an exception is printed and the frame goes on.</summary>
		internal static object Call(MonoBehaviour mb, string name, object arg, bool withArg)
		{
			MethodInfo m = withArg ? Method(mb.GetType(), name, 1) ?? Method(mb.GetType(), name, 0) : Method(mb.GetType(), name, 0);
			if (m == null) return null;
			object[] args = null;
			if (m.GetParameters().Length == 1) args = new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Report(e.InnerException, mb.GetType().Name + "." + name); return null; }
		}

		public static void Report(Exception e, string where)
		{
			Errors.Add(e);
			Print("exception", where + ": " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static object Convert(object arg, Type type)
		{
			if (arg == null || type.IsInstanceOfType(arg)) return arg;
			if (arg is string s)
			{
				// Strings are parsed with the invariant culture so that an animation event's one
				// string argument can reach an int, float or bool parameter; Unity's
				// AnimationEvent carries separate int, float, string and object values.
				if (type == typeof(int)) return int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
				if (type == typeof(float)) return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
				if (type == typeof(bool)) return bool.Parse(s);
			}
			return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static bool SendMessage(GameObject go, string name, object arg, bool withArg)
		{
			bool any = false;
			foreach (Component c in go.components.ToList())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				MethodInfo m = withArg ? Method(mb.GetType(), name, 1) ?? Method(mb.GetType(), name, 0) : Method(mb.GetType(), name, 0);
				if (m == null) continue;
				any = true;
				Call(mb, name, arg, withArg);
			}
			return any;
		}

		internal static IEnumerable<T> Live<T>()
		{
			foreach (GameObject g in objects.ToList())
				if (g.activeInHierarchy)
					foreach (Component c in g.components) if (c is T t) yield return t;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner && (routine == null || c.stack.Contains(routine))) c.done = true;
		}

		internal static IEnumerator InvokeLater(MonoBehaviour mb, string name, float delay)
		{
			yield return new WaitForSeconds(delay);
			Call(mb, name, null, false);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				object w = c.waiting;
				// Any other yielded value, not just null, resumes on the next frame's pass,
				// whereas Unity holds a coroutine on its other yield instructions, such as an
				// AsyncOperation, until they finish; WaitForSeconds counts scaled time with a 1e-4
				// s allowance.
				bool ready = w is WaitForEndOfFrame ? endOfFrame
					: endOfFrame ? false
					: w is WaitForSeconds s ? time + 1e-4f >= s.until
					: w is Coroutine inner ? inner.done
					: true;
				if (ready) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Report(e, c.owner.GetType().Name + " coroutine"); c.done = true; return; }
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (cur is WaitForSeconds s) s.until = time + s.seconds;
				c.waiting = cur;
				return;
			}
		}

		// ---------------------------------------------------------------- what the player asks for

		/// <summary>The active objects whose path ends with the given name or path ("Btn", "Level2/Btn").</summary>
		public static List<GameObject> FindActive(string path)
		{
			return objects.Where(g => g.activeInHierarchy && (PathOf(g) == path || PathOf(g).EndsWith("/" + path))).ToList();
		}

		public static string PathOf(GameObject g)
		{
			string p = g.name;
			for (Transform t = g.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
			return p;
		}

		/// <summary>A tap on that object: the mouse goes down and up over it, and it gets Unity's mouse messages.</summary>
		public static void Tap(GameObject target)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
			Input.Queue(Input.Kind.Down, screen, target);
			Input.Queue(Input.Kind.Up, screen, target);
			Frames(2);
		}

		/// <summary>The app goes to the background and comes back.</summary>
		public static void Pause()
		{
			foreach (MonoBehaviour mb in behaviours.ToList()) if (Runs(mb)) Call(mb, "OnApplicationPause", true, true);
			Frame();
			foreach (MonoBehaviour mb in behaviours.ToList()) if (Runs(mb)) Call(mb, "OnApplicationPause", false, true);
			Frame();
		}

		/// <summary>The app quits: OnApplicationQuit, then every object is destroyed, as Unity does on the way out.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in behaviours.ToList()) if (Runs(mb)) Call(mb, "OnApplicationQuit", null, false);
			foreach (GameObject g in Roots().OrderBy(g => g.persistent)) DestroyNow(g, true);
		}

		/// <summary>The scene and its active objects, with position, sprite and text.</summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
			foreach (GameObject r in Roots())
				if (r.activeInHierarchy && (!r.persistent || r.GetComponentsInChildren<Collider2D>().Length > 0)) Show(r.transform, 1, sb);
			return sb.ToString().TrimEnd();
		}

		static void Show(Transform t, int depth, StringBuilder sb)
		{
			Vector3 p = t.position;
			sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name).Append(" @").Append(Mathf.RoundToInt(p.x)).Append(',').Append(Mathf.RoundToInt(p.y));
			int rot = Mathf.RoundToInt(t.eulerAngles.z) % 360;
			if (rot != 0) sb.Append(" rot=").Append(rot);
			foreach (Component c in t.gameObject.components) { string d = c is IDescribe x ? x.Describe() : null; if (!string.IsNullOrEmpty(d)) sb.Append(' ').Append(d); }
			sb.Append('\n');
			foreach (Transform c in t.children) if (c.gameObject.activeSelf) Show(c, depth + 1, sb);
		}
	}

	/// <summary>An engine component that moves on with time (animators, audio).</summary>
	internal interface ITick { void Tick(float dt); }
	/// <summary>An engine component that says what `show` prints of it.</summary>
	internal interface IDescribe { string Describe(); }

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds, until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
