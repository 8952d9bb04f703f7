/*
 * Animates the Sarah character in the ToyTidy intro with two looks. Idle, also reached through
 * MenuState, shows the Eyes overlay and plays the Menu clip; PlaceHat hides the eyes and plays the
 * On clip. Unlike the ducks there is no menu flag, so idle always uses the Menu clip.
 */
using UnityEngine;
using System;

using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.ToyTidy
{
	public class IntroSarah : AnimatedSprite
	{
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_PLACE = "statePlace";
		
		public float MinIdleTimeout = 1440;
		public float MaxIdleTimeout = 2880;
		
		protected float _timeoutCounter = 0;
		protected float _timeoutMax = 2880;
		
		public string CharacterName = string.Empty;
		
		private string _animIdle = "";
		private string _animPlace = "";
		
		private GameObject _eye;
		
		/// <summary>
		/// Initialises the components
		/// </summary>
		protected override void Start()
		{
			this._eye = this.transform.Find("Eyes").gameObject;
			
			this._timeoutMax = this.MinIdleTimeout + (int)UnityEngine.Random.Range(0,(this.MaxIdleTimeout - this.MinIdleTimeout));
			
			// The idle clip is the Menu animation, not an Idle one, so MenuState and plain idle
			// look the same.
			this._animIdle = this.CharacterName + "/Menu";
			this._animPlace = this.CharacterName + "/On";
			
			base.Start();
		}
		
		public void MenuState()
		{
			this.SetState(IntroSarah.STATE_IDLE);
		}
		
		/// <summary>
		/// Updates the idle action
		/// </summary>
		protected override void UpdateIdle()
		{
			// Time.deltaTime is in seconds, so the counter is kept in milliseconds to match the
			// timeout bounds.
			this._timeoutCounter += Time.deltaTime * 1000;
			if(this._timeoutCounter > this._timeoutMax){
				this._timeoutCounter = 0;
				this._timeoutMax = this.MinIdleTimeout + (int)UnityEngine.Random.Range(0,(this.MaxIdleTimeout - this.MinIdleTimeout));
			}
		}
		
		public void PlaceHat()
		{
			this.SetState(IntroSarah.STATE_PLACE);
		}
		
		/// <summary>
		/// Sets the state of the character
		/// </summary>
		/// <param name='state'>
		/// The state name
		/// </param>
		public override void SetState (string state)
		{
			if(state == IntroSarah.STATE_IDLE){
				this._eye.SetActive(true);
				this._spriteAnimator.Play(this._animIdle);
			}else if(state == IntroSarah.STATE_PLACE){
				this._eye.SetActive(false);
				this._spriteAnimator.Play(this._animPlace);
			}
			
			base.SetState (state);
		}
	}
}
