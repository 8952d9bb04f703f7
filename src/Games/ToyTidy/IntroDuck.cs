/*
 * Animates a duck character in the ToyTidy intro, switching between two eye overlays, Eyes and
 * MenuEyes. Start looks up both children and builds the Idle, Menu and On clip names from
 * CharacterName. Once PlaceHat or MenuState has set the menu flag, idle plays the Menu clip with
 * MenuEyes instead of the Idle clip with Eyes; placing the hat hides both overlays. UpdateIdle
 * only keeps a randomised millisecond timer cycling.
 */
using UnityEngine;
using System;

using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.ToyTidy
{
	public class IntroDuck : AnimatedSprite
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
		private string _animMenu = "";
		
		private GameObject _eye;
		private GameObject _menueye;
		private bool _menuIdle = false;
		
		/// <summary>
		/// Initialises the components
		/// </summary>
		protected override void Start()
		{
			this._eye = this.transform.Find("Eyes").gameObject;
			this._menueye = this.transform.Find("MenuEyes").gameObject;
			
			this._timeoutMax = this.MinIdleTimeout + (int)UnityEngine.Random.Range(0,(this.MaxIdleTimeout - this.MinIdleTimeout));
			
			this._animIdle = this.CharacterName + "/Idle";
			this._animMenu = this.CharacterName + "/Menu";
			this._animPlace = this.CharacterName + "/On";
			
			base.Start();
		}
		
		/// <summary>
		/// Updates the idle action
		/// </summary>
		protected override void UpdateIdle()
		{
			this._timeoutCounter += Time.deltaTime * 1000;
			if(this._timeoutCounter > this._timeoutMax){
				// The counter restarts and a new limit between MinIdleTimeout and MaxIdleTimeout
				// is drawn; nothing else happens on expiry.
				this._timeoutCounter = 0;
				this._timeoutMax = this.MinIdleTimeout + (int)UnityEngine.Random.Range(0,(this.MaxIdleTimeout - this.MinIdleTimeout));
			}
		}
		
		public void PlaceHat()
		{
			this.SetState(IntroDuck.STATE_PLACE);
		}
		
		public void MenuState()
		{
			this._menuIdle = true;
			this._spriteAnimator.Play(this._animMenu);
			this._eye.SetActive(false);
			this._menueye.SetActive(true);
			// This string does not equal STATE_IDLE, so SetState skips both branches and passes it
			// straight to the base class.
			this.SetState("IDLE");
		}
		
		/// <summary>
		/// Sets the state of the duck
		/// </summary>
		/// <param name='state'>
		/// The state name
		/// </param>
		public override void SetState (string state)
		{
			if(state == IntroDuck.STATE_IDLE){
				if(!this._menuIdle){
					this._spriteAnimator.Play(this._animIdle);
					this._eye.SetActive(true);
					this._menueye.SetActive(false);
				} else {
					this._spriteAnimator.Play(this._animMenu);
					this._eye.SetActive(false);
					this._menueye.SetActive(true);
				}
			}else if(state == IntroDuck.STATE_PLACE){
				// Set here so that any later idle shows the menu look.
				this._menuIdle = true;
				this._eye.SetActive(false);
				this._menueye.SetActive(false);
				this._spriteAnimator.Play(this._animPlace);
			}
			
			base.SetState (state);
		}
	}
}
