using UnityEngine;
using System.Collections.Generic;

namespace ValnoNor.Sound
{
	/// <summary>
	/// Music, voice and sounds, kept across scenes. A voice line plays at once, or queued after the ones before
	/// it; the queue moves on when the voice playing ends.
	/// </summary>
	public class SB_SoundManager : MonoBehaviour
	{
		private static SB_SoundManager _instance;

		private AudioSource _music;
		private AudioSource _voice;
		private AudioSource _sfx;
		private Queue<KeyValuePair<string, float>> _voQueue = new Queue<KeyValuePair<string, float>>();
		private bool _mute = false;

		public static SB_SoundManager instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject manager = new GameObject("SB_SoundManager");
					DontDestroyOnLoad(manager);
					_instance = manager.AddComponent<SB_SoundManager>();
				}
				return _instance;
			}
		}

		void Awake()
		{
			_music = AddSource("Music");
			_music.loop = true;
			_voice = AddSource("Voice");
			_sfx = AddSource("Sound");
		}

		private AudioSource AddSource(string sourceName)
		{
			GameObject holder = new GameObject(sourceName);
			holder.transform.parent = transform;
			return holder.AddComponent<AudioSource>();
		}

		/// <summary>
		/// Off silences music, voice and sounds; they still run, so turning it back on finds them where they are.
		/// </summary>
		public bool mute
		{
			get { return _mute; }
			set
			{
				_mute = value;
				_music.mute = value;
				_voice.mute = value;
				_sfx.mute = value;
			}
		}

		/// <summary>
		/// Starts this music unless it is already the one playing.
		/// </summary>
		public void PlayNewMusic(string path, float volume)
		{
			if (_music.isPlaying && _music.clip != null && _music.clip.name == path)
			{
				_music.volume = volume;
				return;
			}
			PlayMusic(path, volume);
		}

		public void PlayMusic(string path, float volume)
		{
			_music.clip = Load(path);
			_music.volume = volume;
			_music.Play();
		}

		public void PlayVoice(string path, float volume = 1f)
		{
			_voice.clip = Load(path);
			_voice.volume = volume;
			_voice.Play();
		}

		public void PlayVoiceQueued(string path, float volume = 1f)
		{
			if (!_voice.isPlaying && _voQueue.Count == 0)
			{
				PlayVoice(path, volume);
			}
			else
			{
				_voQueue.Enqueue(new KeyValuePair<string, float>(path, volume));
			}
		}

		public void PlayVoiceIfNotPlaying(string path, float volume = 1f)
		{
			if (!VoicePlaying())
			{
				PlayVoice(path, volume);
			}
		}

		public bool VoicePlaying()
		{
			return _voice.isPlaying;
		}

		public void ClearVOQueue()
		{
			_voQueue.Clear();
		}

		public void StopAllVO()
		{
			_voice.Stop();
		}

		public void PlaySound(string path, float volume = 1f, int channel = -1)
		{
			_sfx.PlayOneShot(Load(path), volume);
		}

		void Update()
		{
			if (!_voice.isPlaying && _voQueue.Count > 0)
			{
				KeyValuePair<string, float> next = _voQueue.Dequeue();
				PlayVoice(next.Key, next.Value);
			}
		}

		private AudioClip Load(string path)
		{
			return (AudioClip)Resources.Load(path, typeof(AudioClip));
		}
	}
}
