using UnityEngine;
using System.Collections.Generic;

namespace ValnoNor.History
{
	/// <summary>
	/// The scenes to go back to, the last one left on top.
	/// </summary>
	public class SB_SceneHistory : MonoBehaviour
	{
		private static SB_SceneHistory _instance;

		private List<string> _scenes = new List<string>();

		public static SB_SceneHistory instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject history = new GameObject("SB_SceneHistory");
					DontDestroyOnLoad(history);
					_instance = history.AddComponent<SB_SceneHistory>();
				}
				return _instance;
			}
		}

		public void Reset()
		{
			_scenes.Clear();
		}

		public void AddScene(string sceneName)
		{
			_scenes.Add(sceneName);
		}

		public bool ContainsScene(string sceneName)
		{
			return _scenes.Contains(sceneName);
		}

		public int Count()
		{
			return _scenes.Count;
		}

		/// <summary>
		/// The scene on top, taken off when remove is true; empty when there is none.
		/// </summary>
		public string GetCurrentItem(bool remove)
		{
			if (_scenes.Count == 0) return string.Empty;
			string sceneName = _scenes[_scenes.Count - 1];
			if (remove) RemoveLastItem();
			return sceneName;
		}

		/// <summary>
		/// The scene left last, the one back returns to.
		/// </summary>
		public string GetPreviousItem()
		{
			return GetCurrentItem(false);
		}

		public void RemoveLastItem()
		{
			if (_scenes.Count > 0) _scenes.RemoveAt(_scenes.Count - 1);
		}
	}
}
