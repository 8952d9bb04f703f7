/*
 * Gives one lazily created component that survives scene loads. Each of its methods formats one
 * kind of event as a single line and writes it to the Unity log after an "analytics: " prefix.
 */
using UnityEngine;

namespace ValnoNor
{
	/// <summary>
	/// Stand-in for the analytics service: it prints each event, and sends nothing anywhere.
	/// </summary>
	public class SB_Analytics : MonoBehaviour
	{
		private static SB_Analytics _instance;

		public static SB_Analytics instance
		{
			get
			{
				// Unity's overloaded null check is also true for a destroyed component, so a
				// destroyed instance is replaced by a new GameObject.
				if (_instance == null)
				{
					GameObject analytics = new GameObject("SB_Analytics");
					DontDestroyOnLoad(analytics);
					_instance = analytics.AddComponent<SB_Analytics>();
				}
				return _instance;
			}
		}

		public void GameEvent(string gameKey, string eventName)
		{
			Print("GameEvent " + gameKey + " " + eventName);
		}

		public void SceneEvent(string sceneEvent, string detail = null)
		{
			// A null detail adds nothing, not even the space.
			Print("SceneEvent " + sceneEvent + (detail == null ? string.Empty : " " + detail));
		}

		public void PromoEvent(string message, bool external)
		{
			Print("PromoEvent " + message + " " + external);
		}

		public void StartTimedEvent(string eventName)
		{
			Print("StartTimedEvent " + eventName);
		}

		public void CompleteTimedEvent(string eventName)
		{
			Print("CompleteTimedEvent " + eventName);
		}

		private void Print(string text)
		{
			Debug.Log("analytics: " + text);
		}
	}
}
