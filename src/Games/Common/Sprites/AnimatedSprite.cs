/*
 * Base for tk2d-backed sprites. On Start it looks up the sprite and animator components and routes
 * animation completion back to the idle state. It also offers helpers to flip, swap the sprite,
 * play clips, read the size and pause the animator together with the view.
 */
using UnityEngine;

using ValnoNor.Base;

namespace ValnoNor.Games.Common.Sprites
{
	public class AnimatedSprite : SB_BaseView
	{
		protected tk2dSprite _tk2dSprite;
		protected tk2dSpriteAnimator _spriteAnimator;
		
		public AnimatedSprite ()
		{
		}
		
		protected override void Start ()
		{
			base.Start();
			
			_tk2dSprite = GetComponent<tk2dSprite>();
			_spriteAnimator = GetComponent<tk2dSpriteAnimator>();
			
			if(_spriteAnimator != null)
			{
				// The delegate is assigned rather than added, so it replaces any earlier handler,
				// and a subclass that assigns its own replaces this one.
				_spriteAnimator.AnimationCompleted = OnAnimationCompletedDelegate;
			}
			
			SetState(STATE_IDLE);
		}
		
		
		
		public void FlipX(int val = 1)
		{
			// validate the value: unexpected values default to 1;
			if(val > 1 || val < -1 || val == 0)
				val = 1;
			
			Vector3 scale = transform.localScale;
			scale.x = val;
			transform.localScale = scale;
		}
		
		public void FlipY(int val = 1)
		{
			// validate the value: unexpected values default to 1;
			if(val > 1 || val < -1 || val == 0)
				val = 1;
			
			Vector3 scale = transform.localScale;
			scale.y = val;
			transform.localScale = scale;
		}
		
		public virtual void ShowSprite(string name)
		{
			if(name == null || _tk2dSprite == null)
				return;
			
			_tk2dSprite.SetSprite(name);
		}
		
		/// <summary>
		/// Returns 0 without a tk2dSprite. Untrimmed bounds are used, so trimmed transparent area
		/// still counts toward the size.
		/// </summary>
		public float GetWidth()
		{
			if(_tk2dSprite != null)
			{
				return _tk2dSprite.GetUntrimmedBounds().size.x;
			}
			
			return 0;
		}
		
		public float GetHeight()
		{
			if(_tk2dSprite != null)
			{
				return _tk2dSprite.GetUntrimmedBounds().size.y;
			}
			
			return 0;
		}
		
		public tk2dSprite GetSprite()
		{
			return _tk2dSprite;
		}
		
		public virtual void PlayAnimation(string name)
		{
			if(name == null || _spriteAnimator == null)
				return;
			
			_spriteAnimator.Play(name);
		}
		
		public bool IsCurrentClip(string name)
		{
			// Returns false when the animator has no current clip.
			if(_spriteAnimator.CurrentClip == null)
				return false;
			Debug.LogError (_spriteAnimator.CurrentClip.name);
			if(_spriteAnimator.CurrentClip.name == name)
			{
				Debug.LogError ("TRUEEE");
				return true;
			}
			
			return false;
		}
		
		public bool IsPlaying(string name)
		{
			return _spriteAnimator.IsPlaying(name);
		}
		
		protected virtual void OnAnimationCompletedDelegate(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
		{
			SetState(STATE_IDLE);
		}
		
		public override void Pause (bool val)
		{
			base.Pause (val);
			
			if(_spriteAnimator != null)
			{
				// Disabling the animator component stops clips advancing while paused, and
				// unpausing re-enables it.
				_spriteAnimator.enabled = !(val);
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			_tk2dSprite = null;
			if(_spriteAnimator != null)
			{	
				_spriteAnimator.AnimationCompleted = null;
				_spriteAnimator = null;
			}
		}
	}
}
