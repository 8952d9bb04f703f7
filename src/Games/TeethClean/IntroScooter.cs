/*
 * Animates an intro character with Idle, Smile and Blink clips named under CharacterName. Callers
 * drive it through MenuState, which sets idle, and DoSmile. While idle, UpdateIdle counts
 * milliseconds against a random limit of 1440 to 2880 ms and blinks when the limit passes.
 */
using ValnoNor.Games.Common.Sprites;
using UnityEngine;


namespace ValnoNor.Games.TeethClean{
	public class IntroScooter : AnimatedSprite{
		
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_SMILE = "stateSmile";
		public const string STATE_BLINK = "stateBlink";
		
		/// <summary>
		/// Millisecond bounds for the random blink interval.
		/// </summary>
		public float MinIdleTimeout = 24f * 60f;
		public float MaxIdleTimeout = 24f * 60f * 2;
		protected float _timeoutCounter;
		protected float _timeoutMax = 24f * 60f * 2;
		
		public string CharacterName = string.Empty;
		
		private string _animIdle;
		private string _animSmile;
		private string _animBlink;
		
		protected override void Start (){
			_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
			_animIdle = CharacterName + "/Idle";
			_animSmile = CharacterName + "/Smile";
			_animBlink = CharacterName + "/Blink";
			base.Start ();
			
			
			
		}
		

		
		public void MenuState(){
			SetState(STATE_IDLE);
		}
		
		protected override void UpdateIdle (){
			_timeoutCounter += Time.deltaTime * 1000f;
			if (_timeoutCounter > _timeoutMax){
				_timeoutCounter = 0; 
				_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
				// The limit is rerolled every time it passes, but the blink plays only in the idle
				// state, so a blink never replaces a smile.
				if (_state == STATE_IDLE){
					SetState(STATE_BLINK);
				}
			}
		}
		
		public void DoSmile(){
			SetState(STATE_SMILE);	
		}
		
		
		public override void SetState( string state ){
			if(state == STATE_IDLE){
				_spriteAnimator.Play( _animIdle );
				
			} else if (state == STATE_BLINK){
				_spriteAnimator.Play( _animBlink );
				
			} else if (state == STATE_SMILE){
				_spriteAnimator.Play( _animSmile );
				
			}
			
			base.SetState( state );
		}
		
	}
}
