/*
 * Animates an eye that can be opened or closed on request and otherwise idles. Clip names are
 * CharacterName followed directly by Idle, Blink, Open or Close, with no separator. OpenEyes and
 * CloseEyes switch state only when the eye is not already in it, so repeated calls do not restart
 * the clip. Open and Close are held after their clips end, while any other finished clip returns
 * the eye to Idle.
 */
using UnityEngine;
using ValnoNor.Sound;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.TeethClean{
	public class TeethCleanEye : AnimatedSprite{

		public const string STATE_IDLE = "stateIdle";
		public const string STATE_BLINK = "stateBlink";
		public const string STATE_OPEN = "stateOpen";
		public const string STATE_CLOSE = "stateClose";

		public float MinIdleTimeout = 24f * 60f;
		public float MaxIdleTimeout = 24f * 60f * 2;
		protected float _timeoutCounter;
		protected float _timeoutMax = 24f * 60f * 2;

		
		public string CharacterName = string.Empty;

		private string _animIdle;
		private string _animBlink;
		private string _animOpen;
		private string _animClose;

		protected override void Start (){
			_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
			_animIdle = CharacterName + "Idle";
			_animBlink = CharacterName + "Blink";
			_animOpen = CharacterName + "Open";
			_animClose = CharacterName + "Close";
			base.Start ();
		}
		
		/// <summary>
		/// While idle, the counter only rerolls the 1440 to 2880 ms limit through
		/// SelectRandomState; no state changes.
		/// </summary>
		protected override void UpdateIdle (){
			_timeoutCounter += Time.deltaTime * 1000f;
			if (_timeoutCounter > _timeoutMax){
				_timeoutCounter = 0;
				SelectRandomState();
			}
		}
		
		/// <summary>
		/// Virtual so a subclass can act when the timer fires; this version only picks the next
		/// limit.
		/// </summary>
		protected virtual void SelectRandomState(){
			_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
		}


		protected override void OnAnimationCompletedDelegate( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ){
	
			// Open and Close persist until the other is requested, so only other clips, such as
			// Blink, fall back to Idle.
			if(_state != STATE_OPEN && _state != STATE_CLOSE){
				SetState(STATE_IDLE);
			}

		}

		public void OpenEyes(){
			if(_state != STATE_OPEN)
				SetState(STATE_OPEN);
		}

		public void CloseEyes(){
			if(_state != STATE_CLOSE)
				SetState(STATE_CLOSE);
		}

		public override void SetState( string state ){
			
			if(state == STATE_IDLE){
				_spriteAnimator.Play( _animIdle );
				
			} else if (state == STATE_BLINK){
				_spriteAnimator.Play( _animBlink );
				
			} else if (state == STATE_OPEN){
				_spriteAnimator.Play( _animOpen );
				
			} else if (state == STATE_CLOSE){
				_spriteAnimator.Play( _animClose );
				
			}
			
			base.SetState( state );
		}
		


		
	}
}
