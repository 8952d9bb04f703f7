/*
 * Animated sprite that plays an idle or dance loop named by prefixing CharacterName, and keeps an
 * idle timer in milliseconds that re-rolls its timeout between MinIdleTimeout and MaxIdleTimeout.
 */
using ValnoNor.Games.Common.Sprites;
using UnityEngine;

namespace ValnoNor.Games.DanceMat
{
	public class IntroSarah : AnimatedSprite
	{
		public float MinIdleTimeout = 1440;
		public float MaxIdleTimeout = 2880;

		public const string STATE_IDLE = "stateIdle";
		public const string STATE_DANCE = "stateDance";

		protected float _timeoutCounter = 0f;
		protected float _timeoutMax = 2880f;
		public string CharacterName = string.Empty;
		private string _animIdle;
		private string _animDance;

		protected override void Start()
		{
			// Random.Range with floats gives 0 to 1440 here, truncated to whole milliseconds, so
			// the timeout falls between 1440 and 2880.
			_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0f, MaxIdleTimeout - MinIdleTimeout);

			_animIdle = CharacterName + "/Idle";
			_animDance = CharacterName + "/Dance";

			base.Start();
		}
		public void MenuState()
		{
			SetState(STATE_IDLE);
		}
		protected override void UpdateIdle()
		{
			// Time.deltaTime is in seconds, so multiplying by 1000 matches the millisecond
			// timeouts.
			_timeoutCounter += Time.deltaTime * 1000;
			if (_timeoutCounter > _timeoutMax)
			{
				_timeoutCounter = 0f;

				_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0f, MaxIdleTimeout - MinIdleTimeout);
			}
		}

		public void Dance()
		{
			SetState(STATE_DANCE);
		}

		public override void SetState(string state)
		{
			if (state == STATE_IDLE)
			{
				_spriteAnimator.Play(_animIdle);
			}
			else if (state == STATE_DANCE)
			{
				_spriteAnimator.Play(_animDance);
			}

			base.SetState(state);
		}
	}
}
