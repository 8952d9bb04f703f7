/*
 * Animates an outro character that turns a light off and falls asleep. LightOff starts the
 * LightOff clip, and the completion callback then chains LightOff2 and then Sleep. _lightOff is
 * set to true as each of the first two clips ends, and Sleep is left as the final state. MenuState
 * jumps straight to Sleep without that chain.
 */
using UnityEngine;
using ValnoNor.Sound;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.TeethClean{
	public class OutroSarah : AnimatedSprite{
		
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_LIGHT1 = "stateLight1";
		public const string STATE_LIGHT2 = "stateLight2";
		public const string STATE_SLEEP = "stateSleep";

		public float MinIdleTimeout = 24f * 60f;
		public float MaxIdleTimeout = 24f * 60f * 2;
		protected float _timeoutCounter;
		protected float _timeoutMax = 24f * 60f * 2;


		/// <summary>
		/// Becomes true when the LightOff clip completes and is never reset in this class.
		/// </summary>
		public bool _lightOff = false;
		
		public string CharacterName = string.Empty;
		
		private string _animIdle;
		private string _animLight1;
		private string _animLight2;
		private string _animSleep;
		
		protected override void Start (){

			_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));

			_animIdle = CharacterName + "/Idle";
			_animLight1 = CharacterName + "/LightOff";
			_animLight2 = CharacterName + "/LightOff2";
			_animSleep = CharacterName + "/Sleep";
			base.Start ();
		}
		
		
		/// <summary>
		/// Only rerolls the 1440 to 2880 ms limit; no idle animation is triggered here.
		/// </summary>
		protected override void UpdateIdle (){
			_timeoutCounter += Time.deltaTime * 1000f;
			if (_timeoutCounter > _timeoutMax){
				_timeoutCounter = 0; 
				_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
			}
		}
		
		public void LightOff(){
			SetState(STATE_LIGHT1);	
		}
		
		protected override void OnAnimationCompletedDelegate( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ){
			// A completed Sleep or Idle clip matches neither branch, so the state is left
			// unchanged.
			if(_state == STATE_LIGHT1){
				_lightOff = true;
				SetState(STATE_LIGHT2);
			} else if (_state == STATE_LIGHT2) {
				_lightOff = true;
				SetState(STATE_SLEEP);
			}
		}
		
		public void MenuState(){
			SetState(STATE_SLEEP);
		}


		
		
		/// <summary>
		/// These are separate ifs, but the state strings are distinct, so at most one clip plays.
		/// </summary>
		public override void SetState( string state ){
			if(state == STATE_IDLE){
				_spriteAnimator.Play( _animIdle );
				
			}
			
			if (state == STATE_LIGHT1){
				
				_spriteAnimator.Play( _animLight1 );
				
				
			} 
			
			if (state == STATE_LIGHT2){
				
				_spriteAnimator.Play( _animLight2 );
				
				
			}
			
			
			if(state == STATE_SLEEP){
				
				_spriteAnimator.Play( _animSleep );
				
				
			}
			
			base.SetState( state );
		}
		
		
	}
}
