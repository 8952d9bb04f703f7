// Stand-in for the Unity engine (not Unity's code): the engine components the game uses, with no renderer behind
// them. Animators and audio sources move on with the host's frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	/// <summary>The view: world = screen minus the centre, divided by the zoom, plus the camera's position.</summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				// Unity's Camera.main gives the first enabled camera tagged MainCamera; here it is
				// the Camera on whatever object FindGameObjectWithTag returns, whether that camera
				// is enabled or not.
				GameObject g = GameObject.FindGameObjectWithTag("MainCamera");
				return g == null ? null : g.GetComponent<Camera>();
			}
		}
		float Zoom { get { tk2dCamera t = GetComponent<tk2dCamera>(); return t == null ? 1 : t.ZoomFactor; } }
		/// <summary>
		/// Unity projects through the camera's settings; here one screen pixel is 1/Zoom world
		/// units from the screen centre, rotation is ignored and z is simply added. Example: 1024
		/// wide, camera x 0, zoom 2, screen x 612 gives world x 50.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / Zoom, c.y + (p.y - Screen.height / 2f) / Zoom, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * Zoom + Screen.width / 2f, (p.y - c.y) * Zoom + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { RGB24, RGBA32, ARGB32 }

	/// <summary>Holds its pixels, and writes and reads PNG files.</summary>
	public class Texture2D : Texture
	{
		internal Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		/// <summary>
		/// The format and mipmap arguments are ignored: every texture keeps one Color per pixel,
		/// where Unity stores its pixels in the given format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		/// <summary>Reads from the screen, which is blank here.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = false) { }
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					foreach (float v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.Clamp(Mathf.RoundToInt(v * 255), 0, 255));
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] ihdr = new byte[13];
			Put(ihdr, 0, width); Put(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Reads an 8-bit RGB or RGBA PNG with unfiltered rows, as EncodeToPNG writes.</summary>
		public bool LoadImage(byte[] data)
		{
			// Unity's LoadImage decodes PNG and JPG files of any kind; this one returns false for
			// other bit depths or colour types, and skips each row's filter byte as though it were
			// 0.
			if (data == null || data.Length < 33) return false;
			int w = Get(data, 16), h = Get(data, 20), channels = data[25] == 6 ? 4 : data[25] == 2 ? 3 : 0;
			if (data[24] != 8 || channels == 0) return false;
			MemoryStream idat = new MemoryStream();
			for (int at = 8; at + 8 <= data.Length;)
			{
				int len = Get(data, at);
				string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
				if (type == "IDAT") idat.Write(data, at + 8, len);
				at += 12 + len;
			}
			idat.Position = 0;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] b = raw.ToArray();
			int stride = w * channels;
			Color[] px = new Color[w * h];
			for (int row = 0; row < h; row++)
			{
				int at = row * (stride + 1) + 1, y = h - 1 - row;
				for (int x = 0; x < w; x++, at += channels)
					px[y * w + x] = new Color(b[at] / 255f, b[at + 1] / 255f, b[at + 2] / 255f, channels == 4 ? b[at + 3] / 255f : 1f);
			}
			width = w; height = h; pixels = px;
			return true;
		}

		static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static int Get(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4]; Put(len, 0, data.Length); s.Write(len);
			byte[] td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(td);
			byte[] crc = new byte[4]; Put(crc, 0, (int)Crc(td)); s.Write(crc);
		}
		static uint Crc(byte[] d)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte x in d) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
			return c ^ 0xFFFFFFFF;
		}
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
	}

	/// <summary>The one camera device here: it shows a blank picture.</summary>
	public class WebCamTexture : Texture2D
	{
		/// <summary>
		/// Unity lists the device's real cameras; here there is always this one device, in a new
		/// array on each call.
		/// </summary>
		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera" } }; } }
		public bool isPlaying { get; private set; }
		public WebCamTexture(string deviceName, int width, int height) : base(width, height) { }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component, IDescribe
	{
		public bool enabled = true;
		Material _material;
		public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
		/// <summary>
		/// Unity's material getter gives this renderer its own copy of the shared material; here
		/// material and sharedMaterial are one object, so a change through either shows in both.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public int sortingLayerID;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Bounds bounds
		{
			get
			{
				tk2dBaseSprite s = GetComponent<tk2dBaseSprite>();
				return s != null ? s.GetBounds() : new Bounds(transform.position, Vector3.zero);
			}
		}
		internal override void OnCloned() { if (_material != null) _material = new Material { mainTexture = _material.mainTexture }; }
		string IDescribe.Describe() { Texture t = _material?.mainTexture; return !enabled || t == null ? null : "texture=" + t.width + "x" + t.height; }
	}
	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
		public void RecalculateNormals() { }
	}

	/// <summary>A 2D shape in its object's space; a point is tested in that space.</summary>
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		public Vector2 center { get { return offset; } set { offset = value; } }
		protected abstract bool Contains(Vector2 local);
		protected abstract IEnumerable<Vector2> Corners();
		public bool OverlapPoint(Vector2 point)
		{
			Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Contains(new Vector2(local.x, local.y) - offset);
		}
		public Bounds bounds
		{
			get
			{
				List<Vector3> pts = Corners().Select(c => transform.TransformPoint(c + offset)).ToList();
				if (pts.Count == 0) return new Bounds(transform.position, Vector3.zero);
				Vector3 min = new Vector3(pts.Min(p => p.x), pts.Min(p => p.y), transform.position.z);
				Vector3 max = new Vector3(pts.Max(p => p.x), pts.Max(p => p.y), transform.position.z);
				return new Bounds((min + max) / 2, max - min);
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(100, 100);
		protected override bool Contains(Vector2 p) { return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2; }
		protected override IEnumerable<Vector2> Corners()
		{
			Vector2 h = size / 2;
			return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		protected override bool Contains(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
				if ((points[i].y > p.y) != (points[j].y > p.y) &&
					p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
					inside = !inside;
			return inside;
		}
		protected override IEnumerable<Vector2> Corners() { return points; }
		internal override void OnCloned() { points = (Vector2[])points.Clone(); }
	}

	/// <summary>A clip of a skeleton: its length, whether it loops, and its events (method, argument, time).</summary>
	internal class Clip
	{
		public string name;
		public float length = Skeleton.DefaultLength;
		public bool loop;
		public List<(float time, string method, string arg)> events = new List<(float, string, string)>();
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) { return state == name; }
	}

	/// <summary>A state plays for its clip's length; normalizedTime grows with time, and the clip's events are sent
	/// to the object's scripts when their time comes. A state the skeleton doesn't list is a blank clip of the
	/// default length.</summary>
	public class Animator : Behaviour, ITick, IDescribe
	{
		internal Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
		/// <summary>The default state the skeleton names (entry=State): it plays from the first tick, as does a copy's.</summary>
		internal string entry;
		string _state;
		float _time, _last;

		public void Play(string state) { Play(state, -1, float.NegativeInfinity); }
		public void Play(string state, int layer, float normalizedTime)
		{
			if (state == _state && float.IsNegativeInfinity(normalizedTime)) return;
			_state = state;
			_time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * Clip(state).length;
			_last = _time - 1e-6f;
		}
		Clip Clip(string state)
		{
			if (!clips.TryGetValue(state, out Clip c)) clips[state] = c = new Clip { name = state };
			return c;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			if (_state == null) return new AnimatorStateInfo { state = "", normalizedTime = 0, length = 0 };
			Clip c = Clip(_state);
			return new AnimatorStateInfo { state = _state, normalizedTime = c.length <= 0 ? 1 : _time / c.length, length = c.length };
		}

		internal override void OnCloned() { _state = null; }

		void ITick.Tick(float dt)
		{
			if (_state == null && entry != null) Play(entry, -1, 0);
			if (_state == null) return;
			string state = _state;
			Clip c = Clip(state);
			_time += dt;
			float from = _last, to = _time;
			_last = _time;
			foreach (var e in c.events.ToList())
			{
				bool due = c.loop && c.length > 0
					? Math.Floor((to - e.time) / c.length) > Math.Floor((from - e.time) / c.length) && to >= e.time
					: e.time > from && e.time <= to;
				if (!due) continue;
				Host.Print("anim", gameObject.name + " " + state + ": " + e.method + (e.arg == null ? "" : " " + e.arg));
				if (!Host.SendMessage(gameObject, e.method, e.arg, e.arg != null))
					Host.Print("warning", "AnimationEvent " + e.method + " has no receiver on " + gameObject.name);
				if (_state != state || destroyed || !gameObject.activeInHierarchy) return;
			}
		}
		string IDescribe.Describe() { return _state == null ? null : "anim=" + _state; }
	}

	public class AudioClip : Object
	{
		public float length = Skeleton.DefaultLength;
		public AudioClip() { }
		internal AudioClip(string path) { name = path; }
	}

	/// <summary>A clip "plays" for its length (over the pitch); what plays is printed.</summary>
	public class AudioSource : Behaviour, ITick
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public float volume = 1;
		public float pitch = 1;
		public float time;
		bool _playing;
		public bool isPlaying { get { return _playing; } }

		public void Play()
		{
			if (clip == null) return;
			time = 0;
			_playing = true;
			Host.Print("audio", gameObject.name + ": " + clip.name + (mute || volume <= 0 ? " (muted)" : ""));
		}
		public void Stop() { _playing = false; }
		/// <summary>
		/// Pause only clears the playing flag, as Stop does, and the next Play starts again from 0;
		/// Unity's Pause keeps the position for UnPause.
		/// </summary>
		public void Pause() { _playing = false; }
		public void PlayOneShot(AudioClip c, float volumeScale = 1)
		{
			if (c != null) Host.Print("audio", gameObject.name + ": " + c.name + (mute || volume * volumeScale <= 0 ? " (muted)" : ""));
		}
		void ITick.Tick(float dt)
		{
			if (!_playing || clip == null) return;
			time += dt * Math.Abs(pitch);
			if (time >= clip.length)
			{
				if (loop) time -= clip.length;
				else { _playing = false; time = 0; }
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour, IDescribe
	{
		public string text = "";
		string IDescribe.Describe() { return "text=\"" + text + "\""; }
	}
}
