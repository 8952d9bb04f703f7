/*
 * Animated duck sprite with idle, open and quack states. Clip names are CharacterName plus
 * "/Idle", "/Open" or "/Quack". The child "Eyes" is shown only in the idle state and hidden in the
 * other two. UpdateIdle counts milliseconds against a timeout that is randomized between the Min
 * and Max fields.
 */
using System;
using UnityEngine;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Intro
{
	public class IntroDuck : AnimatedSprite
	{
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_OPEN = "stateOpen";
		public const string STATE_QUACK = "stateQuack";
		
		public float MinIdleTimeout = 1440;
		public float MaxIdleTimeout = 2880;
		protected float _timeoutCounter = 0.0f;
		protected float _timeoutMax = 240 * 12;
		
		public string CharacterName = string.Empty;
		private string _animIdle;
		private string _animOpen;
		private string _animQuack;
		private GameObject _eye;
		
		protected override void Start()
		{
			// _eye is assigned here, so SetState must not run before Start or _eye is still null.
			_eye = transform.Find("Eyes").gameObject;
			
			// With the defaults this yields 1440 plus 0 to 1440 milliseconds, truncated by the int
			// cast.
			_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, (MaxIdleTimeout - MinIdleTimeout));
			_animIdle = CharacterName + "/Idle";
			_animOpen = CharacterName + "/Open";
			_animQuack = CharacterName + "/Quack";
			base.Start();
		}
		public void MenuState()
		{
			SetState(IntroDuck.STATE_IDLE);	
		}
		
		protected override void UpdateIdle()
		{
			_timeoutCounter += Time.deltaTime * 1000;
			if (_timeoutCounter > _timeoutMax)
			{
				_timeoutCounter = 0;
				_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, (MaxIdleTimeout - MinIdleTimeout));
			}
		}
		
		public void DoOpen(){
			SetState(IntroDuck.STATE_OPEN);
		}
		public void DoQuack(){
			SetState(IntroDuck.STATE_QUACK);
		}
		
		public override void SetState(string state)
		{
			if (state == IntroDuck.STATE_IDLE)
			{				
				// Eyes are shown only for idle; the open and quack clips run without them.
				_eye.SetActive(true);				
				_spriteAnimator.Play(_animIdle);				
			}
			else if (state == IntroDuck.STATE_OPEN)
			{				
				_eye.SetActive(false);				
				_spriteAnimator.Play(_animOpen);				
			}
			else if (state == IntroDuck.STATE_QUACK){
				_eye.SetActive(false);
				_spriteAnimator.Play(_animQuack);
			}
			
			// Unrecognized states play no clip but are still passed to the base.
			base.SetState(state);
		}
	}
}
