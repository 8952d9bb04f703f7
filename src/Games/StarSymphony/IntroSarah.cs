/*
 * Animates Sarah in the Star Symphony intro. Her Eyes child starts hidden, and clip names are
 * built from CharacterName. LookIn hides the eyes and clears _menuIdle; LookUp hides the eyes and
 * sets it. While _menuIdle is set, an idle request replays the idle clip and shows the eyes. After
 * LookIn, idle requests do nothing until LookUp or MenuState.
 */
using UnityEngine;
using System;

using ValnoNor.Games.Common.Sprites;
using ValnoNor.Sound;
using ValnoNor.Base;

using ValnoNor.Games.SameBread;

namespace ValnoNor.Games.StarSymphony
{
	public class IntroSarah : AnimatedSprite
	{
		public const string STATE_IDLE    = "stateIdle";
		public const string STATE_LOOKIN    = "stateLookin";
		public const string STATE_LOOKUP    = "stateLookup";
		
		public float MinIdleTimeout = 1440;
		public float MaxIdleTimeout = 2880;
		protected float _timeoutMax     = 2880;
		protected float _timeoutCounter = 0;
		
		public string CharacterName = string.Empty;
		
		private string _animIdle;
		private string _animLookIn;
		private string _animLookUp;
		private string _animMenu;
		
		private GameObject _eye;
		/// <summary>
		/// Starts true, so an idle request before any LookIn already shows the idle clip with eyes.
		/// </summary>
		private bool _menuIdle = true;

		protected override void Start(){
			_eye = transform.Find("Eyes").gameObject;
			_eye.SetActive(false);

			_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0,MaxIdleTimeout - MinIdleTimeout);

			_animIdle = CharacterName+"/Idle";	
			_animMenu = CharacterName+"/Idle";	
			_animLookIn = CharacterName+"/LookIn";	
			_animLookUp = CharacterName+"/LookUp";

			base.Start();

		}
		
		protected override void UpdateIdle(){
			//IDLE
			_timeoutCounter += UnityEngine.Time.deltaTime* 1000;
			
			// When the millisecond counter passes the rolled timeout it resets and a new value
			// between MinIdleTimeout and MaxIdleTimeout is drawn.
			if(_timeoutCounter > _timeoutMax){
				_timeoutCounter = 0;
				_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0,MaxIdleTimeout - MinIdleTimeout);
			}
		}
		
		public void LookIn(){
			SetState(STATE_LOOKIN);
		}
		
		public void LookUp(){
			SetState(STATE_LOOKUP);
		}
		
		public void MenuState(){
			_menuIdle = true;
			_spriteAnimator.Play(_animMenu);
			_eye.SetActive(true);
			SetState(STATE_IDLE);
		}
		
		public override void SetState(string state){
			if(state == STATE_IDLE){
				if(_menuIdle){
					_spriteAnimator.Play(_animMenu);
					_eye.SetActive(true);
				}
			}else if(state == STATE_LOOKIN){
				_menuIdle = false;
				_eye.SetActive(false);
				_spriteAnimator.Play(_animLookIn);
			}else if(state == STATE_LOOKUP){
				_menuIdle = true;
				
				_eye.SetActive(false);
				_spriteAnimator.Play(_animLookUp);
			}
			
			
			
			base.SetState(state);
		}
		
	}
}
