using UnityEngine;
using System.Collections.Generic;

namespace ValnoNor.Animation
{
	/// <summary>
	/// Plays the named states of a script's Animator; the first state is the intro, the second the outro. With
	/// no Animator a state counts as played at once.
	/// </summary>
	public class SB_AnimationController
	{
		private Animator _animator;

		public List<string> animationStates { get; set; }

		public SB_AnimationController(Animator animator)
		{
			_animator = animator;
		}

		/// <summary>
		/// Starts the state from its beginning, even if it is already playing.
		/// </summary>
		public void PlayAnimation(string stateName, int layer = -1)
		{
			if (_animator != null)
			{
				_animator.Play(stateName, layer, 0f);
			}
		}

		public bool HasPlayed(string stateName)
		{
			if (_animator == null) return true;
			AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
			return info.IsName(stateName) && info.normalizedTime >= 1.0f;
		}
	}
}
