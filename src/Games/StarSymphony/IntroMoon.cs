/*
 * Animates the moon's arm in the Star Symphony intro. Start rolls an idle timeout and builds the
 * Idle and Wave clip names from CharacterName. MoonWave plays the wave; MenuState plays the idle
 * clip directly. Both set _menuIdle, after which idle requests through SetState no longer restart
 * the idle clip.
 */
using UnityEngine;
using System;

using ValnoNor.Games.Common.Sprites;
using ValnoNor.Sound;
using ValnoNor.Base;

using ValnoNor.Games.SameBread;

namespace ValnoNor.Games.StarSymphony
{
	public class IntroMoon : AnimatedSprite
	{
		public const string STATE_IDLE    = "stateIdle";
		public const string STATE_REACT    = "stateReact";

		public float MinIdleTimeout = 1440;
		public float MaxIdleTimeout = 2880;
		protected float _timeoutMax     = 2880;
		protected float _timeoutCounter = 0;
		
		public string CharacterName = string.Empty;
		
		private string _animIdle;
		private string _animReact;
		private string _animMenu;
		
		private bool _menuIdle;

		protected override void Start(){

			_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0,MaxIdleTimeout - MinIdleTimeout);

			_animIdle = CharacterName+"/Idle";	
			_animMenu = CharacterName+"/Idle";	
			_animReact = CharacterName+"/Wave";	

			base.Start();

		}
		
		protected override void UpdateIdle(){
		}
		

		public void MoonWave(){
			_menuIdle = true;
			SetState(STATE_REACT);
		}

		public void MenuState(){
			_menuIdle = true;
			_spriteAnimator.Play(_animMenu);
			
			SetState(STATE_IDLE);
		}
		
		/// <summary>
		/// An idle request plays the idle clip only while _menuIdle is false; a react request sets
		/// it true and plays the wave.
		/// </summary>
		public override void SetState(string state){
			if(state == STATE_IDLE){
				if(!_menuIdle){

					_spriteAnimator.Play(_animIdle);
				}
			}else if(state == STATE_REACT){
				_menuIdle = true;
				_spriteAnimator.Play(_animReact);
			}

			base.SetState(state);
		}
		
	}
}
