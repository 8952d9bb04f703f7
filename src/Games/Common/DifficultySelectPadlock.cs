/*
 * Drives a padlock view. Unlock plays the Unlock state through the base animation controller.
 * PlayUnlockAnim plays the child padlock sprite's unlock clip. UnlockAnimComplete reports the
 * outro as finished to whoever listens for state changes.
 */
using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;

namespace ValnoNor.Games.Common
{
	public class DifficultySelectPadlock : SB_BaseView
	{
		private tk2dSpriteAnimator _padlockAnim;
	
		public DifficultySelectPadlock()
		{
		}
		
		protected override void Start()
		{
			_animationStates = new List<string>(new string[] { "Idle", "Unlock"});
			_padlockAnim = transform.Find("padlock").gameObject.GetComponent<tk2dSpriteAnimator>();
			base.Start();
		}
		
		public void Unlock()
		{
			_animationController.PlayAnimation("Unlock");
		}
		
		public void PlayUnlockAnim()
		{
			_padlockAnim.Play ("unlock");
		}
		
		public void UnlockAnimComplete()
		{
			OutroComplete();
		}
		
		protected override void OnDestroy ()
		{
			_padlockAnim = null;
			base.OnDestroy ();
		}
	}
}
