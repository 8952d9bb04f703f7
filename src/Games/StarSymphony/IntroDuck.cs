/*
 * Animates the duck in the Star Symphony intro. Start shows the Eyes child, rolls an idle timeout
 * and builds clip names from CharacterName. SetState plays the idle clip with eyes shown, or the
 * React clip with eyes hidden. DuckReact triggers the reaction, and MenuState returns to idle with
 * eyes.
 */
using UnityEngine;
using System;

using ValnoNor.Games.Common.Sprites;
using ValnoNor.Sound;
using ValnoNor.Base;

using ValnoNor.Games.SameBread;

namespace ValnoNor.Games.StarSymphony
{
	public class IntroDuck : AnimatedSprite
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
		
		private GameObject _eye;
		private bool _menuIdle;

		protected override void Start(){
			_eye = transform.Find("Eyes").gameObject;
			_eye.SetActive(true);

			// Defaults give 1440 plus a roll in [0, 1440], truncated; a roll of 703.6 gives 1440 +
			// 703 = 2143.
			_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0,MaxIdleTimeout - MinIdleTimeout);

			_animIdle = CharacterName+"/Idle";	
			_animMenu = CharacterName+"/Idle";	
			_animReact = CharacterName+"/React";	

			base.Start();

		}
		
		protected override void UpdateIdle(){
			//IDLE
			_timeoutCounter += UnityEngine.Time.deltaTime* 1000;
			
			if(_timeoutCounter > _timeoutMax){
				_timeoutCounter = 0;
				_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0,MaxIdleTimeout - MinIdleTimeout);
			}
		}
		
		public void DuckReact(){
			SetState(STATE_REACT);
		}
		
		public void MenuState(){
			_menuIdle = true;
			_spriteAnimator.Play(_animMenu);
			_eye.SetActive(true);
			SetState(STATE_IDLE);
		}
		
		public override void SetState(string state){
			if(state == STATE_IDLE){
					_spriteAnimator.Play(_animIdle);
					_eye.SetActive(true);
			}else if(state == STATE_REACT){
				_menuIdle = true;
				_eye.SetActive(false);
				_spriteAnimator.Play(_animReact);
			}
			
			
			
			base.SetState(state);
		}

	}
}
