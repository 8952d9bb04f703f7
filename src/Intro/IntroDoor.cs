/*
 * Animated door sprite. Its clip names are built from CharacterName, for example "Door/Idle".
 * Calling DoOpen plays the open clip and sets a flag that stays set, so every later idle state
 * plays IdleOpen instead of Idle. UpdateIdle counts elapsed milliseconds and picks a new random
 * timeout each time the count passes the current one.
 */
using UnityEngine;
using ValnoNor.Games.Common.Sprites;


namespace ValnoNor.Intro{
	public class IntroDoor : AnimatedSprite {
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_OPEN = "stateOpen";
		
		public float MinIdleTimeout = 1440;
		public float MaxIdleTimeout = 2880;
		protected float _timeoutCounter = 0.0f;
		protected float _timeoutMax = 240 * 12;
		
		public string CharacterName = string.Empty;
		private string _animIdle;
		private string _animIdleOpen;
		private string _animOpen;
		private bool _open = false;
		protected override void Start()
		{
			// This picks a timeout between Min and Max. With the defaults it is 1440 plus 0 to
			// 1440, and the int cast drops any fraction of the random part.
			_timeoutMax = MinIdleTimeout + (int)Random.Range(0, (MaxIdleTimeout - MinIdleTimeout));
			_animIdle = CharacterName + "/Idle";
			_animOpen = CharacterName + "/Open";
			_animIdleOpen = CharacterName + "/IdleOpen";
			base.Start();
		}
		public void MenuState()
		{			
			SetState(IntroDoor.STATE_IDLE);
		}
		
		protected override void UpdateIdle()
		{
			// Multiplying by 1000 turns seconds into milliseconds, the unit of the timeout fields.
			_timeoutCounter += Time.deltaTime * 1000;
			if (_timeoutCounter > _timeoutMax)
			{
				_timeoutCounter = 0;
				_timeoutMax = MinIdleTimeout + (int)Random.Range(0, (MaxIdleTimeout - MinIdleTimeout));
			}
		}
		public void DoOpen(){
			_open = true;
			SetState(IntroDoor.STATE_OPEN);
		}
		public override void SetState(string state)
		{
			if (state == IntroDoor.STATE_IDLE)
			{
				// The flag is never cleared, so once opened, the door's idle state stays open.
				if(!_open){
					_spriteAnimator.Play(_animIdle);
				}else{
					_spriteAnimator.Play(_animIdleOpen);
				}
			}
			else if (state == IntroDoor.STATE_OPEN)
			{
				_spriteAnimator.Play(_animOpen);
			}
			
			base.SetState(state);
		}

	}
}
