/*
 * Animates a duck character on the ToyTidy game-over screen. Start finds its Eyes child, hides it
 * and builds the Sway, Idle and Fall clip names from CharacterName. SetState picks the clip and
 * eye visibility: before the duck falls or enters its menu state, idle plays Sway with eyes
 * hidden; afterwards idle plays Idle with eyes shown. UpdateIdle only keeps a randomised timer
 * running.
 */
using UnityEngine;
using System;

using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.ToyTidy
{
	public class GameOverDuck : AnimatedSprite
	{
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_FALL = "stateFall";
		
		public float MinIdleTimeout = 1440;
		public float MaxIdleTimeout = 2880;
		
		protected float _timeoutCounter = 0;
		protected float _timeoutMax = 2880;
		
		public string CharacterName = string.Empty;
		
		private string _animIdle = "";
		private string _animFall = "";
		private string _animMenu = "";
		
		private GameObject _eye;
		private bool _menuIdle = false;
		
		/// <summary>
		/// Initialises the components
		/// </summary>
		protected override void Start()
		{
			this._eye = this.transform.Find("Eyes").gameObject;
			this._eye.SetActive(false);
			
			// Timeout in milliseconds; with the defaults this is 1440 plus a truncated random
			// amount up to 1440, so about 1440 to 2880.
			this._timeoutMax = this.MinIdleTimeout + (int)UnityEngine.Random.Range(0,(this.MaxIdleTimeout - this.MinIdleTimeout));
			
			this._animIdle = this.CharacterName + "/Sway";
			this._animMenu = this.CharacterName + "/Idle";
			this._animFall = this.CharacterName + "/Fall";
			
			base.Start();
		}
		
		/// <summary>
		/// Updates the idle action
		/// </summary>
		protected override void UpdateIdle()
		{
			this._timeoutCounter += Time.deltaTime * 1000;
			if(this._timeoutCounter > this._timeoutMax){
				this._timeoutCounter = 0;
				this._timeoutMax = this.MinIdleTimeout + (int)UnityEngine.Random.Range(0,(this.MaxIdleTimeout - this.MinIdleTimeout));
			}
		}
		
		public void DuckFall()
		{
			this.SetState(GameOverDuck.STATE_FALL);
		}
		
		public void MenuState()
		{
			this._menuIdle = true;
			this._spriteAnimator.Play(this._animMenu);
			this._eye.SetActive(true);
			// "IDLE" is not STATE_IDLE, so neither branch of SetState matches and only the base
			// class gets it; the clip and eyes were already set just above.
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
			if(state == GameOverDuck.STATE_IDLE){

				if(!this._menuIdle){
					this._spriteAnimator.Play(this._animIdle);
					this._eye.SetActive(false);
				} else {
					this._spriteAnimator.Play(this._animMenu);
					this._eye.SetActive(true);
				}
			}else if(state == GameOverDuck.STATE_FALL){
				this._menuIdle = true;
				this._eye.SetActive(false);
				this._spriteAnimator.Play(this._animFall);
			}
			
			base.SetState (state);
		}
	}
}
