// Stand-in for the Unity engine (not Unity's code): a plain, headless object model with the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		private string _name = "";
		private static int _nextId = 1;
		private readonly int _id = _nextId++;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return _id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { Host.Destroy(o, false); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}
		public static Object Instantiate(Object original) { return Host.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Instantiate(original, position, rotation); }
		public static T FindObjectOfType<T>() where T : Object { return Host.Live<T>().FirstOrDefault(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool persistent;
		internal bool isAsset;
		/// <summary>
		/// Any string can be stored here, whereas Unity throws when a tag that is not defined in
		/// the project is set.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			isAsset = !live;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
			if (live) Host.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parent) if (!t.gameObject._activeSelf) return false;
				return !isAsset && !destroyed;
			}
		}
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			List<MonoBehaviour> before = Host.ActiveBehaviours(this);
			_activeSelf = value;
			Host.ActivationChanged(this, before);
		}
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(_transform, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject._activeSelf) return;
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform c in t.children.ToArray()) Collect(c, includeInactive, found);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Host.Added(c);
			return c;
		}
		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			c.OnAttached();
		}

		public void SendMessage(string methodName) { Host.SendMessage(this, methodName, null, false); }

		/// <summary>An active object by name, or by a path of names ("a/b" anywhere, "/a/b" from a root).</summary>
		public static GameObject Find(string name)
		{
			if (name.StartsWith("/")) return Host.objects.FirstOrDefault(g => g.activeInHierarchy && Host.PathOf(g) == name.Substring(1));
			if (name.Contains("/")) return Host.FindActive(name).FirstOrDefault();
			return Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// A tag that no object carries gives null in this stub, whereas Unity throws when the tag
		/// is not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Host.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
	}


	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		/// <summary>Called when the component joins its object; engine components set up their defaults here.</summary>
		internal virtual void OnAttached() { }
		/// <summary>Called on the copy made by Instantiate, to copy what a shallow copy shares.</summary>
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb) Host.EnabledChanged(mb);
			}
		}
		internal bool enabledRaw { set { _enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			List<MonoBehaviour> before = Host.ActiveBehaviours(gameObject);
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Host.ActivationChanged(gameObject, before);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Iterates a copy of the child list, so reparenting during a foreach does not disturb it,
		/// whereas Unity's enumerator reads the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		/// <summary>A child by name, or a path of names ("a/b"), active or not.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
}
