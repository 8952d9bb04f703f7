/*
 * Animates a character's eye sprite, which blinks at random intervals while idle. Start picks the
 * first interval and builds the EyesIdle and EyesBlink clip names from CharacterName. UpdateIdle
 * counts milliseconds, and each time the interval passes, SelectRandomState picks a new interval
 * of 1440 to 2880 ms and plays the blink.
 */
using UnityEngine;
using ValnoNor.Sound;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.StarSymphony{
	public class StarSymphonyPlayerEyes : AnimatedSprite{

		public const string STATE_IDLE = "stateIdle";
		public const string STATE_BLINK = "stateBlink";

		public float MinIdleTimeout = 24f * 60f;
		public float MaxIdleTimeout = 24f * 60f * 2;
		protected float _timeoutCounter;
		protected float _timeoutMax = 24f * 60f * 2;
		
		public string CharacterName = string.Empty;

		private string _animIdle;
		private string _animBlink;

		protected override void Start (){
			_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
			_animIdle = CharacterName + "/EyesIdle";
			_animBlink = CharacterName + "/EyesBlink";
			base.Start ();
		}
		
		protected override void UpdateIdle (){
			_timeoutCounter += Time.deltaTime * 1000f;
			if (_timeoutCounter > _timeoutMax){
				_timeoutCounter = 0;
				SelectRandomState();
			}
		}
		
		/// <summary>
		/// Virtual so a subclass can choose something other than a blink when the timer fires.
		/// </summary>
		protected virtual void SelectRandomState(){
			_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
			SetState(STATE_BLINK);
		}
		
		public override void SetState( string state ){
			
			if(state == STATE_IDLE){
				_spriteAnimator.Play( _animIdle );
			} else if (state == STATE_BLINK){
				_spriteAnimator.Play( _animBlink );
			}
			
			base.SetState( state );
		}
	}
}
