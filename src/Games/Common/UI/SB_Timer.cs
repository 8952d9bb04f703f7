using UnityEngine;

namespace ValnoNor.Games.Common.UI
{
	/// <summary>
	/// A countdown: once the time set has passed, UpdateFinished runs once.
	/// </summary>
	public class SB_Timer : MonoBehaviour
	{
		private float _remainingSecs;
		private bool _running = false;

		public void StartTimer(float durationSecs)
		{
			_remainingSecs = durationSecs;
			_running = true;
		}

		protected virtual void Update()
		{
			if (!_running) return;
			_remainingSecs -= Time.deltaTime;
			if (_remainingSecs <= 0)
			{
				_running = false;
				UpdateFinished();
			}
		}

		protected virtual void UpdateFinished()
		{
		}

		protected virtual void OnDestroy()
		{
		}
	}
}
