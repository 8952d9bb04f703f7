// Stand-in for the 2D Toolkit plug-in (not its code): sprites with a placeholder size, a sprite animator whose clips
// play for their length, and the camera the game reads its screen extents and zoom from.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : UnityEngine.Object { }

public class tk2dBaseSprite : MonoBehaviour, IDescribe
{
	/// <summary>The placeholder size of the art, in world units at scale 1.</summary>
	public Vector2 size = new Vector2(100, 100);
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	tk2dSpriteDefinition _current = new tk2dSpriteDefinition { name = "" };
	public tk2dSpriteDefinition CurrentSprite { get { return _current; } }
	public int SortingOrder
	{
		get { Renderer r = GetComponent<Renderer>(); return r == null ? 0 : r.sortingOrder; }
		set { Renderer r = GetComponent<Renderer>(); if (r != null) r.sortingOrder = value; }
	}
	public void SetSprite(string name) { _current = new tk2dSpriteDefinition { name = name }; }
	public void SetSprite(tk2dSpriteCollectionData collection, string name) { SetSprite(name); }
	public Bounds GetBounds()
	{
		Vector3 s = transform.lossyScale;
		return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x * scale.x), Math.Abs(size.y * s.y * scale.y), 0));
	}
	public Bounds GetUntrimmedBounds() { return GetBounds(); }
	internal override void OnAttached() { if (gameObject.GetComponent<Renderer>() == null) gameObject.Attach(new MeshRenderer()); }
	string IDescribe.Describe() { return string.IsNullOrEmpty(_current.name) ? null : "sprite=" + _current.name; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get { return size; } set { size = value; } }
}

public class tk2dSpriteAnimationClip
{
	public string name;
	internal float length;
	internal bool loop;
}

/// <summary>A clip plays for its length (from the skeleton, else the default), then AnimationCompleted fires;
/// a looping clip plays on.</summary>
public class tk2dSpriteAnimator : MonoBehaviour, ITick, IDescribe
{
	internal Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	tk2dSpriteAnimationClip _clip;
	float _time;
	bool _playing;

	public tk2dSpriteAnimationClip CurrentClip { get { return _clip; } }
	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }
	public bool IsPlaying(string name) { return _playing && _clip != null && _clip.name == name; }
	public void Play(string name)
	{
		clips.TryGetValue(name, out Clip c);
		_clip = new tk2dSpriteAnimationClip { name = name, length = c == null ? Skeleton.DefaultLength : c.length, loop = c != null && c.loop };
		_time = 0;
		_playing = true;
	}
	public void Play() { if (_clip != null) Play(_clip.name); }
	public void Stop() { _playing = false; }

	void ITick.Tick(float dt)
	{
		if (!_playing) return;
		_time += dt;
		if (_time < _clip.length) return;
		if (_clip.loop) { _time -= _clip.length; return; }
		_playing = false;
		try { AnimationCompleted?.Invoke(this, _clip); }
		catch (Exception e) { Host.Report(e, "AnimationCompleted"); }
	}
	string IDescribe.Describe() { return _clip == null ? null : "clip=" + _clip.name; }
}

/// <summary>The camera the game sizes its layout by: 1024x768 at zoom 1, world units are pixels.</summary>
public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera Instance
	{
		get { Camera c = Camera.main; return c == null ? null : c.GetComponent<tk2dCamera>(); }
	}
	public float ZoomFactor = 1;
	public int nativeResolutionWidth = 1024;
	public int nativeResolutionHeight = 768;
	/// <summary>What the camera sees, in camera space.</summary>
	public Rect ScreenExtents
	{
		get { float w = Screen.width / ZoomFactor, h = Screen.height / ZoomFactor; return new Rect(-w / 2, -h / 2, w, h); }
	}
}

public static class tk2dSystem
{
	public static string CurrentPlatform { get { return "1x"; } }
}
